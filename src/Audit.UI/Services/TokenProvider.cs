/*
 * GetAuthenticationStateAsync reads the stored token, decodes its payload locally with ReadClaims
 * and sets or clears the bearer header on the shared HttpClient as it goes. Logging in takes two
 * calls: GetNewToken posts the credentials and returns the reply, then Login checks and stores its
 * token and raises the state change. Login and Logout both reset UserInfoService.UserInfo, and the
 * password-reset calls go to the back end without needing a stored token.
 */
using System.Net.Http.Headers;
using System.Security.Claims;
using System.Text;
using Cloudcrate.AspNetCore.Blazor.Browser.Storage;
using Microsoft.AspNetCore.Components.Authorization;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Audit.UI.Services;

/// <summary>
/// Keeps the back end's token in local storage, sends it as the bearer header on every call and
/// gives the authentication state the user's name and role read from it.
/// </summary>
public class TokenProvider : AuthenticationStateProvider, ILoginService
{
    public const string TOKEN_KEY = "authToken";

    /// <summary>
    /// An identity without an authentication type, so IsAuthenticated is false; one shared instance
    /// serves every anonymous state.
    /// </summary>
    private static readonly AuthenticationState Anonymous = new(new ClaimsPrincipal(new ClaimsIdentity()));

    private readonly HttpClient client;
    public readonly LocalStorage storage;

    public TokenProvider(HttpClient client, LocalStorage storage)
    {
        this.client = client;
        this.storage = storage;
    }

    public override async Task<AuthenticationState> GetAuthenticationStateAsync()
    {
        var token = await storage.GetItemAsync(TOKEN_KEY);
        var claims = ReadClaims(token);
        if (claims == null)
        {
            // Cleared as well, so an expired or removed token stops being sent.
            client.DefaultRequestHeaders.Authorization = null;
            return Anonymous;
        }
        client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", token);
        return new AuthenticationState(new ClaimsPrincipal(new ClaimsIdentity(claims, "jwt")));
    }

    public async Task<LoginResult> GetNewToken(string user, string pass)
    {
        var body = JsonConvert.SerializeObject(new { usuario = user, password = pass });
        using var response = await client.PostAsync("login", new StringContent(body, Encoding.UTF8, "application/json"));
        // A failure status gives null rather than an exception, and the token is not stored here.
        if (!response.IsSuccessStatusCode) return null;
        return JsonConvert.DeserializeObject<LoginResult>(await response.Content.ReadAsStringAsync());
    }

    public async Task<bool> Login(string token)
    {
        if (!await ValidateToken(token)) return false;
        await storage.SetItemAsync(TOKEN_KEY, token);
        UserInfoService.UserInfo = null;
        // Passing the task of GetAuthenticationStateAsync re-reads the stored token and sets the
        // header for the new user.
        NotifyAuthenticationStateChanged(GetAuthenticationStateAsync());
        return true;
    }

    public async Task Logout()
    {
        await storage.RemoveItemAsync(TOKEN_KEY);
        UserInfoService.UserInfo = null;
        client.DefaultRequestHeaders.Authorization = null;
        NotifyAuthenticationStateChanged(Task.FromResult(Anonymous));
    }

    /// <summary>
    /// Checks only shape and expiry through ReadClaims, and no request is made.
    /// </summary>
    public Task<bool> ValidateToken(string token) => Task.FromResult(ReadClaims(token) != null);

    public async Task<bool> ValidateTokenRestorePassword(string token)
    {
        // A null token is sent as empty text, and escaping keeps its characters intact in the
        // query.
        using var response = await client.GetAsync($"user/ValidateTokenRestorePassword?token={Uri.EscapeDataString(token ?? "")}");
        return response.IsSuccessStatusCode && JsonConvert.DeserializeObject<bool>(await response.Content.ReadAsStringAsync());
    }

    public async Task<bool> ResetPassword(string token, string newPassword)
    {
        var body = JsonConvert.SerializeObject(new { token, password = newPassword });
        using var response = await client.PostAsync("user/ResetPassword", new StringContent(body, Encoding.UTF8, "application/json"));
        return response.IsSuccessStatusCode;
    }

    /// <summary>The name and role in the token's payload, or null when it is missing, malformed or expired.</summary>
    private static List<Claim> ReadClaims(string token)
    {
        var parts = token?.Split('.');
        if (parts == null || parts.Length != 3) return null;
        try
        {
            var payload = parts[1].Replace('-', '+').Replace('_', '/');
            // Pads to a multiple of four: a 10-character payload gets two '=' to reach 12, and a
            // 12-character one gets none.
            payload = payload.PadRight(payload.Length + (4 - payload.Length % 4) % 4, '=');
            var json = JObject.Parse(Encoding.UTF8.GetString(Convert.FromBase64String(payload)));
            // exp counts seconds since the Unix epoch. A token that expires this very second
            // already counts as expired, and a missing exp makes the cast throw into the catch.
            if (DateTimeOffset.FromUnixTimeSeconds((long)json["exp"]) <= DateTimeOffset.UtcNow) return null;
            return new List<Claim>
            {
                new(ClaimTypes.Name, (string)json["name"] ?? ""),
                new(ClaimTypes.Role, (string)json["role"] ?? "")
            };
        }
        catch (Exception)
        {
            return null;
        }
    }
}
