/*
 * Pairs int Empresa and Filial with short Estab and Deposito, as in EPLT; no conventional key.
 */
namespace Domain.Entities
{
    public class MOPP
    {
        public int Empresa { get; set; }
        public int Filial { get; set; }
        public int NrOp { get; set; }
        public short Estab { get; set; }
        public short Deposito { get; set; }
        public string CProd { get; set; } = string.Empty;
    }
}
