/*
 * Stores VISITA_ZERO rows in the user database through App.Database. AddItem fills ROWID and
 * DAT_INCLUSAO and skips rows already stored, and UptItem stamps DAT_ALTERACAO. DltItem removes
 * rows that were never synced but only marks synced ones with DAT_EXCLUSAO. The listing returns
 * rows with no COD_VISITA and no DAT_EXCLUSAO.
 */
using SYSALIX.Garsarel.ATeG.Mobile.Customs;
using SYSALIX.Garsarel.ATeG.Mobile.Models;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace SYSALIX.Garsarel.ATeG.Mobile.Services
{
    public class VisitaZeroService
    {
        Database.DbContextUsuario database;

        public VisitaZeroService()
        {
            this.database = App.Database;
        }

        #region GetItemById
        public VISITA_ZERO GetItemById(System.Guid? ID = null)
        {
            return database._conexao.Query<VISITA_ZERO>(string.Format("SELECT * FROM VISITA_ZERO WHERE ROWID = '{0}'", ID)).FirstOrDefault();
        }
        #endregion

        #region AddItem
        /// <summary>
        /// Returns true also when the ROWID is already stored, leaving that row unchanged.
        /// </summary>
        public bool AddItem(VISITA_ZERO item)
        {
            if (item.ROWID == null || item.ROWID == System.Guid.Empty)
                item.ROWID = System.Guid.NewGuid();

            if (this.GetItemById(item.ROWID) != null)
                return true;

            item.DAT_INCLUSAO = Utils.DateTimeNow();

            database._conexao.Insert(item);

            return true;
        }
        #endregion

        #region UptItem
        public bool UptItem(VISITA_ZERO item)
        {
            item.DAT_ALTERACAO = Utils.DateTimeNow();
            database._conexao.Update(item);
            return true;
        }
        #endregion

        #region DltItem
        /// <summary>
        /// Throws if the row is not in the database, since itemDb is then null.
        /// </summary>
        public bool DltItem(VISITA_ZERO item)
        {
            var itemDb = GetItemById(item.ROWID);

            // The choice depends on the stored row's DAT_SINCRONIZACAO, not the passed item's. A
            // row never synced is deleted; a synced one is updated with DAT_EXCLUSAO set, which
            // drops it from the listing query.
            if (!itemDb.DAT_SINCRONIZACAO.HasValue)
                database._conexao.Delete(item);

            else
            {
                item.DAT_ALTERACAO = Utils.DateTimeNow();
                item.DAT_EXCLUSAO = Utils.DateTimeNow();
                database._conexao.Update(item);
            }

            return true;
        }
        #endregion

        #region AddOrUpdate
        /// <summary>
        /// Only NU_LAT_CHECKIN and NU_LNG_CHECKIN fall back to the stored values when null, and
        /// other columns take the incoming item's values. A new item is inserted without ROWID or
        /// DAT_INCLUSAO being filled in.
        /// </summary>
        public void AddOrUpdate(VISITA_ZERO item)
        {
            var itemDb = GetItemById(item.ROWID);

            if (itemDb != null)
            {
                item.NU_LAT_CHECKIN = !item.NU_LAT_CHECKIN.HasValue ? itemDb.NU_LAT_CHECKIN : item.NU_LAT_CHECKIN;
                item.NU_LNG_CHECKIN = !item.NU_LNG_CHECKIN.HasValue ? itemDb.NU_LNG_CHECKIN : item.NU_LNG_CHECKIN;

                database._conexao.Update(item);
                return;
            }

            database._conexao.Insert(item);
        }
        #endregion

        #region GetVisitasZeroWithoutVisitaAsync
        /// <summary>
        /// With the default empty keyword, returns rows whose COD_VISITA and DAT_EXCLUSAO are null,
        /// newest DAT_CHECKIN first.
        /// </summary>
        public async Task<List<VISITA_ZERO>> GetVisitasZeroWithoutVisitaAsync(string PalavraChave = "")
        {
            var result = new List<VISITA_ZERO>();

            var _query = @"SELECT * FROM VISITA_ZERO AS V ";
            var _where = @"WHERE V.COD_VISITA IS NULL AND V.DAT_EXCLUSAO IS NULL ";
            var _ordenacao = $"ORDER BY V.DAT_CHECKIN DESC";

            if (!PalavraChave.Equals("") && PalavraChave != null)
            {
                return result;
            }

            result = await database._conexaoAsync.QueryAsync<VISITA_ZERO>(
                string.Concat(_query, _where, _ordenacao));

            return result;
        }
        #endregion

        #region ResultTotalItens
        /// <summary>
        /// Counts every row, including deleted and linked ones.
        /// </summary>
        public async Task<int> ResultTotalItens()
        {
            return await database._conexaoAsync.Table<VISITA_ZERO>().CountAsync();
        }
        #endregion
    }
}
