/*
 * Exposes create, read, update, delete and activation-toggle endpoints for portaria records under
 * api/PortariaRegistro, each requiring an authenticated user plus the AuthorizeLevel module named
 * on that action. Every action forwards to the injected IPortariaRegistroService and turns its
 * response into an HTTP status, while any exception becomes a 500 whose ApiDataService body
 * carries IsError and the exception message. The status rule differs between actions, so callers
 * cannot assume one mapping for all of them.
 */
using Domain.Entities;
using Domain.Shared;
using Microsoft.AspNetCore.Mvc;
using PRINOVEL.Interfaces;
using Microsoft.AspNetCore.Authorization;
using SeuNamespace;
using Domain.Enums;

namespace SeuNamespace.Controllers;

/// <summary>
/// Controller para gerenciamento de registros de Portaria
/// </summary>
[Route("api/[controller]")]
[ApiController]
[Authorize]
public class PortariaRegistroController : ControllerBase
{
    /// <summary>
    /// Assigned once in the constructor by dependency injection; every action depends on it.
    /// </summary>
    private readonly IPortariaRegistroService _portariaService;

    public PortariaRegistroController(IPortariaRegistroService portariaService)
    {
        _portariaService = portariaService;
    }

    /// <summary>
    /// The [controller] token resolves to PortariaRegistro, so this endpoint is
    /// api/PortariaRegistro/GetAll.
    /// </summary>
    [HttpGet("GetAll")]
    [AuthorizeLevel(Modulos.PortariaRegistroGetAll)]
    public async Task<ActionResult> GetAllAsync()
    {
        try
        {
            var response = await _portariaService.GetAllAsync();
            // An IsError response is returned as 400 with the same body, otherwise 200.
            return response.IsError ? BadRequest(response) : Ok(response);
        }
        catch (Exception e) { return StatusCode(500, new ApiDataService<object> { IsError = true, MessageError = $"Erro interno do servidor: {e.Message}" }); }
    }

    [HttpGet("GetAtivos")]
    [AuthorizeLevel(Modulos.PortariaRegistroGetAtivos)]
    public async Task<ActionResult> GetAtivosAsync()
    {
        try
        {
            var response = await _portariaService.GetAtivosAsync();
            return response.IsError ? BadRequest(response) : Ok(response);
        }
        catch (Exception e) { return StatusCode(500, new ApiDataService<object> { IsError = true, MessageError = $"Erro interno do servidor: {e.Message}" }); }
    }

    [HttpGet("GetById/{id}")]
    [AuthorizeLevel(Modulos.PortariaRegistroGetById)]
    public async Task<ActionResult> GetByIdAsync(int id)
    {
        try
        {
            var response = await _portariaService.GetByIdAsync(id);
            // Only a null response yields 404, here with an empty body; any non-null response is
            // returned as 200 whether or not it reports an error.
            return response == null ? NotFound(response) : Ok(response);
        }
        catch (Exception e) { return StatusCode(500, new ApiDataService<object> { IsError = true, MessageError = $"Erro interno do servidor: {e.Message}" }); }
    }

    [HttpGet("GetByMatricula/{matricula}")]
    [AuthorizeLevel(Modulos.PortariaRegistroGetByMatricula)]
    public async Task<ActionResult> GetByMatriculaAsync(string matricula)
    {
        try
        {
            var response = await _portariaService.GetByMatriculaAsync(matricula);
            // Same null-only rule as GetByIdAsync: the matricula string is passed through
            // unchanged and any non-null response becomes 200.
            return response == null ? NotFound(response) : Ok(response);
        }
        catch (Exception e) { return StatusCode(500, new ApiDataService<object> { IsError = true, MessageError = $"Erro interno do servidor: {e.Message}" }); }
    }

    [HttpPost("PostCreate")]
    [AuthorizeLevel(Modulos.PortariaRegistroCreate)]
    public async Task<ActionResult> PostCreateAsync([FromBody] PortariaRegistro data)
    {
        try
        {
            var response = await _portariaService.CreateAsync(data);
            // The body is bound from JSON by [FromBody]; service errors surface as 400 rather than
            // 404.
            return response.IsError ? BadRequest(response) : Ok(response);
        }
        catch (Exception e) { return StatusCode(500, new ApiDataService<object> { IsError = true, MessageError = $"Erro interno do servidor: {e.Message}" }); }
    }

    [HttpPut("PutUpdate")]
    [AuthorizeLevel(Modulos.PortariaRegistroUpdate)]
    public async Task<ActionResult> PutUpdateAsync([FromBody] PortariaRegistro data)
    {
        try
        {
            var response = await _portariaService.UpdateAsync(data);
            return response.IsError ? BadRequest(response) : Ok(response);
        }
        catch (Exception e) { return StatusCode(500, new ApiDataService<object> { IsError = true, MessageError = $"Erro interno do servidor: {e.Message}" }); }
    }

    [HttpDelete("Delete/{id}")]
    [AuthorizeLevel(Modulos.PortariaRegistroDelete)]
    public async Task<ActionResult> DeleteAsync(int id)
    {
        try
        {
            var response = await _portariaService.DeleteAsync(id);
            // Unlike the create and update actions, a service error here is mapped to 404 instead
            // of 400.
            return response.IsError ? NotFound(response) : Ok(response);
        }
        catch (Exception e) { return StatusCode(500, new ApiDataService<object> { IsError = true, MessageError = $"Erro interno do servidor: {e.Message}" }); }
    }

    [HttpPatch("ToggleAtivo/{id}")]
    [AuthorizeLevel(Modulos.PortariaRegistroToggleAtivo)]
    public async Task<ActionResult> ToggleAtivoAsync(int id)
    {
        try
        {
            var response = await _portariaService.ToggleAtivoAsync(id);
            // Data is a bool here: the result is 200 only when IsError is false and Data is true,
            // so id 7 answered with IsError false but Data false still yields 404.
            return response.IsError || !response.Data ? NotFound(response) : Ok(response);
        }
        catch (Exception e) { return StatusCode(500, new ApiDataService<object> { IsError = true, MessageError = $"Erro interno do servidor: {e.Message}" }); }
    }
}
