namespace TestAPI.Domain.Models.Database
{
    public class Order
    {
        public int Id { get; set; }
        public int UserId { get; set; }
        public DateTime CreationDate { get; set; }
        public ICollection<OrderProduct> OrderProducts { get; set; }
    }
}
