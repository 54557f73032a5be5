/*
 * Groups a reference's deposits; the Deposito list starts empty.
 */
namespace Domain.Models
{
    public class EndReferencia
    {
        public int Filial { get; set; }
        public string Referencia { get; set; } = string.Empty;
        public List<Deposito> Deposito { get; set; } = new();
    }
}
