/*
 * Enderecos starts as an empty list, unlike Deposito's nullable Endereco.
 */
namespace Domain.Models
{
    public class Depositos
    {
        public int Deposito { get; set; }
        public string? Nome { get; set; }
        public bool TemRua { get; set; }
        public List<Enderecos> Enderecos { get; set; } = new();
    }
}
