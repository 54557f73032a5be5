/*
 * Exposes label endpoints under api/Etiqueta that pass each request to IEtiquetaService and turn
 * its ApiDataService result into an HTTP status. The class-level [Authorize] means every action
 * needs an authenticated caller. Most actions share one pattern: an IsError result becomes 400 for
 * list, create and update calls and 404 for lookups, delete and toggle. An exception from the
 * service becomes a 500 whose body carries the exception message. PostEtiqueta and
 * GetEtiquetasUltimosDias have no try block, so their exceptions go to the ASP.NET Core pipeline
 * instead.
 */
using PRINOVEL.Interfaces;
using Domain.DTOs;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.IdentityModel.Tokens;

namespace PRINOVEL.Controllers
{
    [Route("api/[controller]")]
    [ApiController]
    [Authorize]
    public class EtiquetaController : ControllerBase
    {
        private readonly IEtiquetaService _iservice;

        public EtiquetaController(IEtiquetaService iService)
        {
            _iservice = iService;
        }

        [HttpPost("PostEtiqueta")]
        public async Task<ActionResult> PostEtiquetaAsync([FromBody] InventarioEtiquetaDto data)
        {

            var dtService = await _iservice.PostEtiquetaAsync(data);
            // The result is returned as 200 whatever IsError holds, so callers of this route must
            // read the flag from the body.
            return Ok(dtService);
        }


        [HttpGet("GetAll")]
        public async Task<ActionResult> GetAllAsync()
        {
            try
            {
                var dtService = await _iservice.GetAllAsync();
                // List calls report IsError as 400, not 404.
                if (dtService.IsError)
                {
                    return BadRequest(dtService);
                }
                return Ok(dtService);
            }
            catch (Exception e)
            {
                // The 500 body uses ApiDataService<object>, so clients parse the same IsError and
                // MessageError shape as a service error, and e.Message goes into MessageError
                // unchanged.
                return StatusCode(500, new Domain.Shared.ApiDataService<object> { IsError = true, MessageError = $"Erro interno do servidor: {e.Message}" });
            }
        }

        [HttpGet("GetAtivas")]
        public async Task<ActionResult> GetAtivasAsync()
        {
            try
            {
                var dtService = await _iservice.GetAtivasAsync();
                if (dtService.IsError)
                {
                    return BadRequest(dtService);
                }
                return Ok(dtService);
            }
            catch (Exception e)
            {
                return StatusCode(500, new Domain.Shared.ApiDataService<object> { IsError = true, MessageError = $"Erro interno do servidor: {e.Message}" });
            }
        }

        /// <summary>
        /// id binds from the route as a long; with [ApiController], a value that does not convert,
        /// such as GetById/abc, fails model binding and returns 400 before the action runs.
        /// </summary>
        [HttpGet("GetById/{id}")]
        public async Task<ActionResult> GetByIdAsync(long id)
        {
            try
            {
                var dtService = await _iservice.GetByIdAsync(id);
                if (dtService.IsError)
                {
                    // Every IsError result from this lookup becomes 404, whatever MessageError
                    // says.
                    return NotFound(dtService);
                }
                return Ok(dtService);
            }
            catch (Exception e)
            {
                return StatusCode(500, new Domain.Shared.ApiDataService<object> { IsError = true, MessageError = $"Erro interno do servidor: {e.Message}" });
            }
        }

        /// <summary>
        /// All three segments are required, so GetEtiquetaByDepId/5/2/1 calls the service with id
        /// 5, deposito 2 and typeTransferencia 1.
        /// </summary>
        [HttpGet("GetEtiquetaByDepId/{id}/{deposito}/{typeTransferencia}")]
        public async Task<ActionResult> GetEtiquetaByDepIdAsync(long id, int deposito, int typeTransferencia)
        {
            try
            {
                var dtService = await _iservice.GetEtiquetaByDepIdAsync(id, deposito, typeTransferencia);
                if (dtService.IsError)
                {
                    return NotFound(dtService);
                }
                return Ok(dtService);
            }
            catch (Exception e)
            {
                return StatusCode(500, new Domain.Shared.ApiDataService<object> { IsError = true, MessageError = $"Erro interno do servidor: {e.Message}" });
            }
        }

        /// <summary>
        /// lote binds as an int, so a lot number beyond int range fails binding and returns 400.
        /// </summary>
        [HttpGet("GetByLote/{lote}")]
        public async Task<ActionResult> GetByLoteAsync(int lote)
        {
            try
            {
                var dtService = await _iservice.GetByLoteAsync(lote);
                if (dtService.IsError)
                {
                    return NotFound(dtService);
                }
                return Ok(dtService);
            }
            catch (Exception e)
            {
                return StatusCode(500, new Domain.Shared.ApiDataService<object> { IsError = true, MessageError = $"Erro interno do servidor: {e.Message}" });
            }
        }

        /// <summary>
        /// codigoProduto arrives as a string and is passed on unchanged, so leading zeros are kept.
        /// </summary>
        [HttpGet("GetByProduto/{codigoProduto}")]
        public async Task<ActionResult> GetByProdutoAsync(string codigoProduto)
        {
            try
            {
                var dtService = await _iservice.GetByProdutoAsync(codigoProduto);
                if (dtService.IsError)
                {
                    return NotFound(dtService);
                }
                return Ok(dtService);
            }
            catch (Exception e)
            {
                return StatusCode(500, new Domain.Shared.ApiDataService<object> { IsError = true, MessageError = $"Erro interno do servidor: {e.Message}" });
            }
        }

        /// <summary>
        /// The request body binds directly to the TB_ETIQUETA entity, not a DTO, and the whole
        /// object goes to the service.
        /// </summary>
        [HttpPost("Create")]
        public async Task<ActionResult> CreateAsync([FromBody] Domain.Entities.TB_ETIQUETA etiqueta)
        {
            try
            {
                var dtService = await _iservice.CreateAsync(etiqueta);
                if (dtService.IsError)
                {
                    return BadRequest(dtService);
                }
                return Ok(dtService);
            }
            catch (Exception e)
            {
                return StatusCode(500, new Domain.Shared.ApiDataService<object> { IsError = true, MessageError = $"Erro interno do servidor: {e.Message}" });
            }
        }

        [HttpPut("Update")]
        public async Task<ActionResult> UpdateAsync([FromBody] Domain.Entities.TB_ETIQUETA etiqueta)
        {
            try
            {
                var dtService = await _iservice.UpdateAsync(etiqueta);
                if (dtService.IsError)
                {
                    return BadRequest(dtService);
                }
                return Ok(dtService);
            }
            catch (Exception e)
            {
                return StatusCode(500, new Domain.Shared.ApiDataService<object> { IsError = true, MessageError = $"Erro interno do servidor: {e.Message}" });
            }
        }

        [HttpDelete("Delete/{id}")]
        public async Task<ActionResult> DeleteAsync(long id)
        {
            try
            {
                var dtService = await _iservice.DeleteAsync(id);
                if (dtService.IsError)
                {
                    return NotFound(dtService);
                }
                return Ok(dtService);
            }
            catch (Exception e)
            {
                return StatusCode(500, new Domain.Shared.ApiDataService<object> { IsError = true, MessageError = $"Erro interno do servidor: {e.Message}" });
            }
        }

        /// <summary>
        /// Takes no body, only the id; an IsError result becomes 404.
        /// </summary>
        [HttpPatch("ToggleAtiva/{id}")]
        public async Task<ActionResult> ToggleAtivaAsync(long id)
        {
            try
            {
                var dtService = await _iservice.ToggleAtivaAsync(id);
                if (dtService.IsError)
                {
                    return NotFound(dtService);
                }
                return Ok(dtService);
            }
            catch (Exception e)
            {
                return StatusCode(500, new Domain.Shared.ApiDataService<object> { IsError = true, MessageError = $"Erro interno do servidor: {e.Message}" });
            }
        }

        /// <summary>
        /// dias binds as a long from the route. No try block wraps the call, so a service exception
        /// does not become the 500 body used elsewhere. The typed ActionResult lets Ok and NotFound
        /// carry the declared ApiDataService type.
        /// </summary>
        [HttpGet("GetEtiquetasUltimosDias/{dias}")]
        public async Task<ActionResult<Domain.Shared.ApiDataService<IEnumerable<Domain.Entities.TB_ETIQUETA>>>> GetEtiquetasUltimosDiasAsync(long dias)
        {
            var dtService = await _iservice.GetEtiquetasUltimosDiasAsync(dias);
            if (dtService.IsError)
            {
                return NotFound(dtService);
            }
            return Ok(dtService);
        }
    }
}
