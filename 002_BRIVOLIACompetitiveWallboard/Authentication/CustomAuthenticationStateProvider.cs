/*
 * Turns a stored user session into the Blazor authentication state. UpdateAuthenticationState is
 * called on login (with a session) or logout (with null). It writes or removes the "UserSession"
 * entry in protected browser session storage and pushes the new principal to subscribers.
 * GetAuthenticationStateAsync rebuilds the same three claims from that entry whenever the
 * framework asks. The two methods must keep the storage key and the claim set identical.
 */
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.Server.ProtectedBrowserStorage;
using System.Security.Claims;

namespace _BRIVOLIA_Competitive_Wallboard.Authentication
{
    public class CustomAuthenticationStateProvider : AuthenticationStateProvider
    {
        private readonly ProtectedSessionStorage _sessionStorage;

        /// <summary>
        /// An identity created without an authentication type reports IsAuthenticated as false,
        /// which is what makes this principal anonymous.
        /// </summary>
        private ClaimsPrincipal _anonymous = new ClaimsPrincipal(new ClaimsIdentity());

        public CustomAuthenticationStateProvider(ProtectedSessionStorage sessionStorage)
        {
            _sessionStorage = sessionStorage;
        }

        /// <summary>
        /// Claim rejects null values, so UserName, Role and Expired must be non-null. If one is
        /// null, this throws after SetAsync has already stored the session.
        /// </summary>
        public async Task UpdateAuthenticationState(Authentication.UserSession userSession)
        {
            ClaimsPrincipal claimsPrincipal;
            if (userSession != null)
            {
                await _sessionStorage.SetAsync("UserSession", userSession);
                claimsPrincipal = new ClaimsPrincipal(new ClaimsIdentity(new List<Claim>
                {
                    new Claim(ClaimTypes.Name, userSession.UserName),
                    new Claim(ClaimTypes.Role, userSession.Role),
                    new Claim(ClaimTypes.Expired, userSession.Expired),
                }, "CustomAuth"));
            }
            else
            {
                await _sessionStorage.DeleteAsync("UserSession");
                claimsPrincipal = _anonymous;
            }

            // Without this notification, components that already hold the old state would not
            // re-render after login or logout.
            NotifyAuthenticationStateChanged(Task.FromResult(new AuthenticationState(claimsPrincipal)));
        }

        /// <summary>
        /// Any failure returns the anonymous principal rather than throwing. This covers JS interop
        /// being unavailable during prerendering, unreadable protected data, and null claim values.
        /// </summary>
        public override async Task<AuthenticationState> GetAuthenticationStateAsync()
        {
            try
            {
                var userSessionStorageResult = await _sessionStorage.GetAsync<UserSession>("UserSession");
                var userSession = userSessionStorageResult.Success ? userSessionStorageResult.Value : null;

                if (userSession == null)
                    return await Task.FromResult(new AuthenticationState(_anonymous));

                // The "CustomAuth" authentication type is what makes IsAuthenticated true for this
                // principal.
                var claimsPrincipal = new ClaimsPrincipal(new ClaimsIdentity(new List<Claim>
                {
                    new Claim(ClaimTypes.Name, userSession.UserName),
                    new Claim(ClaimTypes.Role, userSession.Role),
                    new Claim(ClaimTypes.Expired, userSession.Expired),
                }, "CustomAuth"));

                return await Task.FromResult(new AuthenticationState(claimsPrincipal));
            }
            catch
            {
                return await Task.FromResult(new AuthenticationState(_anonymous));
            }
        }
    }

    /// <summary>
    /// Credentials entered at login.
    /// </summary>
    public class UserAccount
    {
        public string UserName { get; set; }
        public string Password { get; set; }
        public string Role { get; set; }
        public bool RememberMe { get; set; }
    }

    /// <summary>
    /// Serialized into session storage as a whole. Extension and RememberMe are stored but are not
    /// turned into claims.
    /// </summary>
    public class UserSession
    {
        public string UserName { get; set; }
        public string Extension { get; set; }
        public string Expired { get; set; }
        public string Role { get; set; }
        public bool RememberMe { get; set; }
    }
}
