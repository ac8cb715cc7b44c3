/*
 * Lets the action run only when the caller's Sid claim equals the "id" route value, or when the
 * caller is in the Admin role. Otherwise it sets a Forbid result and stops. UsersController
 * attaches it with ServiceFilter to its id-based actions, so the filter runs before each of those
 * actions.
 */
using Microsoft.AspNetCore.Mvc.Filters;
using Microsoft.AspNetCore.Mvc;
using TestAPI.Services.Interfaces;
using System.Security.Claims;
using System.Threading.Tasks;
using TestAPI.Domain.Enums;
using Microsoft.AspNetCore.Routing;
namespace TestAPI.Controllers.Filters
{
    public class AsyncUserFilter : IAsyncActionFilter
    {

        public async Task OnActionExecutionAsync(ActionExecutingContext context, ActionExecutionDelegate next)
        {
            var userId = context.HttpContext.User.FindFirst(ClaimTypes.Sid)?.Value;
            var id = context.HttpContext.GetRouteData().Values["id"]?.ToString();

            // Both values are strings from the claim and route data, compared by ordinal equality,
            // so a claim "7" matches route "7" but not "07".
            if(userId != id)
            {
                if (!context.HttpContext.User.IsInRole(Role.Admin.ToString()))
                {
                    // Returning without awaiting next short-circuits the pipeline, so the action
                    // never executes.
                    context.Result = new ForbidResult();
                    return;
                }
            }

            await next();
        }
    }
}
