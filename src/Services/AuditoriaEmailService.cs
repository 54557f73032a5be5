/*
 * Sends an audit e-mail to the address in an Auditoria and stores one AuditoriaEmail row for the
 * attempt, whether or not it was delivered. The SMTP host, port and sender come from
 * configuration. The result envelope reflects the send: an error when delivery failed, even though
 * the row was saved. GetAllAsync returns every stored row without tracking.
 */
using System.Net.Mail;
using PRINOVEL.Context;
using PRINOVEL.Interfaces;
using Domain.Entities;
using Domain.Models;
using Domain.Shared;
using Microsoft.EntityFrameworkCore;

namespace PRINOVEL.Services
{
    /// <summary>
    /// Sends the audit e-mails through the SMTP server of appsettings (Smtp: Host, Port, Sender)
    /// and keeps one AuditoriaEmail row for each send.
    /// </summary>
    public class AuditoriaEmailService : IAuditoriaEmailService
    {
        private readonly AppDbContextRaldaren _context;
        private readonly IConfiguration _configuration;

        public AuditoriaEmailService(AppDbContextRaldaren context, IConfiguration configuration)
        {
            _context = context;
            _configuration = configuration;
        }

        public async Task<ApiDataService<List<AuditoriaEmail>>> GetAllAsync()
        {
            try
            {
                var auditorias = await _context.AuditoriaEmail.AsNoTracking().ToListAsync();
                return new ApiDataService<List<AuditoriaEmail>> { Data = auditorias };
            }
            catch (Exception ex)
            {
                return new ApiDataService<List<AuditoriaEmail>> { IsError = true, MessageError = ex.Message };
            }
        }

        public async Task<ApiDataService<string>> EnviarEmailAsync(Auditoria auditoria)
        {
            try
            {
                // One timestamp feeds both CreatedAt and DataEnvio, so the two fields are always
                // equal.
                var agora = DateTime.Now;
                var registro = new AuditoriaEmail
                {
                    EmailDestinatario = auditoria.Email,
                    Assunto = "PW - Auditoria",
                    CorpoEmail = $"Olá {auditoria.Name}, este é um e-mail de auditoria do PRINOVEL.",
                    Origem = "Auditoria",
                    CreatedAt = agora,
                    DataEnvio = agora
                };

                // The inner try records a failed send on the row instead of leaving the method, so
                // a "Falha" row with its message is still saved.
                try
                {
                    // The port falls back to 25 when the key is absent. A non-numeric port throws
                    // inside this try and is recorded as a failed send.
                    using var smtp = new SmtpClient(_configuration["Smtp:Host"], int.Parse(_configuration["Smtp:Port"] ?? "25"));
                    using var mensagem = new MailMessage(_configuration["Smtp:Sender"]!, auditoria.Email, registro.Assunto, registro.CorpoEmail);
                    await smtp.SendMailAsync(mensagem);
                    registro.StatusEnvio = "Enviado";
                }
                catch (Exception ex)
                {
                    registro.StatusEnvio = "Falha";
                    registro.MensagemErro = ex.Message;
                }

                // UpdatedAt is set after the send attempt, so it trails CreatedAt by the time the
                // attempt took.
                registro.UpdatedAt = DateTime.Now;
                _context.AuditoriaEmail.Add(registro);
                await _context.SaveChangesAsync();

                // MensagemErro is set only in the failure branch, so null here means the message
                // was handed to the server.
                return registro.MensagemErro == null
                    ? new ApiDataService<string> { Data = $"E-mail enviado para {auditoria.Email}." }
                    : new ApiDataService<string> { IsError = true, MessageError = $"Falha ao enviar e-mail para {auditoria.Email}: {registro.MensagemErro}" };
            }
            catch (Exception ex)
            {
                // This is reached when building or saving the row fails; the message may already
                // have gone out by then.
                return new ApiDataService<string> { IsError = true, MessageError = ex.Message };
            }
        }
    }
}
