/*
 * Six int columns, each 0 unless set; none has [Key] or an Id name, so EF needs a configured key
 * or a keyless mapping.
 */
namespace Domain.Entities
{
    public class EPGCD
    {
        public int Empresa { get; set; }
        public int Filial { get; set; }
        public int Codigo { get; set; }
        public int Filial_Grupo { get; set; }
        public int Estab_Grupo { get; set; }
        public int Deposito_Grupo { get; set; }
    }
}
