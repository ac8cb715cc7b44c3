/*
 * User storage contract used by UsersController: list, nullable lookup, add returning the new id,
 * and update or remove returning a bool the controller maps to 200 or 404.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using TestAPI.Controllers.Models.Requests;
using TestAPI.Domain.Models.Database;

namespace TestAPI.Services.Interfaces
{
    public interface IUserService
    {
        public Task<IEnumerable<User>> GetAllAsync();

        public Task<User?> GetAsync(int id);

        public Task<int> AddAsync(User user);

        public Task<bool> UpdateAsync(int id, User user);

        public Task<bool> RemoveAsync(int id);
    }
}
