/*
 * Prints the most recent commits of a local git repository as a console table. It opens the
 * repository at the given path or the current directory, walks history from HEAD and writes one
 * row per commit with hash, author, date and subject. Errors from opening or reading the
 * repository are shown in red with exit code -1.
 */
using System.ComponentModel;
using LibGit2Sharp;
using IxriNia.Clients;
using Spectre.Console;
using Spectre.Console.Cli;

namespace IxriNia.Commands
{
    public class HistoryCommand : AsyncCommand<HistoryCommand.Settings>
    {
        public sealed class Settings : CommandSettings
        {
            [CommandOption("-p|--path <VALUES>")]
            [Description("Path to the repository")]
            public string Path { get; set; }

            [CommandOption("-n|--number <VALUE>")]
            [Description("Number of commits to show (default: 10)")]
            public int NumberOfCommits { get; set; } = 10;
        }

        private readonly ICommandClient _commandApiClient;

        public HistoryCommand(ICommandClient commandApiClient)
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
                // Take is lazy, so the commit walk actually runs in the foreach below, still
                // inside the try; a count of zero or less yields an empty table.
                var commits = repo.Commits.Take(settings.NumberOfCommits);

                // git log
                var table = new Table();
                table.AddColumn("Commit Hash");
                table.AddColumn("Author");
                table.AddColumn("Date");
                table.AddColumn("Message");

                foreach (var commit in commits)
                {
                    // The hash is cut to its first seven characters. Names and subjects are
                    // escaped because square brackets in them would otherwise be read as Spectre
                    // markup.
                    table.AddRow(
                        commit.Sha.Substring(0, 7),
                        Markup.Escape(commit.Author.Name),
                        commit.Author.When.ToString("yyyy-MM-dd HH:mm:ss"),
                        Markup.Escape(commit.MessageShort)
                    );
                }

                AnsiConsole.Write(table);
                return 0;
            }
            catch (Exception ex)
            {
                AnsiConsole.MarkupLine($"[red]Error accessing repository: {Markup.Escape(ex.Message)}[/]");
                return -1;
            }
            finally
            {
                // repo stays null when the constructor throws, hence the null-conditional call.
                repo?.Dispose();
            }
        }
    }   
}
