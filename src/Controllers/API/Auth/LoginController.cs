/*
 * Exposes POST api/auth/login, which validates the body, passes it to the user service and maps
 * the service's result code to an HTTP response.
 */
using belmerel.DTOs.Request;
using belmerel.DTOs.Response;
using belmerel.Services.IServices;
using Microsoft.AspNetCore.Mvc;

namespace belmerel.Controllers.API.Auth
{
    [ApiController]
    [Route("api/auth")]
    public class LoginController(IUserService userService): ControllerBase
    {
    
        [HttpPost("login")]
        public async Task<ActionResult<ResultDto>> Login([FromBody] LoginDto request)
        {
            // Invalid input returns a 422-coded ResultDto built from ModelState, and the service
            // is not called.
            if (!ModelState.IsValid) return new ResultDto(HeadDto.Status422UnprocessableEntity, ModelState);

            var response = await userService.LoginAsync(request);

            // Only a 400 code in the response head becomes BadRequest; every other code, other
            // error codes included, is sent through Ok.
            return response.head.Code switch
            {
                HeadDto.Status400BadRequest => BadRequest(response),
                _ => Ok(response),
            };
        }
    
    }
}
