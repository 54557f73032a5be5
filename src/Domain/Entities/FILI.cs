/*
 * All columns are int except the nullable NOME; no key attribute or Id-named property.
 */
namespace Domain.Entities
{
    public class FILI
    {
        public int EMPRESA { get; set; }
        public int FILIAL { get; set; }
        public int ESTAB { get; set; }
        public int DEPOSITO { get; set; }
        public string? NOME { get; set; }
    }
}
