/*
 * User as UsersController returns it; it has no password, and Address is always filled.
 */
namespace TestAPI.Controllers.Models.Responses
{
    public class UserResponse
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public string Surname { get; set; }
        public string UserName { get; set; }
        public string Email { get; set; }
        public Address Address { get; set; }
    }
}
