/*
 * Versioned user endpoints that map by hand between request or response models and the database
 * User entity, with IUserService doing all storage. Listing needs the Admin role. The id-based
 * actions also pass through AsyncUserFilter, so a non-admin can only reach the id in its own Sid
 * claim. Create and update run the injected UserRequest validator first and answer invalid input
 * with a 400 validation problem. Version 1.0 and 2.0 get separate create and update actions on
 * shared routes, chosen by MapToApiVersion.
 */
using FluentValidation;
using FluentValidation.AspNetCore;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using System.Security.Claims;
using TestAPI.Controllers.Models;
using TestAPI.Controllers.Models.Requests;
using TestAPI.Controllers.Models.Responses;
using TestAPI.Domain.Enums;
using TestAPI.Domain.Models.Database;
using TestAPI.Services.Interfaces;
using Asp.Versioning;
using Microsoft.AspNetCore.Http.HttpResults;
using Swashbuckle.AspNetCore.Filters;
using TestAPI.Controllers.Filters;

namespace TestAPI.Controllers
{
    /// <summary>
    /// Both API versions are declared on the class. Actions without MapToApiVersion (GetUsers,
    /// GetUserById, DeleteUser) therefore answer under either version, and [controller] fills the
    /// last path segment with "Users".
    /// </summary>
    [ApiController]
    [Route("api/v{version:apiVersion}/[controller]")]
    [ApiVersion("1.0")]
    [ApiVersion("2.0")]
    public class UsersController : ControllerBase
    {
        //Service for User
        private readonly IUserService _userService;
        //Validator for UserRequest
        private readonly IValidator<UserRequest> _validator;


        /// <summary>
        /// Constructor of UsersController
        /// </summary>
        /// <param name="userService"></param>
        /// <param name="validator"></param>
        public UsersController(IUserService userService, IValidator<UserRequest> validator)
        {
            _userService = userService;
            _validator = validator;
        }
        /// <summary>
        /// GetUsers Returns all of the Users
        /// </summary>
        /// <returns> List of User Response or <see cref="StatusCodes.Status500InternalServerError"/> </returns>
        [HttpGet]
        [Authorize(Roles = "Admin")]
        [ProducesResponseType(StatusCodes.Status200OK, Type = typeof(IEnumerable<UserResponse>))]
        [ProducesResponseType(StatusCodes.Status500InternalServerError)]
        [Produces("application/json")]
        public async Task<IActionResult> GetUsers()
        {
            // Select builds a lazy sequence, so the mapping runs when Ok's result is serialized,
            // not here. A user without a stored address still gets an Address object with four
            // null fields, because every field reads through user.Address?.
            IEnumerable<User> users = await _userService.GetAllAsync();
            var userResults = users.Select(user => new UserResponse
            {
                Id = user.Id,
                Name = user.Name,
                Surname = user.Surname,
                UserName = user.UserName,
                Email = user.Email,
                Address = new Models.Address
                {
                    City = user.Address?.City,
                    Street = user.Address?.Street,
                    HouseNumber = user.Address?.HouseNumber,
                    Postalcode = user.Address?.Postalcode
                }
            });
            return Ok(userResults);
        }
        /// <summary>
        /// GetUserById returns the USER with the  ID  or nothing
        /// </summary>
        /// <param name="id"></param>
        /// <returns> UserResponse or <see cref="StatusCodes.Status404NotFound"/> or <see cref="StatusCodes.Status500InternalServerError"/></returns>
        [HttpGet("{id}")]
        [ServiceFilter(typeof(AsyncUserFilter))]
        [ProducesResponseType(StatusCodes.Status200OK, Type = typeof(UserResponse))]
        [ProducesResponseType(StatusCodes.Status404NotFound)]
        [ProducesResponseType(StatusCodes.Status500InternalServerError)]
        [Produces("application/json")]
        [Authorize(Roles = "Admin, User")]

        public async Task<IActionResult> GetUserById(int id)
        {
            // Null from the service becomes 404. AsyncUserFilter has already returned Forbid to a
            // non-admin asking for another id, so such a caller never learns whether that id
            // exists.
            User? user = await _userService.GetAsync(id);
            if (user is not null) return Ok(new UserResponse
            {
                Id = user.Id,
                Name = user.Name,
                Surname = user.Surname,
                UserName = user.UserName,
                Email = user.Email,
                Address = new Models.Address
                {
                    City = user.Address?.City,
                    Street = user.Address?.Street,
                    HouseNumber = user.Address?.HouseNumber,
                    Postalcode = user.Address?.Postalcode
                }
            });
            else return NotFound();
        }
        /// <summary>
        /// AddUser adds a new User with given info
        /// </summary>
        /// <param name="userRequest"></param>
        /// <returns> <see cref="StatusCodes.Status201Created"/> or <see cref="StatusCodes.Status400BadRequest"/> or <see cref="StatusCodes.Status500InternalServerError"/></returns>

        [HttpPost]
        [AllowAnonymous]
        [ProducesResponseType(StatusCodes.Status201Created)]
        [ProducesResponseType(StatusCodes.Status400BadRequest)]
        [ProducesResponseType(StatusCodes.Status500InternalServerError)]
        [Produces("application/json")]
        [MapToApiVersion("1.0")]
        public async Task<IActionResult> AddUser([FromBody] UserRequest userRequest)
        {
            // Validation is called by hand. On failure, AddToModelState copies each error into
            // ModelState, so ValidationProblem() answers 400 with a problem-details body listing
            // the failing fields.
            FluentValidation.Results.ValidationResult result = _validator.Validate(userRequest);
            if (!result.IsValid)
            {
                result.AddToModelState(ModelState);
                return ValidationProblem();
            }

            // The entity always receives an Address instance; when the request omits it, all four
            // fields are null.
            var user = new User
            {
                UserName = userRequest.UserName,
                Password = userRequest.Password,
                Email = userRequest.Email,
                Name = userRequest.Name,
                Surname = userRequest.Surname,
                Address = new Domain.Models.Database.Address
                {
                    City = userRequest.Address?.City,
                    Street = userRequest.Address?.Street,
                    HouseNumber = userRequest.Address?.HouseNumber,
                    Postalcode = userRequest.Address?.Postalcode
                },
            };
            // The id returned by AddAsync is wrapped in an anonymous object, so the 201 body is a
            // JSON object holding the id rather than a bare number.
            var id = new { Id = await _userService.AddAsync(user) };

            // CreatedAtAction names GetUserById and passes the route value id, so a new id of 42
            // yields a Location header for GetUserById with id 42. The route name is a string and
            // must be kept in step if that action is renamed.
            return CreatedAtAction("GetUserById", new { id = id.Id }, id);
        }
        /// <summary>
        /// Version 2.0 handler for the same POST route, with the same validation, mapping and 201
        /// response as AddUser; a change to one needs the same change in the other.
        /// </summary>
        [HttpPost]
        [AllowAnonymous]
        [ProducesResponseType(StatusCodes.Status201Created)]
        [ProducesResponseType(StatusCodes.Status400BadRequest)]
        [ProducesResponseType(StatusCodes.Status500InternalServerError)]
        [Produces("application/json")]
        [MapToApiVersion("2.0")]
        public async Task<IActionResult> AddUserV2([FromBody] UserRequest userRequest)
        {
            FluentValidation.Results.ValidationResult result = _validator.Validate(userRequest);
            if (!result.IsValid)
            {
                result.AddToModelState(ModelState);
                return ValidationProblem();
            }

            var user = new User
            {
                UserName = userRequest.UserName,
                Password = userRequest.Password,
                Email = userRequest.Email,
                Name = userRequest.Name,
                Surname = userRequest.Surname,
                Address = new Domain.Models.Database.Address
                {
                    City = userRequest.Address?.City,
                    Street = userRequest.Address?.Street,
                    HouseNumber = userRequest.Address?.HouseNumber,
                    Postalcode = userRequest.Address?.Postalcode
                },
            };
            var id = new { Id = await _userService.AddAsync(user) };

            return CreatedAtAction("GetUserById", new { id = id.Id }, id);
        }
        /// <summary>
        /// UpdateUser Updates given USER with given ID
        /// </summary>
        /// <param name="id"></param>
        /// <param name="userRequest"></param>
        /// <returns> <see cref="StatusCodes.Status200OK"/> or <see cref="StatusCodes.Status400BadRequest"/> or <see cref="StatusCodes.Status404NotFound"/> or <see cref="StatusCodes.Status500InternalServerError"/> </returns>
        [HttpPut("{id}")]
        [ServiceFilter(typeof(AsyncUserFilter))]

        [ProducesResponseType(StatusCodes.Status200OK)]
        [ProducesResponseType(StatusCodes.Status400BadRequest)]
        [ProducesResponseType(StatusCodes.Status404NotFound)]
        [ProducesResponseType(StatusCodes.Status500InternalServerError)]
        [Produces("application/json")]
        [Authorize(Roles = "Admin, User")]
        [MapToApiVersion("1.0")]
        public async Task<IActionResult> UpdateUser(int id, [FromBody] UserRequest userRequest)
        {
            // Validation runs before the entity is built, so an invalid body never reaches
            // UpdateAsync.
            FluentValidation.Results.ValidationResult result = _validator.Validate(userRequest);
            if (!result.IsValid)
            {
                result.AddToModelState(ModelState);
                return ValidationProblem();
            }
            // The whole request is mapped, so optional fields left out of the body reach
            // UpdateAsync as null rather than keeping their stored values.
            var user = new User
            {
                UserName = userRequest.UserName,
                Password = userRequest.Password,
                Email = userRequest.Email,
                Name = userRequest.Name,
                Surname = userRequest.Surname,
                Address = new Domain.Models.Database.Address
                {
                    City = userRequest.Address?.City,
                    Street = userRequest.Address?.Street,
                    HouseNumber = userRequest.Address?.HouseNumber,
                    Postalcode = userRequest.Address?.Postalcode
                },
            };

            // False from UpdateAsync is answered with 404, true with an empty 200.
            var updated = await _userService.UpdateAsync(id, user);
            if (!updated) return NotFound();
            else return Ok();
        }
        /// <summary>
        /// Synchronous version 2.0 handler on the same PUT route, under the same filter and roles;
        /// an invalid body gets the same 400 validation problem as in version 1.0.
        /// </summary>
        [HttpPut("{id}")]
        [ServiceFilter(typeof(AsyncUserFilter))]

        [ProducesResponseType(StatusCodes.Status200OK)]
        [ProducesResponseType(StatusCodes.Status400BadRequest)]
        [ProducesResponseType(StatusCodes.Status404NotFound)]
        [ProducesResponseType(StatusCodes.Status500InternalServerError)]
        [Produces("application/json")]
        [Authorize(Roles = "Admin, User")]
        [MapToApiVersion("2.0")]
        public IActionResult UpdateUserV2(int id, [FromBody] UserRequest userRequest)
        {
            FluentValidation.Results.ValidationResult result = _validator.Validate(userRequest);
            if (!result.IsValid)
            {
                result.AddToModelState(ModelState);
                return ValidationProblem();
            }
            return Ok();
        }
        /// <summary>
        /// DeleteUser Deletes the user with the given ID
        /// </summary>
        /// <param name="id"></param>
        /// <returns> <see cref="StatusCodes.Status200OK"/> or <see cref="StatusCodes.Status404NotFound"/> or <see cref="StatusCodes.Status500InternalServerError"/> </returns>
        [HttpDelete("{id}")]
        [ServiceFilter(typeof(AsyncUserFilter))]
        [ProducesResponseType(StatusCodes.Status200OK)]
        [ProducesResponseType(StatusCodes.Status404NotFound)]
        [ProducesResponseType(StatusCodes.Status500InternalServerError)]
        [Produces("application/json")]
        [Authorize(Roles = "Admin, User")]
        public async Task<IActionResult> DeleteUser(int id)
        {
            // False from RemoveAsync is answered with 404, true with an empty 200. Non-admins
            // reach this line only for their own id, because of AsyncUserFilter.
            var result = await _userService.RemoveAsync(id);
            if (!result) return NotFound();
            else return Ok();
        }
    }
}
