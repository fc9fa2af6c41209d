// Stand-in for DevExpress.Blazor (not served here): service registration, the script registration helper and the
// toast notification service that DxToastProvider displays.
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.DependencyInjection.Extensions;

namespace DevExpress.Blazor
{
    /// <summary>Options for <see cref="DevExpressServiceCollectionExtensions.AddDxBlazorComponents"/>.</summary>
    public class DxBlazorOptions
    {
        public bool UseMemoryCache { get; set; } = true;
        public string BootstrapVersion { get; set; }
        public string SizeMode { get; set; }
    }

    public static class DevExpressServiceCollectionExtensions
    {
        /// <summary>Registers the stand-in's services (the toast service).</summary>
        public static IServiceCollection AddDevExpressBlazor(this IServiceCollection services, Action<DxBlazorOptions> configure = null)
        {
            var options = new DxBlazorOptions();
            configure?.Invoke(options);
            services.TryAddSingleton(options);
            // Only the options object and the toast service are registered in this stub, whereas
            // DevExpress's own AddDevExpressBlazor registers the services its full component set
            // needs.
            services.TryAddScoped<IToastNotificationService, ToastNotificationService>();
            return services;
        }

        /// <summary>Same as <see cref="AddDevExpressBlazor"/>.</summary>
        public static IServiceCollection AddDxBlazorComponents(this IServiceCollection services, Action<DxBlazorOptions> configure) =>
            services.AddDevExpressBlazor(configure);
    }

    /// <summary>Emits the script tag for the stand-in's download helper.</summary>
    public static class DxResourceManager
    {
        public const string ScriptPath = "_content/DevExpress.Blazor/devexpress-stub.js";

        public static RenderFragment RegisterScripts() => builder =>
        {
            builder.OpenElement(0, "script");
            builder.AddAttribute(1, "src", ScriptPath);
            builder.CloseElement();
        };

        /// <summary>
        /// The configure callback is ignored in this stub, so only the one script tag is emitted,
        /// unlike DevExpress, where the callback can register further resources.
        /// </summary>
        public static RenderFragment RegisterScripts(Action<object> configure) => RegisterScripts();
    }

    public class ToastOptions
    {
        public string ProviderName { get; set; }
        public string Title { get; set; }
        public string Text { get; set; }
        public ToastThemeMode ThemeMode { get; set; }
        public ToastRenderStyle RenderStyle { get; set; }
        public TimeSpan? DisplayTime { get; set; }
        public bool ShowCloseButton { get; set; } = true;
    }

    public interface IToastNotificationService
    {
        void ShowToast(ToastOptions options);
        void CloseAllToasts();
    }

    /// <summary>Hands toasts to the providers of the same circuit, matched by ProviderName (any provider when empty).</summary>
    internal sealed class ToastNotificationService : IToastNotificationService
    {
        private readonly List<DxToastProvider> _providers = new();
        private readonly object _lock = new();

        internal void Register(DxToastProvider provider)
        {
            lock (_lock) _providers.Add(provider);
        }

        internal void Unregister(DxToastProvider provider)
        {
            lock (_lock) _providers.Remove(provider);
        }

        public void ShowToast(ToastOptions options)
        {
            if (options == null) return;
            DxToastProvider[] targets;
            lock (_lock)
            {
                targets = _providers.Where(p => string.IsNullOrEmpty(options.ProviderName)
                        || string.Equals(p.Name, options.ProviderName, StringComparison.Ordinal))
                    .ToArray();
                if (targets.Length > 1) targets = new[] { targets[^1] };
            }
            foreach (var provider in targets) provider.Show(options);
        }

        public void CloseAllToasts()
        {
            DxToastProvider[] targets;
            lock (_lock) targets = _providers.ToArray();
            foreach (var provider in targets) provider.CloseAll();
        }
    }
}
