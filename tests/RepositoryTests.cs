using LibGit2Sharp;
using Xunit;

namespace IxriNia.Tests;

/// <summary>
/// pull and push of the picked site's repository on the stand-in's git server.
/// </summary>
[Collection(nameof(StandIn))]
public class RepositoryTests
{
    private static string PickSite()
    {
        Cli.SignIn();
        Cli.Run("set", "company", "1");
        Cli.Run("set", "site", "101");
        // The picked site is kept by the CLI, so only an empty folder for the clone is returned.
        return Directory.CreateTempSubdirectory().FullName;
    }

    [Fact]
    public void Pull_clones_the_site_and_later_brings_what_was_pushed()
    {
        var first = PickSite();
        var second = Directory.CreateTempSubdirectory().FullName;
        Assert.Contains("Repository cloned successfully", Cli.Run("pull", "-p", first));
        Assert.True(File.Exists(Path.Combine(first, "index.html")));
        Cli.Run("pull", "-p", second);
        var page = $"<p>{Guid.NewGuid()}</p>";
        File.WriteAllText(Path.Combine(second, "index.html"), page);
        Cli.Run("push", "From the second clone", "-p", second);

        Assert.Contains("Repository pulled successfully", Cli.Run("pull", "-p", first));

        Assert.Equal(page, File.ReadAllText(Path.Combine(first, "index.html")));
    }

    [Fact]
    public void Push_commits_all_changes_on_main_to_the_server()
    {
        var path = PickSite();
        Cli.Run("pull", "-p", path);
        // Straight after a clone there is nothing to commit.
        Assert.Contains("No changes detected to push.", Cli.Run("push", "Nothing", "-p", path));
        var comment = $"New page {Guid.NewGuid()}";
        File.WriteAllText(Path.Combine(path, "about.html"), $"<h1>{comment}</h1>");

        Assert.Contains("Commit and push operations completed successfully!", Cli.Run("push", comment, "-p", path));

        using var server = new Repository(StandIn.RepositoryPath(1, 101));
        Assert.Equal(comment, server.Branches["main"].Tip.MessageShort);
        // The commit is expected to carry the signed-in user's email as author.
        Assert.Equal("anna@example.com", server.Branches["main"].Tip.Author.Email);
        Assert.NotNull(server.Branches["main"].Tip["about.html"]);
    }

    [Fact]
    public void Pull_and_push_refuse_without_a_site_or_off_main()
    {
        var path = PickSite();
        Cli.Run("pull", "-p", path);
        using (var repo = new Repository(path))
        {
            // A new branch is checked out so the push starts off main.
            LibGit2Sharp.Commands.Checkout(repo, repo.CreateBranch("feature"));
        }
        File.WriteAllText(Path.Combine(path, "draft.html"), "draft");

        Assert.Contains("Please switch to the main branch", Cli.Run("push", "Draft", "-p", path));

        // Setting the company again drops the picked site.
        Cli.Run("set", "company", "1");
        Assert.Contains("Please select a site first", Cli.Run("pull", "-p", path));
    }
}
