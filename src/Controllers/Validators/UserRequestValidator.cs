/*
 * User rules: user name required, password required with at least 6 characters, and email, when
 * given, must have address form.
 */
using FluentValidation;
using TestAPI.Controllers.Models.Requests;
namespace TestAPI.Controllers.Validators
{
    public class UserRequestValidator : AbstractValidator<UserRequest>
    {
        public UserRequestValidator()
        {
            RuleFor(user => user.UserName).NotNull().NotEmpty();
            RuleFor(user => user.Password).NotNull().NotEmpty().MinimumLength(6);
            RuleFor(user => user.Email).EmailAddress();
        }
    }
}
