/*
 * Endereco is a nullable list of Local, so check it for null before enumerating.
 */
namespace Domain.Models
{
    public class Deposito
    {
        public int DepositoId { get; set; }
        public string? DepositoNome { get; set; }
        public bool TemContagem { get; set; }
        public List<Local>? Endereco { get; set; }
    }
}
