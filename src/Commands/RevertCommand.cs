/*
 * Reverts one commit, found by a hash prefix, in a local repository by creating a new commit that
 * undoes it. The search covers history reachable from HEAD, the revert commit is signed with the
 * repository's configured user, and the user is told to push separately. Not found, conflicts and
 * caught errors give exit code -1; success gives 0.
 */
using System.ComponentModel;
using IxriNia.Clients;
using LibGit2Sharp;
using Spectre.Console;
using Spectre.Console.Cli;

namespace IxriNia.Commands
{
    public class RevertCommand : AsyncCommand<RevertCommand.Settings>
    {
        public sealed class Settings : CommandSettings
        {
            [CommandArgument(0, "<COMMIT_HASH>")]
            [Description("Hash of the commit to revert")]
            public string CommitHash { get; set; }

            [CommandOption("-p|--path <VALUES>")]
            [Description("Path to the repository")]
            public string Path { get; set; }
        }

        private readonly ICommandClient _commandApiClient;

        public RevertCommand(ICommandClient commandApiClient)
        {
            _commandApiClient = commandApiClient;
        }

        public override async Task<int> ExecuteAsync(CommandContext context, Settings settings)
        {
            string repoPath = settings.Path ?? Environment.CurrentDirectory;

            Repository repo = null;
            try
            {
                repo = new Repository(repoPath);
                // Find the commit
                var commit = repo.Commits.FirstOrDefault(c => c.Sha.StartsWith(settings.CommitHash));

                // Matching is a case-sensitive prefix test against lowercase hex, so uppercase
                // input finds nothing. A short prefix shared by several commits picks the first
                // one walked, and an empty argument matches the first commit, HEAD.
                if (commit == null)
                {
                    AnsiConsole.MarkupLine($"[red]Commit with hash {settings.CommitHash} not found.[/]");
                    return -1;
                }

                // Revert the commit
                var result = repo.Revert(commit, GetSignature(repo));

                // With conflicts, no commit is made and the conflicted files stay in the working
                // tree for manual resolution.
                if (result.Status == RevertStatus.Conflicts)
                {
                    AnsiConsole.MarkupLine($"[yellow]Revert resulted in conflicts. Please resolve them manually.[/]");
                    return -1;
                }

                AnsiConsole.MarkupLine($"[green]Successfully reverted commit {commit.Sha.Substring(0, 7)}[/]");
                AnsiConsole.MarkupLine($"Commit Message: {Markup.Escape(commit.MessageShort)}");
                AnsiConsole.MarkupLine("[yellow]If you want to push the changes to the remote repository, run the 'push' command.[/]");
            }
            catch (Exception ex)
            {
                AnsiConsole.MarkupLine($"[red]Error reverting commit: {Markup.Escape(ex.Message)}[/]");
                return -1;
            }
            finally
            {
                repo?.Dispose();
            }

            return 0;
        }

        private Signature GetSignature(Repository repo)
        {
            // repo.Config reads the combined configuration levels, and each missing key falls back
            // to a placeholder name or address.
            Configuration config = repo.Config;
            string name = config.Get<string>("user.name")?.Value ?? "Unknown";
            string email = config.Get<string>("user.email")?.Value ?? "unknown@example.com";
            
            return new Signature(name, email, DateTimeOffset.Now);
        }
    }
}
