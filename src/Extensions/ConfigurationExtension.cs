/*
 * Keeps the loaded IConfiguration in a static property that Program fills once; it reads null
 * before Initialize.
 */
using Microsoft.Extensions.Configuration;

namespace IxriNia.Extensions
{
    public static class ConfigurationExtension
    {
        public static IConfiguration Configuration { get; private set; }

        public static void Initialize(IConfiguration configuration)
        {
            Configuration = configuration;
        }
    }
}
