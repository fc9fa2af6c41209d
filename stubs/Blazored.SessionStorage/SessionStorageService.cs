// Stand-in for the Blazored.SessionStorage package (not served here): keeps values in the browser's sessionStorage as JSON, through IJSRuntime.
using System;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.JSInterop;

namespace Blazored.SessionStorage
{
    /// <summary>
    /// <see cref="ISessionStorageService"/> over the browser's built-in <c>sessionStorage</c> object.
    /// Values are written with System.Text.Json; a plain string that is not valid JSON is read back as it is.
    /// </summary>
    public sealed class SessionStorageService : ISessionStorageService
    {
        private static readonly JsonSerializerOptions JsonOptions = new JsonSerializerOptions
        {
            PropertyNameCaseInsensitive = true,
        };

        private readonly IJSRuntime _jsRuntime;

        public SessionStorageService(IJSRuntime jsRuntime)
        {
            _jsRuntime = jsRuntime ?? throw new ArgumentNullException(nameof(jsRuntime));
        }

        public async ValueTask<T?> GetItemAsync<T>(string key, CancellationToken cancellationToken = default)
        {
            CheckKey(key);
            string? raw = await _jsRuntime.InvokeAsync<string?>("sessionStorage.getItem", cancellationToken, key);
            if (raw is null)
            {
                return default;
            }

            if (typeof(T) == typeof(string))
            {
                // Written by SetItemAsync<string>: a JSON string literal. Written by SetItemAsStringAsync
                // (or by other page script): any text, returned unchanged when it is not a JSON string.
                try
                {
                    string? decoded = JsonSerializer.Deserialize<string>(raw, JsonOptions);
                    return (T?)(object?)decoded;
                }
                catch (JsonException)
                {
                    return (T)(object)raw;
                }
            }

            if (string.IsNullOrWhiteSpace(raw))
            {
                return default;
            }

            return JsonSerializer.Deserialize<T>(raw, JsonOptions);
        }

        public async ValueTask<string?> GetItemAsStringAsync(string key, CancellationToken cancellationToken = default)
        {
            CheckKey(key);
            return await _jsRuntime.InvokeAsync<string?>("sessionStorage.getItem", cancellationToken, key);
        }

        public async ValueTask SetItemAsync<T>(string key, T value, CancellationToken cancellationToken = default)
        {
            CheckKey(key);
            string json = JsonSerializer.Serialize(value, JsonOptions);
            await _jsRuntime.InvokeVoidAsync("sessionStorage.setItem", cancellationToken, key, json);
        }

        public async ValueTask SetItemAsStringAsync(string key, string value, CancellationToken cancellationToken = default)
        {
            CheckKey(key);
            if (value is null)
            {
                throw new ArgumentNullException(nameof(value));
            }

            await _jsRuntime.InvokeVoidAsync("sessionStorage.setItem", cancellationToken, key, value);
        }

        public async ValueTask<bool> ContainKeyAsync(string key, CancellationToken cancellationToken = default)
        {
            CheckKey(key);
            string? raw = await _jsRuntime.InvokeAsync<string?>("sessionStorage.getItem", cancellationToken, key);
            return raw is not null;
        }

        private static void CheckKey(string key)
        {
            if (string.IsNullOrWhiteSpace(key))
            {
                throw new ArgumentNullException(nameof(key));
            }
        }
    }
}
