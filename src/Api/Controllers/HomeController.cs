/*
 * Answers GET on api/Home with a 200 OK carrying a fixed welcome string.
 */
using Microsoft.AspNetCore.Mvc;

namespace Api.Controllers;

[Route("api/[controller]")]
[ApiController]
public class HomeController : ControllerBase
{
    [HttpGet]
    public IActionResult Get()
    {
        return Ok("Bem-vindo à Home Controller!");
    }
}
