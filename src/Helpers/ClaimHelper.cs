using Domain.Enums;

namespace PRINOVEL.Helpers
{
    public static class ClaimHelper
    {
        /// <summary>
        /// Reads the token's Environment claim, "Environment:N". A missing or unreadable claim
        /// gives 0, which no environment has.
        /// </summary>
        public static EnvironmentEnum GetEnvironment(HttpContext httpContext)
        {
            var value = httpContext.User.FindFirst("Environment")?.Value ?? string.Empty;
            return value.StartsWith("Environment:") && int.TryParse(value["Environment:".Length..], out var environment)
                ? (EnvironmentEnum)environment
                : 0;
        }
    }
}
