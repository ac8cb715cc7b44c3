/*
 * Product body; ProductValidator checks name length and positive price and stock.
 */
namespace TestAPI.Controllers.Models.Requests
{
    public class ProductRequest
    {
        public string Name { get; set; }
        public string Description { get; set; }
        public double Price { get; set; }
        public int Stock { get; set; }
    }
}
