using Domain.Entities;
using Domain.Models;
using Domain.Shared;

namespace PRINOVEL.Interfaces
{
    public interface IAuditoriaEmailService
    {
        Task<ApiDataService<List<AuditoriaEmail>>> GetAllAsync();
        /// <summary>
        /// Sends one e-mail to auditoria.Email and records it, whatever the outcome, as one
        /// AuditoriaEmail row.
        /// </summary>
        Task<ApiDataService<string>> EnviarEmailAsync(Auditoria auditoria);
    }
}
