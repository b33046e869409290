/*
 * A WebClient that gives each request it creates a Timeout of 60,000,000 milliseconds, about 16.7
 * hours.
 */
using System;
using System.Net;

namespace SYSALIX.Garsarel.ATeG.Mobile.Api.AtegWeb
{
    public class AtegHttpClient : WebClient
    {
        protected override WebRequest GetWebRequest(Uri address)
        {
            var result = base.GetWebRequest(address);
            result.Timeout = 60000000;
            return result;
        }
    }
}
