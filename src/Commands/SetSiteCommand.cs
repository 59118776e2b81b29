/*
 * Selects the active site after the API confirms access to it, and stores its id locally without
 * changing the stored company.
 */
using System.ComponentModel;
using IxriNia.Clients;
using IxriNia.Helpers;
using Spectre.Console;
using Spectre.Console.Cli;

namespace IxriNia.Commands
{
    internal class SetSiteCommand : AsyncCommand<SetSiteCommand.Settings>
    {

        public sealed class Settings : CommandSettings
        {
            [CommandArgument(0, "<SiteId>")]
            [Description("Site ID")] 
            public int SiteId { get; set; }
        }

        private readonly ICommandClient _commandApiClient;

        public SetSiteCommand(ICommandClient commandApiClient)
        {
            _commandApiClient = commandApiClient;
        }

        public override async Task<int> ExecuteAsync(CommandContext context, Settings settings)
        {
            var checkResult = await _commandApiClient.CheckPersonPermissionForSiteAsync(settings.SiteId);

            if (!checkResult.IsSuccess)
            {
                // The API's error text is printed and exit code 1 is returned, leaving the
                // previous site selection unchanged.
                AnsiConsole.MarkupLine($"[red]{checkResult.Error}[/]");
                return 1;
            }
            
            // Pull and push need both this value and a stored company; setting a company later
            // clears this value again.
            await UserDataHelper.UpdateUserDataAsync(UserDataKeyConstant.CurrentSite, settings.SiteId.ToString());
            AnsiConsole.MarkupLine("[green]Site set successfully[/]");
            return 0;

        }
    }
}
