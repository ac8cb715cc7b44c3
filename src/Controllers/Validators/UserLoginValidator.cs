using FluentValidation;
using TestAPI.Controllers.Models.Requests;

namespace TestAPI.Controllers.Validators
{
    public class UserLoginValidator : AbstractValidator<UserLoginRequest>
    {
        public UserLoginValidator()
        {
            RuleFor(product => product.UserName).NotNull().NotEmpty();
            RuleFor(product => product.Password).NotNull().NotEmpty();
        }
    }
}
