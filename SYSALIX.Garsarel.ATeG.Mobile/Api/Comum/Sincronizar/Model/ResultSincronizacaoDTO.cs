/*
 * A variant of the sync payload that carries visits and visit recommendations as DTO types and
 * adds an integer DATE_SYNC. Unlike ResultSincronizacao it has no property-activity or
 * property-user collections. As there, the constructor creates the UltimaSincronizacao metadata.
 */
using SYSALIX.Garsarel.ATeG.Mobile.Models;
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace SYSALIX.Garsarel.ATeG.Mobile.Api.Comum.Sincronizar.Model
{
    [DataContract]
    public class ResultSincronizacaoDTO
    {
        public ResultSincronizacaoDTO()
        {
            UltimaSincronizacao = new UltimaSincronizacao();
        }

        [DataMember] public UltimaSincronizacao UltimaSincronizacao { get; set; }
        [DataMember] public int DATE_SYNC { get; set; }
        [DataMember] public virtual ICollection<SYSALIX.Garsarel.ATeG.Mobile.Models.USUARIO> USUARIO { get; set; }
        /// <summary>
        /// An alias that shares storage with USUARIO and is ignored by Json.NET, so the list is not
        /// serialized twice.
        /// </summary>
        [JsonIgnore] public ICollection<USUARIO> Users { get => USUARIO ; set => USUARIO = value; }
        [DataMember] public virtual ICollection<SYSALIX.Garsarel.ATeG.Mobile.Models.VISITA_DTO> VISITA { get; set; }
        [DataMember] public virtual ICollection<SYSALIX.Garsarel.ATeG.Mobile.Models.VISITA_ZERO> VISITA_ZERO { get; set; }
        [DataMember] public virtual ICollection<SYSALIX.Garsarel.ATeG.Mobile.Models.REL_VISITA_RECOMENDACAO_DTO> REL_VISITA_RECOMENDACAO { get; set; }
        [DataMember] public virtual ICollection<SYSALIX.Garsarel.ATeG.Mobile.Models.ARQUIVO_VISITA> ARQUIVO_VISITA { get; set; }
        [DataMember] public virtual ICollection<SYSALIX.Garsarel.ATeG.Mobile.Models.PROPRIEDADE> PROPRIEDADE { get; set; }
    }
}
