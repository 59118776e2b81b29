using System.Diagnostics;
using Xunit;

namespace IxriNia.Tests;

/// <summary>
/// Runs the built program as a user types a command, from this project's output, where it keeps
/// its EvlatixData.json.
/// </summary>
public static class Cli
{
    public static string Run(params string[] args)
    {
        var start = Start("IxriNia.dll", args);
        start.RedirectStandardError = true;
        using var program = Process.Start(start)!;
        var error = program.StandardError.ReadToEndAsync();
        var output = program.StandardOutput.ReadToEnd();
        program.WaitForExit();
        return output + error.Result;
    }

    public static ProcessStartInfo Start(string assembly, params string[] args)
    {
        var start = new ProcessStartInfo("dotnet") { RedirectStandardOutput = true, WorkingDirectory = AppContext.BaseDirectory };
        start.ArgumentList.Add(Path.Combine(AppContext.BaseDirectory, assembly));
        foreach (var arg in args)
        {
            start.ArgumentList.Add(arg);
        }
        return start;
    }

    public static string SignIn(string password = "anna-pass") => Run("login", "anna@example.com", password);

    /// <summary>
    /// Signs in with the password left off the command line and typed at the prompt, in a terminal
    /// that script(1) makes, since the prompt needs one.
    /// </summary>
    public static string SignInAtThePrompt()
    {
        var start = new ProcessStartInfo("script", ["-qec", "dotnet IxriNia.dll login anna@example.com", "/dev/null"])
        {
            RedirectStandardInput = true, RedirectStandardOutput = true, WorkingDirectory = AppContext.BaseDirectory
        };
        using var program = Process.Start(start)!;
        program.StandardInput.WriteLine("anna-pass");
        program.StandardInput.Close();
        var output = program.StandardOutput.ReadToEnd();
        program.WaitForExit();
        return output;
    }
}

/// <summary>
/// The stand-in API and git server of stubs/, started once for the tests that need it, on the
/// loopback address that appsettings.json names.
/// </summary>
public sealed class StandIn : IDisposable
{
    private readonly Process _server;

    public StandIn()
    {
        _server = Process.Start(Cli.Start("PlatformStub.dll"))!;
        while (_server.StandardOutput.ReadLine() is { } line && !line.Contains("Now listening"))
        {
        }
        _ = _server.StandardOutput.BaseStream.CopyToAsync(Stream.Null);
    }

    public static string RepositoryPath(int companyId, int siteId) =>
        Path.Combine(AppContext.BaseDirectory, "repos", "customers", companyId.ToString(), $"{siteId}.git");

    public void Dispose()
    {
        _server.Kill(true);
        _server.WaitForExit();
    }
}

[CollectionDefinition(nameof(StandIn))]
public class StandInCollection : ICollectionFixture<StandIn>
{
}
