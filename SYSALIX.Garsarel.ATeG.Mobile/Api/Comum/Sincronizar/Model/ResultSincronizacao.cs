/*
 * Data contract for one sync payload, made of the metadata in UltimaSincronizacao plus one
 * collection per table. InfoSincronizacaoDictionary reads these collections by reflection and keys
 * its counters by each property's name, so adding or renaming a collection property changes those
 * keys.
 */
using SYSALIX.Garsarel.ATeG.Mobile.Models;
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace SYSALIX.Garsarel.ATeG.Mobile.Api.Comum.Sincronizar.Model
{
    [DataContract]
    public class ResultSincronizacao
    {
        public ResultSincronizacao()
        {
            // Ensures UltimaSincronizacao is not null after construction unless it is reassigned.
            UltimaSincronizacao = new UltimaSincronizacao();
        }

       [DataMember] public UltimaSincronizacao UltimaSincronizacao { get; set; }
       [DataMember] public virtual ICollection<SYSALIX.Garsarel.ATeG.Mobile.Models.USUARIO> USUARIO { get; set; }
        /// <summary>
        /// An alias that shares storage with USUARIO and is ignored by Json.NET, so the users are
        /// written only once.
        /// </summary>
        [JsonIgnore] public ICollection<USUARIO> Users { get => USUARIO ; set => USUARIO = value; }
       [DataMember] public virtual ICollection<SYSALIX.Garsarel.ATeG.Mobile.Models.VISITA> VISITA { get; set; }
       [DataMember] public virtual ICollection<SYSALIX.Garsarel.ATeG.Mobile.Models.REL_VISITA_RECOMENDACAO> REL_VISITA_RECOMENDACAO { get; set; }
       [DataMember] public virtual ICollection<SYSALIX.Garsarel.ATeG.Mobile.Models.ARQUIVO_VISITA> ARQUIVO_VISITA { get; set; }
       [DataMember] public virtual ICollection<SYSALIX.Garsarel.ATeG.Mobile.Models.PROPRIEDADE> PROPRIEDADE { get; set; }
       [DataMember] public virtual ICollection<SYSALIX.Garsarel.ATeG.Mobile.Models.PROPRIEDADE_ATIVIDADE> PROPRIEDADE_ATIVIDADE { get; set; }
       [DataMember] public virtual ICollection<SYSALIX.Garsarel.ATeG.Mobile.Models.PROPRIEDADE_USUARIO> PROPRIEDADE_USUARIO { get; set; }
       [DataMember] public virtual ICollection<SYSALIX.Garsarel.ATeG.Mobile.Models.VISITA_ZERO> VISITA_ZERO { get; set; }
    }
}
