/*
 * The four texts default to empty and Required rejects empty or whitespace-only strings, so an
 * untouched form fails on all four with these messages.
 */
using System.ComponentModel.DataAnnotations;

namespace Domain.DTOs
{
    /// <summary>
    /// The collaborator form of the gate page.
    /// </summary>
    public class PortariaRegistroColaboradorDto
    {
        /// <summary>
        /// RegistroID has no rule and is copied as is into REGISTROID.
        /// </summary>
        public int RegistroID { get; set; }
        [Required(ErrorMessage = "Informe o nome.")]
        public string ColaboradorCondutor { get; set; } = string.Empty;
        [Required(ErrorMessage = "Informe o documento.")]
        public string Documento { get; set; } = string.Empty;
        [Required(ErrorMessage = "Informe a matrícula.")]
        public string Matricula { get; set; } = string.Empty;
        [Required(ErrorMessage = "Informe o departamento.")]
        public string DepartamentoEmpresa { get; set; } = string.Empty;
    }
}
