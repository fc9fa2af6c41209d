// Stand-in for the Blazored.SessionStorage package (not served here): the service interface the wallboard injects.
using System.Threading;
using System.Threading.Tasks;

namespace Blazored.SessionStorage
{
    /// <summary>Reads and writes the browser's sessionStorage for the current circuit.</summary>
    public interface ISessionStorageService
    {
        /// <summary>Reads the JSON stored under <paramref name="key"/> as a <typeparamref name="T"/>; default when the key is missing.</summary>
        ValueTask<T?> GetItemAsync<T>(string key, CancellationToken cancellationToken = default);

        /// <summary>Reads the raw string stored under <paramref name="key"/>; null when the key is missing.</summary>
        ValueTask<string?> GetItemAsStringAsync(string key, CancellationToken cancellationToken = default);

        /// <summary>Stores <paramref name="value"/> under <paramref name="key"/> as JSON.</summary>
        ValueTask SetItemAsync<T>(string key, T value, CancellationToken cancellationToken = default);

        /// <summary>Stores <paramref name="value"/> under <paramref name="key"/> as it is, without JSON encoding.</summary>
        ValueTask SetItemAsStringAsync(string key, string value, CancellationToken cancellationToken = default);

        /// <summary>Tells whether anything is stored under <paramref name="key"/>.</summary>
        ValueTask<bool> ContainKeyAsync(string key, CancellationToken cancellationToken = default);
    }
}
