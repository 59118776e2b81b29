/*
 * Fetches the companies with a given status through ICommandClient and prints them as a table
 * followed by their count. The status is checked by hand before the call; an invalid status, a
 * failed response or a missing list each print a red message and still return 0.
 */
using IxriNia.Clients;
using Spectre.Console;
using Spectre.Console.Cli;
using System.ComponentModel;

namespace IxriNia.Commands
{
    public class GetCompaniesCommand : AsyncCommand<GetCompaniesCommand.Settings>
    {
        private readonly ICommandClient _commandApiClient;

        /// <summary>
        /// The client is supplied by the container that TypeRegistrar builds in Program.
        /// </summary>
        public GetCompaniesCommand(ICommandClient commandApiClient)
        {
            _commandApiClient = commandApiClient;
        }
        public sealed class Settings : CommandSettings
        {
            [CommandOption("-s|--status <VALUES>")]
            [Description("Status of the companies, allowed values: active,inactive,all")]
            [DefaultValue("all")]
            [System.ComponentModel.DataAnnotations.AllowedValues("active", "inactive", "all")]
            public string status { get; set; }
        }

        public override async Task<int> ExecuteAsync(CommandContext context, Settings settings)
        {
            // The check repeats the option's allowed values, so a value other than active,
            // inactive or all never reaches the API; the option is all when not given.
            if(string.IsNullOrEmpty(settings.status) || (settings.status != "active" && settings.status != "inactive" && settings.status != "all"))
            {
                AnsiConsole.MarkupLine("[red]Status is not valid, allowed values: active,inactive,all[/]");
                return 0;
            }   
            var response = await _commandApiClient.GetCompaniesAsync(settings.status);

            if (!response.IsSuccess || response.Data?.Companies == null)
            {
                AnsiConsole.MarkupLine("[red]Companies not found[/]");
                return 0;
            }

            var table = new Table();
            table.AddColumn(new TableColumn("COMPANY ID").Centered());
            table.AddColumn(new TableColumn("FULL NAME").Centered());
            table.AddColumn(new TableColumn("NAME").Centered());
            table.AddColumn(new TableColumn("EMAIL").Centered());
            table.AddColumn(new TableColumn("STATUS").Centered());

            var companies = response.Data.Companies;
            foreach (var company in companies)
            {
                // Null company names and emails become empty text, and a customer with no first or
                // last name shows a single space under FULL NAME.
                table.AddRow(company.customer_id.ToString(),
                                $"{company.first_name} {company.last_name}",
                                company.company_name ?? "",
                                company.email ?? "",
                                company.active.Value ? "Active" : "Inactive");
            }

            AnsiConsole.Write(table);
            AnsiConsole.MarkupLine($"[green]Total {companies.Count} companies founds[/]");
            return 0;
        }
    }

}
