/*
 * Commits and pushes local changes in the selected site's repository. It requires a non-empty
 * comment and a selected company and site, fetches and stores a repository token from the API, and
 * then works only on the main branch. It makes a commit from all changes when the working tree is
 * dirty. It pushes when there is a new commit or earlier commits that origin/main lacks. Each
 * return statement yields exit code 0.
 */
using System;
using System.ComponentModel;
using System.Threading.Tasks;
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
    public class PushCommand : AsyncCommand<PushCommand.Settings>
    {
        public sealed class Settings : CommandSettings
        {
            [CommandArgument(0, "<COMMENT>")]
            [Description("Comment for the commit")]
            public string comment { get; set; }
            
            [CommandOption("-p|--path <VALUES>")]
            [Description("Path to clone the repository")]
            public string path { get; set; }
        }


        private readonly ICommandClient _commandApiClient;

        public PushCommand(ICommandClient commandApiClient)
        {
            _commandApiClient = commandApiClient;
        }

        public override async Task<int> ExecuteAsync(CommandContext context, Settings settings)
        {
            if (String.IsNullOrEmpty(settings.comment))
            {
                AnsiConsole.MarkupLine("[red]Please enter a comment for the commit[/] ");
                return 0;
            }
            
            var currentSiteId = await UserDataHelper.GetUserDataAsync(UserDataKeyConstant.CurrentSite);
            var currentCompanyId = await UserDataHelper.GetUserDataAsync(UserDataKeyConstant.CurrentCompany);

            if (string.IsNullOrEmpty(currentSiteId) || string.IsNullOrEmpty(currentCompanyId))
            {
                AnsiConsole.MarkupLine("[red]Please select a site first, with 'set site Y' command[/]");
                return 0;
            }

            // A non-numeric stored site id throws here, outside the try.
            var siteId = Convert.ToInt32(currentSiteId);
            
            var gitlabtoken = await _commandApiClient.GetGitlabTokenAsync(siteId);
            
            if (!gitlabtoken.IsSuccess || gitlabtoken.Data == null)
            {
                AnsiConsole.MarkupLine($"[red]{gitlabtoken.Error}[/]");
                return 0;
            }

            await UserDataHelper.UpdateUserDataAsync(UserDataKeyConstant.GitlabCompanyAccessToken, gitlabtoken.Data.AccessToken);
            
            var accessToken = await UserDataHelper.GetUserDataAsync(UserDataKeyConstant.AccessToken);

            // The email from the token serves as both the name and the address of the commit
            // author and committer.
            string email = await JwtDecoder.ExtractEmailFromToken();

            string repoPath = settings.path ?? Environment.CurrentDirectory;

            Repository repo = null;
            try
            {
                repo = new Repository(repoPath);
               
                // Check current branch
                var currentBranch = repo.Head.FriendlyName;
                // Only a HEAD on the local branch named main passes; a detached HEAD or any other
                // branch stops here with nothing changed.
                if (currentBranch != "main")
                {
                    AnsiConsole.MarkupLine($"[yellow]Operation cancelled. Please switch to the main branch if needed.[/]");
                    return 0;
                }
                
                // Check for changes
                var status = new StatusOptions
                {
                    DetectRenamesInIndex = true,
                    DetectRenamesInWorkDir = true
                };
                // Rename detection only groups deletions and additions into renames; it does not
                // change whether the status counts as dirty.
                var repoStatus = repo.RetrieveStatus(status);

                // Check unpushed commits
                var localBranch = repo.Branches["main"];
                var remoteBranch = repo.Branches["origin/main"];
                // Only commits that "origin/main" lacks count as unpushed, not a remote branch that
                // is ahead. It needs "origin/main" to exist locally.
                bool hasUnpushedCommits = repo.ObjectDatabase.CalculateHistoryDivergence(localBranch.Tip, remoteBranch.Tip).AheadBy > 0;

                // For example, a clean tree with two local commits ahead gives false and true, so
                // nothing is committed and only the push runs; a dirty tree with nothing ahead
                // commits first and then pushes.
                bool hasUncommittedChanges = repoStatus.IsDirty;

                // Determine if push is needed
                if (!hasUncommittedChanges && !hasUnpushedCommits)
                {
                    AnsiConsole.MarkupLine("[green]No changes detected to push.[/]");
                    return 0;
                }

                PushOptions pushOptions = null;

                // Create a commit if there are uncommitted changes
                if (hasUncommittedChanges)
                {
                    // The "*" pathspec stages every non-ignored change, including new and deleted
                    // files, so the commit covers the whole working tree.
                    LibGit2Sharp.Commands.Stage(repo, "*");

                    var author = new Signature(email, email, DateTimeOffset.Now);
                    repo.Commit(settings.comment, author, author);
                }
                // These are the same credentials pull uses: the fetched token as password under a
                // fixed user name, plus the API access token in a custom header. Pushing a Branch
                // sends it to its tracked upstream, so main must track a remote branch.
                pushOptions = new PushOptions
                {

                    CredentialsProvider = (_url, _user, _cred) => new UsernamePasswordCredentials
                    {
                        Username = "oauth2",
                        Password = gitlabtoken.Data.AccessToken
                    },
                    CustomHeaders = new[] { $"x-api-bearer-token: {accessToken}" }
                };

                // Push the changes to the remote
                repo.Network.Push(localBranch, pushOptions);

                AnsiConsole.MarkupLine("[green]Commit and push operations completed successfully![/]");
            }
            catch (Exception ex)
            {
                AnsiConsole.MarkupLine("[red]Company repo has error, please contact administrator : " + Markup.Escape(ex.Message) +
                                       "[/]");
                return 0;
            }
            finally
            {
                // This disposal also runs for the early returns inside the try.
                repo?.Dispose();
            }

            return 0;
        }
    }
}
