/*
 * Only a nullable Nome; Enderecos holds one of these.
 */
namespace Domain.Models
{
    public class Ruas
    {
        public string? Nome { get; set; }
    }
}
