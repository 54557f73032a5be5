/*
 * Same names, values and Display names as TipoRegistroPortaria, but a separate type, so converting
 * needs a cast.
 */
using System.ComponentModel.DataAnnotations;

namespace Domain.Enums
{
    public enum TipoRegistroEnum
    {
        [Display(Name = "Colaborador")]
        Colaborador = 1,
        [Display(Name = "Visitante")]
        Visitante = 2
    }
}
