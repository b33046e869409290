/*
 * Keeps sync counters keyed by the name of each collection property of a ResultSincronizacao.
 * SetExportacao and SetImportacao read those properties by reflection and store each collection's
 * item count as that entry's export or import total. Both return the same dictionary, so calls can
 * be chained. The first call that meets a name creates the entry and stamps it with the sync id;
 * later calls only overwrite the count.
 */
using SYSALIX.Garsarel.ATeG.Mobile.Api.Comum.Sincronizar.Model;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;

namespace SYSALIX.Garsarel.ATeG.Mobile.Api.AtegWeb
{
    public class InfoSincronizacaoDictionary : Dictionary<string, InfoSincronizacaoItem>
    {
        /// <summary>
        /// Sums imports plus exports over all entries, so VISITA with 3 imported and 5 exported
        /// plus PROPRIEDADE with 2 imported gives 10.
        /// </summary>
        [DataMember]
        public int Quantidade
        {
            get
            {
                return this.Sum(s => s.Value.Importados.Quantidade + s.Value.Exportados.Quantidade);
            }
        }        
        [DataMember]
        public int QuantidadeProcessada
        {
            get
            {
                return this.Sum(s => s.Value.Importados.QuantidadeProcessada + s.Value.Exportados.QuantidadeProcessada);
            }
        }

        public InfoSincronizacaoDictionary SetExportacao(ResultSincronizacao dataToUpload, string id_Sinc)
        {
            // UltimaSincronizacao is not a collection and would fail the cast below; Users is the
            // same collection as USUARIO, so skipping it avoids a second entry for the same data.
            foreach (var property in dataToUpload.GetType().GetProperties().Where(w => w.Name != "UltimaSincronizacao" && w.Name != "Versao" && w.Name != "Users" && w.Name != "RECOMENDACAO").ToArray())
            {
                var colecao = property.GetValue(dataToUpload);
                // A null collection counts as 0; a property whose value is not an
                // IEnumerable<object> throws InvalidCastException here.
                var data = colecao != null ? new List<object>((IEnumerable<object>)colecao) : new List<object>();
                var sinc = new InfoSincronizacaoItem();
                // A new entry takes id_Sinc as its ROWID; an existing entry keeps its ROWID and
                // only has its export count replaced.
                if (!ContainsKey(property.Name))
                {
                    sinc.ROWID = id_Sinc;
                    sinc.Exportados.Quantidade = data != null ? data.Count() : 0;
                    Add(property.Name, sinc);
                }
                else
                {
                    this[property.Name].Exportados.Quantidade = data != null ? data.Count() : 0;
                }
            }
            return this;
        }

        /// <summary>
        /// Mirrors SetExportacao for received data, but writes Importados.Quantidade instead, so
        /// one entry can hold both counts.
        /// </summary>
        public InfoSincronizacaoDictionary SetImportacao(ResultSincronizacao dadosRecebidos, string id_Sinc)
        {
            foreach (var property in dadosRecebidos.GetType().GetProperties().Where(w => w.Name != "UltimaSincronizacao" && w.Name != "Versao" && w.Name != "Users" && w.Name != "RECOMENDACAO").ToArray())
            {
                var colecao = property.GetValue(dadosRecebidos);
                var data = colecao != null ? new List<object>((IEnumerable<object>)colecao) : new List<object>();
                var sinc = new InfoSincronizacaoItem();
                if (!ContainsKey(property.Name))
                {
                    sinc.ROWID = id_Sinc;
                    sinc.Importados.Quantidade = data != null ? data.Count : 0;
                    Add(property.Name, sinc);
                }
                else
                {
                    this[property.Name].Importados.Quantidade = data != null ? data.Count : 0;
                }               
            }
            return this;
        }
    }
}
