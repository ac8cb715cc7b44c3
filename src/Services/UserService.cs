/*
 * Creates, reads, updates and deletes users through the EF Core context, and every write is saved
 * immediately. Reads eagerly load each user's Address. Adding checks user name and email against
 * existing rows, forces the User role and hashes the password before insert. Updating replaces the
 * profile fields and the address after checking the email against other users.
 */
using Microsoft.EntityFrameworkCore;
using TestAPI.Data;
using TestAPI.Domain.Models;
using TestAPI.Domain.Models.Database;
using TestAPI.Exceptions;
using TestAPI.Helpers;
using TestAPI.Services.Interfaces;

namespace TestAPI.Services
{
    public class UserService : IUserService
    {
        private readonly DatabaseContext _dbContext;

        public UserService(DatabaseContext dbContext)
        {
            _dbContext = dbContext;
        }

        public async Task<IEnumerable<User>> GetAllAsync()
        {
            return await _dbContext.Users.Include(u => u.Address)
                                         .ToListAsync();
        }

        public async Task<User> GetAsync(int id)
        {
            return await _dbContext.Users.Include(u => u.Address)
                                         .FirstOrDefaultAsync(x => x.Id == id);
        }

        /// <summary>
        /// A duplicate is the same UserName, or the same Email when the new email is non-null, so a
        /// null email never collides; a duplicate throws UserModelException.
        /// </summary>
        public async Task<int> AddAsync(User createUser)
        {
            var existingUser = await _dbContext.Users.FirstOrDefaultAsync(u => u.UserName == createUser.UserName
                                                                               || (createUser.Email != null && u.Email == createUser.Email));

            if (existingUser != null)
            {
                throw new UserModelException("Message-The account is already registered");
            }

            // Any role supplied by the caller is overwritten, so new accounts always start as
            // User.
            createUser.Role = Domain.Enums.Role.User;
            createUser.Password = PasswordHelper.HashPassword(createUser.Password);

            var result = await _dbContext.Users.AddAsync(createUser);
            await _dbContext.SaveChangesAsync();

            // Read after SaveChangesAsync, which writes back any key the database generates.
            return result.Entity.Id;
        }

        /// <summary>
        /// Returns false for an unknown id. Password, UserName and Role are left unchanged.
        /// </summary>
        public async Task<bool> UpdateAsync(int id, User updateUser)
        {
            var existingUser = await _dbContext.Users.Include(u => u.Address)
                                                     .FirstOrDefaultAsync(x => x.Id == id);

            if (existingUser == null)
            {
                return false;
            }

            // The user's own row is excluded, so keeping the same email is allowed.
            if (updateUser.Email != null && await _dbContext.Users.AnyAsync(u => u.Id != id && u.Email == updateUser.Email))
            {
                throw new UserModelException("Message-The e-mail is already registered");
            }

            // The old Address row is deleted rather than edited and replaced with
            // updateUser.Address, which may be null and then leaves the user without one.
            if (existingUser.Address != null)
            {
                _dbContext.Remove(existingUser.Address);
            }

            existingUser.Name = updateUser.Name;
            existingUser.Surname = updateUser.Surname;
            existingUser.Email = updateUser.Email;
            existingUser.Address = updateUser.Address;
            var result = _dbContext.Users.Update(existingUser);
            await _dbContext.SaveChangesAsync();

            return result != null;
        }

        public async Task<bool> RemoveAsync(int id)
        {
            var existingUser = await _dbContext.Users.FirstOrDefaultAsync(x => x.Id == id);

            if (existingUser == null)
            {
                return false;
            }

            var result = _dbContext.Users.Remove(existingUser);
            await _dbContext.SaveChangesAsync();

            return result != null;
        }
    }
}
