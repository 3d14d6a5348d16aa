// Stand-in for Dropbox.Api (client, errors, PKCE sign-in). The account is the local folder named by the
// environment variable QUALATRA_DROPBOX: Dropbox path "/a/b" is <folder>/a/b, matched without regard to case.
// Tokens select nothing. The sign-in has no server: the authorize URI leads straight back to the redirect URI
// with a one-time code, which ProcessCodeFlowAsync exchanges for fresh random tokens (a refresh token only
// for offline access, as Dropbox does).
using System;
using System.Linq;
using System.Threading.Tasks;
using Dropbox.Api.Files;

namespace Dropbox.Api
{
    public class DropboxException : Exception
    {
        public DropboxException(string message) : base(message) { }
    }

    public class RateLimitException : DropboxException
    {
        public RateLimitException(int retryAfter) : base("too_many_requests") { RetryAfter = retryAfter; }

        /// <summary>Seconds to wait before retrying.</summary>
        public int RetryAfter { get; }
    }

    public class DropboxClient
    {
        public DropboxClient(string oauth2RefreshToken, string appKey) { }

        public FilesUserRoutes Files { get; } = new FilesUserRoutes();
    }

    public enum OAuthResponseType { Code }

    public enum TokenAccessType { Legacy, Online, Offline }

    public class OAuth2Response
    {
        internal OAuth2Response(string accessToken, string refreshToken)
        {
            AccessToken = accessToken;
            RefreshToken = refreshToken;
        }

        public string AccessToken { get; }
        public string RefreshToken { get; }
    }

    public class PKCEOAuthFlow
    {
        private string _code;
        private TokenAccessType _accessType;

        public Uri GetAuthorizeUri(OAuthResponseType oauthResponseType, string clientId, string redirectUri = null,
                                   string state = null, TokenAccessType tokenAccessType = TokenAccessType.Legacy)
        {
            if (string.IsNullOrEmpty(clientId)) throw new ArgumentNullException(nameof(clientId));
            _code = Guid.NewGuid().ToString("N");
            _accessType = tokenAccessType;
            // A relative redirect URI is resolved as a browser resolves it, against the page it is on.
            var uri = new Uri($"{redirectUri}?code={_code}&state={Uri.EscapeDataString(state ?? "")}", UriKind.RelativeOrAbsolute);
            return uri.IsAbsoluteUri ? uri : new Uri(new Uri("http://localhost/"), uri);
        }

        public Task<OAuth2Response> ProcessCodeFlowAsync(Uri responseUri, string appKey, string redirectUri = null, string state = null)
        {
            var query = responseUri.OriginalString.Split('?').Skip(1).FirstOrDefault() ?? "";
            var args = query.Split('&').Select(p => p.Split('=', 2)).Where(p => p.Length == 2)
                            .ToDictionary(p => p[0], p => Uri.UnescapeDataString(p[1]));
            if (args.TryGetValue("error", out var error)) throw new DropboxException(error);
            if (state != null && (!args.TryGetValue("state", out var returned) || returned != state))
                throw new DropboxException("The state in the response doesn't match the state in the request.");
            if (_code == null || !args.TryGetValue("code", out var code) || code != _code) throw new DropboxException("invalid_grant");
            _code = null;
            var refresh = _accessType == TokenAccessType.Offline ? Guid.NewGuid().ToString("N") : null;
            return Task.FromResult(new OAuth2Response(Guid.NewGuid().ToString("N"), refresh));
        }
    }
}
