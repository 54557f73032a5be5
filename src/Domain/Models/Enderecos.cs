/*
 * Ruas is a single nullable Ruas object, not a list.
 */
namespace Domain.Models
{
    public class Enderecos
    {
        public string Nome { get; set; } = string.Empty;
        public bool TemRua { get; set; }
        public Ruas? Ruas { get; set; }
    }
}
