using System.IdentityModel.Tokens.Jwt;
using System.Security.Claims;

namespace IxriNia.Helpers
{
    public class JwtDecoder
    {
        /// <summary>
        /// Reads the stored token without validating its signature or lifetime; an absent token is
        /// the empty string, which ReadJwtToken rejects.
        /// </summary>
        public static async Task<string?> ExtractEmailFromToken()
        {
            var handler = new JwtSecurityTokenHandler();
            var token = await UserDataHelper.GetUserDataAsync(UserDataKeyConstant.AccessToken);
            var jsonToken = handler.ReadJwtToken(token);

            // Returns the value of the first claim with this type, or null for a token without
            // that claim.
            var emailClaim = jsonToken.Claims.FirstOrDefault(claim => claim.Type == ClaimTypes.Email);
            return emailClaim?.Value;
        }
    }
}
