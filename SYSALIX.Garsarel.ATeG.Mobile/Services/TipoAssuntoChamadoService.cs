/*
 * Keeps the local list of call-subject types: inserts, updates, deletes, a lookup by ROWID and a
 * sorted listing filtered by a text fragment of DSC_ASSUNTO. All work goes through the app-wide
 * context from App.Database.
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
    public class TipoAssuntoChamadoService
    {
        DbContextUsuario database;

        public TipoAssuntoChamadoService()
        {
            database = App.Database;
        }

        #region CRUD
        
        public bool AddItem(TIPO_ASSUNTO_CHAMADO item)
        {
            // An empty id is replaced by a new one. If a row with that id already exists, the call
            // returns true without touching it, so DAT_INCLUSAO is stamped only on a real insert.
            if (item.ROWID == Guid.Empty)
            {
                item.ROWID = Guid.NewGuid();
            }
            if (this.GetItemById(item.ROWID) != null)
            {
                return true;
            }
            else
            {
                item.DAT_INCLUSAO = Utils.DateTimeNow();
                database._conexao.Insert(item);
            }
            return true;
        }

        public bool UptItem(TIPO_ASSUNTO_CHAMADO item)
        {
            database._conexao.Update(item);
            return true;
        }

        public bool DltItem(TIPO_ASSUNTO_CHAMADO item)
        {
            database._conexao.Delete(item);
            return true;
        }

        #endregion

        public async Task<List<TIPO_ASSUNTO_CHAMADO>> GetItemsAsync(string PalavraChave = "")
        {
            List<TIPO_ASSUNTO_CHAMADO> retorno = new List<TIPO_ASSUNTO_CHAMADO>();

            // Null and empty keywords both list every row; calling Equals on the literal avoids
            // calling a method on a null keyword.
            if ("".Equals(PalavraChave) || PalavraChave == null)
            {
                retorno = (await database._conexaoAsync.QueryAsync<TIPO_ASSUNTO_CHAMADO>(string.Format("SELECT * FROM TIPO_ASSUNTO_CHAMADO " +
                "ORDER BY DSC_ASSUNTO")));
            }
            else
            {
                // The keyword is bound as a parameter and wrapped in %, so it matches anywhere in
                // the text: "visita" matches "Nova visita técnica".
                retorno = (await database._conexaoAsync.QueryAsync<TIPO_ASSUNTO_CHAMADO>("SELECT " +
               "* " +
               "FROM TIPO_ASSUNTO_CHAMADO " +
               "WHERE " +
               "DSC_ASSUNTO LIKE ? " +
               "ORDER BY DSC_ASSUNTO", "%" + PalavraChave + "%"));
            }

           
            return retorno;
        }

        public void AddOrUpdate(TIPO_ASSUNTO_CHAMADO item)
        {

            // Unlike AddItem, this overwrites an existing row and stamps no dates.
            if (this.GetItemById(item.ROWID) != null)
            {
                database._conexao.Update(item);
            }
            else
            {
                database._conexao.Insert(item);
            }
        }

        public TIPO_ASSUNTO_CHAMADO GetItemById(Guid? ID = default(Guid?))
        {
            // No match gives null through FirstOrDefault.
            return database._conexao.Query<TIPO_ASSUNTO_CHAMADO>(string.Format("SELECT * FROM TIPO_ASSUNTO_CHAMADO WHERE ROWID = '{0}'", ID)).FirstOrDefault();
        }


    }
}
