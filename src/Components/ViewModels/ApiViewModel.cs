/*
 * Gives the gate and notice-sign view models one way to call the app's controllers: a new request
 * with a bearer header, an optional JSON body, and an envelope back in every case, so callers
 * check IsError instead of catching.
 */
using System.Net.Http.Headers;
using System.Net.Http.Json;
using System.Text.Json;
using Domain.Shared;
using PRINOVEL.Repositories;

namespace PRINOVEL.Components.ViewModels
{
    /// <summary>
    /// Calls the app's own API with the circuit's token and reads the ApiDataService envelope
    /// from the body whatever the status. A status without a body becomes an error.
    /// </summary>
    public abstract class ApiViewModel
    {
        private readonly HttpClient _httpClient;
        private readonly ITokenStorage _tokenStorage;

        protected ApiViewModel(HttpClient httpClient, ITokenStorage tokenStorage)
        {
            _httpClient = httpClient;
            _tokenStorage = tokenStorage;
        }

        /// <summary>
        /// Network errors, an empty body and malformed JSON all return IsError with a message
        /// rather than throwing.
        /// </summary>
        protected async Task<ApiDataService<T>> SendAsync<T>(HttpMethod method, string url, object? body = null)
        {
            try
            {
                using var request = new HttpRequestMessage(method, url);
                // The token is read on every call, so a token stored after construction is used.
                request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", await _tokenStorage.GetTokenAsync());
                if (body != null)
                    request.Content = JsonContent.Create(body);

                using var response = await _httpClient.SendAsync(request);
                var json = await response.Content.ReadAsStringAsync();
                // For example, a 401 with an empty body yields the MessageError "Acesso não
                // autorizado (401)."
                if (string.IsNullOrWhiteSpace(json))
                {
                    return new ApiDataService<T> { IsError = true, MessageError = $"Acesso não autorizado ({(int)response.StatusCode})." };
                }
                return JsonSerializer.Deserialize<ApiDataService<T>>(json, JsonSerializerOptions.Web)!;
            }
            catch (Exception ex)
            {
                return new ApiDataService<T> { IsError = true, MessageError = ex.Message };
            }
        }
    }
}
