/*
 * Returns the fixed string "0.0.0" as 200, with no authorization attribute on the class.
 */
using Microsoft.AspNetCore.Mvc;

namespace PRINOVEL.Controllers
{
    [Route("api/[controller]")]
    [ApiController]
    public class VersionController : ControllerBase
    {
        [HttpGet]
        public IActionResult GetVersion()
        {
            var versionInfo = "0.0.0";
            return Ok(versionInfo);
        }
    }
}
