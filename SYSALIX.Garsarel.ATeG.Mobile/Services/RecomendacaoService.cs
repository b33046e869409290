/*
 * Reads and writes visit recommendation rows in the local database through the app-wide context
 * taken from App.Database. Inserts stamp DAT_INCLUSAO and updates stamp DAT_ALTERACAO.
 * DAT_ALTERACAO is what lets the last query pick a row up as pending sync, and the listing and
 * count queries skip rows whose DAT_EXCLUSAO is set.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using SYSALIX.Garsarel.ATeG.Mobile.Customs;
using SYSALIX.Garsarel.ATeG.Mobile.Database;
using SYSALIX.Garsarel.ATeG.Mobile.Models;

using Xamarin.Forms;

namespace SYSALIX.Garsarel.ATeG.Mobile.Services
{
    public class RecomendacaoService
    {
        DbContextUsuario database;

        public RecomendacaoService()
        {
            database = App.Database;
        }

        public Task<bool> AddItem(REL_VISITA_RECOMENDACAO item)
        {
            // Every call gets a fresh ROWID, replacing any id the caller set. The insert runs
            // synchronously and the returned task is already completed.
            item.ROWID = Guid.NewGuid();
            item.DAT_INCLUSAO = Utils.DateTimeNow();
            database._conexao.Insert(item);
            return Task.FromResult(true);
        }
        public Task<bool> UptItem(REL_VISITA_RECOMENDACAO item)
        {
            // A DAT_ALTERACAO later than the row's DAT_SINCRONIZACAO is what makes the row count
            // as pending again.
            item.DAT_ALTERACAO = Utils.DateTimeNow();
            database._conexao.Update(item);
            
            return Task.FromResult(true);
        }
        public async Task<bool> DltItemAsync(REL_VISITA_RECOMENDACAO item)
        {
            // Removes the row itself rather than stamping DAT_EXCLUSAO, so no later pending-sync
            // query returns it.
            await database._conexaoAsync.DeleteAsync(item);
            return await Task.FromResult(true);
        }

        public REL_VISITA_RECOMENDACAO GetItemById(Guid? ID = default(Guid?))
        {
            return database._conexao.Query<REL_VISITA_RECOMENDACAO>(string.Format(
                "SELECT * FROM REL_VISITA_RECOMENDACAO " +
                "WHERE " +
                    "ROWID = '{0}' ", ID)).FirstOrDefault();
        }

        public void AddOrUpdate(REL_VISITA_RECOMENDACAO_DTO item)
        {

            // The lookup uses the DTO's ROWID against the entity table: a hit means update, and no
            // row means insert.
            if (this.GetItemById(item.ROWID) != null)
            {
                database._conexao.Update(item);
            }
            else
            {
                database._conexao.Insert(item);
            }
        }
        public async Task<REL_VISITA_RECOMENDACAO> GetItemByIdAsync(Guid? ID = default(Guid?))
        {
            return await database._conexaoAsync.Table<REL_VISITA_RECOMENDACAO>().Where(a => a.ROWID == ID).FirstOrDefaultAsync();
        }

        public async Task<List<REL_VISITA_RECOMENDACAO>> GetItemsAsync(Guid? ID = default(Guid?), bool forceRefresh = false)
        {
            // ID is matched against the visit's COD_PROPRIEDADE, so this lists a property's
            // recommendations that are not soft-deleted and whose visit is not soft-deleted,
            // newest visit first.
            return (await database._conexaoAsync.QueryAsync<REL_VISITA_RECOMENDACAO>(string.Format("SELECT VR.*, V.DAT_VISITA " +
                "FROM REL_VISITA_RECOMENDACAO AS VR " +
                "INNER JOIN VISITA AS V ON V.ROWID = VR.COD_VISITA " +
                "WHERE VR.DAT_EXCLUSAO IS NULL " +
                "AND V.DAT_EXCLUSAO IS NULL " +
                "AND V.COD_PROPRIEDADE = '{0}' ORDER BY V.DAT_VISITA DESC", ID))).ToList();
        }
        public int ResultTotalItens(Guid? ID = default(Guid?))
        {
            // ID here is a visit id; all matching rows are loaded and then counted.
            return database._conexao.Query<REL_VISITA_RECOMENDACAO>(string.Format("SELECT * FROM REL_VISITA_RECOMENDACAO WHERE DAT_EXCLUSAO IS NULL " +
                "AND COD_VISITA = '{0}'", ID)).ToList().Count;
        }

        #region SINCRONIZAÇÃO

        public List<REL_VISITA_RECOMENDACAO> retornaArquivosNaoSincronizadas()
        {
            // A row is pending when it was edited or soft-deleted after the last sync, or was
            // never synced at all.
            return database._conexao.Query<REL_VISITA_RECOMENDACAO>(string.Format("SELECT " +
                "* " +
                "FROM REL_VISITA_RECOMENDACAO " +
                "WHERE " +
                    "DAT_ALTERACAO > DAT_SINCRONIZACAO " +
                    "OR DAT_EXCLUSAO > DAT_SINCRONIZACAO " +
                    "OR DAT_SINCRONIZACAO IS NULL" +
               ""
           ));
        }

        #endregion
    }
}
