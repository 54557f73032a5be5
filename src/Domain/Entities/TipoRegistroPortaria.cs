/*
 * Starts at 1, so default(TipoRegistroPortaria) is an undefined 0.
 */
using System.ComponentModel.DataAnnotations;
namespace Domain.Entities
{
    public enum TipoRegistroPortaria
    {
        [Display(Name = "Colaborador")]
        Colaborador = 1,
        [Display(Name = "Visitante")]
        Visitante = 2
    }
}
