/*
 * Adds the stored access token as a Bearer header to each request of the client it wraps, and
 * turns a 401 reply into an exception telling the user to log in again.
 */
using IxriNia.Helpers;
using System.Net;
using System.Net.Http.Headers;

namespace IxriNia.Handlers
{
    public class TokenHandler : DelegatingHandler
    {
        protected async override Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
        {
            // An absent token reads back as an empty string, and the header is still set, with an
            // empty parameter.
            var token = await UserDataHelper.GetUserDataAsync(UserDataKeyConstant.AccessToken);
            request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", token);
            var response = await base.SendAsync(request, cancellationToken);
            // Throwing here aborts the command that made the call; any other status code is passed
            // back to the client.
            if(response.StatusCode == HttpStatusCode.Unauthorized)
            {
                throw new Exception("Expired Access Token Please re login, With \"login <email> <password>\" command");
            }
            return response;
        }
    }
}
