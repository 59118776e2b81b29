using Xunit;

namespace IxriNia.Tests;

/// <summary>
/// Sign-in, and picking and listing companies, sites and domains, against the stand-in.
/// </summary>
[Collection(nameof(StandIn))]
public class AccountTests
{
    [Fact]
    public void Login_signs_in_and_a_wrong_password_does_not()
    {
        // Logging out first means the next "get companies" shows that the failed login saved no
        // usable token.
        Cli.Run("logout");
        Assert.Contains("Wrong email or password", Cli.SignIn(password: "wrong"));
        Assert.Contains("Expired Access Token", Cli.Run("get", "companies"));

        // The password is typed at the prompt, not passed as an argument, and the sign-in this
        // makes is used by the next check.
        Assert.Contains("Password:", Cli.SignInAtThePrompt());

        Assert.Contains("Total 2 companies founds", Cli.Run("get", "companies"));
    }

    [Fact]
    public void Logout_forgets_the_sign_in()
    {
        Cli.SignIn();

        Assert.Contains("Logout successfully", Cli.Run("logout"));

        Assert.Contains("Expired Access Token Please re login", Cli.Run("get", "companies"));
    }

    [Fact]
    public void Get_companies_lists_the_users_companies_of_a_status()
    {
        Cli.SignIn();

        var all = Cli.Run("get", "companies");
        var active = Cli.Run("get", "companies", "-s", "active");

        Assert.Contains("Berg Bakery", all);
        Assert.Contains("Berg Books", all);
        Assert.DoesNotContain("Cole Cycles", all);
        Assert.Contains("Berg Bakery", active);
        Assert.DoesNotContain("Berg Books", active);
        Assert.Contains("Status is not valid", Cli.Run("get", "companies", "-s", "closed"));
    }

    [Fact]
    public void Set_company_picks_a_permitted_company_and_clears_the_site()
    {
        Cli.SignIn();
        Cli.Run("set", "company", "1");
        // A site is picked first so the test can show that switching company drops it.
        Cli.Run("set", "site", "101");

        Assert.Contains("You have no permission for company 2", Cli.Run("set", "company", "2"));
        Assert.Contains("Company set successfully", Cli.Run("set", "company", "3"));

        Assert.Contains("Please select a site first", Cli.Run("get", "domains"));
        Assert.Contains("Book shop", Cli.Run("get", "sites"));
    }

    [Fact]
    public void Get_sites_lists_the_companys_sites_of_a_status()
    {
        Cli.SignIn();
        // This expects a fresh sign-in to leave no company picked, since earlier tests in the
        // collection may have set one.
        Assert.Contains("Set current company", Cli.Run("get", "sites"));
        Cli.Run("set", "company", "1");

        var output = Cli.Run("get", "sites", "-s", "active");

        Assert.Contains("Bakery shop", output);
        Assert.DoesNotContain("Bakery blog", output);
        Assert.Contains("Total 1 sites founds", output);
    }

    [Fact]
    public void Set_site_picks_a_permitted_site()
    {
        Cli.SignIn();
        Cli.Run("set", "company", "1");

        Assert.Contains("You have no permission for site 201", Cli.Run("set", "site", "201"));
        Assert.Contains("Site set successfully", Cli.Run("set", "site", "102"));

        Assert.Contains("blog.bergbakery.test", Cli.Run("get", "domains"));
    }

    [Fact]
    public void Get_domains_lists_the_sites_domains()
    {
        Cli.SignIn();
        Cli.Run("set", "company", "1");
        Cli.Run("set", "site", "101");

        var output = Cli.Run("get", "domains");

        Assert.Contains("old.bergbakery.test", output);
        Assert.Contains("Inactive", output);
        Assert.Contains("Total 2 domains founds", output);
        // Of site 101's two domains, one is inactive, so the filter leaves one.
        Assert.Contains("Total 1 domains founds", Cli.Run("get", "domains", "-s", "inactive"));
    }
}
