/*
 * Access and refresh token pair issued at sign-in.
 */
namespace TestAPI.Controllers.Models.Responses
{
    public class TokenInfo
    {
        public string AccessToken { get; set; }
        public string RefreshToken { get; set; }
    }
}
