using Microsoft.EntityFrameworkCore;
using TestAPI.Domain.Enums;
using TestAPI.Domain.Models.Database;
using TestAPI.Helpers;

namespace TestAPI.Data
{
    public class DatabaseContext : DbContext
    {
        public DatabaseContext(DbContextOptions<DatabaseContext> options) : base(options)
        {
        }

        public DbSet<User> Users { get; set; }
        public DbSet<Product> Products { get; set; }
        public DbSet<Order> Orders { get; set; }

        protected override void OnModelCreating(ModelBuilder modelBuilder)
        {
            // The seeded admin, so that the Admin-only actions can be reached.
            modelBuilder.Entity<User>().HasData(new User
            {
                Id = 1,
                UserName = "admin",
                Password = PasswordHelper.HashPassword("admin123"),
                Email = "admin@example.com",
                Role = Role.Admin
            });
        }
    }
}
