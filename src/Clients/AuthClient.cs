/*
 * Sends an email and password to the API's login endpoint over the injected HttpClient and returns
 * the parsed ApiResult that LoginCommand reads.
 */
using System.Net.Http.Json;
using IxriNia.Dtos;
using IxriNia.Dtos.ApiClientDtos;

namespace IxriNia.Clients
{
    public class AuthClient : IAuthClient
    {
        private readonly HttpClient _httpClient;

        public AuthClient(HttpClient httpClient)
        {
            _httpClient = httpClient;
        }

        public async Task<ApiResult<LoginResponseDto>> LoginAsync(string email, string password)
        {
            var response = await _httpClient.PostAsJsonAsync("Auth/login", new { email, password });

           // The body is parsed whatever the HTTP status code is, so the JSON content alone
           // decides success.
           return await response.Content.ReadFromJsonAsync<ApiResult<LoginResponseDto>>();
        }
    }
}
