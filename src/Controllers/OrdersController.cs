/*
 * Serves the order endpoints for one user, reached under the users route, with each read and write
 * first looking up the user through the user service and answering 400 when none is found. Order
 * data flows from the order service into response models on reads, and from request models into
 * domain Order objects on writes. Version 1.0 and 2.0 have separate get and add actions, while
 * update and delete serve both versions. Read actions compare the newest order's creation time
 * against a shared 30-second window and may then answer at random.
 */
using Asp.Versioning;
using FluentValidation;
using FluentValidation.AspNetCore;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using TestAPI.Controllers.Filters;
using TestAPI.Controllers.Models.Requests;
using TestAPI.Controllers.Models.Responses;
using TestAPI.Domain.Models.Database;
using TestAPI.Services.Interfaces;

namespace TestAPI.Controllers
{
    /// <summary>
    /// The [controller] token expands to Orders, so every path here takes the form
    /// api/v{version}/users/{userId}/Orders; the AsyncUserOrdersFilter service filter is resolved
    /// from dependency injection, so it must be registered there.
    /// </summary>
    [ApiController]
    [Route("api/v{version:apiVersion}/users")]
    [ApiVersion("1.0")]
    [ApiVersion("2.0")]
    [Authorize(Roles = "Admin, User")]
    [ServiceFilter(typeof(AsyncUserOrdersFilter))]
    public class OrdersController : ControllerBase
    {
        private readonly IOrderService _orderService;
        private readonly IUserService _userService;
        private readonly IValidator<OrderRequest> _validator;
        /// <summary>
        /// Length, in seconds, of the window after an order's creation time during which the read
        /// actions may answer at random.
        /// </summary>
        private const int Seconds = 30;

        public OrdersController(
            IOrderService orderService,
            IUserService userService,
            IValidator<OrderRequest> validator)
        {
            _orderService = orderService;
            _userService = userService;
            _validator = validator;
        }

        [HttpGet("{userId}/[controller]")]
        [MapToApiVersion("1.0")]
        [ProducesResponseType(StatusCodes.Status200OK, Type = typeof(IEnumerable<OrderResponse>))]
        [ProducesResponseType(StatusCodes.Status500InternalServerError)]
        [Produces("application/json")]
        public async Task<IActionResult> GetOrders(int userId)
        {
            // The `is not { }` pattern is true only for null, so an unknown user gives 400 rather
            // than 404, before any order lookup.
            if (await _userService.GetAsync(userId) is not { })
            {
                return BadRequest();
            }

            // Only indexes 0 to 3 are read below, and three of those four entries are true.
            bool[] response = { true, true, true, false, false };

            var orders = await _orderService.GetAllAsync(userId);

            // Select is deferred, so Any, LastOrDefault, ToList and the final Ok each enumerate
            // the orders again and build fresh OrderResponse objects.
            var orderResponses = orders.Select(order => new OrderResponse
            {
                Id = order.Id,
                CreationDate = order.CreationDate,
                OrderProducts = order.OrderProducts.Select(x => new Models.Responses.OrderProduct
                {
                    Quantity = x.Quantity,
                    Product = new Models.Responses.Product
                    {
                        Name = x.Product.Name,
                        Description = x.Product.Description,
                        Price = x.Product.Price
                    }
                }).ToList()
            });

            if (orderResponses.Any())
            {
                // The latest order is whatever the service yields last, so this depends on the
                // order of the service's sequence.
                var latestOrder = orderResponses.LastOrDefault();

                // For example, an order created at 12:00:00 and read at 12:00:20 gives 12:00:30,
                // which is later than now, so the random branch is entered.
                if (latestOrder != null && latestOrder.CreationDate.AddSeconds(Seconds) > DateTime.Now)
                {
                    var random = new Random();

                    // Next(0, 4) returns 0 to 3, so the newest order is left out of the result
                    // three times in four.
                    if (response[random.Next(0, 4)])
                    {
                        var visibleOrders = orderResponses.ToList();
                        // Matching on Id is needed because re-enumeration built new objects, so
                        // latestOrder is not the same instance as the list entry.
                        visibleOrders.RemoveAll(x => x.Id == latestOrder.Id);
                        return Ok(visibleOrders);
                    }
                }
            }

            return Ok(orderResponses);
        }

        [HttpGet("{userId}/[controller]")]
        [MapToApiVersion("2.0")]
        [ProducesResponseType(StatusCodes.Status200OK, Type = typeof(IEnumerable<OrderResponse>))]
        [ProducesResponseType(StatusCodes.Status500InternalServerError)]
        [Produces("application/json")]
        public async Task<IActionResult> GetOrdersV2(int userId)
        {
            if (await _userService.GetAsync(userId) is not { })
            {
                return BadRequest();
            }

            bool[] response = { true, true, true, false, false };

            var orders = await _orderService.GetAllAsync(userId);

            // Every projected order gets the fixed 1991 date, so the 30-second check below never
            // holds and this action always returns the full list.
            var orderResponses = orders.Select(order => new OrderResponse
            {
                Id = order.Id,
                CreationDate = new DateTime(1991, 12, 12),
                OrderProducts = order.OrderProducts.Select(x => new Models.Responses.OrderProduct
                {
                    Quantity = x.Quantity,
                    Product = new Models.Responses.Product
                    {
                        Name = x.Product.Description ?? "Empty",
                        Description = x.Product.Name,
                        Price = 0.0
                    }
                }).ToList()
            });

            if (orderResponses.Any())
            {
                var latestOrder = orderResponses.LastOrDefault();

                if (latestOrder != null && latestOrder.CreationDate.AddSeconds(Seconds) > DateTime.Now)
                {
                    var random = new Random();

                    if (response[random.Next(0, 4)])
                    {
                        var visibleOrders = orderResponses.ToList();
                        visibleOrders.RemoveAll(x => x.Id == latestOrder.Id);
                        return Ok(visibleOrders);
                    }
                }
            }

            return Ok(orderResponses);
        }

        [HttpGet("{userId}/[controller]/{id}")]
        [MapToApiVersion("1.0")]
        [ProducesResponseType(StatusCodes.Status200OK, Type = typeof(OrderResponse))]
        [ProducesResponseType(StatusCodes.Status404NotFound)]
        [ProducesResponseType(StatusCodes.Status500InternalServerError)]
        [Produces("application/json")]
        public async Task<IActionResult> GetOrderById(int userId, int id)
        {
            if (await _userService.GetAsync(userId) is not { })
            {
                return BadRequest();
            }

            bool[] response = { true, true, false, false, false, false, false };

            // Absence is reported as 404 here, unlike the 400 for a missing user.
            if (await _orderService.GetAsync(userId, id) is not { } model)
            {
                return NotFound();
            }

            var orderResponse = new OrderResponse
            {
                Id = model.Id,
                CreationDate = model.CreationDate,
                OrderProducts = model.OrderProducts.Select(x => new Models.Responses.OrderProduct
                {
                    Quantity = x.Quantity,
                    Product = new Models.Responses.Product
                    {
                        Name = x.Product.Name,
                        Description = x.Product.Description,
                        Price = x.Product.Price
                    }
                }).ToList()
            };

            // Only an order created less than 30 seconds ago takes the random path; older orders
            // always return 200.
            if (orderResponse.CreationDate.AddSeconds(Seconds) > DateTime.Now)
            {
                var random = new Random();
                // Next(0, 6) returns 0 to 5 and only indexes 0 and 1 are true, so a fresh order is
                // returned one time in three and 404 is returned otherwise.
                return !response[random.Next(0, 6)] ? NotFound() : Ok(orderResponse);
            }

            return Ok(orderResponse);
        }

        [HttpGet("{userId}/[controller]/{id}")]
        [MapToApiVersion("2.0")]
        [ProducesResponseType(StatusCodes.Status200OK, Type = typeof(OrderResponse))]
        [ProducesResponseType(StatusCodes.Status404NotFound)]
        [ProducesResponseType(StatusCodes.Status500InternalServerError)]
        [Produces("application/json")]
        public IActionResult GetOrderByIdV2(int userId, int id)
        {
            return NotFound();
        }

        [HttpPost("{userId}/[controller]")]
        [MapToApiVersion("1.0")]
        [ProducesResponseType(StatusCodes.Status201Created)]
        [ProducesResponseType(StatusCodes.Status400BadRequest)]
        [ProducesResponseType(StatusCodes.Status500InternalServerError)]
        [Produces("application/json")]
        public async Task<IActionResult> AddOrder(int userId, [FromBody] OrderRequest orderRequest)
        {
            if (await _userService.GetAsync(userId) is not { })
            {
                return BadRequest();
            }

            // The FluentValidation validator runs by hand, after the user check, so an unknown
            // user gets 400 even when the body is also invalid.
            var validationResult = _validator.Validate(orderRequest);

            if (!validationResult.IsValid)
            {
                // Errors are copied into ModelState so that ValidationProblem returns them as a
                // 400 problem-details body.
                validationResult.AddToModelState(ModelState);
                return ValidationProblem();
            }

            // Only the user id and the product id and quantity pairs come from input; the service
            // decides everything else, including the id it returns.
            var order = new Order
            {
                UserId = userId,
                OrderProducts = orderRequest.OrderProducts.Select(x => new Domain.Models.Database.OrderProduct
                {
                    ProductId = x.ProductId,
                    Quantity = x.Quantity
                }).ToList()
            };

            var id = await _orderService.AddAsync(order);

            var response = new
            {
                Id = id
            };

            // The route values userId and Id fill the Location header for GetOrderById, with route
            // values matched without regard to case, and the body carries the new id.
            return CreatedAtAction(nameof(GetOrderById), new { userId, response.Id }, response);
        }

        [HttpPost("{userId}/[controller]")]
        [MapToApiVersion("2.0")]
        [ProducesResponseType(StatusCodes.Status201Created)]
        [ProducesResponseType(StatusCodes.Status400BadRequest)]
        [ProducesResponseType(StatusCodes.Status500InternalServerError)]
        [Produces("application/json")]
        public async Task<IActionResult> AddOrderV2(int userId, [FromBody] OrderRequest orderRequest)
        {
            // The domain order is built straight from the body without the user lookup or
            // validator call that AddOrder performs.
            var order = new Order
            {
                UserId = userId,
                OrderProducts = orderRequest.OrderProducts.Select(x => new Domain.Models.Database.OrderProduct
                {
                    ProductId = x.ProductId,
                    Quantity = x.Quantity
                }).ToList()
            };

            var id = await _orderService.AddAsync(order);

            var response = new
            {
                Id = id
            };

            return CreatedAtAction(nameof(GetOrderById), new { userId, response.Id }, response);
        }

        /// <summary>
        /// With no MapToApiVersion attribute, this action serves both declared versions, as
        /// DeleteOrder does.
        /// </summary>
        [HttpPut("{userId}/[controller]/{id}")]
        [ProducesResponseType(StatusCodes.Status200OK)]
        [ProducesResponseType(StatusCodes.Status400BadRequest)]
        [ProducesResponseType(StatusCodes.Status404NotFound)]
        [ProducesResponseType(StatusCodes.Status500InternalServerError)]
        [Produces("application/json")]
        public async Task<IActionResult> UpdateOrder(int userId, int id, [FromBody] OrderRequest orderRequest)
        {
            if (await _userService.GetAsync(userId) is not { })
            {
                return BadRequest();
            }

            var validationResult = _validator.Validate(orderRequest);

            if (!validationResult.IsValid)
            {
                validationResult.AddToModelState(ModelState);
                return ValidationProblem();
            }

            var order = new Order
            {
                UserId = userId,
                OrderProducts = orderRequest.OrderProducts.Select(x => new Domain.Models.Database.OrderProduct
                {
                    ProductId = x.ProductId,
                    Quantity = x.Quantity
                }).ToList()
            };

            // A false result from the service, for an order the user does not have, becomes 404,
            // and success returns 200 with no body.
            return !await _orderService.UpdateAsync(userId, id, order) ? NotFound() : Ok();
        }

        [HttpDelete("{userId}/[controller]/{id}")]
        [ProducesResponseType(StatusCodes.Status200OK)]
        [ProducesResponseType(StatusCodes.Status404NotFound)]
        [ProducesResponseType(StatusCodes.Status500InternalServerError)]
        [Produces("application/json")]
        public async Task<IActionResult> DeleteOrder(int userId, int id)
        {
            if (await _userService.GetAsync(userId) is not { })
            {
                return BadRequest();
            }

            // As with update, the service is given the user id together with the order id, and
            // false maps to 404.
            return !await _orderService.RemoveAsync(userId, id) ? NotFound() : Ok();
        }
    }
}
