using System.Text;
using Asp.Versioning;
using FluentValidation;
using Microsoft.EntityFrameworkCore;
using Microsoft.IdentityModel.Tokens;
using TestAPI.Controllers.Filters;
using TestAPI.Data;
using TestAPI.Domain.Models;
using TestAPI.Exceptions;
using TestAPI.Services;
using TestAPI.Services.Interfaces;

var builder = WebApplication.CreateBuilder(args);

builder.Services.AddDbContext<DatabaseContext>(options => options.UseSqlite(builder.Configuration.GetConnectionString("Default")));
builder.Services.AddScoped<IUserService, UserService>();
builder.Services.AddScoped<ITokenService, TokenService>();
builder.Services.AddScoped<IAccountService, AccountService>();
builder.Services.AddScoped<IProductService, ProductService>();
builder.Services.AddScoped<IOrderService, OrderService>();
builder.Services.AddScoped<AsyncUserFilter>();
builder.Services.AddScoped<AsyncUserOrdersFilter>();
builder.Services.AddValidatorsFromAssemblyContaining<Program>();

var tokenOptions = builder.Configuration.GetSection("TokenOptions");
builder.Services.Configure<TokenOptions>(tokenOptions);
builder.Services.AddAuthentication().AddJwtBearer(options =>
{
    options.TokenValidationParameters = new TokenValidationParameters
    {
        ValidIssuer = tokenOptions["Issuer"],
        ValidAudience = tokenOptions["Audience"],
        IssuerSigningKey = new SymmetricSecurityKey(Encoding.ASCII.GetBytes(tokenOptions["SigningKey"]!))
    };
});

builder.Services.AddApiVersioning().AddMvc();
builder.Services.AddControllers();

var app = builder.Build();

using (var scope = app.Services.CreateScope())
{
    scope.ServiceProvider.GetRequiredService<DatabaseContext>().Database.EnsureCreated();
}

// A taken user name or e-mail is the caller's mistake: 400 with its message.
app.Use(async (context, next) =>
{
    try
    {
        await next();
    }
    catch (UserModelException exception)
    {
        context.Response.StatusCode = StatusCodes.Status400BadRequest;
        await context.Response.WriteAsJsonAsync(new { exception.Message });
    }
});

app.UseAuthentication();
app.UseAuthorization();
app.MapControllers();

app.Run();
