/*
 * Five groups valued 1 to 5, each labeled with a matching two-digit prefix; the default value 0
 * names no member.
 */
using System.ComponentModel.DataAnnotations;

namespace PRINOVEL.Helpers;

public enum Grupos
{
    [Display(Name = "01 - USINAGEM")]
    USINAGEM = 1,
    [Display(Name = "02 - PELROTIA")]
    PELROTIA = 2,
    [Display(Name = "03 - BELNOREL")]
    BELNOREL = 3,
    [Display(Name = "04 - RESIDUOS")]
    RESIDUO = 4,
    [Display(Name = "05 - OUTROS")]
    OUTROS = 5,
}
