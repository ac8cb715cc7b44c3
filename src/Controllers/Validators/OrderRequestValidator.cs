/*
 * Requires the order's line list to be present and non-empty, with every line having a positive
 * quantity and product id.
 */
using FluentValidation;
using System.Linq;
using TestAPI.Controllers.Models.Requests;
namespace TestAPI.Controllers.Validators
{
    public class OrderRequestValidator : AbstractValidator<OrderRequest>
    {
        public OrderRequestValidator() {

            RuleFor(order => order.OrderProducts).NotNull().NotEmpty().Must(p => p is null || p.All(x => x.Quantity > 0 && x.ProductId > 0));

        }
    }
}
