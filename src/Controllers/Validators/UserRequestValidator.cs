using FluentValidation;
using TestAPI.Controllers.Models.Requests;
namespace TestAPI.Controllers.Validators
{
    public class UserRequestValidator : AbstractValidator<UserRequest>
    {
        public UserRequestValidator()
        {
            RuleFor(product => product.UserName).NotNull().NotEmpty();
            RuleFor(product => product.Password).NotNull().NotEmpty().MinimumLength(6);
            RuleFor(product => product.Email).EmailAddress();
        }
    }
}
