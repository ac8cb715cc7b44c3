/*
 * Product as returned to clients, with its id and current stock beside name, description and
 * price.
 */
using Microsoft.EntityFrameworkCore.Metadata.Conventions;

namespace TestAPI.Controllers.Models.Responses
{
    public class ProductResponse
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public double Price { get; set; }
        public int Stock { get; set; }
    }
}
