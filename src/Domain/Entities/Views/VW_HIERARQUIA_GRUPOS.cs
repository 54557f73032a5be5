/*
 * Two int columns, Empresa and Grupo, each 0 unless set, and no key.
 */
namespace Domain.Entities.Views
{
    public class VW_HIERARQUIA_GRUPOS
    {
        public int Empresa { get; set; }
        public int Grupo { get; set; }
    }
}
