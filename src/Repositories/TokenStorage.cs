/*
 * Holds one access token and one refresh token in memory and reads claims out of JWT strings. Each
 * save overwrites the stored value, each delete stores the empty string, and the Task-returning
 * methods complete before they return. The claim readers depend only on the token passed in, not
 * on the stored ones.
 */
using System.IdentityModel.Tokens.Jwt;

namespace PRINOVEL.Repositories
{
    /// <summary>
    /// Keeps the circuit's tokens in memory and reads their claims.
    /// </summary>
    public class TokenStorage : ITokenStorage
    {
        private readonly JwtSecurityTokenHandler _handler = new();
        /// <summary>
        /// Empty until a save, and again after a delete, so callers test for the empty string
        /// rather than null.
        /// </summary>
        private string _token = string.Empty;
        private string _refreshToken = string.Empty;

        public Task SaveTokenAsync(string token)
        {
            _token = token;
            return Task.CompletedTask;
        }

        public Task<string> GetTokenAsync() => Task.FromResult(_token);

        public Task DeleteTokenAsync() => SaveTokenAsync(string.Empty);

        public Task SaveRefreshTokenAsync(string refreshToken)
        {
            _refreshToken = refreshToken;
            return Task.CompletedTask;
        }

        public Task<string> GetRefreshTokenAsync() => Task.FromResult(_refreshToken);

        public Task DeleteRefreshTokenAsync() => SaveRefreshTokenAsync(string.Empty);

        /// <summary>
        /// A token that cannot be read gives false. Otherwise its expiry plus the tolerance must be
        /// after the current UTC time: an expiry of 12:00:00 with a tolerance of 30 stays valid
        /// until 12:00:30, and a negative tolerance counts a token as expired before its expiry.
        /// </summary>
        public bool IsTokenValid(string token, int secondsTolerance = 0)
        {
            return _handler.CanReadToken(token)
                && _handler.ReadJwtToken(token).ValidTo.AddSeconds(secondsTolerance) > DateTime.UtcNow;
        }

        public string GetClaimFromToken(string token, string claimName)
        {
            if (!_handler.CanReadToken(token))
                return string.Empty;
            // When the claim type repeats, the first one wins; an unreadable token or a missing
            // claim gives the empty string.
            return _handler.ReadJwtToken(token).Claims.FirstOrDefault(c => c.Type == claimName)?.Value ?? string.Empty;
        }

        public string GetParsedClaimValue(string token, string claimName, string? prefixToRemove = null)
        {
            var value = GetClaimFromToken(token, claimName);
            // With the claim "Id:42" and the prefix "Id:" the result is "42"; a value without the
            // prefix comes back whole.
            return !string.IsNullOrEmpty(prefixToRemove) && value.StartsWith(prefixToRemove)
                ? value[prefixToRemove.Length..]
                : value;
        }
    }
}
