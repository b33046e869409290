/*
 * The shape of a sync error response: a success flag, messages whose app list holds typed error
 * texts, and an untyped data payload.
 */
using System;
using System.Collections.Generic;

namespace SYSALIX.Garsarel.ATeG.Mobile.Api.Comum.Sincronizar.Model
{
    public class RetornoErrorSincronizacao
    {
        public bool success { get; set; }
        public Messages messages { get; set; }
        public Object data { get; set; }
    }

    public class Error
    {
        public string type { get; set; }
        public string text { get; set; }
    }

    public class Messages
    {
        public List<Error> app { get; set; }
    }
}
