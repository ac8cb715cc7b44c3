/*
 * Product storage contract: list, nullable lookup by id, add returning the new id, and update or
 * remove reporting their outcome as a bool.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using TestAPI.Controllers.Models.Requests;
using TestAPI.Domain.Models.Database;

namespace TestAPI.Services.Interfaces
{
    public interface IProductService
    {
        public Task<IEnumerable<Product>> GetAllAsync();

        public Task<Product?> GetAsync(int id);

        public Task<int> AddAsync(Product product);

        public Task<bool> UpdateAsync(int id, Product product);

        public Task<bool> RemoveAsync(int id);
    }
}
