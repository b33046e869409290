/*
 * Reads and writes visits in the VISITA table and keeps each day's visits ordered by
 * NU_ORDEM_VISITA. Most queries join PROPRIEDADE and keep only visits with no DAT_EXCLUSAO whose
 * property has no DAT_TERMINO or one greater than SQLite's date('now'). Most day filters compare
 * DAT_VISITA with tick bounds running from a day's midnight to the next midnight. UptItem stamps
 * DAT_ALTERACAO on every save, and UptAndAdjustVisitOrder uses it to renumber a day's other visits
 * when one is moved.
 */
using SYSALIX.Garsarel.ATeG.Mobile.Customs;
using SYSALIX.Garsarel.ATeG.Mobile.Database.Sistema;
using SYSALIX.Garsarel.ATeG.Mobile.Models;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace SYSALIX.Garsarel.ATeG.Mobile.Services
{
    /// <summary>
    /// Visit storage in the user database; the technician's ROWID is read from the user database
    /// (saved at login) and photo sync state is reset through GaleriaService.
    /// </summary>
    public class VisitaService
    {
        Database.DbContextUsuario database;
        Database.Sistema.DbContextSistema databaseSistema;
        GaleriaService galeriaService;

        public VisitaService()
        {
            this.database = App.Database;
            this.databaseSistema = App.DatabaseSistema;
            this.galeriaService = new GaleriaService();
        }

        #region AddItem
        /// <summary>
        /// Returns true also when the ROWID is already stored, in which case nothing is written. A
        /// new row gets DAT_INCLUSAO, FLG_ORIGEM 1 and, when a technician ROWID is stored,
        /// COD_TECNICO.
        /// </summary>
        public bool AddItem(VISITA item)
        {
            if (item.ROWID == null || item.ROWID == System.Guid.Empty)
                item.ROWID = System.Guid.NewGuid();

            if (GetItemById(item.ROWID) != null)
                return true;

            item.DAT_INCLUSAO = Utils.DateTimeNow();
            item.FLG_ORIGEM = 1;

            var infoPerfil = new SistemaService().GetItem("ROWID");
            // Guid.Parse throws FormatException if the stored value is not a GUID; with no stored
            // value, COD_TECNICO keeps what the caller set.
            if (infoPerfil?.VALOR != null)
                item.COD_TECNICO = System.Guid.Parse(infoPerfil?.VALOR);

            database._conexao.Insert(item);

            return true;
        }
        #endregion

        #region UptItem
        /// <summary>
        /// DAT_ALTERACAO is always replaced with the current time before every column of the row is
        /// written.
        /// </summary>
        public bool UptItem(VISITA item)
        {
            item.DAT_ALTERACAO = Utils.DateTimeNow();
            database._conexao.Update(item);
            return true;
        }
        #endregion

        #region DltItem
        public bool DltItem(VISITA item)
        {
            database._conexao.Delete(item);
            return true;
        }
        #endregion

        #region LimparSincronizacaoAsync
        /// <summary>
        /// Sets DAT_SINCRONIZACAO to null and DAT_ALTERACAO to the given date, or to now when none
        /// is given. Throws if no visit has this ID. dataSincronizacao is only passed on to
        /// GaleriaService.
        /// </summary>
        public async Task<VISITA> LimparSincronizacaoAsync(System.Guid ID, DateTime? dataAlteracao = null, DateTime? dataSincronizacao = null)
        {

            if (dataAlteracao == null)
                dataAlteracao = Utils.DateTimeNow();

            var item = this.GetItemById(ID);
            item.DAT_ALTERACAO = dataAlteracao;

            item.DAT_SINCRONIZACAO = null;

            // The gallery is reset first, so if that call throws, the visit row keeps its old sync
            // state.
            await this.galeriaService.LimparSincronizacaoAsync(ID, dataAlteracao, dataSincronizacao);

            // Written as is, so dataAlteracao stays (UptItem would stamp the current time).
            database._conexao.Update(item);

            return item;

        }

        #endregion

        #region GetItemsAsync
        /// <summary>
        /// Dates are stored as ticks, so the day bounds are tick values; the upper bound is the
        /// next midnight, exclusive, so the whole day is in. ID and forceRefresh are not used.
        /// </summary>
        public async Task<List<VW_VISITA>> GetItemsAsync(DateTime data, System.Guid? ID = null, bool forceRefresh = false)
        {
            // The time of day in data is dropped, so any moment of a day returns that day's
            // visits. Each row also carries DSC_NOME and NM_IMOVEL from PROPRIEDADE, and rows are
            // sorted by NU_ORDEM_VISITA.
            return await database._conexaoAsync.QueryAsync<VW_VISITA>(
                string.Format(@"SELECT V.*, P.DSC_NOME AS DSC_NOME, P.NM_IMOVEL AS NM_IMOVEL 
   FROM VISITA AS V INNER JOIN PROPRIEDADE AS P ON P.ROWID = V.COD_PROPRIEDADE WHERE V.DAT_EXCLUSAO IS NULL AND V.DAT_VISITA >= {0} AND V.DAT_VISITA < {1} AND ( P.DAT_TERMINO is null OR P.DAT_TERMINO > date('now')) ORDER BY V.NU_ORDEM_VISITA",
                    new DateTime(data.Year, data.Month, data.Day, 0, 0, 0).Ticks,
                    new DateTime(data.Year, data.Month, data.Day).AddDays(1).Ticks));
        }
        #endregion

        #region AtualizaOrdem
        /// <summary>
        /// Sets only this visit's position and leaves the day's other visits as they are;
        /// UptAndAdjustVisitOrder is the method that shifts them. Throws if the ID is not found.
        /// </summary>
        public void AtualizaOrdem(Guid rowid_visita, int ordem)
        {
            var item = this.GetItemById(rowid_visita);
            item.NU_ORDEM_VISITA = ordem;
            item.DAT_ALTERACAO = Utils.DateTimeNow();
            this.UptItem(item);
        }
        #endregion

        #region GetItemById
        public VISITA GetItemById(System.Guid? ID = null)
        {
            return database._conexao.Query<VISITA>(string.Format("SELECT * FROM VISITA WHERE ROWID = '{0}'", ID)).FirstOrDefault();
        }
        #endregion

        #region AddOrUpdate

        /// <summary>
        /// Merges a DTO into the stored visit. DAT_CHECKIN, DAT_CHECKOUT, the four latitude and
        /// longitude values and NU_ORDEM_VISITA keep their stored values when the DTO leaves them
        /// null, and other columns take the DTO's values. E.g. a DTO with only DAT_CHECKOUT set
        /// keeps the stored DAT_CHECKIN. New rows are inserted as given, with no ROWID or dates
        /// filled in.
        /// </summary>
        public void AddOrUpdate(VISITA_DTO item)
        {
            var visita = GetItemById(item.ROWID);
            if (visita != null)
            {
                item.DAT_CHECKIN = !item.DAT_CHECKIN.HasValue ? visita.DAT_CHECKIN : item.DAT_CHECKIN;
                item.DAT_CHECKOUT = !item.DAT_CHECKOUT.HasValue ? visita.DAT_CHECKOUT : item.DAT_CHECKOUT;

                item.NU_LAT_CHECKIN = !item.NU_LAT_CHECKIN.HasValue ? visita.NU_LAT_CHECKIN : item.NU_LAT_CHECKIN;
                item.NU_LNG_CHECKIN = !item.NU_LNG_CHECKIN.HasValue ? visita.NU_LNG_CHECKIN : item.NU_LNG_CHECKIN;
                item.NU_LAT_CHECKOUT = !item.NU_LAT_CHECKOUT.HasValue ? visita.NU_LAT_CHECKOUT : item.NU_LAT_CHECKOUT;
                item.NU_LNG_CHECKOUT = !item.NU_LNG_CHECKOUT.HasValue ? visita.NU_LNG_CHECKOUT : item.NU_LNG_CHECKOUT;
                item.NU_ORDEM_VISITA = !item.NU_ORDEM_VISITA.HasValue ? visita.NU_ORDEM_VISITA : item.NU_ORDEM_VISITA;

                database._conexao.Update(item);
                return;
            }

            database._conexao.Insert(item);
        }
        #endregion

        #region GetItems
        /// <summary>
        /// Returns visits of every day, not of one date, with the same filters and order as
        /// GetAllItems.
        /// </summary>
        public List<VW_VISITA> GetItems(System.Guid? ID = null, bool forceRefresh = false)
        {
            var query = string.Format(@"SELECT V.*, P.DSC_NOME, P.NM_IMOVEL
   FROM VISITA AS V INNER JOIN PROPRIEDADE AS P on P.ROWID = V.COD_PROPRIEDADE WHERE ( P.DAT_TERMINO is null OR P.DAT_TERMINO > date('now')) AND V.DAT_EXCLUSAO IS NULL ORDER BY V.NU_ORDEM_VISITA");

            return database._conexao.Query<VW_VISITA>(query);
        }
        #endregion

        #region GetAllItems
        public List<VW_VISITA> GetAllItems()
        {
            var query = string.Format(@"SELECT V.*, P.DSC_NOME, P.NM_IMOVEL
   FROM VISITA AS V INNER JOIN PROPRIEDADE AS P on P.ROWID = V.COD_PROPRIEDADE WHERE ( P.DAT_TERMINO is null OR P.DAT_TERMINO > date('now')) AND V.DAT_EXCLUSAO IS NULL ORDER BY V.NU_ORDEM_VISITA");

            return database._conexao.Query<VW_VISITA>(query);
        }
        #endregion

        #region ResultTotalItens
        /// <summary>
        /// Counts every VISITA row, including rows with DAT_EXCLUSAO set or an ended property,
        /// which the list queries leave out.
        /// </summary>
        public async Task<int> ResultTotalItens(System.Guid? ID = null)
        {
            return await database._conexaoAsync.Table<VISITA>().CountAsync();
        }
        #endregion

        #region RetornaQtdVisitasDiaTipo
        public int RetornaQtdVisitasDiaTipo(DateTime DataVisita, string Tipo)
        {
            var int_tipo = 0;//Manha ou Tarde
            // Tipo is matched two ways: as text through the ? parameter, and as a number where M
            // gives 1, V gives 2 and anything else gives 0. E.g. Tipo V counts rows whose
            // NU_PERIODO is 'V' or 2. A null Tipo is bound as an empty string.
            if (Tipo == "M")
                int_tipo = 1;

            if (Tipo == "V")
                int_tipo = 2;

            // The string array is taken as string.Format's argument array and fills {0}, {1} and
            // {2}.
            var visitas = database._conexao.Query<VISITA>(string.Format(@"SELECT V.ROWID
   FROM VISITA AS V INNER JOIN PROPRIEDADE AS P on P.ROWID = V.COD_PROPRIEDADE WHERE ( P.DAT_TERMINO is null OR P.DAT_TERMINO > date('now')) AND V.DAT_EXCLUSAO IS NULL AND V.DAT_VISITA >= {0} AND V.DAT_VISITA < {1} AND (V.NU_PERIODO = ? OR V.NU_PERIODO = {2})",
                 new[] {
                     DataVisita.Ticks.ToString(),
                     new DateTime(DataVisita.Year, DataVisita.Month, DataVisita.Day).AddDays(1).Ticks.ToString(),
                     int_tipo.ToString()}), Tipo ?? "");

            return visitas.Count();
        }

        #endregion

        #region UptAndAdjustVisitOrder
        /// <summary>
        /// Moves one visit to newOrdemVisita and renumbers the other visits of its day.
        /// oldOrdemVisita comes from the caller, not from the stored row, because the row's value
        /// is overwritten before the comparison. Throws if the ID is not found.
        /// </summary>
        public void UptAndAdjustVisitOrder(Guid ROWID, int oldOrdemVisita, int newOrdemVisita)
        {
            var item = this.GetItemById(ROWID);
            item.NU_ORDEM_VISITA = newOrdemVisita;
            item.DAT_ALTERACAO = Utils.DateTimeNow();

            // When the position does not change, the method returns before any write, so the
            // stored row keeps its order and DAT_ALTERACAO.
            if (oldOrdemVisita == item.NU_ORDEM_VISITA)
                return;

            // The day is taken from the visit's stored DAT_VISITA. The list includes the moved
            // visit itself, which the loop skips by ROWID.
            var visitasDoDia = this.GetItemsByData(item.DAT_VISITA);
            var foundOrdemVisita = false;
            var _newPosition = item.NU_ORDEM_VISITA.Value;

            // Other visits are renumbered only when one of them already holds the target position;
            // if that position is free, only the moved visit is saved.
            if (visitasDoDia.Find(v => v.NU_ORDEM_VISITA == _newPosition && v.ROWID != item.ROWID) != null)
                foundOrdemVisita = true;

            if (foundOrdemVisita)
            {
                foreach (var visitaDoDia in visitasDoDia)
                {
                    if (visitaDoDia.ROWID != item.ROWID)
                    {
                        // Moving down from old 2 to new 5: visits at 3, 4 and 5 become 2, 3 and 4.
                        // Moving up from old 5 to new 2: visits at 2, 3 and 4 become 3, 4 and 5.
                        // Visits outside the range keep their number.
                        if (oldOrdemVisita < _newPosition && (visitaDoDia.NU_ORDEM_VISITA == _newPosition || oldOrdemVisita < visitaDoDia.NU_ORDEM_VISITA && visitaDoDia.NU_ORDEM_VISITA < _newPosition))
                            visitaDoDia.NU_ORDEM_VISITA = visitaDoDia.NU_ORDEM_VISITA - 1;

                        else if (oldOrdemVisita > _newPosition && (visitaDoDia.NU_ORDEM_VISITA == _newPosition || oldOrdemVisita > visitaDoDia.NU_ORDEM_VISITA && visitaDoDia.NU_ORDEM_VISITA > _newPosition))
                            visitaDoDia.NU_ORDEM_VISITA = visitaDoDia.NU_ORDEM_VISITA + 1;

                        // Every other visit of the day is saved, renumbered or not, so each one
                        // gets a new DAT_ALTERACAO.
                        this.UptItem(visitaDoDia);
                    }
                }
            }

            this.UptItem(item);
        }
        #endregion

        #region GetItemsByData
        /// <summary>
        /// Returns full VISITA rows of one day, using the same day bounds and filters as
        /// GetItemsAsync but with no ordering and no joined columns.
        /// </summary>
        public List<VISITA> GetItemsByData(DateTime DataVisita)
        {
            return database._conexao.Query<VISITA>(string.Format(@"SELECT V.* FROM VISITA AS V INNER JOIN PROPRIEDADE AS P on P.ROWID = V.COD_PROPRIEDADE WHERE ( P.DAT_TERMINO is null OR P.DAT_TERMINO > date('now')) AND V.DAT_EXCLUSAO IS NULL AND V.DAT_VISITA >= {0} AND V.DAT_VISITA < {1}",
                 new DateTime(DataVisita.Year, DataVisita.Month, DataVisita.Day, 0, 0, 0).Ticks,
                    new DateTime(DataVisita.Year, DataVisita.Month, DataVisita.Day).AddDays(1).Ticks));
        }
        #endregion

        #region CheckVisitaByData
        /// <summary>
        /// True when at least one active visit falls on DataVisita's day.
        /// </summary>
        public bool CheckVisitaByData(DateTime DataVisita)
        {
            var query = string.Format(@"SELECT V.ROWID FROM VISITA AS V INNER JOIN PROPRIEDADE AS P on P.ROWID = V.COD_PROPRIEDADE WHERE ( P.DAT_TERMINO is null OR P.DAT_TERMINO > date('now')) AND V.DAT_EXCLUSAO IS NULL AND V.DAT_VISITA >= {0} AND V.DAT_VISITA < {1}",
                    new DateTime(DataVisita.Year, DataVisita.Month, DataVisita.Day, 0, 0, 0).Ticks,
                    new DateTime(DataVisita.Year, DataVisita.Month, DataVisita.Day).AddDays(1).Ticks);

            var list = database._conexao.Query<VISITA>(query);

            if (list.Count > 0)
                return true;

            return false;
        }
        #endregion

        #region GetItemsByMonth 
        /// <summary>
        /// Covers the start of dataInicial's day through the end of dataFinal's day. Only four
        /// columns are selected, so the other properties of the returned VISITA objects keep their
        /// default values.
        /// </summary>
        public async Task<List<VISITA>> GetItemsByMonth(DateTime dataInicial, DateTime dataFinal)
        {
            var query = string.Format(@"SELECT V.DAT_VISITA, V.DAT_CHECKIN, V.DAT_CHECKOUT, V.FLG_COLETA_DADOS FROM VISITA AS V INNER JOIN PROPRIEDADE AS P on P.ROWID = V.COD_PROPRIEDADE WHERE ( P.DAT_TERMINO is null OR P.DAT_TERMINO > date('now')) AND V.DAT_EXCLUSAO IS NULL AND V.DAT_VISITA >= {0} AND V.DAT_VISITA < {1} ORDER BY V.NU_ORDEM_VISITA",
    new DateTime(dataInicial.Year, dataInicial.Month, dataInicial.Day, 0, 0, 0).Ticks,
    new DateTime(dataFinal.Year, dataFinal.Month, dataFinal.Day).AddDays(1).Ticks);

            return await database._conexaoAsync.QueryAsync<VISITA>(query);
        }
        #endregion

        #region CheckOrdenVisita
        /// <summary>
        /// True when any active visit of that day, including one being edited, already holds
        /// OrdemVisita.
        /// </summary>
        public bool CheckOrdenVisita(DateTime DataVisita, int OrdemVisita)
        {
            var visitas = database._conexao.Query<VISITA>(string.Format(@"SELECT V.ROWID
   FROM VISITA AS V INNER JOIN PROPRIEDADE AS P on P.ROWID = V.COD_PROPRIEDADE WHERE ( P.DAT_TERMINO is null OR P.DAT_TERMINO > date('now')) AND V.DAT_EXCLUSAO IS NULL AND V.DAT_VISITA >= {0} AND V.DAT_VISITA < {1} AND V.NU_ORDEM_VISITA = {2}",
                 new object[] {
                     new DateTime(DataVisita.Year, DataVisita.Month, DataVisita.Day, 0, 0, 0).Ticks,
                    new DateTime(DataVisita.Year, DataVisita.Month, DataVisita.Day).AddDays(1).Ticks,
                    OrdemVisita}));

            if (visitas.Count > 0)
                return true;

            return false;
        }
        #endregion

        #region GetVisitasPropriedade
        /// <summary>
        /// ToList runs the query first, so the projection to REFERENCIA_DTO, which splits
        /// DAT_REFERENCIA into year and month, happens in memory. Only visits of this property with
        /// no DAT_EXCLUSAO are included.
        /// </summary>
        public List<REFERENCIA_DTO> GetVisitasPropriedade(System.Guid COD_PROPRIEDADE)
        {
            return database._conexao.Table<VISITA>().Where(f => f.COD_PROPRIEDADE == COD_PROPRIEDADE && f.DAT_EXCLUSAO == null).OrderBy(o => o.DAT_VISITA).OrderBy(o => o.DAT_REFERENCIA)
                .ToList()
                .Select(s => new REFERENCIA_DTO()
                {
                    NU_ANO_REFERENCIA = s.DAT_REFERENCIA.Year,
                    NU_MES_REFERENCIA = s.DAT_REFERENCIA.Month,
                    DAT_VISITA = s.DAT_VISITA,
                    FLG_RETORNO = s.FLG_RETORNO
                }).ToList();
        }
        #endregion

        #region verificaVisitaRetorno
        /// <summary>
        /// Looks for another visit with no DAT_EXCLUSAO, the same property and the same
        /// DAT_REFERENCIA, whose FLG_RETORNO is the opposite of isVisitaRetorno; e.g. true matches
        /// a row with FLG_RETORNO false. Returns null if there is none.
        /// </summary>
        public VISITA verificaVisitaRetorno(VISITA visita, bool isVisitaRetorno)
        {
            return database._conexao.Table<VISITA>().Where(f =>
            f.COD_PROPRIEDADE == visita.COD_PROPRIEDADE
            && f.DAT_REFERENCIA == visita.DAT_REFERENCIA
            && f.ROWID != visita.ROWID
            && f.FLG_RETORNO == (!isVisitaRetorno)
            && f.DAT_EXCLUSAO == null
            ).FirstOrDefault();
        }
        #endregion

        #region GetItemsPrimeiraVisita
        /// <summary>
        /// Lists visits with FLG_PRIMEIRA_VISITA = 1 under the usual property and deletion filters,
        /// newest DAT_VISITA first.
        /// </summary>
        public async Task<List<VW_VISITA>> GetItemsPrimeiraVisitaAsync(string PalavraChave = "")
        {
            var _query = @"SELECT V.*, P.DSC_NOME, P.NM_IMOVEL FROM VISITA AS V INNER JOIN PROPRIEDADE AS P on P.ROWID = V.COD_PROPRIEDADE ";
            var _where = @"WHERE V.FLG_PRIMEIRA_VISITA = 1 AND ( P.DAT_TERMINO is null OR P.DAT_TERMINO > date('now')) AND V.DAT_EXCLUSAO IS NULL ";
            var _ordenacao = $"ORDER BY V.DAT_VISITA DESC";
            var _parametros = new List<object>();

            // A null or empty keyword lists every first visit.
            if (PalavraChave != null && !PalavraChave.Equals(""))
            {
                _where += " AND (P.DSC_NOME LIKE ? OR P.NM_IMOVEL LIKE ? OR P.NM_ATIVIDADE LIKE ?) ";
                var _filtro = $"%{PalavraChave}%";
                // The same pattern is bound to each of the three ? placeholders, so a keyword
                // found in DSC_NOME, NM_IMOVEL or NM_ATIVIDADE keeps the row.
                _parametros.AddRange(new object[] { _filtro, _filtro, _filtro });
            }

            return await database._conexaoAsync.QueryAsync<VW_VISITA>(
                string.Concat(_query, _where, _ordenacao), _parametros.ToArray());
        }
        #endregion
    }
}
