/*
 * LOTE_OBR is a string, as in TB_ETIQUETA, while TB_INV's LOTE_OBRIG is a char?.
 */
namespace Domain.Entities
{
    public class VW_ESTQ
    {
        public int EMP_FIL { get; set; }
        public int FILIAL { get; set; }
        public int ESTAB { get; set; }
        public int DEPOSITO { get; set; }
        public string C_PROD { get; set; } = string.Empty;
        public string? LOTE_OBR { get; set; }
    }
}
