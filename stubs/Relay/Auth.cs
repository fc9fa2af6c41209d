// Stand-in for the PrireDor relay on the 3CX server (not available here): the relay's token check.
// POST Authenticate hands out an HMAC-signed JWT for the configured public key; every other REST route
// wants it as "Authorization: Bearer ...".
using System.Security.Claims;
using System.Security.Cryptography;
using System.Text;
using Microsoft.IdentityModel.JsonWebTokens;
using Microsoft.IdentityModel.Tokens;

namespace PrireDor.RelayStandIn;

public sealed class RelayOptions
{
    public string Host { get; set; } = "127.0.0.1";
    public int Port { get; set; } = 7260;
    public string ApiVersion { get; set; } = "api";
    public string DataFile { get; set; } = "phonesystem.json";
    public string PublicKey { get; set; } = "";
    public string JwtSigningKey { get; set; } = "";
    public string JwtIssuer { get; set; } = "PrireDorRelayStandIn";
    public string JwtAudience { get; set; } = "PrireDorRelayClients";
    public int TokenLifetimeMinutes { get; set; } = 60;
    public int EventGapMilliseconds { get; set; } = 50;
}

public sealed class TokenService
{
    readonly RelayOptions options;
    readonly SymmetricSecurityKey key;
    readonly byte[] publicKey;
    readonly JsonWebTokenHandler handler = new();

    public TokenService(RelayOptions options, string publicKey)
    {
        this.options = options;
        var keyBytes = Encoding.UTF8.GetBytes(options.JwtSigningKey ?? "");
        if (keyBytes.Length < 32)
            throw new InvalidOperationException("Relay:JwtSigningKey must be at least 32 bytes (HMAC-SHA256)");
        if (string.IsNullOrEmpty(publicKey))
            throw new InvalidOperationException("no public key: set \"publicKey\" in the data file or Relay:PublicKey");
        key = new SymmetricSecurityKey(keyBytes);
        this.publicKey = Encoding.UTF8.GetBytes(publicKey);
    }

    public bool PublicKeyMatches(string? candidate) =>
        candidate != null && CryptographicOperations.FixedTimeEquals(Encoding.UTF8.GetBytes(candidate), publicKey);

    public string Issue()
    {
        var now = DateTime.UtcNow;
        return handler.CreateToken(new SecurityTokenDescriptor
        {
            Subject = new ClaimsIdentity(new[] { new Claim("sub", "relay-client") }),
            Issuer = options.JwtIssuer,
            Audience = options.JwtAudience,
            IssuedAt = now,
            NotBefore = now,
            Expires = now.AddMinutes(Math.Max(1, options.TokenLifetimeMinutes)),
            SigningCredentials = new SigningCredentials(key, SecurityAlgorithms.HmacSha256)
        });
    }

    public async Task<bool> IsValidAsync(string token)
    {
        var result = await handler.ValidateTokenAsync(token, new TokenValidationParameters
        {
            ValidIssuer = options.JwtIssuer,
            ValidAudience = options.JwtAudience,
            IssuerSigningKey = key,
            ValidAlgorithms = new[] { SecurityAlgorithms.HmacSha256 },
            RequireExpirationTime = true,
            ClockSkew = TimeSpan.FromSeconds(30)
        });
        return result.IsValid;
    }

    /// <summary>Middleware: REST routes under /{apiVersion}/ other than Authenticate need a valid bearer token.</summary>
    public static Func<HttpContext, Func<Task>, Task> RequireBearer(RelayOptions options, TokenService tokens) =>
        async (ctx, next) =>
        {
            var prefix = "/" + options.ApiVersion;
            var path = ctx.Request.Path;
            if (path.StartsWithSegments(prefix, StringComparison.OrdinalIgnoreCase, out var rest) &&
                !rest.Equals("/Authenticate", StringComparison.OrdinalIgnoreCase) &&
                !rest.Equals("/Authenticate/", StringComparison.OrdinalIgnoreCase))
            {
                string header = ctx.Request.Headers.Authorization.ToString();
                bool ok = header.StartsWith("Bearer ", StringComparison.OrdinalIgnoreCase) &&
                          await tokens.IsValidAsync(header.Substring(7).Trim());
                if (!ok)
                {
                    ctx.Response.StatusCode = StatusCodes.Status401Unauthorized;
                    ctx.Response.Headers.WWWAuthenticate = "Bearer";
                    return;
                }
            }
            await next();
        };
}
