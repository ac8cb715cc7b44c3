using System.Net.Http.Json;
using System.Text.Json;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;
using TestAPI.Data;
using TestAPI.Domain.Models.Database;

namespace TestAPI.Tests
{
    public class UsersTests : ApiTests
    {
        public UsersTests(ApiFactory factory) : base(factory)
        {
        }

        [Fact]
        public async Task Register_CreatesUser_AndRejectsInvalidOrTakenNames()
        {
            var client = _factory.CreateClient();

            foreach (var version in new[] { 1, 2 })
            {
                var response = await client.PostAsJsonAsync($"/api/v{version}/users", new { userName = $"reg{version}", password = "secret1", email = $"reg{version}@example.com" });
                var id = (await response.Content.ReadFromJsonAsync<JsonElement>()).GetProperty("id").GetInt32();
                Assert.Equal(HttpStatusCode.Created, response.StatusCode);
                Assert.EndsWith($"/api/v{version}/Users/{id}", response.Headers.Location!.ToString());
            }

            var invalid = await client.PostAsJsonAsync("/api/v1/users", new { userName = "", password = "12345" });
            var errors = (await invalid.Content.ReadFromJsonAsync<JsonElement>()).GetProperty("errors");
            Assert.Equal(HttpStatusCode.BadRequest, invalid.StatusCode);
            Assert.True(errors.TryGetProperty("UserName", out _) && errors.TryGetProperty("Password", out _));

            var taken = await client.PostAsJsonAsync("/api/v1/users", new { userName = "reg1", password = "secret1", email = "other@example.com" });
            Assert.Equal(HttpStatusCode.BadRequest, taken.StatusCode);
            Assert.Contains("already registered", await taken.Content.ReadAsStringAsync());

            foreach (var userName in new[] { "nomail1", "nomail2" })
            {
                Assert.Equal(HttpStatusCode.Created, (await client.PostAsJsonAsync("/api/v1/users", new { userName, password = "secret1" })).StatusCode);
            }
        }

        [Fact]
        public async Task SignIn_ReturnsTokens_AndRejectsWrongPasswordOrEmptyField()
        {
            var tokens = await SignInAsync("admin", "admin123");
            Assert.False(string.IsNullOrEmpty(tokens.GetProperty("refreshToken").GetString()));

            var client = _factory.CreateClient();
            var wrong = await client.PostAsJsonAsync("/api/v2/account/signin", new { userName = "admin", password = "wrong-password" });
            var empty = await client.PostAsJsonAsync("/api/v2/account/signin", new { userName = "admin", password = "" });
            Assert.Equal(HttpStatusCode.Unauthorized, wrong.StatusCode);
            Assert.Equal(HttpStatusCode.BadRequest, empty.StatusCode);

            await client.PostAsJsonAsync("/api/v1/users", new { userName = "signer", password = "secret1" });
            await SignInAsync("signer", "secret1");
        }

        [Fact]
        public async Task RefreshToken_GivesPairThatWorksAsBearer()
        {
            var tokens = await SignInAsync("admin", "admin123");

            var response = await _factory.CreateClient().PostAsJsonAsync("/api/v1/token/refresh", tokens);
            var refreshed = await response.Content.ReadFromJsonAsync<JsonElement>();
            Assert.Equal(HttpStatusCode.OK, response.StatusCode);

            var users = await ClientWith(refreshed.GetProperty("accessToken").GetString()!).GetAsync("/api/v1/users");
            Assert.Equal(HttpStatusCode.OK, users.StatusCode);

            var refreshToken = refreshed.GetProperty("refreshToken").GetString()!;
            Assert.Equal(HttpStatusCode.Unauthorized, (await ClientWith(refreshToken).GetAsync("/api/v1/users")).StatusCode);
            var invalid = await _factory.CreateClient().PostAsJsonAsync("/api/v1/token/refresh", new { accessToken = refreshToken, refreshToken = "invalid" });
            Assert.Equal(HttpStatusCode.Unauthorized, invalid.StatusCode);
        }

        [Fact]
        public async Task ListUsers_GivesEveryUserWithAddress_ToAdminOnly()
        {
            await RegisterAsync("lister");
            var admin = await AdminAsync();

            var users = await admin.GetFromJsonAsync<JsonElement>("/api/v1/users");
            Assert.Contains(users.EnumerateArray(), u => u.GetProperty("userName").GetString() == "lister" && u.TryGetProperty("address", out _));

            Assert.Equal(HttpStatusCode.Forbidden, (await (await SignedInAsync("lister")).GetAsync("/api/v1/users")).StatusCode);
            Assert.Equal(HttpStatusCode.Unauthorized, (await _factory.CreateClient().GetAsync("/api/v1/users")).StatusCode);
        }

        [Fact]
        public async Task GetUser_AnswersOwnerAndAdmin_ForbidsOthers()
        {
            var id = await RegisterAsync("getter");
            var otherId = await RegisterAsync("getter2");
            var user = await SignedInAsync("getter");
            var admin = await AdminAsync();

            var own = await user.GetFromJsonAsync<JsonElement>($"/api/v1/users/{id}");
            Assert.Equal("getter", own.GetProperty("userName").GetString());
            Assert.Equal(HttpStatusCode.OK, (await admin.GetAsync($"/api/v2/users/{id}")).StatusCode);
            Assert.Equal(HttpStatusCode.Forbidden, (await user.GetAsync($"/api/v1/users/{otherId}")).StatusCode);
            Assert.Equal(HttpStatusCode.NotFound, (await admin.GetAsync("/api/v1/users/9999")).StatusCode);
        }

        [Fact]
        public async Task UpdateUser_StoresNewNameEmailAndAddress()
        {
            var id = await RegisterAsync("updater");
            await RegisterAsync("taken");
            var user = await SignedInAsync("updater");
            using var scope = _factory.Services.CreateScope();
            var addresses = scope.ServiceProvider.GetRequiredService<DatabaseContext>().Set<Address>();
            var addressCount = await addresses.CountAsync();

            var response = await user.PutAsJsonAsync($"/api/v1/users/{id}", new
            {
                userName = "updater", password = "secret1", name = "Ann", email = "ann@example.com",
                address = new { city = "Rome", street = "Via Roma", houseNumber = "1", postalcode = "00100" }
            });
            Assert.Equal(HttpStatusCode.OK, response.StatusCode);

            var stored = await user.GetFromJsonAsync<JsonElement>($"/api/v1/users/{id}");
            Assert.Equal("Ann", stored.GetProperty("name").GetString());
            Assert.Equal("ann@example.com", stored.GetProperty("email").GetString());
            Assert.Equal("Rome", stored.GetProperty("address").GetProperty("city").GetString());
            Assert.Equal(addressCount, await addresses.CountAsync());

            var invalid = await user.PutAsJsonAsync($"/api/v1/users/{id}", new { userName = "updater", password = "1" });
            Assert.Equal(HttpStatusCode.BadRequest, invalid.StatusCode);

            var takenEmail = await user.PutAsJsonAsync($"/api/v1/users/{id}", new { userName = "updater", password = "secret1", email = "taken@example.com" });
            Assert.Equal(HttpStatusCode.BadRequest, takenEmail.StatusCode);
        }

        [Fact]
        public async Task DeleteUser_RemovesUser()
        {
            var id = await RegisterAsync("deleter");
            var admin = await AdminAsync();

            Assert.Equal(HttpStatusCode.OK, (await (await SignedInAsync("deleter")).DeleteAsync($"/api/v1/users/{id}")).StatusCode);
            Assert.Equal(HttpStatusCode.NotFound, (await admin.GetAsync($"/api/v1/users/{id}")).StatusCode);
            Assert.Equal(HttpStatusCode.NotFound, (await admin.DeleteAsync($"/api/v1/users/{id}")).StatusCode);
        }
    }
}
