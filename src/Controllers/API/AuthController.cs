/*
 * Groups token and verification endpoints under api/auth. Code verification and resending go to
 * the user service, as does email verification, which takes a token from the route. Access-token
 * checks and refreshes go to the token service, which reads what it needs from HttpContext.
 * User-service results map a 400 head code to BadRequest and other codes to Ok, while the token
 * endpoints return every result through this.JsonResult.
 */
using belmerel.DTOs.Request;
using belmerel.DTOs.Response;
using belmerel.Services.IServices;
using Microsoft.AspNetCore.Mvc;

namespace belmerel.Controllers.API
{
    [ApiController]
    [Route("api/[controller]")]
    public class AuthController(
        IUserService userService,
        ITokenService tokenService) : ControllerBase
    {
        /// <summary>
        /// Verifies a code for a user id and passes the caller's IP along with it.
        /// </summary>
        [HttpPost("verification")]
        public async Task<ActionResult<ResultDto>> Verification(
            [FromBody] VerificationNumberDto request)
        {
            // A body that fails validation returns a 422-coded ResultDto before the service runs.
            if (!ModelState.IsValid) return new ResultDto(HeadDto.Status422UnprocessableEntity, ModelState);

            var response = await userService.VerificationAsync(
                request.UserId,
                request.Code,
                this.RequestIp());

            return response.head.Code switch
            {
                HeadDto.Status400BadRequest => BadRequest(response),
                _ => Ok(response),
            };
        }

        /// <summary>
        /// Asks the user service to issue a new verification code for the posted user id.
        /// </summary>
        [HttpPost("resend-verify")]
        public async Task<ActionResult<ResultDto>> ResendVerify(
            [FromBody] ResendVerifyNumberDto request)
        {
            if (!ModelState.IsValid) return new ResultDto(HeadDto.Status422UnprocessableEntity, ModelState);

            var response = await userService.ResendVerifyAsync(request.UserId);

            return response.head.Code switch
            {
                HeadDto.Status400BadRequest => BadRequest(response),
                _ => Ok(response),
            };
        }

        /// <summary>
        /// Synchronous, because the token service reads the token from the request context itself.
        /// </summary>
        [HttpGet("verify-token")]
        public ActionResult<ResultDto> VerifyAccessToken()
        {
            var response = tokenService.VerifyAccessToken(HttpContext);

            return response.head.Code switch
            {
                HeadDto.Status400BadRequest => this.JsonResult(response),
                _ => this.JsonResult(response)
            };
        }

        /// <summary>
        /// Takes no body; the token service gets everything it needs from the current HttpContext.
        /// </summary>
        [HttpGet("refresh-token")]
        public async Task<ActionResult<ResultDto>> RefreshToken()
        {
            var response = await tokenService.TokenRefreshAsync(HttpContext);
            return response.head.Code switch
            {
                HeadDto.Status400BadRequest => this.JsonResult(response),
                _ => this.JsonResult(response)
            };
        }

        /// <summary>
        /// The token arrives as a single route segment, so it must be URL-safe to reach this action
        /// intact.
        /// </summary>
        [HttpGet("verify-email/{token}")]
        public async Task<ActionResult<ResultDto>> VerifyEmail([FromRoute] string token)
        {
            var response = await userService.VerifyEmailAsync(token);
            return response.head.Code switch
            {
                HeadDto.Status400BadRequest => BadRequest(response),
                _ => Ok(response),
            };
        }
    }
}
