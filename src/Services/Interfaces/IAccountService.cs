/*
 * Sign-in contract returning a token pair; AccountController treats null as 401.
 */
using System.Threading.Tasks;
using TestAPI.Controllers.Models.Responses;
using TestAPI.Domain.Models.Database;

namespace TestAPI.Services.Interfaces
{
    public interface IAccountService
    {
        Task<TokenInfo> LoginUserAsync(Controllers.Models.Requests.UserLoginRequest loginData);
    }
}
