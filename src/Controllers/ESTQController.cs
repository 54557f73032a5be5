/*
 * Exposes ESTQ records over HTTP for authenticated callers. It offers lookups by a four-value
 * identifier, by product, group, establishment plus deposit, and product type, along with create,
 * update and delete. Each action forwards its route, query or body values unchanged to the
 * injected IESTQService and maps the returned ApiDataService wrapper to a status code. When
 * IsError is set, reads and delete return 404 and create and update return 400; otherwise the
 * response is 200 with the wrapper as body. Any exception thrown by the service becomes a 500
 * carrying a new wrapper with IsError set and the exception message appended.
 */
using PRINOVEL.Interfaces;
using Domain.Entities;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;

namespace PRINOVEL.Controllers
{
    /// <summary>
    /// The [controller] token resolves to api/ESTQ, and [Authorize] on the class applies to every
    /// action, so unauthenticated requests are rejected before any of these methods run.
    /// </summary>
    [Route("api/[controller]")]
    [ApiController]
    [Authorize]
    public class ESTQController : ControllerBase
    {
        /// <summary>
        /// Injected through the constructor; the controller keeps no other state, so all
        /// per-request behaviour comes from this dependency.
        /// </summary>
        private readonly IESTQService _estqService;
        public ESTQController(IESTQService estqService)
        {
            _estqService = estqService;
        }

        /// <summary>
        /// Called as GET api/ESTQ/GetById?empFil=..&amp;estab=..&amp;deposito=..&amp;cProd=..;
        /// DeleteAsync selects its record with the same four values. estab and deposito bind to
        /// short, so a value outside -32768..32767 fails binding and [ApiController] answers 400
        /// before this method runs.
        /// </summary>
        [HttpGet("GetById")]
        public async Task<ActionResult<Domain.Shared.ApiDataService<ESTQ>>> GetByIdAsync(
            [FromQuery] int empFil,
            [FromQuery] short estab,
            [FromQuery] short deposito,
            [FromQuery] string cProd)
        {
            try
            {
                var result = await _estqService.GetByIdAsync(empFil, estab, deposito, cProd);
                // Any error the service reports, not only an absent record, comes back as 404 with
                // the wrapper as body, so callers read MessageError to tell the causes apart.
                if (result.IsError)
                {
                    return NotFound(result);
                }
                return Ok(result);
            }
            catch (Exception ex)
            {
                // Only IsError and MessageError are set and the data part keeps its default;
                // ex.Message is sent to the client as it is.
                return StatusCode(500, new Domain.Shared.ApiDataService<ESTQ>
                {
                    IsError = true,
                    MessageError = $"Erro interno do servidor: {ex.Message}"
                });
            }
        }


        /// <summary>
        /// Declared as plain ActionResult, so the signature does not describe the body, although
        /// the body is still the service's wrapper.
        /// </summary>
        [HttpGet("GetAll")]
        public async Task<ActionResult> GetAllAsync()
        {
            try
            {
                var result = await _estqService.GetAllAsync();
                if (result.IsError)
                {
                    return NotFound(result);
                }
                return Ok(result);
            }
            catch (Exception ex)
            {
                return StatusCode(500, new Domain.Shared.ApiDataService<IEnumerable<ESTQ>>
                {
                    IsError = true,
                    MessageError = $"Erro interno do servidor: {ex.Message}"
                });
            }
        }

        /// <summary>
        /// cProd comes from the path segment, e.g. GET api/ESTQ/GetByProduto/ABC passes "ABC" to
        /// the service.
        /// </summary>
        [HttpGet("GetByProduto/{cProd}")]
        public async Task<ActionResult<Domain.Shared.ApiDataService<IEnumerable<ESTQ>>>> GetByProdutoAsync(string cProd)
        {
            try
            {
                var result = await _estqService.GetByProdutoAsync(cProd);
                if (result.IsError)
                {
                    return NotFound(result);
                }
                return Ok(result);
            }
            catch (Exception ex)
            {
                return StatusCode(500, new Domain.Shared.ApiDataService<IEnumerable<ESTQ>>
                {
                    IsError = true,
                    MessageError = $"Erro interno do servidor: {ex.Message}"
                });
            }
        }

        /// <summary>
        /// grupo has no route constraint; a non-numeric segment such as /GetByGrupo/x fails int
        /// binding and [ApiController] returns 400 without calling the service.
        /// </summary>
        [HttpGet("GetByGrupo/{grupo}")]
        public async Task<ActionResult<Domain.Shared.ApiDataService<IEnumerable<ESTQ>>>> GetByGrupoAsync(int grupo)
        {
            try
            {
                var result = await _estqService.GetByGrupoAsync(grupo);
                if (result.IsError)
                {
                    return NotFound(result);
                }
                return Ok(result);
            }
            catch (Exception ex)
            {
                return StatusCode(500, new Domain.Shared.ApiDataService<IEnumerable<ESTQ>>
                {
                    IsError = true,
                    MessageError = $"Erro interno do servidor: {ex.Message}"
                });
            }
        }

        /// <summary>
        /// Both filters come from the query string, e.g. ?estab=1&amp;deposito=2, and are passed
        /// together to a single service call.
        /// </summary>
        [HttpGet("GetByEstabelecimento")]
        public async Task<ActionResult<Domain.Shared.ApiDataService<IEnumerable<ESTQ>>>> GetByEstabelecimentoAsync(
            [FromQuery] short estab, [FromQuery] short deposito)
        {
            try
            {
                var result = await _estqService.GetByEstabelecimentoAsync(estab, deposito);
                if (result.IsError)
                {
                    return NotFound(result);
                }
                return Ok(result);
            }
            catch (Exception ex)
            {
                return StatusCode(500, new Domain.Shared.ApiDataService<IEnumerable<ESTQ>>
                {
                    IsError = true,
                    MessageError = $"Erro interno do servidor: {ex.Message}"
                });
            }
        }

        [HttpGet("GetByTipoProduto/{tipoProd}")]
        public async Task<ActionResult<Domain.Shared.ApiDataService<IEnumerable<ESTQ>>>> GetByTipoProdutoAsync(string tipoProd)
        {
            try
            {
                var result = await _estqService.GetByTipoProdutoAsync(tipoProd);
                if (result.IsError)
                {
                    return NotFound(result);
                }
                return Ok(result);
            }
            catch (Exception ex)
            {
                return StatusCode(500, new Domain.Shared.ApiDataService<IEnumerable<ESTQ>>
                {
                    IsError = true,
                    MessageError = $"Erro interno do servidor: {ex.Message}"
                });
            }
        }

        /// <summary>
        /// The body binds directly to the ESTQ entity and is passed through unchanged; unlike the
        /// read actions, a service-reported failure here yields 400.
        /// </summary>
        [HttpPost("Create")]
        public async Task<ActionResult<Domain.Shared.ApiDataService<ESTQ>>> CreateAsync([FromBody] ESTQ estq)
        {
            try
            {
                var result = await _estqService.CreateAsync(estq);
                if (result.IsError)
                {
                    return BadRequest(result);
                }
                return Ok(result);
            }
            catch (Exception ex)
            {
                return StatusCode(500, new Domain.Shared.ApiDataService<ESTQ>
                {
                    IsError = true,
                    MessageError = $"Erro interno do servidor: {ex.Message}"
                });
            }
        }

        /// <summary>
        /// Same mapping as CreateAsync: an IsError result gives 400 and success gives 200 with the
        /// service wrapper.
        /// </summary>
        [HttpPut("Update")]
        public async Task<ActionResult<Domain.Shared.ApiDataService<ESTQ>>> UpdateAsync([FromBody] ESTQ estq)
        {
            try
            {
                var result = await _estqService.UpdateAsync(estq);
                if (result.IsError)
                {
                    return BadRequest(result);
                }
                return Ok(result);
            }
            catch (Exception ex)
            {
                return StatusCode(500, new Domain.Shared.ApiDataService<ESTQ>
                {
                    IsError = true,
                    MessageError = $"Erro interno do servidor: {ex.Message}"
                });
            }
        }

        /// <summary>
        /// Takes its four values from the query string rather than a body or path, matching
        /// GetById; an IsError result is returned as 404.
        /// </summary>
        [HttpDelete("Delete")]
        public async Task<ActionResult<Domain.Shared.ApiDataService<bool>>> DeleteAsync(
            [FromQuery] int empFil,
            [FromQuery] short estab,
            [FromQuery] short deposito,
            [FromQuery] string cProd)
        {
            try
            {
                var result = await _estqService.DeleteAsync(empFil, estab, deposito, cProd);
                if (result.IsError)
                {
                    return NotFound(result);
                }
                return Ok(result);
            }
            catch (Exception ex)
            {
                // The wrapper's type argument is bool here, matching the result type of
                // DeleteAsync.
                return StatusCode(500, new Domain.Shared.ApiDataService<bool>
                {
                    IsError = true,
                    MessageError = $"Erro interno do servidor: {ex.Message}"
                });
            }
        }
    }
}
