using System.Net.Http.Json;
using System.Text.Json;

namespace TestAPI.Tests
{
    public class ProductsTests : ApiTests
    {
        public ProductsTests(ApiFactory factory) : base(factory)
        {
        }

        private async Task<int> AddProductAsync(HttpClient admin, string name)
        {
            var response = await admin.PostAsJsonAsync("/api/v1/products", new { name, description = "A thing", price = 2.5, stock = 10 });
            Assert.Equal(HttpStatusCode.Created, response.StatusCode);
            var id = (await response.Content.ReadFromJsonAsync<JsonElement>()).GetProperty("id").GetInt32();
            Assert.EndsWith($"/api/v1/Products/{id}", response.Headers.Location!.ToString());
            return id;
        }

        [Fact]
        public async Task AddProduct_CreatesIt_AndRejectsInvalidValuesOrUsers()
        {
            var admin = await AdminAsync();
            await AddProductAsync(admin, "Lamp");

            var invalid = await admin.PostAsJsonAsync("/api/v2/products", new { name = "La", description = "", price = 0, stock = 0 });
            var errors = (await invalid.Content.ReadFromJsonAsync<JsonElement>()).GetProperty("errors");
            Assert.Equal(HttpStatusCode.BadRequest, invalid.StatusCode);
            Assert.Equal(new[] { "Name", "Price", "Stock" }, errors.EnumerateObject().Select(e => e.Name).Order());

            await RegisterAsync("buyer");
            var user = await SignedInAsync("buyer");
            var forbidden = await user.PostAsJsonAsync("/api/v1/products", new { name = "Lamp", description = "", price = 1, stock = 1 });
            Assert.Equal(HttpStatusCode.Forbidden, forbidden.StatusCode);
        }

        [Fact]
        public async Task ListAndGetProducts_GiveStoredValues()
        {
            var admin = await AdminAsync();
            var id = await AddProductAsync(admin, "Chair");

            var products = await admin.GetFromJsonAsync<JsonElement>("/api/v2/products");
            Assert.Contains(products.EnumerateArray(), p => p.GetProperty("id").GetInt32() == id);

            var product = await admin.GetFromJsonAsync<JsonElement>($"/api/v1/products/{id}");
            Assert.Equal("Chair", product.GetProperty("name").GetString());
            Assert.Equal(2.5, product.GetProperty("price").GetDouble());
            Assert.Equal(HttpStatusCode.NotFound, (await admin.GetAsync("/api/v1/products/9999")).StatusCode);
        }

        [Fact]
        public async Task UpdateProduct_StoresNewValues()
        {
            var admin = await AdminAsync();
            var id = await AddProductAsync(admin, "Table");
            var changed = new { name = "Big table", description = "Oak", price = 99.0, stock = 3 };

            Assert.Equal(HttpStatusCode.OK, (await admin.PutAsJsonAsync($"/api/v1/products/{id}", changed)).StatusCode);

            var product = await admin.GetFromJsonAsync<JsonElement>($"/api/v1/products/{id}");
            Assert.Equal("Big table", product.GetProperty("name").GetString());
            Assert.Equal("Oak", product.GetProperty("description").GetString());
            Assert.Equal(99.0, product.GetProperty("price").GetDouble());
            Assert.Equal(3, product.GetProperty("stock").GetInt32());
            Assert.Equal(HttpStatusCode.NotFound, (await admin.PutAsJsonAsync("/api/v1/products/9999", changed)).StatusCode);
        }

        [Fact]
        public async Task DeleteProduct_RemovesIt()
        {
            var admin = await AdminAsync();
            var id = await AddProductAsync(admin, "Shelf");

            Assert.Equal(HttpStatusCode.OK, (await admin.DeleteAsync($"/api/v1/products/{id}")).StatusCode);
            Assert.Equal(HttpStatusCode.NotFound, (await admin.GetAsync($"/api/v1/products/{id}")).StatusCode);
            Assert.Equal(HttpStatusCode.NotFound, (await admin.DeleteAsync($"/api/v1/products/{id}")).StatusCode);
        }
    }
}
