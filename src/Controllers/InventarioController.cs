/*
 * Exposes inventory-count endpoints under api/Inventario that forward to IInventarioService. Every
 * action returns 200 with the service result, so success or failure is read from the body.
 * Class-level [Authorize] requires an authenticated caller, and no action catches exceptions.
 */
using PRINOVEL.Interfaces;
using Domain.DTOs;
using Domain.Models;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Server.IIS.Core;
using System.Text.Json;

namespace PRINOVEL.Controllers
{
    [Route("api/[controller]")]
    [ApiController]
    [Authorize]
    public class InventarioController : ControllerBase
    {
        private readonly IInventarioService _iService;

        public InventarioController(IInventarioService iService)
        {
            _iService = iService;
        }

        [HttpGet("GetRef")]
        public async Task<ActionResult> GetRefAsync()
        {
            var dtService = await _iService.GetRefAsync();
            return Ok(dtService);
        }

        /// <summary>
        /// The five values come from the query string as Item1 to Item5, and a missing int binds to
        /// 0 with no model error, e.g. ?Item2=a&amp;Item3=b&amp;Item4=c gives Item1 0 and Item5 0.
        /// </summary>
        [HttpGet("GetStartContagem")]
        public async Task<ActionResult> GetStartContagemAsync(
            [FromQuery] int Item1,
            [FromQuery] string Item2,
            [FromQuery] string Item3,
            [FromQuery] string Item4,
            [FromQuery] int Item5
        )
        {
            var dtService = await _iService.GetStartContagemAsync(Item1, Item2, Item3, Item4, Item5);
            return Ok(dtService);
        }

        [HttpPost("PostAllContagemUser")]
        public async Task<ActionResult> PostAllContagemUserAsync([FromBody] InventarioGetListDto data)
        {
            // The POST body DTO is passed to GetAllContagemUserAsync, which returns a result to
            // read.
            var dtService = await _iService.GetAllContagemUserAsync(data);
            return Ok(dtService);
        }

        [HttpPost("PostInventario")]
        public async Task<ActionResult> PostInventarioAsync([FromBody] InventarioDto data)
        {
            var dtService = await _iService.PostInventarioAsync(data);
            return Ok(dtService);
        }

        /// <summary>
        /// This DELETE takes its InventarioDto from the request body, so clients must send a JSON
        /// body with this verb.
        /// </summary>
        [HttpDelete("DeleteInventario")]
        public async Task<ActionResult> DeleteInventarioAsync([FromBody] InventarioDto data)
        {
            var result = JsonSerializer.Serialize(data);

            var dtService = await _iService.DeleteInventarioAsync(data);
            return Ok(dtService);
        }
    }
}
