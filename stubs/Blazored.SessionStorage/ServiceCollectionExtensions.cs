// Stand-in for the Blazored.SessionStorage package (not served here): the registration call Program.cs makes.
using Microsoft.Extensions.DependencyInjection;

namespace Blazored.SessionStorage
{
    public static class ServiceCollectionExtensions
    {
        /// <summary>Registers <see cref="ISessionStorageService"/> once per scope (one per Blazor circuit).</summary>
        public static IServiceCollection AddBlazoredSessionStorage(this IServiceCollection services)
        {
            services.AddScoped<ISessionStorageService, SessionStorageService>();
            return services;
        }
    }
}
