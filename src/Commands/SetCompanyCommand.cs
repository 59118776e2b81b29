/*
 * Selects the active company after the API confirms the user may access it, and stores its id
 * locally for later pull and push commands.
 */
using System.ComponentModel;
using IxriNia.Clients;
using IxriNia.Helpers;
using Spectre.Console;
using Spectre.Console.Cli;

namespace IxriNia.Commands
{
    public class SetCompanyCommand : AsyncCommand<SetCompanyCommand.Settings>
    {
        public sealed class Settings : CommandSettings
        {
            [CommandArgument(0, "<CompanyId>")]
            [Description("Company ID")] 
            public int CompanyId { get; set; }
        }

        private readonly ICommandClient _commandApiClient;

        public SetCompanyCommand(ICommandClient commandApiClient)
        {
            _commandApiClient = commandApiClient;
        }

        public override async Task<int> ExecuteAsync(CommandContext context, Settings settings)
        {
            // A non-integer argument is rejected by the command parser before this runs.
            var checkResult = await _commandApiClient.CheckPersonPermissionForCompanyAsync(settings.CompanyId);

            if (!checkResult.IsSuccess)
            {
                AnsiConsole.MarkupLine($"[red]{checkResult.Error}[/]");
                return 1;
            }
            // The site is cleared first so that a site chosen under another company isn't kept;
            // pull and push treat the empty value as unset and ask for a site.
            await UserDataHelper.UpdateUserDataAsync(UserDataKeyConstant.CurrentSite, "");
            await UserDataHelper.UpdateUserDataAsync(UserDataKeyConstant.CurrentCompany, settings.CompanyId.ToString());
            AnsiConsole.MarkupLine("[green]Company set successfully[/]");
            return 0;
        }
    }
}
