/*
 * Exposes one anonymous endpoint that copies five text fields of a Formagas object into the
 * parameter map of a ReportRequestDto, passes it to IReportManagerDesignerService and returns the
 * result as 200.
 */
using PRINOVEL.Interfaces;
using Domain.DTOs;
using Domain.Models.ReportManagerDesigner;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;

namespace PRINOVEL.Controllers
{
    [ApiController]
    [Route("api/[controller]")]
    public class ReportManagerDesignerController : ControllerBase
    {
        private readonly IReportManagerDesignerService _service;

        public ReportManagerDesignerController(IReportManagerDesignerService service)
        {
            _service = service;
        }

        [HttpPost("Post")]
        [AllowAnonymous]
        public async Task<ActionResult> PostAsync([FromBody] Formagas param)
        {
            if (param == null)
            {
                return BadRequest("Objeto nulo");
            }

            // With [ApiController], an invalid model already gets 400 before the action runs, so
            // this check only applies if that automatic response is turned off.
            if (!ModelState.IsValid)
            {
                return BadRequest(ModelState);
            }

            // The keys match the Formagas property names, a null field is stored as a null value
            // without throwing, and Preview is set while GeneratePdf is cleared.
            var parameters = new ReportRequestDto
            {
                Parameters = new Dictionary<string, string>
                {
                    { "Descricao", param.Descricao },
                    { "Cabecalho", param.Cabecalho },
                    { "Corpo", param.Corpo },
                    { "Rodape1", param.Rodape1 },
                    { "Rodape2", param.Rodape2 },
                },
                Preview = true,
                GeneratePdf = false
            };

            var dtService = await _service.PostReportManagerDesignerAsync(parameters);
            return Ok(dtService);
        }
    }
}
