/*
 * Lists the sites of the company stored as the current company, filtered by status, in a table.
 * The company id comes from saved user data written by set company; after the status check and
 * that lookup, the API is called and each site becomes one row with its description shortened.
 * Every failure path prints a red message and returns 0.
 */
using IxriNia.Clients;
using IxriNia.Helpers;
using Spectre.Console;
using Spectre.Console.Cli;
using System.ComponentModel;

namespace IxriNia.Commands
{
    public class GetSitesCommand : AsyncCommand<GetSitesCommand.Settings>
    {
        private readonly ICommandClient _commandApiClient;

        public GetSitesCommand(ICommandClient commandApiClient)
        {
            _commandApiClient = commandApiClient;
        }
        public sealed class Settings : CommandSettings
        {
            [CommandOption("-s|--status <VALUES>")]
            [Description("Status of the sites, allowed values: active,inactive,all")]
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
            // An unset company reads back as an empty string.
            var currentCompany = await UserDataHelper.GetUserDataAsync(UserDataKeyConstant.CurrentCompany);
            if (string.IsNullOrEmpty(currentCompany))
            {
                AnsiConsole.MarkupLine("[red]Set current company, with 'set company Y' command[/]");
                return 0;
            }
            // Throws FormatException when the saved company value is not numeric.
            var customerId = Convert.ToInt32(currentCompany);
            var response = await _commandApiClient.GetSitesAsync(customerId, settings.status);

            if (!response.IsSuccess || response.Data?.Sites == null)
            {
                AnsiConsole.MarkupLine("[red]Sites not found[/]");
                return 0;
            }

            var table = new Table();
            table.AddColumn(new TableColumn("SITE ID").Centered());
            table.AddColumn(new TableColumn("NAME").Centered());
            table.AddColumn(new TableColumn("DESCRIPTION").Centered());
            table.AddColumn(new TableColumn("STATUS").Centered());

            var sites = response.Data.Sites;
            foreach (var site in sites)
            {
                // The site object is changed in place: a null description becomes empty text
                // before the length check.
                site.site_description = site.site_description ?? "";
                // Descriptions longer than 30 characters keep their first 30 and get ... appended,
                // so a 45-character text is shown as 33 characters; one of exactly 30 is left as
                // is.
                var maxChars = 30;
                if (site.site_description.Length > maxChars)
                {
                    site.site_description = site.site_description.Substring(0, maxChars) + "...";
                }
                table.AddRow(site.customer_plan_site_id.ToString(), site.site_name, site.site_description, site.active ? "Active" : "Inactive");
            }

            AnsiConsole.Write(table);
            AnsiConsole.MarkupLine($"[green]Total {sites.Count} sites founds[/]");
            return 0;
        }
    }
}
