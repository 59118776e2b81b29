/*
 * Login response payload, holding only the returned access token string.
 */
namespace IxriNia.Dtos.ApiClientDtos
{
    public class LoginResponseDto
    {
        public string accessToken { get; set; }
    }
}
