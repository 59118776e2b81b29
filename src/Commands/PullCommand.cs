/*
 * Brings the selected site's repository into a local directory. It requires a company and site
 * chosen earlier with the set commands, asks the API for a repository token and stores it. It then
 * pulls when the target path already holds a git repository and clones into it otherwise. Git
 * requests authenticate with the fetched token as password and also carry the user's API access
 * token in a custom header. Each return statement, error paths included, gives exit code 0.
 */
using System.ComponentModel;
using IxriNia.Clients;
using IxriNia.Dtos;
using IxriNia.Extensions;
using IxriNia.Helpers;
using LibGit2Sharp;
using LibGit2Sharp.Handlers;
using Spectre.Console;
using Spectre.Console.Cli;

namespace IxriNia.Commands
{
    public class PullCommand : AsyncCommand<PullCommand.Settings>
    {
        public sealed class Settings : CommandSettings
        {
            [CommandOption("-p|--path <VALUES>")]
            [Description("Path to clone the repository")]
            public string path { get; set; }
        }


        private readonly ICommandClient _commandApiClient;

        public PullCommand(ICommandClient commandApiClient)
        {
            _commandApiClient = commandApiClient;
        }

        public override async Task<int> ExecuteAsync(CommandContext context, Settings settings)
        {
            var currentSiteId = await UserDataHelper.GetUserDataAsync(UserDataKeyConstant.CurrentSite);
            var currentCompanyId = await UserDataHelper.GetUserDataAsync(UserDataKeyConstant.CurrentCompany);

            if (string.IsNullOrEmpty(currentSiteId) || string.IsNullOrEmpty(currentCompanyId))
            {
                AnsiConsole.MarkupLine("[red]Please select a site first, with 'set site Y' command[/]");
                return 0;
            }

            // A stored site id that isn't an integer makes this throw, since it runs before the
            // try.
            var siteId = Convert.ToInt32(currentSiteId);

            var gitlabtoken = await _commandApiClient.GetGitlabTokenAsync(siteId);

            if(!gitlabtoken.IsSuccess || gitlabtoken.Data == null)
            {
                AnsiConsole.MarkupLine($"[red]{gitlabtoken.Error}[/]");
                return 0;
            }
            await UserDataHelper.UpdateUserDataAsync(UserDataKeyConstant.GitlabCompanyAccessToken, gitlabtoken.Data.AccessToken);

            var accessToken = await UserDataHelper.GetUserDataAsync(UserDataKeyConstant.AccessToken);

            // The email becomes both the name and the address of the merge signature when the pull
            // has to create a merge commit.
            string email = await JwtDecoder.ExtractEmailFromToken();

            string repoPath = settings.path ?? Environment.CurrentDirectory;

            try
            {
                // The clone URL is this value plus customers/<company>/<site>.git with no
                // separator added, so the configured value needs a trailing slash; company 3 and
                // site 7 end in customers/3/7.git.
                string gitlabUrl = ConfigurationExtension.Configuration.GetSection("GitlabServer").Value;

                CloneOptions cloneOptions = new CloneOptions();
                // The callback ignores the URL and the requested credential types, and always
                // answers with the fixed user name and the fetched token.
                cloneOptions.FetchOptions.CredentialsProvider = (_url, _user, _cred) => new UsernamePasswordCredentials
                {
                    Username = "oauth2",
                    Password = gitlabtoken.Data.AccessToken
                };
                cloneOptions.FetchOptions.CustomHeaders = new[] { $"x-api-bearer-token: {accessToken}" };

                if (Repository.IsValid(repoPath))
                {
                    using (var repo = new Repository(repoPath))
                    {
                        // This lookup needs a remote named origin; without one it throws and the
                        // catch below reports the error.
                        var refspecs = repo.Network.Remotes["origin"].FetchRefSpecs.Select(x => x.Specification);
                        var pullOptions = new PullOptions
                        {
                            FetchOptions = cloneOptions.FetchOptions
                        };

                        LibGit2Sharp.Commands.Pull(repo, new Signature(email, email, DateTimeOffset.Now), pullOptions);
                        AnsiConsole.MarkupLine("[green]Repository pulled successfully to " + repoPath + "[/]");
                        return 0;
                    }
                }
                else
                {
                    Repository.Clone(gitlabUrl + "customers/" + currentCompanyId + "/" + currentSiteId + ".git", repoPath,
                        cloneOptions);
                    AnsiConsole.MarkupLine("[green]Repository cloned successfully to " + repoPath + "[/]");
                }
            }
            catch (Exception ex)
            {
                AnsiConsole.MarkupLine("[red] Company repo has error, please contact administrator : " + Markup.Escape(ex.Message) +
                                       "[/]");
            }

            return 0;
        }
    }
}
