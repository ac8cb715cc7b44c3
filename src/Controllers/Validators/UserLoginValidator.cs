/*
 * Login rules: user name and password must each be non-null and non-empty, with no length or
 * format checks.
 */
using FluentValidation;
using TestAPI.Controllers.Models.Requests;

namespace TestAPI.Controllers.Validators
{
    public class UserLoginValidator : AbstractValidator<UserLoginRequest>
    {
        public UserLoginValidator()
        {
            RuleFor(login => login.UserName).NotNull().NotEmpty();
            RuleFor(login => login.Password).NotNull().NotEmpty();
        }
    }
}
