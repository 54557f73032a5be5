/*
 * Exposes label records over HTTP for authenticated callers: create, read, update and delete,
 * lookups by lot, product and recent days, an active-flag toggle, and addressing and write-off
 * operations. Plain record actions always call IEtiquetaService. GetEtiquetaByDepId,
 * GravarEnderecamento and BaixarEtiqueta instead read an environment value from the HttpContext
 * through ClaimHelper.GetEnvironment. They route to IEtiquetaService for Producao or
 * IEtiquetaTesteService for Desenvolvimento and reject any other value. Results come back as
 * ApiDataService wrappers, with IsError mapped to a status per action. Caught exceptions become
 * 500 with the exception message, except in GetEtiquetasUltimosDias, which catches nothing.
 */
using PRINOVEL.Helpers;
using PRINOVEL.InterfaceTeste;
using PRINOVEL.Interfaces;
using Domain.DTOs;
using Domain.Entities;
using Domain.Enums;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;

namespace PRINOVEL.Controllers
{
    /// <summary>
    /// The [controller] token drops the Controller suffix, giving api/EnderecamentoEtiqueta;
    /// [Authorize] covers every action.
    /// </summary>
    [Route("api/[controller]")]
    [ApiController]
    [Authorize]
    public class EnderecamentoEtiquetaController : ControllerBase
    {
        /// <summary>
        /// Used by every plain record action and by the Producao branch of the environment-switched
        /// actions.
        /// </summary>
        private readonly IEtiquetaService _IEtiquetaService;
        /// <summary>
        /// Used only in the Desenvolvimento branches of GetEtiquetaByDepId, GravarEnderecamento and
        /// BaixarEtiqueta.
        /// </summary>
        private readonly IEtiquetaTesteService _IEtiquetaTesteService;
        public EnderecamentoEtiquetaController(IEtiquetaService iService, IEtiquetaTesteService iTesteService)
        {
            _IEtiquetaService = iService;
            _IEtiquetaTesteService = iTesteService;
        }

        /// <summary>
        /// Any error the service reports becomes 404 with the service wrapper; a thrown exception
        /// becomes 500 with a fresh ApiDataService&lt;object&gt;.
        /// </summary>
        [HttpGet("GetEtiqueta/{id}")]
        public async Task<ActionResult> GetEtiquetaAsync(long id)
        {
            try
            {
                var result = await _IEtiquetaService.GetByIdAsync(id);
                if (result.IsError)
                {
                    return NotFound(result);
                }
                return Ok(result);
            }
            catch (Exception ex)
            {
                return StatusCode(500, new Domain.Shared.ApiDataService<object> { IsError = true, MessageError = $"Erro interno do servidor: {ex.Message}" });
            }
        }

        [HttpGet("GetByLote/{lote}")]
        public async Task<ActionResult> GetByLoteAsync(int lote)
        {
            try
            {
                var result = await _IEtiquetaService.GetByLoteAsync(lote);
                if (result.IsError)
                {
                    return NotFound(result);
                }
                return Ok(result);
            }
            catch (Exception ex)
            {
                return StatusCode(500, new Domain.Shared.ApiDataService<object> { IsError = true, MessageError = $"Erro interno do servidor: {ex.Message}" });
            }
        }

        [HttpGet("GetByProduto/{codigoProduto}")]
        public async Task<ActionResult> GetByProdutoAsync(string codigoProduto)
        {
            try
            {
                var result = await _IEtiquetaService.GetByProdutoAsync(codigoProduto);
                if (result.IsError)
                {
                    return NotFound(result);
                }
                return Ok(result);
            }
            catch (Exception ex)
            {
                return StatusCode(500, new Domain.Shared.ApiDataService<object> { IsError = true, MessageError = $"Erro interno do servidor: {ex.Message}" });
            }
        }

        /// <summary>
        /// The body binds directly to TB_ETIQUETA. A service-reported error becomes 400 here and in
        /// UpdateAsync, while DeleteAsync and ToggleAtivaAsync use 404.
        /// </summary>
        [HttpPost("Create")]
        public async Task<ActionResult> CreateAsync([FromBody] TB_ETIQUETA etiqueta)
        {
            try
            {
                var result = await _IEtiquetaService.CreateAsync(etiqueta);
                if (result.IsError)
                {
                    return BadRequest(result);
                }
                return Ok(result);
            }
            catch (Exception ex)
            {
                return StatusCode(500, new Domain.Shared.ApiDataService<object> { IsError = true, MessageError = $"Erro interno do servidor: {ex.Message}" });
            }
        }

        [HttpPut("Update")]
        public async Task<ActionResult> UpdateAsync([FromBody] TB_ETIQUETA etiqueta)
        {
            try
            {
                var result = await _IEtiquetaService.UpdateAsync(etiqueta);
                if (result.IsError)
                {
                    return BadRequest(result);
                }
                return Ok(result);
            }
            catch (Exception ex)
            {
                return StatusCode(500, new Domain.Shared.ApiDataService<object> { IsError = true, MessageError = $"Erro interno do servidor: {ex.Message}" });
            }
        }

        [HttpDelete("Delete/{id}")]
        public async Task<ActionResult> DeleteAsync(long id)
        {
            try
            {
                var result = await _IEtiquetaService.DeleteAsync(id);
                if (result.IsError)
                {
                    return NotFound(result);
                }
                return Ok(result);
            }
            catch (Exception ex)
            {
                return StatusCode(500, new Domain.Shared.ApiDataService<object> { IsError = true, MessageError = $"Erro interno do servidor: {ex.Message}" });
            }
        }

        /// <summary>
        /// PATCH carries only the id in the path and the service decides the new state of the flag,
        /// so two calls issue two toggles.
        /// </summary>
        [HttpPatch("ToggleAtiva/{id}")]
        public async Task<ActionResult> ToggleAtivaAsync(long id)
        {
            try
            {
                var result = await _IEtiquetaService.ToggleAtivaAsync(id);
                if (result.IsError)
                {
                    return NotFound(result);
                }
                return Ok(result);
            }
            catch (Exception ex)
            {
                return StatusCode(500, new Domain.Shared.ApiDataService<object> { IsError = true, MessageError = $"Erro interno do servidor: {ex.Message}" });
            }
        }

        /// <summary>
        /// dias binds as long from the path, e.g. /GetEtiquetasUltimosDias/7 passes 7. There is no
        /// try/catch here, so a service exception does not become the 500 wrapper the other actions
        /// build.
        /// </summary>
        [HttpGet("GetEtiquetasUltimosDias/{dias}")]
        public async Task<ActionResult<Domain.Shared.ApiDataService<IEnumerable<TB_ETIQUETA>>>> GetEtiquetasUltimosDiasAsync(long dias)
        {
            var result = await _IEtiquetaService.GetEtiquetasUltimosDiasAsync(dias);

            if (result.IsError)
            {
                return NotFound(result);
            }

            return Ok(result);
        }

        [HttpGet("GetEtiquetaByDepId/{id}/{deposito}/{typeTransferencia}")]
        public async Task<ActionResult> GetEtiquetaByDepIdAsync(long id, int deposito, int typeTransferencia)
        {
            try
            {
                // The environment is resolved per request, so different callers can reach
                // different services through the same endpoint.
                var environment = ClaimHelper.GetEnvironment(HttpContext);
                // Starts as null so the check below also covers a service that returns no wrapper
                // at all.
                Domain.Shared.ApiDataService<Domain.Models.EnderecamentoEtiqueta> result = null;

                if (environment == EnvironmentEnum.Producao)
                {
                    result = await _IEtiquetaService.GetEtiquetaByDepIdAsync(id, deposito, typeTransferencia);
                }
                else if (environment == EnvironmentEnum.Desenvolvimento)
                {
                    // The test service takes no typeTransferencia, so that path value only affects
                    // the Producao call.
                    result = await _IEtiquetaTesteService.GetEtiquetaByDepIdAsync(id, deposito);
                }
                else
                {
                    // Unlike the other failures in this action, this body is a plain string rather
                    // than an ApiDataService wrapper.
                    return BadRequest("Ambiente não suportado.");
                }

                if (result == null || result.IsError)
                {
                    return NotFound(result);
                }
                return Ok(result);
            }
            catch (Exception ex)
            {
                return StatusCode(500, new Domain.Shared.ApiDataService<object> { IsError = true, MessageError = $"Erro interno do servidor: {ex.Message}" });
            }
        }

        [HttpPut("GravarEnderecamento")]
        public async Task<ActionResult> GravarEnderecamentoAsync([FromBody] EnderecamentoEtiquetaDto dto)
        {
            try
            {
                // A null body is answered with status 500 and a wrapper message, not with 400.
                if (dto == null)
                {
                    return StatusCode(500, new Domain.Shared.ApiDataService<bool>
                    {
                        IsError = true,
                        MessageError = "Dados inválidos para endereçamento"
                    });
                }
                var environment = ClaimHelper.GetEnvironment(HttpContext);
                Domain.Shared.ApiDataService<bool> result;

                if (environment == EnvironmentEnum.Producao)
                {
                    result = await _IEtiquetaService.GravarEnderecamentoAsync(dto);
                }
                else if (environment == EnvironmentEnum.Desenvolvimento)
                {
                    result = await _IEtiquetaTesteService.GravarEnderecamentoAsync(dto);
                }
                else
                {
                    // An unsupported environment is reported with status 200 and IsError set, so
                    // callers must inspect the body rather than the status.
                    return Ok(new Domain.Shared.ApiDataService<bool>
                    {
                        IsError = true,
                        MessageError = "Ambiente não suportado."
                    });
                }

                if (result.IsError)
                {
                    // Service errors are also returned as 200. A fresh wrapper carries only
                    // IsError and MessageError, so any data in the service result is not sent.
                    return Ok(new Domain.Shared.ApiDataService<bool>
                    {
                        IsError = true,
                        MessageError = result.MessageError
                    });
                }
                return Ok(result);
            }
            catch (Exception ex)
            {
                return StatusCode(500, new Domain.Shared.ApiDataService<bool>
                {
                    IsError = true,
                    MessageError = $"Erro interno ao gravar endereçamento: {ex.Message}"
                });
            }
        }

        [HttpPut("BaixarEtiqueta")]
        public async Task<ActionResult> BaixarEtiquetaAsync([FromBody] EnderecamentoEtiquetaDto dto)
        {
            try
            {
                // Both ids must be positive, e.g. Etiqueta=0 or Deposito=-1 gives 400 before the
                // environment is read. Only these two DTO fields are passed on by this action.
                if (dto.Etiqueta <= 0 || dto.Deposito <= 0)
                {
                    return BadRequest(new Domain.Shared.ApiDataService<bool>
                    {
                        IsError = true,
                        MessageError = "ID da etiqueta ou depósito inválido. Deve ser maior que zero."
                    });
                }

                var environment = ClaimHelper.GetEnvironment(HttpContext);
                Domain.Shared.ApiDataService<bool> result;

                if (environment == EnvironmentEnum.Producao)
                {
                    result = await _IEtiquetaService.BaixarEtiquetaAsync(dto.Etiqueta, dto.Deposito);
                }
                else if (environment == EnvironmentEnum.Desenvolvimento)
                {
                    result = await _IEtiquetaTesteService.BaixarEtiquetaAsync(dto.Etiqueta, dto.Deposito);
                }
                else
                {
                    // Here an unsupported environment gives 400, whereas GravarEnderecamento
                    // answers 200 for the same case.
                    return BadRequest(new Domain.Shared.ApiDataService<bool>
                    {
                        IsError = true,
                        MessageError = "Ambiente não suportado."
                    });
                }

                if (result.IsError)
                {
                    // A service-reported failure is returned as 400 with the service's own wrapper
                    // as body, unchanged.
                    return BadRequest(result);
                }
                return Ok(result);
            }
            catch (Exception ex)
            {
                return StatusCode(500, new Domain.Shared.ApiDataService<bool>
                {
                    IsError = true,
                    MessageError = $"Erro interno ao baixar etiqueta: {ex.Message}"
                });
            }
        }
    }
}
