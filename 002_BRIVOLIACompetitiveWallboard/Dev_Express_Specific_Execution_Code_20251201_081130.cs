using Microsoft.AspNetCore.Hosting;
using Microsoft.Extensions.DependencyInjection;

namespace Microsoft.Extensions.Validation.Embedded {
    /// <summary>
    /// Attribute to flag a type as validatable (for Microsoft.Extensions.Validation).
    /// </summary>
    [global::System.AttributeUsage(global::System.AttributeTargets.Class)]
    internal sealed class ValidatableTypeAttribute : global::System.Attribute
    {
        // Intentionally empty: the presence of this attribute is the signal.
    }
}

namespace _BRIVOLIA_Competitive_Wallboard {
    /// <summary>
    /// Registers DevExpress Blazor services when the web host applies this hosting startup. The
    /// DevExpress components on the pages need these services to render.
    /// </summary>
    public class DevExpressHostingStartup : IHostingStartup {
        void IHostingStartup.Configure(IWebHostBuilder builder) {
            builder.ConfigureServices((serviceCollection) => {
                serviceCollection.AddDevExpressBlazor();
            });
        }
    }
}
