/*
 * Estab and Deposito are short here but int in VW_EPLT; no property fits EF's key convention.
 */
namespace Domain.Entities
{
    public class EPLT
    {
        public int EmpFil { get; set; }
        public short Estab { get; set; }
        public short Deposito { get; set; }
        public string CProd { get; set; } = string.Empty;
        public int Lote { get; set; }
    }
}
