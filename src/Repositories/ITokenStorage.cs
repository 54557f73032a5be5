/*
 * Stores the access and refresh tokens separately, each with save, get and delete, plus
 * synchronous helpers that inspect whatever token string they are passed rather than the stored
 * one.
 */
namespace PRINOVEL.Repositories
{
    public interface ITokenStorage
    {
        Task SaveTokenAsync(string token);
        Task<string> GetTokenAsync();
        Task DeleteTokenAsync();

        Task SaveRefreshTokenAsync(string refreshToken);
        Task<string> GetRefreshTokenAsync();
        Task DeleteRefreshTokenAsync();


        bool IsTokenValid(string token, int secondsTolerance = 0);
        string GetClaimFromToken(string token, string claimName);
        string GetParsedClaimValue(string token, string claimName, string? prefixToRemove = null);
    }


}
