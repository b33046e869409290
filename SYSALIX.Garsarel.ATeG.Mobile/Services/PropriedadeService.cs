/*
 * Manages properties (PROPRIEDADE) in the local database, together with the records tied to them:
 * the producer's USUARIO row, property activities and property users. For sync, AddOrUpdate first
 * copies the property's DAT_SINCRONIZACAO onto its producer's USUARIO row, then inserts or updates
 * the property. On update it keeps the stored coordinates, producer and name whenever the incoming
 * values are empty. The listing and counting queries keep only properties whose DAT_TERMINO is
 * null or not before date('now'), optionally narrowed by a keyword over DSC_NOME, NM_IMOVEL and
 * NM_ATIVIDADE.
 */
using SYSALIX.Garsarel.ATeG.Mobile.CustomComponents;
using SYSALIX.Garsarel.ATeG.Mobile.Customs;
using SYSALIX.Garsarel.ATeG.Mobile.Database;
using SYSALIX.Garsarel.ATeG.Mobile.Models;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace SYSALIX.Garsarel.ATeG.Mobile.Services
{
    public class PropriedadeService
    {
        private DbContextUsuario database;
        private VisitaService visitaService;
        public PropriedadeService()
        {
            this.database = App.Database;
            this.visitaService = new VisitaService();
        }

        /// <summary>
        /// Adiciona nova propriedade (Ex. Sincronização)
        /// </summary>
        /// <param name="item"></param>
        /// <returns></returns>
        public bool AddItem(PROPRIEDADE item)
        {
            // An empty ROWID is replaced by a new Guid before the duplicate check, so a caller
            // that passes none finds the generated id on the item.
            if (item.ROWID == System.Guid.Empty) item.ROWID = System.Guid.NewGuid();

            // If the ROWID already exists, nothing is written and the call still reports success.
            if (this.GetItemById(item.ROWID) != null) return true;

            item.DAT_INCLUSAO = Utils.DateTimeNow();
            this.database._conexao.Insert(item);

            return true;
        }

        /// <summary>
        /// Atualiza uma propriedade (Ex. Sincronização)
        /// </summary>
        /// <param name="item"></param>
        /// <returns></returns>
        public bool UptItem(PROPRIEDADE item)
        {
            this.database._conexao.Update(item);
            return true;
        }

        /// <summary>
        /// Deleta uma propriedade
        /// </summary>
        /// <param name="item"></param>
        /// <returns></returns>
        public async Task<bool> DltItemAsync(PROPRIEDADE item)
        {
            await this.database._conexaoAsync.DeleteAsync(item);
            return await Task.FromResult(true);
        }

        /// <summary>
        /// Listagem das propriedades de acordo com palavra chave
        /// </summary>
        /// <param name="PalavraChave"></param>
        /// <returns></returns>
        public async Task<List<PROPRIEDADE>> GetItemsAsync(string PalavraChave = "", bool primeiraVisita = false, bool todasPropriedades = false)
        {
            string sqlSelect = "SELECT P.* " +
                               "FROM PROPRIEDADE AS P ";
            // This DAT_TERMINO filter is applied on every call, even when todasPropriedades is
            // true. Only the extra filters below depend on the flags.
            string sqlWhere = " WHERE ( P.DAT_TERMINO IS NULL OR P.DAT_TERMINO >= date('now')) ";
            string sqlOrderBy = " ORDER BY NM_IMOVEL, DSC_NOME, NM_ATIVIDADE";
            List<object> parametros = new List<object>();


            // A non-empty keyword becomes %keyword% and is bound to all three placeholders, so a
            // property matches when any one of DSC_NOME, NM_IMOVEL or NM_ATIVIDADE contains it.
            if (PalavraChave != null && !PalavraChave.Equals(""))
            {
                sqlWhere += " AND (P.DSC_NOME LIKE ? OR P.NM_IMOVEL LIKE ? OR P.NM_ATIVIDADE LIKE ?) ";
                string filtro = "%" + PalavraChave + "%";
                parametros.AddRange(new object[] { filtro, filtro, filtro });
            }

            // todasPropriedades takes precedence: when it is true, neither filter below is added.
            // Otherwise, primeiraVisita true keeps properties with no VISITA row at all (visits
            // marked deleted still count), and primeiraVisita false keeps properties that have a
            // COD_PROJETO.
            if (!todasPropriedades)
            {
                if (primeiraVisita)
                {
                    //Seleciona somente propriedades que não foram visitadas ainda
                    sqlWhere += " AND (SELECT COUNT (*) FROM VISITA V WHERE P.ROWID = V.COD_PROPRIEDADE) = 0 ";
                }
                else
                {
                    //Listagem padrão, exclui os técnicos
                    sqlWhere += " AND P.COD_PROJETO IS NOT NULL ";
                }
            }



            return await this.database._conexaoAsync.QueryAsync<PROPRIEDADE>(sqlSelect + sqlWhere + sqlOrderBy, parametros.ToArray());
        }

        /// <summary>
        /// Insert if not exists or update if exists propriedade (Ex. WSSync)
        /// </summary>
        /// <param name="item"></param>
        public void AddOrUpdate(PROPRIEDADE item)
        {
            //Atualiza a data de sincronização do usuário relacionado a propriedade
            this._atualizaProdutor(item);

            //Atualiza a propriedade
            var itemDb = this.GetItemById(item.ROWID);
            // For an existing row, an empty incoming latitude, longitude, producer or name (null,
            // 0, empty Guid or "") is first filled from the stored row, and then all columns are
            // updated. For example, a sync item with DSC_LATITUDE 0 keeps the stored latitude,
            // while every other column takes the incoming value.
            if (itemDb != null)
            {
                //Latitude
                if (item.DSC_LATITUDE == null || item.DSC_LATITUDE == 0)
                    item.DSC_LATITUDE = itemDb.DSC_LATITUDE;

                //Longitude
                if (item.DSC_LONGITUDE == null || item.DSC_LONGITUDE == 0)
                    item.DSC_LONGITUDE = itemDb.DSC_LONGITUDE;

                //Codigo produtor
                if (item.COD_PRODUTOR == null || item.COD_PRODUTOR == System.Guid.Empty)
                    item.COD_PRODUTOR = itemDb.COD_PRODUTOR;

                //Nome imovel
                if (item.DSC_NOME == null || item.DSC_NOME == "")
                    item.DSC_NOME = itemDb.DSC_NOME;

                this.database._conexao.Update(item);
            }
            else
            {
                // New properties are inserted as given, without the DAT_INCLUSAO stamp that
                // AddItem sets.
                this.database._conexao.Insert(item);
            }
        }

        /// <summary>
        /// Runs before the property is written. If COD_PRODUTOR is set and that USUARIO exists
        /// locally, the user's DAT_SINCRONIZACAO is overwritten with the property's value, even
        /// when that value is null.
        /// </summary>
        private void _atualizaProdutor(PROPRIEDADE item)
        {
            if (item.COD_PRODUTOR != null)
            {
                string sqlSelect = "SELECT * " +
                                    "FROM USUARIO " +
                                    "WHERE ROWID = '{0}'";

                USUARIO usuario = this.database._conexao.Query<USUARIO>(string.Format(sqlSelect, item.COD_PRODUTOR)).FirstOrDefault();
                if (usuario != null)
                {
                    usuario.DAT_SINCRONIZACAO = item.DAT_SINCRONIZACAO;
                    this.database._conexao.Update(usuario);
                }
            }
        }

        /// <summary>
        /// Pesquisar propriedade
        /// </summary>
        /// <param name="ID"></param>
        /// <returns></returns>
        public PROPRIEDADE GetItemById(System.Guid? ID = null)
        {
            string sqlSelect = "SELECT * " +
                               "FROM PROPRIEDADE " +
                               "WHERE ROWID = '{0}'";

            return this.database._conexao.Query<PROPRIEDADE>(string.Format(sqlSelect, ID)).FirstOrDefault();
        }

        /// <summary>
        /// Listar visitas da propriedade
        /// </summary> 
        /// <param name="ID"></param>
        /// <returns></returns>
        public int GetQtdVisitasByPropriedade(System.Guid? ID = null)
        {
            string sqlSelect = "SELECT * " +
                               "FROM VISITA " +
                               "WHERE DAT_EXCLUSAO IS NULL AND COD_PROPRIEDADE = '{0}'";

            // Counts the visits not marked with DAT_EXCLUSAO by loading all those rows and taking
            // the list's Count.
            return this.database._conexao.Query<VISITA>(string.Format(sqlSelect, ID)).Count;
        }


        /// <summary>
        /// Counts with the same DAT_TERMINO and keyword filters as GetItemsAsync but without the
        /// project or first-visit filters. Its result can therefore differ from the length of a
        /// default listing, which also requires COD_PROJETO.
        /// </summary>
        public int GetQtdTotal(string PalavraChave = "")
        {
            string sqlSelect = "SELECT * " +
                               "FROM PROPRIEDADE AS P " +
                               "WHERE ( P.DAT_TERMINO IS NULL OR P.DAT_TERMINO >= date('now')) ";
            string sqlOrderBy = " ORDER BY NM_IMOVEL, DSC_NOME, NM_ATIVIDADE";

            int total = 0;
            if ("".Equals(PalavraChave) || PalavraChave == null)
                total = this.database._conexao.Query<PROPRIEDADE>(string.Format(sqlSelect + sqlOrderBy)).Count;
            else
                total = this.database._conexao.Query<PROPRIEDADE>(sqlSelect +

                                                                                 "AND (DSC_NOME LIKE ? OR  NM_IMOVEL LIKE ? OR  NM_ATIVIDADE LIKE ?)" +
                                                                                  sqlOrderBy, "%" + PalavraChave + "%", "%" + PalavraChave + "%", "%" + PalavraChave + "%").Count;

            return total;
        }

        /// <summary>
        /// Busca utilizada pelo Leitor de QRCode com base no código criptografado
        /// </summary>
        /// <param name="qrCode"></param>
        /// <returns></returns>
        public async Task<PROPRIEDADE> getPropTecByQRCode(string qrCode)
        {
            // Loads every property row, including ended ones, and compares the codes in memory, so
            // the cost grows with the size of the table.
            List<PROPRIEDADE> propriedades = await database._conexaoAsync.Table<PROPRIEDADE>().ToListAsync();

            foreach (PROPRIEDADE propriedade in propriedades)
            {
                // Each id is converted to text, passed through ComponentsFunctions.Reverse and
                // stripped of hyphens. The three pieces are then joined in the order ROWID,
                // COD_PRODUTOR, COD_PROJETO and upper-cased.
                string PropriedadeString = ComponentsFunctions.Reverse(propriedade.ROWID.ToString()).Replace("-", "");
                string ProditorString = ComponentsFunctions.Reverse(propriedade.COD_PRODUTOR.ToString()).Replace("-", "");
                string ProjetoString = ComponentsFunctions.Reverse(propriedade.COD_PROJETO.ToString()).Replace("-", "");

                string qrCodeStr = (PropriedadeString + ProditorString + ProjetoString).ToUpper();

                // Equals here is an ordinal, case-sensitive comparison, so the scanned text must
                // match the upper-cased string exactly. The first matching property is returned,
                // or null when none matches.
                if (qrCode.Equals(qrCodeStr))
                {
                    return propriedade;
                }
            }
            return null;
        }


        #region [Usuário Propriedade]
        public bool AddUsuario(USUARIO item)
        {
            // Inserts only when no USUARIO has this ROWID. An existing user is left as it is, and
            // true is returned in both cases.
            if (database._conexao.Query<USUARIO>(string.Format("SELECT * FROM USUARIO WHERE ROWID = '{0}'", item.ROWID)).FirstOrDefault() == null)
            {
                item.DAT_INCLUSAO = Utils.DateTimeNow();
                database._conexao.Insert(item);
            }
            return true;
        }

        public void UpdateSincUsuarioProdutor(System.Guid codProdutor, DateTime datSicronizacao)
        {
            // An unknown codProdutor is ignored without an error.
            USUARIO usuario = database._conexao.Query<USUARIO>(string.Format("SELECT * FROM USUARIO WHERE ROWID = '{0}'", codProdutor)).FirstOrDefault();

            if (usuario != null)
            {
                usuario.DAT_SINCRONIZACAO = datSicronizacao;
                this.database._conexao.Update(usuario);
            }

        }

        public bool AddPropriedadeAtividade(PROPRIEDADE_ATIVIDADE item)
        {

            // Skips the insert when the ROWID already exists, or when CD_ATIVIDADE or
            // CD_PROPRIEDADE is an empty Guid. The method returns true either way, so a caller
            // cannot tell whether a row was added.
            if (database._conexao.Query<PROPRIEDADE_ATIVIDADE>(string.Format("SELECT * FROM PROPRIEDADE_ATIVIDADE WHERE ROWID = '{0}'", item.ROWID)).FirstOrDefault() == null
                && item.CD_ATIVIDADE != System.Guid.Empty && item.CD_PROPRIEDADE != System.Guid.Empty)
            {
                item.DAT_INCLUSAO = Utils.DateTimeNow();
                item.DAT_ALTERACAO = Utils.DateTimeNow();
                database._conexao.Insert(item);
            }

            return true;
        }

        public void UpdateSincPropriedadeAtividade(System.Guid codPropriedade, System.Guid codAtividade, DateTime datSicronizacao)
        {
            // Finds the link by the pair of property and activity instead of by ROWID, and updates
            // only the first match.
            PROPRIEDADE_ATIVIDADE propriedadeAtividade = database._conexao.Query<PROPRIEDADE_ATIVIDADE>(string.Format("SELECT * FROM PROPRIEDADE_ATIVIDADE WHERE CD_PROPRIEDADE = '{0}' AND CD_ATIVIDADE = '{1}'", codPropriedade, codAtividade)).FirstOrDefault();

            if (propriedadeAtividade != null)
            {
                propriedadeAtividade.DAT_SINCRONIZACAO = datSicronizacao;
                this.database._conexao.Update(propriedadeAtividade);
            }
        }

        public bool AddPropriedadeUsuario(PROPRIEDADE_USUARIO item)
        {

            // Follows the same rule as AddPropriedadeAtividade, except that COD_CATEGORIA and
            // COD_USUARIO are the ids that must not be empty.
            if (database._conexao.Query<PROPRIEDADE_USUARIO>(string.Format("SELECT * FROM PROPRIEDADE_USUARIO WHERE ROWID = '{0}'", item.ROWID)).FirstOrDefault() == null
                && item.COD_CATEGORIA != System.Guid.Empty && item.COD_USUARIO != System.Guid.Empty)
            {
                item.DAT_INCLUSAO = Utils.DateTimeNow();
                item.DAT_ALTERACAO = Utils.DateTimeNow();
                database._conexao.Insert(item);
            }

            return true;
        }

        public void UpdateSincPropriedadeUsuario(System.Guid codPropriedade, System.Guid codProdutor, DateTime datSicronizacao)
        {
            // Looks the row up by COD_PROPRIEDADE and COD_USUARIO, so codProdutor is matched
            // against the user column.
            PROPRIEDADE_USUARIO propriedadeUsuario = database._conexao.Query<PROPRIEDADE_USUARIO>(string.Format("SELECT * FROM PROPRIEDADE_USUARIO WHERE COD_PROPRIEDADE = '{0}' AND COD_USUARIO = '{1}'", codPropriedade, codProdutor)).FirstOrDefault();

            if (propriedadeUsuario != null)
            {
                propriedadeUsuario.DAT_SINCRONIZACAO = datSicronizacao;
                this.database._conexao.Update(propriedadeUsuario);
            }

        }
        #endregion
    }
}
