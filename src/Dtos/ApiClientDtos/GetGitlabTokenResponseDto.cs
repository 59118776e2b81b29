/*
 * Payload carrying an access token and whether the user has permission.
 */
namespace IxriNia.Dtos.ApiClientDtos
{
    public class GetGitlabTokenResponseDto
    {
        public string AccessToken { get; set; }
        public bool UserHasPermission { get; set; }
    }
}
