/*
 * Hands the audit page's send form straight to IAuditoriaEmailService in process; unlike the other
 * view models it makes no HTTP call and sends no token.
 */
using Domain.Models;
using Domain.Shared;
using PRINOVEL.Interfaces;

namespace PRINOVEL.Components.ViewModels
{
    public class AuditoriaViewModel
    {
        private readonly IAuditoriaEmailService _auditoriaEmailService;

        public AuditoriaViewModel(IAuditoriaEmailService auditoriaEmailService)
        {
            _auditoriaEmailService = auditoriaEmailService;
        }

        public Task<ApiDataService<string>> PostAuditoriaEnviarEmail(Auditoria auditoria) =>
            _auditoriaEmailService.EnviarEmailAsync(auditoria);
    }
}
