using SYSALIX.Garsarel.ATeG.Mobile.Api.Interfaces;
using System.Collections.Generic;

namespace SYSALIX.Garsarel.ATeG.Mobile.Api
{
    /// <summary>
    /// Envelope das respostas do servidor: {"success","messages":{"app":[...]},"data"}. Os nomes
    /// JSON são associados sem diferenciar maiúsculas de minúsculas.
    /// </summary>
    public class ResourceResult<TData> : IResourceResult<TData> where TData : class
    {
        public ResourceResult()
        {
            // Sem mensagens do servidor, a lista fica vazia em vez de nula.
            Messages = new ResultMessageObject { App = new List<ResultMessage>() };
        }

        public bool Success { get; set; }
        public ResponseBase Response { get; set; }
        public ResultMessageObject Messages { get; set; }
        public TData Data { get; set; }
    }
}
