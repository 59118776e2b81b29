// Stand-in for the platform's API service and its git server, which can't be had here. It serves
// only what src/Clients and the pull and push commands call, from the users, companies, sites and
// domains of data.json: sign-in with JWTs, the Command/ routes, repository tokens, and git smart
// HTTP handed to Debian git's `git http-backend`. It listens where src/appsettings.json's ApiServer
// points, and GitlabServer points at the same place.
using System.Collections.Concurrent;
using System.Diagnostics;
using System.IdentityModel.Tokens.Jwt;
using System.Net;
using System.Security.Claims;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using IxriNia.Dtos;
using IxriNia.Dtos.ApiClientDtos;
using IxriNia.Dtos.Models;
using Microsoft.IdentityModel.Tokens;

// Loads data.json and makes every missing site repository before serving. A login issues a JWT
// that the Command/ filter checks, and get-gitlab-token stores a token that the git route then
// accepts only as the oauth2 password for that same site.
var builder = WebApplication.CreateBuilder(new WebApplicationOptions { Args = args, ContentRootPath = AppContext.BaseDirectory });
builder.WebHost.UseUrls(builder.Configuration["ApiServer"]!);
var app = builder.Build();

var data = JsonSerializer.Deserialize<StubData>(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "data.json")), JsonSerializerOptions.Web)!;
// A new key at every start: tokens of an earlier run are refused, as expired ones are.
var signingKey = new SymmetricSecurityKey(RandomNumberGenerator.GetBytes(32));
// Repository token -> the site it was issued for.
var repositoryTokens = new ConcurrentDictionary<string, int>();
var repositoryRoot = Path.Combine(AppContext.BaseDirectory, "repos");
foreach (var site in data.Sites)
{
    CreateRepository(site);
}

app.MapPost("/Auth/login", (LoginRequest login) =>
{
    var user = data.Users.FirstOrDefault(u => u.Email == login.Email && u.Password == login.Password);
    if (user is null)
    {
        return Fail<LoginResponseDto>(HttpStatusCode.Unauthorized, "Wrong email or password");
    }
    var token = new JwtSecurityToken(claims: [new Claim(ClaimTypes.Email, user.Email)], expires: DateTime.UtcNow.AddHours(1),
        signingCredentials: new SigningCredentials(signingKey, SecurityAlgorithms.HmacSha256));
    return Success(new LoginResponseDto { accessToken = new JwtSecurityTokenHandler().WriteToken(token) });
});

// Every Command/ route needs a bearer token that this run issued and that has not expired.
var command = app.MapGroup("/Command").AddEndpointFilter(async (context, next) =>
{
    var user = SignedInUser(context.HttpContext);
    if (user is null)
    {
        return Results.Unauthorized();
    }
    context.HttpContext.Items[nameof(StubUser)] = user;
    return await next(context);
});

command.MapGet("/get-companies/{status}", (HttpContext context, string status) =>
    Success(new GetCompaniesResponseDto
    {
        Companies = data.Companies.Where(c => UserOf(context).CompanyIds.Contains(c.customer_id) && HasStatus(status, c.active == true)).ToList()
    }));

command.MapGet("/check-person-permission-for-company/{companyId:int}", (HttpContext context, int companyId) =>
    CompanyRefusal(UserOf(context), companyId) is { } error ? Fail<bool>(HttpStatusCode.Forbidden, error) : Success(true));

command.MapGet("/check-person-permission-for-site/{siteId:int}", (HttpContext context, int siteId) =>
    SiteRefusal(UserOf(context), siteId) is { } error ? Fail<bool>(HttpStatusCode.Forbidden, error) : Success(true));

command.MapGet("/get-sites/{companyId:int}/{status}", (HttpContext context, int companyId, string status) =>
    CompanyRefusal(UserOf(context), companyId) is { } error
        ? Fail<GetSitesResponseDto>(HttpStatusCode.Forbidden, error)
        : Success(new GetSitesResponseDto { Sites = data.Sites.Where(s => s.customer_id == companyId && HasStatus(status, s.active)).ToList() }));

command.MapGet("/get-domains/{siteId:int}/{status}", (HttpContext context, int siteId, string status) =>
    SiteRefusal(UserOf(context), siteId) is { } error
        ? Fail<GetDomainsResponseDto>(HttpStatusCode.Forbidden, error)
        : Success(new GetDomainsResponseDto { Domains = data.Domains.Where(d => d.customer_plan_site_id == siteId && HasStatus(status, d.active)).ToList() }));

command.MapGet("/get-gitlab-token/{siteId:int}", (HttpContext context, int siteId) =>
{
    if (SiteRefusal(UserOf(context), siteId) is { } error)
    {
        return Fail<GetGitlabTokenResponseDto>(HttpStatusCode.Forbidden, error);
    }
    var token = Convert.ToHexString(RandomNumberGenerator.GetBytes(20));
    repositoryTokens[token] = siteId;
    return Success(new GetGitlabTokenResponseDto { AccessToken = token, UserHasPermission = true });
});

// Git smart HTTP: clone, fetch and push of customers/{companyId}/{siteId}.git, for user oauth2 with
// a repository token of that very site as password.
app.Map("/customers/{companyId:int}/{siteId:int}.git/{**rest}", async (HttpContext context, int companyId, int siteId) =>
{
    var header = context.Request.Headers.Authorization.ToString();
    var credentials = header.StartsWith("Basic ") ? Encoding.UTF8.GetString(Convert.FromBase64String(header[6..])).Split(':', 2) : [];
    if (credentials is not ["oauth2", var token] || !repositoryTokens.TryGetValue(token, out var tokenSiteId) || tokenSiteId != siteId)
    {
        // libgit2 sends credentials only after this challenge.
        context.Response.Headers.WWWAuthenticate = "Basic realm=\"git\"";
        context.Response.StatusCode = StatusCodes.Status401Unauthorized;
        return;
    }
    if (!data.Sites.Any(s => s.customer_plan_site_id == siteId && s.customer_id == companyId))
    {
        context.Response.StatusCode = StatusCodes.Status404NotFound;
        return;
    }

    var start = new ProcessStartInfo("git", "http-backend") { RedirectStandardInput = true, RedirectStandardOutput = true };
    start.Environment["GIT_PROJECT_ROOT"] = repositoryRoot;
    start.Environment["GIT_HTTP_EXPORT_ALL"] = "1";
    start.Environment["PATH_INFO"] = context.Request.Path.Value;
    start.Environment["QUERY_STRING"] = context.Request.QueryString.Value?.TrimStart('?') ?? "";
    start.Environment["REQUEST_METHOD"] = context.Request.Method;
    start.Environment["CONTENT_TYPE"] = context.Request.ContentType ?? "";
    // Without a user, git http-backend refuses a push.
    start.Environment["REMOTE_USER"] = "oauth2";
    using var backend = Process.Start(start)!;
    var input = context.Request.Body.CopyToAsync(backend.StandardInput.BaseStream).ContinueWith(_ => backend.StandardInput.Close());

    // A CGI answer: header lines, an empty line, then the body.
    var output = backend.StandardOutput.BaseStream;
    for (var line = ReadLine(output); line != ""; line = ReadLine(output))
    {
        var field = line.Split(':', 2);
        if (field[0] == "Status")
        {
            context.Response.StatusCode = int.Parse(field[1].Trim()[..3]);
        }
        else
        {
            context.Response.Headers[field[0]] = field[1].Trim();
        }
    }
    await output.CopyToAsync(context.Response.Body);
    await input;
    await backend.WaitForExitAsync();
});

app.Run();

StubUser? SignedInUser(HttpContext context)
{
    try
    {
        var principal = new JwtSecurityTokenHandler().ValidateToken(context.Request.Headers.Authorization.ToString()["Bearer ".Length..],
            new TokenValidationParameters { ValidateIssuer = false, ValidateAudience = false, IssuerSigningKey = signingKey }, out _);
        return data.Users.FirstOrDefault(u => u.Email == principal.FindFirstValue(ClaimTypes.Email));
    }
    catch (Exception)
    {
        return null;
    }
}

string? CompanyRefusal(StubUser user, int companyId) =>
    !data.Companies.Any(c => c.customer_id == companyId) ? $"Company {companyId} not found"
    : !user.CompanyIds.Contains(companyId) ? $"You have no permission for company {companyId}"
    : null;

string? SiteRefusal(StubUser user, int siteId) =>
    data.Sites.FirstOrDefault(s => s.customer_plan_site_id == siteId) is not { } site ? $"Site {siteId} not found"
    : !user.CompanyIds.Contains(site.customer_id) ? $"You have no permission for site {siteId}"
    : null;

// Each site's bare repository, where it is missing, with a first commit on main.
void CreateRepository(Site site)
{
    var path = Path.Combine(repositoryRoot, "customers", site.customer_id.ToString(), $"{site.customer_plan_site_id}.git");
    if (Directory.Exists(path))
    {
        return;
    }
    var work = Directory.CreateTempSubdirectory().FullName;
    File.WriteAllText(Path.Combine(work, "index.html"), $"<h1>{site.site_name}</h1>\n<p>{site.site_description}</p>\n");
    Git(work, "init", "-q", "-b", "main");
    Git(work, "add", ".");
    Git(work, "-c", "user.name=Platform", "-c", "user.email=platform@localhost", "commit", "-q", "-m", "First commit");
    Git(work, "clone", "-q", "--bare", work, path);
    Directory.Delete(work, true);
}

static void Git(string directory, params string[] args)
{
    var start = new ProcessStartInfo("git") { WorkingDirectory = directory };
    foreach (var arg in args)
    {
        start.ArgumentList.Add(arg);
    }
    using var git = Process.Start(start)!;
    git.WaitForExit();
}

static string ReadLine(Stream stream)
{
    var line = new StringBuilder();
    for (int b; (b = stream.ReadByte()) is not (-1 or '\n');)
    {
        if (b != '\r')
        {
            line.Append((char)b);
        }
    }
    return line.ToString();
}

static StubUser UserOf(HttpContext context) => (StubUser)context.Items[nameof(StubUser)]!;

static bool HasStatus(string status, bool active) => status == "all" || status == (active ? "active" : "inactive");

static IResult Success<T>(T data) =>
    Results.Json(new ApiResult<T> { HttpStatusCode = HttpStatusCode.OK, IsSuccess = true, Data = data });

static IResult Fail<T>(HttpStatusCode code, string error) =>
    Results.Json(new ApiResult<T> { HttpStatusCode = code, IsSuccess = false, Error = error }, statusCode: (int)code);

record LoginRequest(string Email, string Password);

record StubUser(string Email, string Password, int[] CompanyIds);

record StubData(List<StubUser> Users, List<Customer> Companies, List<Site> Sites, List<Domain> Domains);
