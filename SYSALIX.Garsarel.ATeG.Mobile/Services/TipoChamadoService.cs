/*
 * CRUD for the TIPO_CHAMADO table in the user database, through the App.Database connections.
 * AddItem fills ROWID and DAT_INCLUSAO and skips rows already stored. GetItemById is the lookup
 * that both add paths use. GetItemsAsync lists rows by DSC_TIPO_CHAMADO on the async connection,
 * with an optional keyword.
 */
using SYSALIX.Garsarel.ATeG.Mobile.Customs;
using SYSALIX.Garsarel.ATeG.Mobile.Models;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace SYSALIX.Garsarel.ATeG.Mobile.Services
{
    public class TipoChamadoService
    {
        Database.DbContextUsuario database;

        public TipoChamadoService()
        {
            this.database = App.Database;
        }

        /// <summary>
        /// Returns true whether it inserts or finds the ROWID already stored; an existing row is
        /// left as it is, not updated.
        /// </summary>
        public bool AddItem(TIPO_CHAMADO item)
        {
            if (item.ROWID == null || item.ROWID == System.Guid.Empty)
                item.ROWID = System.Guid.NewGuid();

            if (GetItemById(item.ROWID) != null)
                return true;

            item.DAT_INCLUSAO = Utils.DateTimeNow();

            database._conexao.Insert(item);

            return true;
        }

        public bool UptItem(TIPO_CHAMADO item)
        {
            database._conexao.Update(item);

            return true;
        }

        public bool DltItem(TIPO_CHAMADO item)
        {
            database._conexao.Delete(item);

            return true;
        }

        public async Task<List<TIPO_CHAMADO>> GetItemsAsync(string PalavraChave = "")
        {

            var result = new List<TIPO_CHAMADO>();
            // A null or empty keyword lists all rows; otherwise the keyword is wrapped as
            // %keyword% and bound as a LIKE parameter, so it matches anywhere in the text.
            if (PalavraChave == "" || PalavraChave == null)
            {
                result = await database._conexaoAsync.QueryAsync<TIPO_CHAMADO>(string.Format("SELECT * FROM TIPO_CHAMADO ORDER BY DSC_TIPO_CHAMADO"));
            }
            else
            {
                result = await database._conexaoAsync.QueryAsync<TIPO_CHAMADO>("SELECT * FROM TIPO_CHAMADO WHERE DSC_TIPO_CHAMADO LIKE ? ORDER BY DSC_TIPO_CHAMADO", $"%{PalavraChave}%");
            }

            return result;
        }

        /// <summary>
        /// Writes the item as given: unlike AddItem, no ROWID or DAT_INCLUSAO is filled in.
        /// </summary>
        public void AddOrUpdate(TIPO_CHAMADO item)
        {
            if (GetItemById(item.ROWID) != null)
            {
                database._conexao.Update(item);
                return;
            }

            database._conexao.Insert(item);

        }

        #region GetItemById
        public TIPO_CHAMADO GetItemById(System.Guid? ID = null)
        {
            // Returns the first matching row, or null.
            return database._conexao.Query<TIPO_CHAMADO>(string.Format("SELECT * FROM TIPO_CHAMADO WHERE ROWID = '{0}'", ID)).FirstOrDefault();
        }
        #endregion
    }
}
