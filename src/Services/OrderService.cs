using Microsoft.EntityFrameworkCore;
using TestAPI.Data;
using TestAPI.Domain.Models.Database;
using TestAPI.Services.Interfaces;

namespace TestAPI.Services
{
    public class OrderService : IOrderService
    {
        private readonly DatabaseContext _dbContext;

        public OrderService(DatabaseContext dbContext)
        {
            _dbContext = dbContext;
        }

        public async Task<IEnumerable<Order>> GetAllAsync(int userId)
        {
            return await _dbContext.Orders.Include(o => o.OrderProducts)
                                          .ThenInclude(x => x.Product)
                                          .Where(o => o.UserId == userId)
                                          .OrderBy(o => o.Id)
                                          .ToListAsync();
        }

        public async Task<Order?> GetAsync(int userId, int orderId)
        {
            return await _dbContext.Orders.Include(o => o.OrderProducts)
                                          .ThenInclude(x => x.Product)
                                          .FirstOrDefaultAsync(o => o.Id == orderId && o.UserId == userId);
        }

        public async Task<int> AddAsync(Order order)
        {
            order.CreationDate = DateTime.Now;

            var result = await _dbContext.Orders.AddAsync(order);
            await _dbContext.SaveChangesAsync();

            return result.Entity.Id;
        }

        public async Task<bool> UpdateAsync(int userId, int orderId, Order order)
        {
            var existingOrder = await _dbContext.Orders.Include(o => o.OrderProducts)
                                                       .FirstOrDefaultAsync(o => o.Id == orderId && o.UserId == userId);

            if (existingOrder == null)
            {
                return false;
            }

            existingOrder.OrderProducts = order.OrderProducts;
            await _dbContext.SaveChangesAsync();

            return true;
        }

        public async Task<bool> RemoveAsync(int userId, int orderId)
        {
            var existingOrder = await _dbContext.Orders.FirstOrDefaultAsync(o => o.Id == orderId && o.UserId == userId);

            if (existingOrder == null)
            {
                return false;
            }

            _dbContext.Orders.Remove(existingOrder);
            await _dbContext.SaveChangesAsync();

            return true;
        }
    }
}
