/*
 * Builds throwaway LibGit2Sharp repositories in temp folders and runs the CLI on them by path with
 * -p. For revert, the test also opens the repository afterward to check the new commit and the
 * work tree.
 */
using LibGit2Sharp;
using Xunit;

namespace IxriNia.Tests;

/// <summary>
/// diff, history and revert on a small repository made in a temp folder; no server is needed.
/// </summary>
public class LocalRepositoryTests
{
    /// <summary>
    /// Each message becomes one commit that adds a file named after it, so a test can tell from the
    /// files which commits are in effect.
    /// </summary>
    private static string MakeRepository(params string[] commits)
    {
        var path = Directory.CreateTempSubdirectory().FullName;
        Repository.Init(path);
        using var repo = new Repository(path);
        // Starts commits.Length minutes back and adds one before each commit. Three commits are
        // stamped now-2, now-1 and now, so none lies in the future.
        var when = DateTimeOffset.Now.AddMinutes(-commits.Length);
        foreach (var message in commits)
        {
            // One minute apart, since history lists by time.
            var author = new Signature("Tester", "tester@example.com", when = when.AddMinutes(1));
            File.WriteAllText(Path.Combine(path, message + ".txt"), message);
            LibGit2Sharp.Commands.Stage(repo, "*");
            repo.Commit(message, author, author);
        }
        return path;
    }

    [Fact]
    public void History_lists_the_newest_commits()
    {
        var path = MakeRepository("first", "second [draft]", "third");

        // With -n 2 only the two newest commits are listed, so "first" must be left out.
        var output = Cli.Run("history", "-p", path, "-n", "2");

        Assert.Contains("third", output);
        Assert.Contains("second [draft]", output);
        Assert.DoesNotContain("first", output);
    }

    [Fact]
    public void Diff_lists_modified_and_new_files()
    {
        var path = MakeRepository("first");
        Assert.Contains("No changes detected.", Cli.Run("diff", "-p", path));

        File.AppendAllText(Path.Combine(path, "first.txt"), " changed");
        File.WriteAllText(Path.Combine(path, "[id].txt"), "new");
        // The .gitignore is itself a new file, while everything under bin/ must stay out of the
        // list.
        File.WriteAllText(Path.Combine(path, ".gitignore"), "bin/");
        Directory.CreateDirectory(Path.Combine(path, "bin"));
        File.WriteAllText(Path.Combine(path, "bin", "build.dll"), "ignored");
        var output = Cli.Run("diff", "-p", path);

        Assert.Matches("first.txt .*Modified \\(Workdir\\)", output);
        Assert.Matches("\\[id].txt .*New \\(Workdir\\)", output);
        Assert.DoesNotContain("bin/", output);
    }

    [Fact]
    public void Revert_makes_a_new_commit_that_undoes_one()
    {
        var path = MakeRepository("first", "second [draft]", "third");
        string sha;
        using (var repo = new Repository(path))
        {
            // The tip's only parent is the middle commit, and Single() holds because the history
            // has no merges.
            sha = repo.Head.Tip.Parents.Single().Sha;
        }

        // Only seven hex digits are passed, so the CLI must resolve a short hash.
        var output = Cli.Run("revert", sha[..7], "-p", path);

        Assert.Contains($"Successfully reverted commit {sha[..7]}", output);
        Assert.Contains("Commit Message: second [draft]", output);
        using var reverted = new Repository(path);
        Assert.Equal("Revert \"second [draft]\"", reverted.Head.Tip.MessageShort);
        // Undoing the middle commit removes only the file it added.
        Assert.False(File.Exists(Path.Combine(path, "second [draft].txt")));
        Assert.True(File.Exists(Path.Combine(path, "third.txt")));
    }

    [Fact]
    public void Commands_report_a_folder_that_is_no_repository_and_an_unknown_hash()
    {
        var folder = Directory.CreateTempSubdirectory().FullName;

        Assert.Contains("Company repo has error", Cli.Run("diff", "-p", folder));
        Assert.Contains("Error accessing repository", Cli.Run("history", "-p", folder));
        // The repository has one commit, so this hash cannot match.
        Assert.Contains("Commit with hash 0badc0de not found.", Cli.Run("revert", "0badc0de", "-p", MakeRepository("first")));
    }
}
