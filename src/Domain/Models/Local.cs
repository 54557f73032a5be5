/*
 * LocalContagem starts empty, counts start at 0 and ValidarLocal defaults to false.
 */
namespace Domain.Models
{
    public class Local
    {
        public string LocalContagem { get; set; } = string.Empty;
        public int ContagemAtual { get; set; }
        public int QtdEtiqueta { get; set; }
        public bool ValidarLocal { get; set; }
    }
}
