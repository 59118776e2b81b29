/*
 * Logs in by sending an email and password to the auth API, prompting for the password when it
 * isn't passed as an argument. On success it clears stored user data, saves the returned access
 * token and shows a banner; on failure it prints the API's error text.
 */
using System.ComponentModel;
using IxriNia.Clients;
using IxriNia.Helpers;
using Spectre.Console;
using Spectre.Console.Cli;

namespace IxriNia.Commands
{
    public class LoginCommand : AsyncCommand<LoginCommand.Settings>
    {
        public sealed class Settings : CommandSettings
        {
            [CommandArgument(0, "<email>")]
            [Description("Your email")]
            public string email { get; set; }

            [CommandArgument(1, "[password]")]
            [Description("Your password; asked for when left out, so that it stays out of the shell history")]
            public string password { get; set; }
        }

        private readonly IAuthClient _apiAuthClient;

        public LoginCommand(IAuthClient apiAuthClient){
            _apiAuthClient = apiAuthClient;
        }

        public override async Task<int> ExecuteAsync(CommandContext context, Settings settings)
        {
            // Secret() masks the typed characters; the prompt appears only when the argument was
            // left out.
            settings.password ??= AnsiConsole.Prompt(new TextPrompt<string>("Password:").Secret());
            var apiResult = await _apiAuthClient.LoginAsync(settings.email, settings.password);

            if (apiResult.IsSuccess)
            {
                // Update user data
                await UserDataHelper.DeleteUserDataAsync();
                // The deletion above runs first, so it cannot remove the token written here.
                await UserDataHelper.UpdateUserDataAsync(UserDataKeyConstant.AccessToken, apiResult.Data.accessToken);
                AnsiConsole.Write(new FigletText("IxriNia").LeftJustified().Color(Color.Green));
            }
            else
            {
                AnsiConsole.MarkupLine($"[red]{apiResult.Error}[/]");
            }
            return 0;
        }
    }
}
