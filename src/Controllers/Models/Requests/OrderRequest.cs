/*
 * Order body listing product lines; the validator requires at least one.
 */
using System.Collections.Generic;

namespace TestAPI.Controllers.Models.Requests
{
    public class OrderRequest
    {
        public ICollection<OrderProductRequest> OrderProducts { get; set; }
    }
}
