/*
 * Carries a label's IdEtiqueta (long) with the non-null EmpFil, Deposito, CProd and NLote; the
 * four decimal quantities are nullable, so a missing one is null, not zero.
 */
namespace Domain.Entities.Views
{
    public class VwEtiquetaLote
    {
        public int EmpFil { get; set; }
        public int Deposito { get; set; }
        public string CProd { get; set; } = string.Empty;
        public int NLote { get; set; }
        public long IdEtiqueta { get; set; }
        public string? Endereco { get; set; }
        public decimal? Qtde { get; set; }
        public decimal? SaldoLote { get; set; }
        public decimal? QtdEnder { get; set; }
        public decimal? SaldoAEnder { get; set; }
    }
}
