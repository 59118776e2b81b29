/*
 * Contract for the permission, listing and token calls the commands depend on, which they receive
 * through their constructors.
 */
using IxriNia.Dtos;
using IxriNia.Dtos.ApiClientDtos;

namespace IxriNia.Clients;

public interface ICommandClient
{

    public Task<ApiResult<GetCompaniesResponseDto>> GetCompaniesAsync(string status);
    
    public Task<ApiResult<bool>> CheckPersonPermissionForCompanyAsync(int companyId);
    
    public Task<ApiResult<GetSitesResponseDto>> GetSitesAsync(int companyId, string status);
    
    public Task<ApiResult<bool>> CheckPersonPermissionForSiteAsync(int siteId);
    
    public Task<ApiResult<GetDomainsResponseDto>> GetDomainsAsync(int siteId, string status);
    
    /// <summary>
    /// Pull and push call this before any git network access.
    /// </summary>
    Task<ApiResult<GetGitlabTokenResponseDto>> GetGitlabTokenAsync(int siteId);
}
