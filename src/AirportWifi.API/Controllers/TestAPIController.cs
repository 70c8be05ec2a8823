/*
 * Answers GET api/TestAPI with a 200 response whose body is the string "ok", and carries no
 * authorization attribute.
 */
using Microsoft.AspNetCore.Mvc;

namespace AirportWifi.API.Controllers
{
    [Route("api/[controller]")]
    [ApiController]
    public class TestAPIController : ControllerBase
    {
        public TestAPIController() { }


        [HttpGet]
        public async Task<ActionResult<string>> GetTest()
        {
            return Ok("ok");
           
        }
    }
}
