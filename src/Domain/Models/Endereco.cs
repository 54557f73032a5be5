/*
 * Enderec, Rua and Setor are nullable strings; Deposito is a plain int.
 */
namespace Domain.Models
{
    public class Endereco
    {
        public int Deposito { get; set; }
        public string? Enderec { get; set; }
        public string? Rua { get; set; }
        public string? Setor { get; set; }
    }
}
