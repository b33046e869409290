/*
 * Keeps the local table of municipalities (MUNICIPIO), keyed by the integer COD_MUNICIPIO, for
 * sync writes and selection lists. AddItem and UptItem write synchronously and wrap the result in
 * an already completed task. AddOrUpdate chooses between insert and update by first looking the
 * code up with GetItemById. The keyword overload of GetItemsAsync reads through the async
 * connection and returns upper-cased names ordered by name.
 */
using SYSALIX.Garsarel.ATeG.Mobile.Database;
using SYSALIX.Garsarel.ATeG.Mobile.Models;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace SYSALIX.Garsarel.ATeG.Mobile.Services
{
    public class MunicipioService
    {
        private DbContextUsuario database;

        public MunicipioService()
        {
            this.database = App.Database;
        }

        /// <summary>
        /// Adiciona novo municipio (Ex. Sincronização)
        /// </summary>
        /// <param name="item"></param>
        /// <returns></returns>
        public Task<bool> AddItem(MUNICIPIO item)
        {
            database._conexao.Insert(item);
            return Task.FromResult(true);
        }

        /// <summary>
        /// Atualiza um municipio (Ex. Sincronização)
        /// </summary>
        /// <param name="item"></param>
        /// <returns></returns>
        public Task<bool> UptItem(MUNICIPIO item)
        {
            database._conexao.Update(item);
            return Task.FromResult(true);
        }

        /// <summary>
        /// Deletar um municipio Asíncrono
        /// </summary>
        /// <param name="item"></param>
        /// <returns></returns>
        public async Task<bool> DltItemAsync(MUNICIPIO item)
        {
            await database._conexaoAsync.DeleteAsync(item);
            return await Task.FromResult(true);

        }

        /// <summary>
        /// Pesquisar Municipio 
        /// </summary>
        /// <param name="ID"></param>
        /// <returns></returns>
        public MUNICIPIO GetItemById(int ID)
        {
            string sqlSelect = "SELECT * " +
                               "FROM MUNICIPIO " +
                               "WHERE COD_MUNICIPIO = {0}";

            // COD_MUNICIPIO is an int, so it goes into the SQL text without quotes. No match gives
            // null.
            return this.database._conexao.Query<MUNICIPIO>(string.Format(sqlSelect, ID)).FirstOrDefault();
        }

        public void AddOrUpdate(MUNICIPIO item)
        {
            if (GetItemById(item.COD_MUNICIPIO) != null)
                this.database._conexao.Update(item);
            else
                this.database._conexao.Insert(item);
        }
        /// <summary>
        /// Pesquisar Municipio
        /// </summary>
        /// <param name="ID"></param>
        /// <returns></returns>
        public async Task<MUNICIPIO> GetItemByIdAsync(int ID)
        {
            // Does the same lookup as GetItemById, through the async LINQ table query.
            return await this.database._conexaoAsync.Table<MUNICIPIO>().Where(a => a.COD_MUNICIPIO == ID).FirstOrDefaultAsync();
        }

        /// <summary>
        /// Obter os municipios 
        /// </summary>
        /// <param name="forceRefresh"></param>
        /// <returns></returns>
        public async Task<List<MUNICIPIO>> GetItemsAsync(bool forceRefresh = false)
        {
            string sqlSelect = "SELECT * " +
                               "FROM MUNICIPIO";

            // Returns every row with all its columns, in no particular order.
            return (await this.database._conexaoAsync.QueryAsync<MUNICIPIO>(sqlSelect)).ToList();
        }

        /// <summary>
        /// Selecionar todos municipios da base in offline.
        /// </summary>
        /// <param name="PalavraChave"></param>
        /// <returns></returns>
        public async Task<List<MUNICIPIO>> GetItemsAsync(string PalavraChave = "")
        {
            // Only these four columns are filled in the returned objects, and the city and state
            // names come back upper-cased.
            string sqlSelect = "SELECT COD_MUNICIPIO, UPPER(NOM_MUNICIPIO) NOM_MUNICIPIO, SIGLA_UF, UPPER(NOME_UF) NOME_UF FROM MUNICIPIO ";
            string sqlOrderBy = " ORDER BY NOM_MUNICIPIO";
            string sqlWhere = "";
            List<object> parametros = new List<object>();

            // A null or empty keyword leaves out the WHERE clause, so every municipality is
            // returned.
            if (PalavraChave != null && !PalavraChave.Equals(""))
            {
                // The same %keyword% value is bound to all three placeholders. For example, "pel"
                // becomes "%pel%" and is matched against the city name, the state abbreviation and
                // the state name.
                sqlWhere += " WHERE (NOM_MUNICIPIO LIKE ? OR SIGLA_UF LIKE ? OR NOME_UF LIKE ?) ";
                string filtro = "%" + PalavraChave + "%";
                parametros.AddRange(new object[] { filtro, filtro, filtro });
            }

            // With no keyword the parameter array is empty, which matches the SQL text having no
            // placeholders.
            return await this.database._conexaoAsync.QueryAsync<MUNICIPIO>(sqlSelect + sqlWhere + sqlOrderBy, parametros.ToArray());
        }
    }
}
