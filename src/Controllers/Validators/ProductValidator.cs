/*
 * Product rules: Name 3 to 120 characters; Price and Stock strictly above zero, so stock 0 fails.
 * Description is unchecked.
 */
using FluentValidation;
using System.Reflection.Metadata;
using TestAPI.Controllers.Models.Requests;

namespace TestAPI.Controllers.Validators
{
    public class ProductValidator : AbstractValidator<ProductRequest>
    {
        public ProductValidator()
        {
            RuleFor(product => product.Name).NotEmpty().NotNull().MinimumLength(3).MaximumLength(120);
            RuleFor(product => product.Price).GreaterThan(0);
            RuleFor(product => product.Stock).GreaterThan(0);
        }
    }
}
