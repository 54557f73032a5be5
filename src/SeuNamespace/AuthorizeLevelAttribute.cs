using Domain.Enums;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Filters;
using Microsoft.IdentityModel.JsonWebTokens;
using PRINOVEL.Interfaces;

namespace SeuNamespace
{
    /// <summary>
    /// Lets the action run only for a user whose permissions hold the module's code; any other
    /// caller is answered 403. The caller's number comes from the token's sub claim, "Id:N".
    /// </summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Method)]
    public class AuthorizeLevelAttribute : Attribute, IAsyncAuthorizationFilter
    {
        private readonly Modulos _modulo;

        public AuthorizeLevelAttribute(Modulos modulo)
        {
            _modulo = modulo;
        }

        public async Task OnAuthorizationAsync(AuthorizationFilterContext context)
        {
            var sub = context.HttpContext.User.FindFirst(JwtRegisteredClaimNames.Sub)?.Value ?? string.Empty;
            if (!sub.StartsWith("Id:") || !int.TryParse(sub["Id:".Length..], out var id))
            {
                context.Result = new ForbidResult();
                return;
            }

            var loginService = context.HttpContext.RequestServices.GetRequiredService<ILoginService>();
            var permissoes = await loginService.GetItemsMenuUsersAsync(id);
            if (!permissoes.Any(p => p.IdCod == (int)_modulo))
            {
                context.Result = new ForbidResult();
            }
        }
    }
}
