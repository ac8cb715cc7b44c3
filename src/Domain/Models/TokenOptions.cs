namespace TestAPI.Domain.Models
{
    public class TokenOptions
    {
        public string SigningKey { get; set; }
        public string Issuer { get; set; }
        public string Audience { get; set; }
    }
}
