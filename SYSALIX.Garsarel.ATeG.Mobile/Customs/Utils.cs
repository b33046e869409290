/*
 * Provides helpers for the current time in the America/Sao_Paulo zone and for an HttpClientHandler
 * with a custom certificate check.
 */
using System;
using System.Net.Http;
using System.Net.Security;

namespace SYSALIX.Garsarel.ATeG.Mobile.Customs
{
    public static class Utils
    {
        public static DateTime DateTimeNow()
        {
            var utc = DateTime.UtcNow;
            var fusoSaoPaulo = TimeZoneInfo.FindSystemTimeZoneById("America/Sao_Paulo");
            return TimeZoneInfo.ConvertTimeFromUtc(utc, fusoSaoPaulo);
        }

        public static HttpClientHandler GetInsecureHandler()
        {
            return new HttpClientHandler
            {
                ServerCertificateCustomValidationCallback = (sender, cert, chain, sslPolicyErrors) =>
                {
                    // A server certificate is accepted only when the platform reports no SSL
                    // policy errors.
                    return sslPolicyErrors == SslPolicyErrors.None;
                }

            };

        }
    }
}
