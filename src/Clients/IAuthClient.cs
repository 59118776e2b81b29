/*
 * Contract for the login call, so commands can receive any implementation.
 */
using IxriNia.Dtos;
using IxriNia.Dtos.ApiClientDtos;

namespace IxriNia.Clients
{
    public interface IAuthClient
    {
        Task<ApiResult<LoginResponseDto>> LoginAsync(string email, string password);
    }
}
