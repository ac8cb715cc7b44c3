using TestAPI.Domain.Enums;

namespace TestAPI.Domain.Models.Database
{
    public class User
    {
        public int Id { get; set; }
        public string? Name { get; set; }
        public string? Surname { get; set; }
        public string UserName { get; set; }
        public string Password { get; set; }
        public string? Email { get; set; }
        public Role Role { get; set; }
        public Address? Address { get; set; }
    }
}
