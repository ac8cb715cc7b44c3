/*
 * Gives administrators create, read, update and delete operations on products, passing each
 * request to the product service and translating its null or false results into 404. Create and
 * update run the FluentValidation validator first and return problem details on failure, then copy
 * the request fields into a domain Product. Both API versions share every action.
 */
using Asp.Versioning;
using FluentValidation;
using FluentValidation.AspNetCore;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using TestAPI.Controllers.Models.Requests;
using TestAPI.Controllers.Models.Responses;
using TestAPI.Services.Interfaces;

namespace TestAPI.Controllers
{
    /// <summary>
    /// Restricted to the Admin role; with no MapToApiVersion on any action, each route answers
    /// under both v1.0 and v2.0.
    /// </summary>
    [ApiController]
    [Route("api/v{version:apiVersion}/[controller]")]
    [ApiVersion("1.0")]
    [ApiVersion("2.0")]
    [Authorize(Roles = "Admin")]
    public class ProductsController : ControllerBase
    {
        private readonly IProductService _productService;
        private readonly IValidator<ProductRequest> _validator;

        public ProductsController(IProductService productService, IValidator<ProductRequest> validator)
        {
            _productService = productService;
            _validator = validator;
        }

        [HttpGet]
        [ProducesResponseType(StatusCodes.Status200OK, Type = typeof(IEnumerable<ProductResponse>))]
        public async Task<IActionResult> GetProducts()
        {
            // The service result is returned as is, with no mapping into response models here.
            var products = await _productService.GetAllAsync();

            return Ok(products);
        }

        [HttpGet("{id}")]
        [ProducesResponseType(StatusCodes.Status200OK, Type = typeof(ProductResponse))]
        [ProducesResponseType(StatusCodes.Status404NotFound)]
        [ProducesResponseType(StatusCodes.Status500InternalServerError)]
        [Produces("application/json")]
        public async Task<IActionResult> GetProductById(int id)
        {
            var product = await _productService.GetAsync(id);

            // A null from the service means no product has that id.
            return product is null ? NotFound() : Ok(product);
        }

        [HttpPost]
        [ProducesResponseType(StatusCodes.Status201Created)]
        [ProducesResponseType(StatusCodes.Status400BadRequest)]
        [ProducesResponseType(StatusCodes.Status500InternalServerError)]
        [Produces("application/json")]
        public async Task<IActionResult> AddProduct([FromBody] ProductRequest productRequest)
        {
            // Validation runs before any service call, so an invalid body never reaches the
            // product service.
            var validationResult = _validator.Validate(productRequest);

            if (!validationResult.IsValid)
            {
                validationResult.AddToModelState(ModelState);
                return ValidationProblem();
            }

            // Four fields are copied from the request; Id is left for the service to assign, and
            // AddAsync returns it.
            var product = new Domain.Models.Database.Product
            {
                Name = productRequest.Name,
                Description = productRequest.Description,
                Price = productRequest.Price,
                Stock = productRequest.Stock
            };

            var id = await _productService.AddAsync(product);
            var response = new
            {
                Id = id
            };

            // The anonymous Id value binds to the id route parameter of GetProductById, which
            // forms the Location header of the 201 response.
            return CreatedAtAction(nameof(GetProductById), new {response.Id}, response);
        }

        [HttpPut("{id}")]
        [ProducesResponseType(StatusCodes.Status200OK)]
        [ProducesResponseType(StatusCodes.Status400BadRequest)]
        [ProducesResponseType(StatusCodes.Status404NotFound)]
        [ProducesResponseType(StatusCodes.Status500InternalServerError)]
        [Produces("application/json")]
        public async Task<IActionResult> UpdateProduct(int id, [FromBody] ProductRequest productRequest)
        {
            var validationResult = _validator.Validate(productRequest);

            if (!validationResult.IsValid)
            {
                validationResult.AddToModelState(ModelState);
                return ValidationProblem();
            }

            // The route id is set on the entity and also passed on its own, so the update uses the
            // route id whatever the body contains.
            var product = new Domain.Models.Database.Product
            {
                Id = id,
                Name = productRequest.Name,
                Description = productRequest.Description,
                Price = productRequest.Price,
                Stock = productRequest.Stock
            };

            // False from the service is treated as no matching product and becomes 404.
            return !await _productService.UpdateAsync(id, product) ? NotFound() : Ok();
        }

        [HttpDelete("{id}")]
        [ProducesResponseType(StatusCodes.Status200OK)]
        [ProducesResponseType(StatusCodes.Status404NotFound)]
        [ProducesResponseType(StatusCodes.Status500InternalServerError)]
        [Produces("application/json")]
        public async Task<IActionResult> DeleteProduct(int id)
        {
            // No validation is needed; only the route id reaches the service.
            return !await _productService.RemoveAsync(id) ? NotFound() : Ok();
        }
    }
}
