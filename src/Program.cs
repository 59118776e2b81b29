/*
 * Wires up and runs the command-line app. Main builds a generic host only to load appsettings.json
 * into ConfigurationExtension, then reads the ApiServer address from it and registers two typed
 * HTTP clients in a separate service collection, attaching TokenHandler to the command client
 * only. TypeRegistrar hands that collection to Spectre.Console.Cli, which registers its types and
 * builds a provider from it, and TypeResolver serves instances from that provider. The command
 * tree holds login, logout, the get and set branches, and the repository commands.
 */
using IxriNia.Clients;
using IxriNia.Commands;
using IxriNia.Extensions;
using IxriNia.Handlers;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.DependencyInjection;
using Spectre.Console.Cli;

namespace IxriNia
{
    internal class Program
    {
        public static async Task Main(string[] args)
        {
            // The built host is never started; building it runs the two callbacks, which is what
            // fills ConfigurationExtension.Configuration before the next statement reads it.
            Host.CreateDefaultBuilder(args)
                .ConfigureAppConfiguration((context, config) =>
                {
                    var env = context.HostingEnvironment;
                    // The file is required and not reloaded, so building fails if appsettings.json
                    // is missing from the output directory.
                    config.SetBasePath(AppContext.BaseDirectory)
                          .AddJsonFile("appsettings.json", false, false);
                })
                .ConfigureServices((context, services) =>
                {
                    ConfigurationExtension.Initialize(context.Configuration);
                })
                .Build();


            var apiServerUrl = ConfigurationExtension.Configuration.GetSection("ApiServer").Value;
            var services = new ServiceCollection();
            // The handler is resolved from the container when the command client's pipeline is
            // built, so it must be registered here.
            services.AddTransient<TokenHandler>();
            // The configure lambda runs each time a client is created, so a missing or malformed
            // ApiServer value shows up as a Uri error at that point rather than here.
            services.AddHttpClient<IAuthClient, AuthClient>((client) =>
            {
                client.BaseAddress = new Uri(apiServerUrl);
            });
            services.AddHttpClient<ICommandClient, CommandClient>((client) =>
            {
                client.BaseAddress = new Uri(apiServerUrl);
            })
                .AddHttpMessageHandler<TokenHandler>();

            var registrar = new TypeRegistrar(services);
            var app = new CommandApp(registrar);
            app.Configure(config =>
            {
                config.SetApplicationName("IxriNia");
                config.Settings.ApplicationName = "IxriNia";
                config.AddCommand<LoginCommand>("login").WithDescription("Login to IxriNia");
                config.AddCommand<LogoutCommand>("logout").WithDescription("Logout to IxriNia");
                config.AddBranch("get", get =>
                {
                    get.AddExample(["get", "companies"]);
                    get.AddExample(["get", "sites"]);
                    get.AddExample(["get", "domains"]);
                    get.SetDescription("Get command, companies, sites, domains");
                    get.AddCommand<GetCompaniesCommand>("companies").WithDescription("Get current companies");
                    get.AddCommand<GetSitesCommand>("sites").WithDescription("Get current sites");
                    get.AddCommand<GetDomainsCommand>("domains").WithDescription("Get current domains");
                });
                config.AddBranch("set", set =>
                {
                    set.AddExample(["set", "company", "X"]);
                    set.AddExample(["set", "site", "Y"]);
                    set.AddExample(["diff"]);
                    set.AddExample(["pull"]);
                    set.AddExample(["push"]);
                    set.SetDescription("Set command, company, site");
                    set.AddCommand<SetCompanyCommand>("company").WithDescription("Set current company");
                    set.AddCommand<SetSiteCommand>("site").WithDescription("Set current site");
                });
                config.AddCommand<PullCommand>("pull").WithDescription("Pull current site repo command");
                config.AddCommand<DiffCommand>("diff").WithDescription("Diff current site repo command");
                config.AddCommand<PushCommand>("push").WithDescription("Push current site repo command");
                config.AddCommand<HistoryCommand>("history").WithDescription("list history site repo command like history --path X --number 25");
                config.AddCommand<RevertCommand>("revert").WithDescription("revert site repo command like revert --path X abc123");
            });

            await app.RunAsync(args);
        }
    }

    public sealed class TypeRegistrar : ITypeRegistrar
    {
        private readonly IServiceCollection _builder;

        public TypeRegistrar(IServiceCollection builder)
        {
            _builder = builder;
        }

        public ITypeResolver Build()
        {
            return new TypeResolver(_builder.BuildServiceProvider());
        }

        public void Register(Type service, Type implementation)
        {
            // Every type Spectre registers this way becomes a singleton, created once per
            // provider.
            _builder.AddSingleton(service, implementation);
        }

        public void RegisterInstance(Type service, object implementation)
        {
            _builder.AddSingleton(service, implementation);
        }

        public void RegisterLazy(Type service, Func<object> func)
        {
            if (func is null)
            {
                throw new ArgumentNullException(nameof(func));
            }

            // The factory is called on first resolve and its result kept for later ones.
            _builder.AddSingleton(service, (provider) => func());
        }
    }
    public sealed class TypeResolver : ITypeResolver, IDisposable
    {
        private readonly IServiceProvider _provider;

        public TypeResolver(IServiceProvider provider)
        {
            _provider = provider ?? throw new ArgumentNullException(nameof(provider));
        }

        /// <summary>
        /// Returns null both for a null type and for a type the provider does not know.
        /// </summary>
        public object? Resolve(Type? type)
        {
            if (type == null)
            {
                return null;
            }

            return _provider.GetService(type);
        }

        public void Dispose()
        {
            // Disposes the provider and with it the disposable singletons it created.
            if (_provider is IDisposable disposable)
            {
                disposable.Dispose();
            }
        }
    }
}
