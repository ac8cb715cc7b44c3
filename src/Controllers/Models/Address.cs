/*
 * Address fields shared by user request and user response models.
 */
namespace TestAPI.Controllers.Models
{
    public class Address
    {
        public string City { get; set; }
        public string Street { get; set; }
        public string HouseNumber { get; set; }
        public string Postalcode { get; set; }
    }
}
