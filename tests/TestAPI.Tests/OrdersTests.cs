using System.Net.Http.Json;
using System.Text.Json;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;
using TestAPI.Data;

namespace TestAPI.Tests
{
    public class OrdersTests : ApiTests
    {
        public OrdersTests(ApiFactory factory) : base(factory)
        {
        }

        /// <summary>
        /// A signed-in new user, and two products added by the admin.
        /// </summary>
        private async Task<(HttpClient User, int UserId, int[] ProductIds)> ArrangeAsync(string userName)
        {
            var admin = await AdminAsync();
            var productIds = new int[2];
            for (var i = 0; i < productIds.Length; i++)
            {
                var response = await admin.PostAsJsonAsync("/api/v1/products", new { name = $"Product {i}", description = $"Description {i}", price = i + 1.5, stock = 5 });
                productIds[i] = (await response.Content.ReadFromJsonAsync<JsonElement>()).GetProperty("id").GetInt32();
            }

            var userId = await RegisterAsync(userName);
            return (await SignedInAsync(userName), userId, productIds);
        }

        private async Task<int> PlaceOrderAsync(HttpClient user, int userId, params int[] productIds)
        {
            var response = await user.PostAsJsonAsync($"/api/v1/users/{userId}/orders",
                new { orderProducts = productIds.Select((productId, i) => new { productId, quantity = i + 2 }) });
            Assert.Equal(HttpStatusCode.Created, response.StatusCode);
            var id = (await response.Content.ReadFromJsonAsync<JsonElement>()).GetProperty("id").GetInt32();
            Assert.EndsWith($"/users/{userId}/Orders/{id}", response.Headers.Location!.ToString());
            return id;
        }

        /// <summary>
        /// Moves every order past the window in which the controller may withhold the newest one.
        /// </summary>
        private async Task AgeOrdersAsync()
        {
            using var scope = _factory.Services.CreateScope();
            await scope.ServiceProvider.GetRequiredService<DatabaseContext>().Orders
                .ExecuteUpdateAsync(s => s.SetProperty(o => o.CreationDate, DateTime.Now.AddMinutes(-1)));
        }

        [Fact]
        public async Task PlaceOrder_CreatesIt_AndRejectsBadListsAndOtherUsers()
        {
            var (user, userId, productIds) = await ArrangeAsync("placer");
            await PlaceOrderAsync(user, userId, productIds);

            var uri = $"/api/v1/users/{userId}/orders";
            Assert.Equal(HttpStatusCode.BadRequest, (await user.PostAsJsonAsync(uri, new { orderProducts = Array.Empty<object>() })).StatusCode);
            Assert.Equal(HttpStatusCode.BadRequest, (await user.PostAsJsonAsync(uri, new { orderProducts = new[] { new { productId = productIds[0], quantity = 0 } } })).StatusCode);

            var order = new { orderProducts = new[] { new { productId = productIds[0], quantity = 1 } } };
            Assert.Equal(HttpStatusCode.BadRequest, (await (await AdminAsync()).PostAsJsonAsync("/api/v1/users/9999/orders", order)).StatusCode);
            Assert.Equal(HttpStatusCode.Forbidden, (await user.PostAsJsonAsync("/api/v1/users/1/orders", order)).StatusCode);
        }

        [Fact]
        public async Task ListOrders_GivesDateQuantitiesAndProducts()
        {
            var (user, userId, productIds) = await ArrangeAsync("lister");
            var id = await PlaceOrderAsync(user, userId, productIds);
            await AgeOrdersAsync();

            var order = Assert.Single((await user.GetFromJsonAsync<JsonElement>($"/api/v1/users/{userId}/orders")).EnumerateArray());
            var first = order.GetProperty("orderProducts")[0];
            Assert.Equal(id, order.GetProperty("id").GetInt32());
            Assert.True(order.GetProperty("creationDate").GetDateTime() > DateTime.Now.AddHours(-1));
            Assert.Equal(2, first.GetProperty("quantity").GetInt32());
            Assert.Equal("Product 0", first.GetProperty("product").GetProperty("name").GetString());
            Assert.Equal("Description 0", first.GetProperty("product").GetProperty("description").GetString());
            Assert.Equal(1.5, first.GetProperty("product").GetProperty("price").GetDouble());

            Assert.Equal(HttpStatusCode.BadRequest, (await (await AdminAsync()).GetAsync("/api/v1/users/9999/orders")).StatusCode);
        }

        [Fact]
        public async Task GetOrder_GivesItsProducts()
        {
            var (user, userId, productIds) = await ArrangeAsync("getter");
            var id = await PlaceOrderAsync(user, userId, productIds);
            await AgeOrdersAsync();

            var order = await user.GetFromJsonAsync<JsonElement>($"/api/v1/users/{userId}/orders/{id}");
            Assert.Equal(new[] { 2, 3 }, order.GetProperty("orderProducts").EnumerateArray().Select(p => p.GetProperty("quantity").GetInt32()));
            Assert.Equal(HttpStatusCode.NotFound, (await user.GetAsync($"/api/v1/users/{userId}/orders/9999")).StatusCode);
        }

        [Fact]
        public async Task UpdateOrder_ReplacesProductsAndQuantities()
        {
            var (user, userId, productIds) = await ArrangeAsync("updater");
            var id = await PlaceOrderAsync(user, userId, productIds);
            var uri = $"/api/v1/users/{userId}/orders/{id}";

            var changed = new { orderProducts = new[] { new { productId = productIds[1], quantity = 7 } } };
            Assert.Equal(HttpStatusCode.OK, (await user.PutAsJsonAsync(uri, changed)).StatusCode);
            await AgeOrdersAsync();

            var product = Assert.Single((await user.GetFromJsonAsync<JsonElement>(uri)).GetProperty("orderProducts").EnumerateArray());
            Assert.Equal(7, product.GetProperty("quantity").GetInt32());
            Assert.Equal("Product 1", product.GetProperty("product").GetProperty("name").GetString());

            Assert.Equal(HttpStatusCode.NotFound, (await user.PutAsJsonAsync($"/api/v1/users/{userId}/orders/9999", changed)).StatusCode);
            Assert.Equal(HttpStatusCode.BadRequest, (await user.PutAsJsonAsync(uri, new { orderProducts = Array.Empty<object>() })).StatusCode);
        }

        [Fact]
        public async Task DeleteOrder_RemovesIt()
        {
            var (user, userId, productIds) = await ArrangeAsync("deleter");
            var id = await PlaceOrderAsync(user, userId, productIds);
            var uri = $"/api/v1/users/{userId}/orders/{id}";

            Assert.Equal(HttpStatusCode.OK, (await user.DeleteAsync(uri)).StatusCode);
            Assert.Empty((await user.GetFromJsonAsync<JsonElement>($"/api/v1/users/{userId}/orders")).EnumerateArray());
            Assert.Equal(HttpStatusCode.NotFound, (await user.DeleteAsync(uri)).StatusCode);
        }
    }
}
