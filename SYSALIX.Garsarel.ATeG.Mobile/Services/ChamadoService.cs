/*
 * Persists tickets (CHAMADO) and their status rows (SITUACAO_CHAMADO) in the app database that
 * App.Database holds when the service is built. AddItem and AddOrUpdate both look a ticket up
 * through GetItemById before writing, so a known ROWID is not inserted a second time. AddItem
 * leaves an existing row untouched, while AddOrUpdate overwrites it. GetItemsAsync joins each
 * ticket to its status, so a list can show the status description and color next to the ticket.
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
    public class ChamadoService
    {
        /// <summary>
        /// Shared database context: the synchronous _conexao serves writes and single lookups, and
        /// _conexaoAsync serves the list query.
        /// </summary>
        private DbContextUsuario database;

        public ChamadoService()
        {
            this.database = App.Database;
        }

        public bool AddItem(CHAMADO item)
        {
            // A ticket without an id gets a fresh one here, so the duplicate check below has a
            // real key to look up and the caller can read the new id from the item.
            if (item.ROWID == System.Guid.Empty) item.ROWID = System.Guid.NewGuid();

            var itemDb = this.GetItemById(item.ROWID);
            // An existing row with the same ROWID counts as success and is left unchanged, so
            // repeating the call with the same item writes nothing more.
            if (itemDb != null)
                return true;

            item.DAT_INCLUSAO = Utils.DateTimeNow();
            this.database._conexao.Insert(item);

            return true;
        }

        public bool UptItem(CHAMADO item)
        {
            this.database._conexao.Update(item);
            return true;
        }

        public bool DltItem(CHAMADO item)
        {
            this.database._conexao.Delete(item);
            return true;
        }

        /// <summary>
        /// Listagem
        /// </summary>
        /// <param name="PalavraChave"></param>
        /// <returns></returns>
        public async Task<List<vwCHAMADO>> GetItemsAsync(string PalavraChave = "")
        {
            // The INNER JOIN leaves out any ticket whose COD_SITUACAO_CHAMADO has no row in
            // SITUACAO_CHAMADO.
            string sqlSelect = "SELECT CHAMADO.*, SITUACAO_CHAMADO.DSC_SITUACAO, SITUACAO_CHAMADO.DSC_COR FROM CHAMADO " +
                               "INNER JOIN SITUACAO_CHAMADO ON CHAMADO.COD_SITUACAO_CHAMADO = SITUACAO_CHAMADO.COD_SITUACAO_CHAMADO ";

            List<vwCHAMADO> items = new List<vwCHAMADO>();

            // A null or empty keyword lists every ticket. Otherwise the keyword is wrapped in %,
            // so "bomba" becomes "%bomba%" and matches a DSC_MENSAGEM that contains it anywhere.
            if ("".Equals(PalavraChave) || PalavraChave == null)
                items = await this.database._conexaoAsync.QueryAsync<vwCHAMADO>(string.Format(sqlSelect));
            else
                items = await this.database._conexaoAsync.QueryAsync<vwCHAMADO>(sqlSelect + " WHERE DSC_MENSAGEM LIKE ?", "%" + PalavraChave + "%");

            return items;
        }

        public void AddOrUpdate(CHAMADO item)
        {
            var itemDb = this.GetItemById(item.ROWID);
            if (itemDb != null)
                this.database._conexao.Update(item);
            else
            {
                database._conexao.Insert(item);
            }
        }

        /// <summary>
        /// Pesquisa por ID
        /// </summary>
        /// <param name="ID"></param>
        /// <returns></returns>
        public CHAMADO GetItemById(System.Guid? ID = null)
        {
            string sqlSelect = "SELECT * " +
                               "FROM CHAMADO " +
                               "WHERE ROWID = '{0}'";

            return this.database._conexao.Query<CHAMADO>(string.Format(sqlSelect, ID)).FirstOrDefault();
        }

        public bool AddSituacaoChamado(SITUACAO_CHAMADO item)
        {
            if (item.ROWID == System.Guid.Empty) item.ROWID = System.Guid.NewGuid();

            // The status table is checked, not the ticket table.
            var itemDb = this.database._conexao.Table<SITUACAO_CHAMADO>().Where(a => a.ROWID == item.ROWID).FirstOrDefault();
            if (itemDb != null)
                return true;

            item.DAT_INCLUSAO = Utils.DateTimeNow();
            this.database._conexao.Insert(item);

            return true;
        }
    }
}
