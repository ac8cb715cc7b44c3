/*
 * Token contract: issues bearer and refresh token strings for a user, and exchanges an old
 * TokenInfo pair for a new one.
 */
using System.Threading.Tasks;
using TestAPI.Controllers.Models.Responses;
using TestAPI.Domain.Models.Database;

namespace TestAPI.Services.Interfaces
{
    public interface ITokenService
    {
        Task<string> GenerateBearerTokenAsync(User user);
        Task<string> GenerateRefreshTokenAsync(User user);
        Task<TokenInfo> RefreshBearerTokenAsync(TokenInfo oldToken);
    }
}
