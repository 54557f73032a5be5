/*
 * The int counterpart of EPLT with upper-case names, plus two nullable decimals, DISP_LOTE and
 * SALDO_LOTE, null when unset.
 */
namespace Domain.Entities.Views
{
    public class VW_EPLT
    {
        public int EMP_FIL { get; set; }
        public int ESTAB { get; set; }
        public int DEPOSITO { get; set; }
        public string C_PROD { get; set; } = string.Empty;
        public int LOTE { get; set; }
        public decimal? DISP_LOTE { get; set; }
        public decimal? SALDO_LOTE { get; set; }
    }
}
