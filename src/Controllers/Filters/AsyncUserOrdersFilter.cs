/*
 * Works like AsyncUserFilter, but matches the caller's Sid claim against the "userId" route value.
 * A mismatch passes only for callers in the Admin role. Any other mismatch gets a Forbid result,
 * and the action is never invoked.
 */
using Microsoft.AspNetCore.Mvc.Filters;
using Microsoft.AspNetCore.Mvc;
using System.Security.Claims;
using System.Threading.Tasks;
using TestAPI.Domain.Enums;
using Microsoft.AspNetCore.Routing;
namespace TestAPI.Controllers.Filters
{
    public class AsyncUserOrdersFilter : IAsyncActionFilter
    {

        public async Task OnActionExecutionAsync(ActionExecutingContext context, ActionExecutionDelegate next)
        {
            var userId = context.HttpContext.User.FindFirst(ClaimTypes.Sid)?.Value;
            var routeUserId = context.HttpContext.GetRouteData().Values["userId"]?.ToString();

            if (userId != routeUserId)
            {
                if (!context.HttpContext.User.IsInRole(Role.Admin.ToString()))
                {
                    context.Result = new ForbidResult();
                    return;
                }
            }
            
            await next();
        }
    }
}
