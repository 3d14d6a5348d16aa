using System.Net.Http;
using System.Net.Security;
using Qualatra.Core.Interfaces;

namespace Qualatra.Droid.Services
{
    /// <summary>
    /// Supplies an HttpClientHandler whose certificate callback accepts a server only when the TLS
    /// check reported no policy errors.
    /// </summary>
    public class HttpClientHandlerService : IHttpClientHandlerService
    {
        public HttpClientHandler GetInsecureHandler()
        {
            return new HttpClientHandler
            {
                ServerCertificateCustomValidationCallback = (httpRequestMessage, certificate, chain, policyErrors) => policyErrors == SslPolicyErrors.None
            };
        }
    }
}
