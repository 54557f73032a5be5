using System.ComponentModel.DataAnnotations;

namespace Domain.Models
{
    /// <summary>
    /// The send form of the e-mail audit page, and one row of its grid.
    /// </summary>
    public class Auditoria
    {
        public int Id { get; set; }
        [Required(ErrorMessage = "Informe o nome.")]
        public string Name { get; set; } = string.Empty;
        [Required(ErrorMessage = "Informe o e-mail.")]
        [EmailAddress(ErrorMessage = "E-mail inválido.")]
        public string Email { get; set; } = string.Empty;
        public bool? Status { get; set; }
    }
}
