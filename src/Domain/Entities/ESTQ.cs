/*
 * Same short Estab and Deposito as EPLT; Prateleira and TipoProd are the only nullable columns,
 * and no key by convention.
 */
namespace Domain.Entities
{
    public class ESTQ
    {
        public int EmpFil { get; set; }
        public short Estab { get; set; }
        public short Deposito { get; set; }
        public string CProd { get; set; } = string.Empty;
        public string? Prateleira { get; set; }
        public int Grupo { get; set; }
        public string? TipoProd { get; set; }
    }
}
