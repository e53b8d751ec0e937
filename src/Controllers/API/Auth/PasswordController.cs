/*
 * Handles password recovery under api/auth. A GET starts the forgot-password flow for the email in
 * the route, and a POST resets the password from the posted body. Both actions pass straight to
 * the user service and return its result through this.JsonResult.
 */
using belmerel.DTOs.Request;
using belmerel.DTOs.Response;
using belmerel.Services.IServices;
using Microsoft.AspNetCore.Mvc;

namespace belmerel.Controllers.API.Auth
{
    [ApiController]
    [Route("api/auth")]
    public class PasswordController(IUserService userService) : ControllerBase
    {
        /// <summary>
        /// The email comes from the route and is not validated here before it reaches the service.
        /// </summary>
        [HttpGet("forgot-password/{email}")]
        public async Task<ActionResult<ResultDto>> ForgotPassword([FromRoute] string email)
        {
            var response = await userService.ForgotPasswordAsync(email);

            // Both arms call this.JsonResult, so this switch does not change what is returned.
            return response.head.Code switch
            {
                HeadDto.Status400BadRequest => this.JsonResult(response),
                _ => this.JsonResult(response)
            };
        }

        /// <summary>
        /// No ModelState check runs before this service call.
        /// </summary>
        [HttpPost("reset-password")]
        public async Task<ActionResult<ResultDto>> ResetPassword([FromBody] ResetPasswordDto request)
        {
            var response = await userService.ResetPasswordAsync(request);

            return response.head.Code switch
            {
                HeadDto.Status400BadRequest => this.JsonResult(response),
                _ => this.JsonResult(response)
            };
        }
    }
}
