using Microsoft.EntityFrameworkCore;
using TestAPI.Controllers.Models.Requests;
using TestAPI.Controllers.Models.Responses;
using TestAPI.Data;
using TestAPI.Helpers;
using TestAPI.Services.Interfaces;

namespace TestAPI.Services
{
    public class AccountService : IAccountService
    {
        private readonly DatabaseContext _dbContext;
        private readonly ITokenService _tokenService;

        public AccountService(DatabaseContext dbContext, ITokenService tokenService)
        {
            _dbContext = dbContext;
            _tokenService = tokenService;
        }

        public async Task<TokenInfo?> LoginUserAsync(UserLoginRequest loginData)
        {
            var user = await _dbContext.Users.FirstOrDefaultAsync(u => u.UserName == loginData.UserName);

            if (user == null || !PasswordHelper.VerifyPassword(loginData.Password, user.Password))
            {
                return null;
            }

            return new TokenInfo
            {
                AccessToken = await _tokenService.GenerateBearerTokenAsync(user),
                RefreshToken = await _tokenService.GenerateRefreshTokenAsync(user)
            };
        }
    }
}
