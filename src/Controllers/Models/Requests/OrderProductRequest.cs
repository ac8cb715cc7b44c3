/*
 * One order line: product id and quantity, both required positive.
 */
namespace TestAPI.Controllers.Models.Requests
{
    public class OrderProductRequest
    {
        public int ProductId { get; set; }
        public int Quantity { get; set; }
    }
}
