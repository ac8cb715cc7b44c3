/*
 * Exchanges token data for a new token through the token service; the endpoint allows anonymous
 * callers and answers 401 when the service returns null.
 */
using Asp.Versioning;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using TestAPI.Controllers.Models.Responses;
using TestAPI.Services.Interfaces;

namespace TestAPI.Controllers
{
    [ApiController]
    [Route("api/v{version:apiVersion}/[controller]")]
    [ApiVersion("1.0")]
    [ApiVersion("2.0")]
    public class TokenController : ControllerBase
    {
        private readonly ITokenService _tokenService;

        public TokenController(ITokenService tokenService)
        {
            _tokenService = tokenService;
        }

        [HttpPost("refresh")]
        [AllowAnonymous]
        [ProducesResponseType(StatusCodes.Status200OK, Type = typeof(TokenInfo))]
        [ProducesResponseType(StatusCodes.Status401Unauthorized)]
        [ProducesResponseType(StatusCodes.Status500InternalServerError)]
        [Produces("application/json")]
        public async Task<IActionResult> RefreshBearer([FromBody] TokenInfo tokenData)
        {
            // Any null result, for any reason inside the service, becomes 401; otherwise the new
            // TokenInfo is returned with 200.
            return await _tokenService.RefreshBearerTokenAsync(tokenData) is not { } newToken ? Unauthorized() : Ok(newToken);
        }
    }
}
