/*
 * Sign-in credentials validated and passed on by AccountController.
 */
namespace TestAPI.Controllers.Models.Requests
{
    public class UserLoginRequest
    {
        public string? UserName { get; set; }
        public string? Password { get; set; } 
    }
}
