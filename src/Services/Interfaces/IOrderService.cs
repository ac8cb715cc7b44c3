/*
 * Order storage contract scoped to a user. Lookup, update and removal take both user and order
 * ids. Add returns the new order id, and update and remove report their outcome as a bool.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using TestAPI.Controllers.Models.Requests;
using TestAPI.Domain.Models.Database;

namespace TestAPI.Services.Interfaces
{
    public interface IOrderService
    {
        public Task<IEnumerable<Order>> GetAllAsync(int userId);

        public Task<Order?> GetAsync(int userId, int orderId);

        public Task<int> AddAsync(Order order);

        public Task<bool> UpdateAsync(int userId, int orderId, Order order);

        public Task<bool> RemoveAsync(int userId, int orderId);
    }
}
