namespace IxriNia;

/// <summary>
/// Constants for user data keys
/// </summary>
public static class UserDataKeyConstant
{
    public const string CurrentCompany = "currentCompany";
    public const string CurrentSite = "currentSite";
    public const string AccessToken = "accessToken";
    public const string GitlabCompanyAccessToken = "gitlabCompanyAccessToken";
}
