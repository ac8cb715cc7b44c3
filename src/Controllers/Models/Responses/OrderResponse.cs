/*
 * Order as returned to clients: id, creation date and lines. Each line pairs a quantity with a
 * reduced product view holding name, description and price, but no id or stock.
 */
using System;
using System.Collections.Generic;

namespace TestAPI.Controllers.Models.Responses
{
    public class OrderResponse
    {
        public int Id { get; set; }
        public DateTime CreationDate { get; set; }

        public ICollection<OrderProduct> OrderProducts { get; set; }
    }
    public class OrderProduct
    {
        public int Quantity { get; set; }
        public Product Product { get; set; }
    }

    public class Product
    {
        public string Name { get; set; }
        public string Description { get; set; }
        public double Price { get; set; }
    }
}
