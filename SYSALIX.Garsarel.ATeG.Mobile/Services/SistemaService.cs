/*
 * Stores and reads SISTEMA rows keyed by CHAVE in the shared local database. The upsert and the
 * delete both report true whether or not a row existed.
 */
using System.Linq;
using SYSALIX.Garsarel.ATeG.Mobile.Database;
using SYSALIX.Garsarel.ATeG.Mobile.Models;
namespace SYSALIX.Garsarel.ATeG.Mobile.Services
{
    public class SistemaService
    {
        DbContextUsuario database;

        public SistemaService()
        {
            database = App.Database;
        }
        public SISTEMA GetItem(string chave)
        {
            // Returns the first row with that key, or null when none matches.
            return database._conexao.Table<SISTEMA>().Where(a => a.CHAVE == chave).FirstOrDefault();
        }

        public bool SetItem(SISTEMA item)
        {
            // Updates the row when the key already exists, and otherwise inserts it.
            if (this.GetItem(item.CHAVE) != null)
            {
                database._conexao.Update(item);
            }
            else
            {
                database._conexao.Insert(item);
            }
            return true;
        }

        public bool DeleteItem(string chave)
        {
            SISTEMA itemDb = this.GetItem(chave);
            if(itemDb != null)
            {
                database._conexao.Delete(itemDb);
            }
            return true;
        }
    }
}
