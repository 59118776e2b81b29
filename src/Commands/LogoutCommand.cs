/*
 * Logs out by deleting locally stored user data through UserDataHelper and reporting success; it
 * makes no API call and always exits with 0.
 */
using IxriNia.Helpers;
using Spectre.Console;
using Spectre.Console.Cli;

namespace IxriNia.Commands
{
    public class LogoutCommand : AsyncCommand<LogoutCommand.Settings>
    {
        public sealed class Settings : CommandSettings
        {
        }

        public override async Task<int> ExecuteAsync(CommandContext context, Settings settings)
        {
            await UserDataHelper.DeleteUserDataAsync();
            AnsiConsole.MarkupLine("[green]Logout successfully[/]");
            return 0;
        }
    }
}
