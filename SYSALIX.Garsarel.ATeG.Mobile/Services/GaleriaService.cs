/*
 * Stores the files attached to a visit (ARQUIVO_VISITA), keyed to the visit through COD_VISITA,
 * and answers questions about them for the visit screens. DltItemAsync physically removes a file
 * only while it is unsynced and its visit has not been checked out. Otherwise it stamps
 * DAT_EXCLUSAO, and the list and pending-count queries filter such rows out with DAT_EXCLUSAO IS
 * NULL. LimparSincronizacaoAsync clears DAT_SINCRONIZACAO on a visit's files so they are sent
 * again.
 */
using SYSALIX.Garsarel.ATeG.Mobile.Customs;
using SYSALIX.Garsarel.ATeG.Mobile.Database;
using SYSALIX.Garsarel.ATeG.Mobile.Models;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace SYSALIX.Garsarel.ATeG.Mobile.Services
{
    public class GaleriaService
    {
        private DbContextUsuario database;

        public GaleriaService()
        {
            this.database = App.Database;
        }

        /// <summary>
        /// Adiciona novo arquivo
        /// </summary>
        /// <param name="item"></param>
        /// <returns></returns>
        public async Task<ARQUIVO_VISITA> AddItemAsync(ARQUIVO_VISITA item)
        {
            // Any ROWID already on the item is replaced, so each call inserts a new row. The
            // caller gets the same instance back, now carrying its new id and DAT_INCLUSAO.
            item.ROWID = System.Guid.NewGuid();
            item.DAT_INCLUSAO = Utils.DateTimeNow();

            await this.database._conexaoAsync.InsertAsync(item);
            return await Task.FromResult(item);
        }

        /// <summary>
        /// Atualiza um arquivo
        /// </summary>
        /// <param name="item"></param>
        /// <returns></returns>
        public async Task<bool> UptItemAsync(ARQUIVO_VISITA item)
        {
            item.DAT_ALTERACAO = Utils.DateTimeNow();
            await this.database._conexaoAsync.UpdateAsync(item);

            return await Task.FromResult(true);
        }

        /// <summary>
        /// Unlike UptItemAsync, writes the item exactly as given and does not touch DAT_ALTERACAO.
        /// </summary>
        public async Task<bool> SetArquivoDownload(ARQUIVO_VISITA item)
        {
            await this.database._conexaoAsync.UpdateAsync(item);

            return await Task.FromResult(true);
        }

        /// <summary>
        /// Deleta um arquivo
        /// </summary>
        /// <param name="item"></param>
        /// <returns></returns>
        public async Task<bool> DltItemAsync(ARQUIVO_VISITA item)
        {
            // Loads the owning visit by COD_VISITA to learn whether it already has a DAT_CHECKOUT.
            var visita = this.database._conexao.Table<VISITA>().Where(a => a.ROWID == item.COD_VISITA).FirstOrDefault();

            // The physical delete happens only when the file was never synced and the visit has no
            // checkout. In every other case the row stays in the table, marked with DAT_EXCLUSAO
            // and a new DAT_ALTERACAO.
            if (item.DAT_SINCRONIZACAO == null && visita.DAT_CHECKOUT == null)
            {
                await this.database._conexaoAsync.DeleteAsync(item);
            }
            else
            {
                //Altera data alteração e exclusão
                item.DAT_ALTERACAO = Utils.DateTimeNow();
                item.DAT_EXCLUSAO = Utils.DateTimeNow();
                await this.database._conexaoAsync.UpdateAsync(item);
            }

            return await Task.FromResult(true);
        }

        /// <summary>
        /// Pesquisa arquivo
        /// </summary>
        /// <param name="ID"></param>
        /// <returns></returns>
        public ARQUIVO_VISITA GetItemById(System.Guid? ID = null)
        {
            string sqlSelect = "SELECT * " +
                               "FROM ARQUIVO_VISITA " +
                               "WHERE ROWID = '{0}'";

            return this.database._conexao.Query<ARQUIVO_VISITA>(string.Format(sqlSelect, ID)).FirstOrDefault();
        }

        /// <summary>
        /// When the row exists, only the listed columns are copied onto the stored instance, which
        /// is then written back, so any column not listed keeps its local value. Otherwise the
        /// incoming item is inserted as it is, with no timestamps set here.
        /// </summary>
        public void AddOrUpdate(ARQUIVO_VISITA item)
        {
            var itemDb = this.GetItemById(item.ROWID);
            if (itemDb != null)
            {
                itemDb.COD_VISITA = item.COD_VISITA;
                itemDb.DAT_SINCRONIZACAO = item.DAT_SINCRONIZACAO;
                itemDb.DSC_LEGENDA = item.DSC_LEGENDA;
                itemDb.COD_ARQUIVO_VISITA = item.COD_ARQUIVO_VISITA;
                itemDb.DAT_INCLUSAO = item.DAT_INCLUSAO;
                itemDb.DAT_ALTERACAO = item.DAT_ALTERACAO;
                itemDb.DAT_EXCLUSAO = item.DAT_EXCLUSAO;
                itemDb.NU_CLASSIFICACAO = item.NU_CLASSIFICACAO;

                this.database._conexao.Update(itemDb);
            }
            else
            {
                this.database._conexao.Insert(item);
            }
        }

        public async Task<ARQUIVO_VISITA> GetItemByIdAsync(System.Guid? ID = null)
        {
            // Does the same lookup as GetItemById, but through the async LINQ table query instead
            // of SQL text. No match gives null.
            return await this.database._conexaoAsync.Table<ARQUIVO_VISITA>().Where(a => a.ROWID == ID).FirstOrDefaultAsync();
        }

        public async Task<List<ARQUIVO_VISITA>> GetItemsAsync(System.Guid? ID = null, bool forceRefresh = false)
        {
            string sqlSelect = "SELECT * " +
                               "FROM ARQUIVO_VISITA " +
                               "WHERE DAT_EXCLUSAO IS NULL AND COD_VISITA = '{0}' " +
                               "ORDER BY DAT_INCLUSAO DESC";

            // Lists the visit's non-deleted files, newest DAT_INCLUSAO first. A null ID is
            // formatted as an empty string between the quotes.
            return (await this.database._conexaoAsync.QueryAsync<ARQUIVO_VISITA>(string.Format(sqlSelect, ID))).ToList();
        }

        /// <summary>
        /// Every non-deleted file of the visit gets DAT_SINCRONIZACAO set to the given value, null
        /// by default, so it is sent again, and DAT_ALTERACAO the given value, the current time
        /// by default.
        /// </summary>
        public async Task<List<ARQUIVO_VISITA>> LimparSincronizacaoAsync(System.Guid ID, DateTime? dataAlteracao = null, DateTime? dataSincronizacao = null)
        {
            // The default timestamp is taken once, before the loop, so every row updated in one
            // call gets the same DAT_ALTERACAO.
            if (dataAlteracao == null)
                dataAlteracao = Utils.DateTimeNow();

            string sqlSelect = "SELECT * " +
                               "FROM ARQUIVO_VISITA " +
                               "WHERE DAT_EXCLUSAO IS NULL AND COD_VISITA = '{0}' " +
                               "ORDER BY DAT_INCLUSAO DESC";

            List<ARQUIVO_VISITA> itens = await this.database._conexaoAsync.QueryAsync<ARQUIVO_VISITA>(string.Format(sqlSelect, ID));
            // Each row is written with its own UpdateAsync. The returned list holds the same
            // instances, now carrying the new values.
            foreach (var item in itens)
            {
                //Atualiza a data de sincronização do formulário para mandar novamente
                item.DAT_SINCRONIZACAO = dataSincronizacao;
                item.DAT_ALTERACAO = dataAlteracao;

                await this.database._conexaoAsync.UpdateAsync(item);
            }

            return itens;
        }

        /// <summary>
        /// Analisa se todos arquivos da Visita está classificado
        /// </summary>
        /// <param name="ID"></param>
        /// <returns></returns>
        public int ResultTotalItens(System.Guid? ID = null)
        {
            string sqlSelect = "SELECT * " +
                               "FROM ARQUIVO_VISITA " +
                               "WHERE DAT_EXCLUSAO IS NULL AND ( NU_CLASSIFICACAO IS NULL OR NU_CLASSIFICACAO = 0 ) AND COD_VISITA = '{0}'";

            // Counts the visit's non-deleted files that are still unclassified, meaning
            // NU_CLASSIFICACAO is null or 0. A result of 0 means every remaining file has a
            // classification.
            return this.database._conexao.Query<ARQUIVO_VISITA>(string.Format(sqlSelect, ID)).ToList().Count();
        }


        /// <summary>
        /// Analisa se algum arquivo da Visita está classificado como padrão ou verificado
        /// </summary>
        /// <param name="ID"></param>
        /// <returns></returns>
        public bool CheckInImage(System.Guid? ID = null)
        {
            string sqlSelect = "SELECT * " +
                               "FROM ARQUIVO_VISITA " +
                               "WHERE NU_CLASSIFICACAO IN (1,2) AND COD_VISITA = '{0}'";

            // Returns true as soon as one row of the visit has NU_CLASSIFICACAO 1 or 2. This query
            // has no DAT_EXCLUSAO filter, so rows marked as deleted count too.
            if (this.database._conexao.Query<ARQUIVO_VISITA>(string.Format(sqlSelect, ID)).ToList().Count() > 0)
            {
                return true;
            }
            else
            {
                return false;
            }
        }
    }
}
