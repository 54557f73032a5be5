/*
 * REGISTROID is the key; TIPO uses this namespace's TipoRegistroPortaria, not
 * Domain.Enums.TipoRegistroEnum, and DATACADASTRO is DateTime.MinValue until set, which is what
 * requests built by ToRegistro carry.
 */
using System.ComponentModel.DataAnnotations;
namespace Domain.Entities
{
    public class PortariaRegistro
    {
        [Key]
        public int REGISTROID { get; set; }
        public string MATRICULA { get; set; } = string.Empty;
        public string DOCUMENTO { get; set; } = string.Empty;
        public string COLABORADOR_CONDUTOR { get; set; } = string.Empty;
        public string DEPARTAMENTO_EMPRESA { get; set; } = string.Empty;
        public TipoRegistroPortaria TIPO { get; set; }
        public bool ATIVO { get; set; }
        public DateTime DATACADASTRO { get; set; }
    }
}
