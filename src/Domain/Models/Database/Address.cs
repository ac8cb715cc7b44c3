namespace TestAPI.Domain.Models.Database
{
    public class Address
    {
        public int Id { get; set; }
        public string? City { get; set; }
        public string? Street { get; set; }
        public string? HouseNumber { get; set; }
        public string? Postalcode { get; set; }
    }
}
