/*
 * DataEnvio, CreatedAt and UpdatedAt are non-nullable, so each is DateTime.MinValue unless set,
 * while every text column, status and error message included, may be null.
 */
namespace Domain.Entities
{
    /// <summary>
    /// One e-mail sent by the system and its outcome.
    /// </summary>
    public class AuditoriaEmail
    {
        public int Id { get; set; }
        public DateTime DataEnvio { get; set; }
        public DateTime CreatedAt { get; set; }
        public DateTime UpdatedAt { get; set; }
        public string? EmailDestinatario { get; set; }
        public string? Assunto { get; set; }
        public string? CorpoEmail { get; set; }
        public string? StatusEnvio { get; set; }
        public string? MensagemErro { get; set; }
        public string? Origem { get; set; }
        public string? ContextoOrigemId { get; set; }
        public string? UsuarioRemetenteCPF { get; set; }
    }
}
