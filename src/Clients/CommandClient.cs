/*
 * Wraps the API's command endpoints. Each method builds a relative GET path from its arguments,
 * sends it through the shared HttpClient and parses the body as an ApiResult. Commands use these
 * results to check permissions, list entities and fetch a repository token before git operations.
 * No method checks the HTTP status code, so the JSON body alone decides success or failure.
 */
using System.Net.Http.Json;
using IxriNia.Dtos;
using IxriNia.Dtos.ApiClientDtos;

namespace IxriNia.Clients
{
    public class CommandClient : ICommandClient
    {
        /// <summary>
        /// The relative paths below resolve against this client's BaseAddress, which must be set
        /// wherever the client is injected.
        /// </summary>
        protected readonly HttpClient _httpClient;

        public CommandClient(HttpClient httpClient)
        {
            _httpClient = httpClient;
        }

        public async Task<ApiResult<GetCompaniesResponseDto>> GetCompaniesAsync(string status)
        {
            var response = await _httpClient.GetAsync($"Command/get-companies/{status}");

            return await response.Content.ReadFromJsonAsync<ApiResult<GetCompaniesResponseDto>>();
        }

        public async Task<ApiResult<bool>> CheckPersonPermissionForCompanyAsync(int companyId)
        {
            var response = await _httpClient.GetAsync($"Command/check-person-permission-for-company/{companyId}");
            return await response.Content.ReadFromJsonAsync<ApiResult<bool>>();
        }

        public async Task<ApiResult<GetSitesResponseDto>> GetSitesAsync(int companyId, string status)
        {
            // Arguments become path segments in order; for example, companyId 5 and status
            // "active" give Command/get-sites/5/active.
            var response = await _httpClient.GetAsync($"Command/get-sites/{companyId}/{status}");
            return await response.Content.ReadFromJsonAsync<ApiResult<GetSitesResponseDto>>();
        }

        public async Task<ApiResult<bool>> CheckPersonPermissionForSiteAsync(int siteId)
        {
            var response = await _httpClient.GetAsync($"Command/check-person-permission-for-site/{siteId}");
            return await response.Content.ReadFromJsonAsync<ApiResult<bool>>();
        }

        public async Task<ApiResult<GetDomainsResponseDto>> GetDomainsAsync(int siteId, string status)
        {
            var response = await _httpClient.GetAsync($"Command/get-domains/{siteId}/{status}");
            return await response.Content.ReadFromJsonAsync<ApiResult<GetDomainsResponseDto>>();
        }

        public async Task<ApiResult<GetGitlabTokenResponseDto>> GetGitlabTokenAsync(int siteId)
        {
            var response = await _httpClient.GetAsync($"Command/get-gitlab-token/{siteId}");
            return await response.Content.ReadFromJsonAsync<ApiResult<GetGitlabTokenResponseDto>>();
        }
    }
}
