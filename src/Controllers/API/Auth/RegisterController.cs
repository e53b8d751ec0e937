/*
 * Handles account creation under api/auth. A POST registers from the body together with the
 * caller's IP, and a GET for an email runs the service's registration step. Both actions map a 400
 * code in the result head to BadRequest and any other code to Ok.
 */
using belmerel.DTOs.Request;
using belmerel.DTOs.Response;
using belmerel.Services.IServices;
using Microsoft.AspNetCore.Mvc;

namespace belmerel.Controllers.API.Auth
{
    [ApiController]
    [Route("api/auth")]
    public class RegisterController(IUserService userService) : ControllerBase
    {
        
        [HttpPost("register")]
        public async Task<ActionResult<ResultDto>> Register([FromBody] RegisterDto request)
        {
            // An invalid body gets a 422-coded ResultDto, and the service is not called.
            if (!ModelState.IsValid) return new ResultDto(HeadDto.Status422UnprocessableEntity, ModelState);

            // RequestIp supplies the client address, which the service receives along with the
            // registration data.
            var response = await userService.RegisterAsync(request, this.RequestIp());

            return response.head.Code switch
            {
                HeadDto.Status400BadRequest => BadRequest(response),
                _ => Ok(response),
            };
        }

        /// <summary>
        /// Takes the email from the route and applies no model validation before calling the
        /// service.
        /// </summary>
        [HttpGet("registration/{email}")]
        public async Task<ActionResult<ResultDto>> Registration([FromRoute] string email)
        {
            var response = await userService.RegistrationAsync(email);

            return response.head.Code switch
            {
                HeadDto.Status400BadRequest => BadRequest(response),
                _ => Ok(response),
            };
        }
    }
}
