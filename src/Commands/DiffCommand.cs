/*
 * Lists the staged and unstaged changes of a local Git repository as a table of file and status.
 * ExecuteAsync opens the repository at the given path or the current directory, reads its status
 * with rename detection on and ignored files left out, and maps each entry's state to a coloured
 * label. Any exception is printed in red and returns -1, and the finally block disposes the
 * repository on every path.
 */
using LibGit2Sharp;
using Spectre.Console;
using Spectre.Console.Cli;
using System.ComponentModel;

namespace IxriNia.Commands
{
    public class DiffCommand : AsyncCommand<DiffCommand.Settings>
    {
        public sealed class Settings : CommandSettings
        {
            /// <summary>
            /// The value is only used as the path of an existing repository to open, not as a clone
            /// target; when it is omitted, the current directory is used.
            /// </summary>
            [CommandOption("-p|--path <VALUES>")]
            [Description("Path to clone the repository")]
            public string path { get; set; }
        }

        public override async Task<int> ExecuteAsync(CommandContext context, Settings settings)
        {
            var repoPath = settings.path ?? Environment.CurrentDirectory;
            Repository repo = null;
            try
            {
                // Throws when the path is not a repository, which ends in the catch block.
                repo = new Repository(repoPath);

                var options = new StatusOptions
                {
                    DetectRenamesInIndex = true,
                    DetectRenamesInWorkDir = true,
                    IncludeIgnored = false
                };

                var status = repo.RetrieveStatus(options);
                if (!status.IsDirty)
                {
                    AnsiConsole.MarkupLine($"[green]No changes detected.[/]");
                    return 0;
                }

                var table = new Table();
                table.AddColumn(new TableColumn("File"));
                table.AddColumn(new TableColumn("Status"));

                foreach (var entry in status)
                {
                    // The switch compares the whole state value, so a file with several flags set,
                    // such as one staged as new and then edited again (NewInIndex plus
                    // ModifiedInWorkdir), falls to Unknown.
                    var statusText = entry.State switch
                    {
                        FileStatus.NewInWorkdir => $"[green]New (Workdir)[/]",
                        FileStatus.ModifiedInWorkdir => $"[yellow]Modified (Workdir)[/]",
                        FileStatus.DeletedFromWorkdir => $"[red]Deleted (Workdir)[/]",
                        FileStatus.NewInIndex => $"[green]New (Index)[/]",
                        FileStatus.ModifiedInIndex => $"[yellow]Modified (Index)[/]",
                        FileStatus.DeletedFromIndex => $"[red]Deleted (Index)[/]",
                        FileStatus.RenamedInIndex => $"[blue]Renamed (Index)[/]",
                        FileStatus.RenamedInWorkdir => $"[blue]Renamed (Workdir)[/]",
                        FileStatus.TypeChangeInIndex => $"[magenta]Type Changed (Index)[/]",
                        FileStatus.TypeChangeInWorkdir => $"[magenta]Type Changed (Workdir)[/]",
                        _ => "[grey]Unknown[/]"
                    };

                    // The path is escaped so square brackets in a file name are shown as text
                    // rather than read as Spectre markup.
                    table.AddRow(Markup.Escape(entry.FilePath), statusText);
                }

                AnsiConsole.Write(table);
            }
            catch (Exception ex)
            {
                AnsiConsole.MarkupLine($"[red] Company repo has error, please contact administrator : {Markup.Escape(ex.Message)}[/]");
                return -1;
            }
            finally
            {
                if(repo is not null)
                {
                    repo.Dispose();
                }
            }
            return 0;
        }
    }
        
}
