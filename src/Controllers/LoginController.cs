/*
 * Handles mobile and web sign-in and a menu lookup, all marked [AllowAnonymous] so they need no
 * authentication. Each sign-in action rejects a null body or a blank username or password itself,
 * and otherwise passes the object to ILoginService and returns its result as 200.
 */
using PRINOVEL.Interfaces;
using Domain.Models;
using Domain.Shared;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;

namespace PRINOVEL.Controllers
{
    [ApiController]
    [Route("api/[controller]")]
    public class LoginController : ControllerBase
    {
        private readonly ILoginService _loginService;

        public LoginController(ILoginService loginService)
        {
            _loginService = loginService;
        }

        [HttpPost]
        [AllowAnonymous]
        public async Task<ActionResult> PostAsync([FromBody] UserMobile obj)
        {
            if (obj == null || string.IsNullOrWhiteSpace(obj.Username) || string.IsNullOrWhiteSpace(obj.Password))
            {
                // Missing credentials get 404, not 400, with an ApiDataService error, and a
                // whitespace-only value such as "  " counts as missing.
                return NotFound(new ApiDataService<string> { IsError = true, MessageError = "Sua requisição contem campos nulos." });
            }
            var dtService = await _loginService.LoginPostAsync(obj);
            return Ok(dtService);
        }

        [HttpPost("PostWeb")]
        [AllowAnonymous]
        public async Task<ActionResult> PostWebAsync([FromBody] UserWeb obj)
        {
            if (obj == null || string.IsNullOrWhiteSpace(obj.Username) || string.IsNullOrWhiteSpace(obj.Password))
            {
                return NotFound(new ApiDataService<string> { IsError = true, MessageError = "Sua requisição contem campos nulos." });
            }
            // The call is bound at compile time to the service signature that accepts UserWeb.
            var dtService = await _loginService.LoginPostAsync(obj);
            return Ok(dtService);
        }

        /// <summary>
        /// With no route template, id comes from the query string, e.g. GetItemsMenuUsers?id=3, and
        /// binds to 0 if absent.
        /// </summary>
        [HttpGet("GetItemsMenuUsers")]
        [AllowAnonymous]
        public async Task<ActionResult> GetItemsMenuUsersAsync(int id)
        {
            var dtService = await _loginService.GetItemsMenuUsersAsync(id);
            return Ok(dtService);
        }
    }
}
