/*
 * Lists the domains of the site stored as the current site, filtered by status, as a table. The
 * site id is read from saved user data, so set site must have run first; the status check, the
 * lookup and the API call each end the command with 0 on failure after printing a red message.
 */
using IxriNia.Clients;
using IxriNia.Helpers;
using Spectre.Console;
using Spectre.Console.Cli;
using System.ComponentModel;

namespace IxriNia.Commands
{
    public class GetDomainsCommand : AsyncCommand<GetDomainsCommand.Settings>
    {
        private readonly ICommandClient _commandApiClient;

        public GetDomainsCommand(ICommandClient commandApiClient)
        {
            _commandApiClient = commandApiClient;
        }
        public sealed class Settings : CommandSettings
        {
            [CommandOption("-s|--status <VALUES>")]
            [Description("Status of the domains, allowed values: active,inactive,all")]
            [DefaultValue("all")]
            [System.ComponentModel.DataAnnotations.AllowedValues("active", "inactive", "all")]
            public string status { get; set; }
        }

        public override async Task<int> ExecuteAsync(CommandContext context, Settings settings)
        {
            if (string.IsNullOrEmpty(settings.status) || (settings.status != "active" && settings.status != "inactive" && settings.status != "all"))
            {
                AnsiConsole.MarkupLine("[red]Status is not valid, allowed values: active,inactive,all[/]");
                return 0;
            }
            // GetUserDataAsync returns an empty string for a key that was never saved, which the
            // next check treats as no site selected.
            var currentSite = await UserDataHelper.GetUserDataAsync(UserDataKeyConstant.CurrentSite);
            if (string.IsNullOrEmpty(currentSite))
            {
                AnsiConsole.MarkupLine("[red]Please select a site first, with 'set site Y' command[/]");
                return 0;
            }  
            // Convert.ToInt32 throws FormatException if the stored value is not a number.
            var response = await _commandApiClient.GetDomainsAsync(Convert.ToInt32(currentSite), settings.status);

            if (!response.IsSuccess || response.Data?.Domains == null)
            {
                // Unlike the other list commands, the client's Error text is printed here, so an
                // empty error gives an empty red line.
                AnsiConsole.MarkupLine($"[red]{response.Error}[/]");
                return 0;
            }

            var table = new Table();
            table.AddColumn(new TableColumn("ID").Centered());
            table.AddColumn(new TableColumn("NAME").Centered());
            table.AddColumn(new TableColumn("STATUS").Centered());
            table.AddColumn(new TableColumn("ISMAIN").Centered());

            var domains = response.Data.Domains;
            foreach (var domain in domains)
            {
                // ISMAIN shows Main for the main domain and stays empty otherwise.
                table.AddRow(domain.tCustomer_plan_site_domain_id.ToString(), domain.domain_name, domain.active ? "Active" : "Inactive", domain.main_domain ? "Main" : "");
            }

            AnsiConsole.Write(table);
            AnsiConsole.MarkupLine($"[green]Total {domains.Count} domains founds[/]");
            return 0;
        }
    }
}
