/*
 * User body that UsersController validates and then copies field by field into a database User
 * entity.
 */
namespace TestAPI.Controllers.Models.Requests
{
    public class UserRequest
    {
        public string? Name { get; set; }
        public string? Surname { get; set; }
        public string UserName { get; set; }
        public string Password { get; set; }
        public string? Email { get; set; }
        public Address? Address { get; set; }
    }
}
