/*
 * Serves the version 2.0 sign-in endpoint, POST signin under the controller's versioned route,
 * open to anonymous callers. The body goes first through the injected UserLoginRequest validator,
 * and a failure answers 400 with a validation problem. Valid data goes to
 * IAccountService.LoginUserAsync: a null result becomes 401, and a TokenInfo pair is returned with
 * 200.
 */
using FluentValidation;
using FluentValidation.AspNetCore;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using TestAPI.Controllers.Models.Requests;
using TestAPI.Controllers.Models.Responses;
using TestAPI.Services.Interfaces;
using Asp.Versioning;

namespace TestAPI.Controllers.V2
{
    [ApiController]
    [Route("api/v{version:apiVersion}/[controller]")]
    [ApiVersion("2.0")]
    public class AccountController : ControllerBase
    {
        //Service for Account
        private readonly IAccountService _accountService;
        //Validator for User Login Request
        private readonly IValidator<UserLoginRequest> _validator;
        /// <summary>
        /// Constructor for AccountController
        /// </summary>
        /// <param name="accountService"></param>
        /// <param name="validator"></param>
        public AccountController(IAccountService accountService, IValidator<UserLoginRequest> validator)
        {
            _accountService = accountService;
            _validator = validator;
        }
        /// <summary>
        /// LoginUser Gets UserLoginRequest and checks if the inputs are valid, returns token.
        /// </summary>
        /// <param name="loginData"></param>
        /// <returns> <see cref="StatusCodes.Status200OK"/>, <see cref="StatusCodes.Status401Unauthorized"/> or <see cref="StatusCodes.Status500InternalServerError"/> </returns>
        [HttpPost("signin")]
        [AllowAnonymous]
        [ProducesResponseType(StatusCodes.Status200OK, Type = typeof(TokenInfo))]
        [ProducesResponseType(StatusCodes.Status401Unauthorized)]
        [ProducesResponseType(StatusCodes.Status500InternalServerError)]
        [Produces("application/json")]
        [MapToApiVersion("2.0")]
        public async Task<IActionResult> LoginUser([FromBody] UserLoginRequest loginData)
        {
            // Validating first keeps null or empty fields from ever reaching LoginUserAsync; the
            // errors are copied into ModelState for the problem-details body.
            FluentValidation.Results.ValidationResult result = _validator.Validate(loginData);
            if (!result.IsValid)
            {
                result.AddToModelState(ModelState);
                return ValidationProblem();
            }
            var response = await _accountService.LoginUserAsync(loginData);
            // The 401 carries no body, so the client is not told which credential failed.
            if (response == null) return Unauthorized();
            return Ok(response);
        }
    }
}
