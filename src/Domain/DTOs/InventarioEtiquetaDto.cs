/*
 * A label number (long, as in TB_ETIQUETA) with reference, count and deposit.
 */
namespace Domain.DTOs
{
    public class InventarioEtiquetaDto
    {
        public long Etiqueta { get; set; }
        public string? Referencia { get; set; }
        public int Contagem { get; set; }
        public int Deposito { get; set; }
    }
}
