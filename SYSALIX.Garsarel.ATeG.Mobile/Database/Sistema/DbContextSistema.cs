using System;
using System.Linq;
using SYSALIX.Garsarel.ATeG.Mobile.CustomComponents;
using SYSALIX.Garsarel.ATeG.Mobile.Database.Interfaces;
using SYSALIX.Garsarel.ATeG.Mobile.Models;
using SYSALIX.Garsarel.ATeG.Mobile.Models.Sistema;
using Plugin.Settings;
using SQLite;
using Xamarin.Forms;

namespace SYSALIX.Garsarel.ATeG.Mobile.Database.Sistema
{
    /// <summary>
    /// Shared database for settings and local users. It is one file for everyone, independent of
    /// who is logged in.
    /// </summary>
    public class DbContextSistema
    {
        public SQLite.SQLiteConnection _conexao;
        public SQLite.SQLiteAsyncConnection _conexaoAsync;
        private ICaminho servicoCaminho;
        public DbContextSistema()
        {             
            // Unlike the per-user context, this has no try/catch, so failures here reach the
            // caller.
            servicoCaminho = DependencyService.Get<ICaminho>();
            string caminho = servicoCaminho.ObterCaminho("ATeG_Sistema.sqlite");
            this._conexao = CreateConnection(caminho);
            this._conexaoAsync = CreateConnectionAsync(caminho);
            CreateTables();
        }
        /// <summary>
        ///  Valida se a Base foi atualizada com as alterações
        /// </summary>
        /// <param name="caminho">Caminho para o Arquivo Sqlite</param>
        /// <returns></returns>
        public bool VerifyDatabase(string caminho)
        {
            return servicoCaminho.VerifyDatabase(caminho);
        }
        /// <summary>
        /// Cria a conexão como base de dados e realiza operações sincronas
        /// </summary>
        /// <param name="caminho">Caminho para o Arquivo Sqlite</param>
        /// <returns></returns>
        public SQLiteConnection CreateConnection(string caminho)
        {
            return new SQLite.SQLiteConnection(
                //Caminho onde será criado o arquivo de base de dados.
                caminho
                , storeDateTimeAsTicks: true
            );
        }

        /// <summary>
        /// Cria a conexão como base de dados e realiza operações asincronas
        /// </summary>
        /// <param name="caminho">Caminho para o Arquivo Sqlite</param>
        /// <returns></returns>
        public SQLiteAsyncConnection CreateConnectionAsync(string caminho)
        {
            return new SQLite.SQLiteAsyncConnection(
                //Caminho onde será criado o arquivo de base de dados.
                caminho
                , storeDateTimeAsTicks: true
            );
        }

        /// <summary>
        /// Cria as tabelas ao iniciar a base de dados.
        /// </summary>
        public void CreateTables()
        {            
            this._conexao.CreateTable<SISTEMA>();
            this._conexao.CreateTable<USUARIO>();
        }


        #region Sistema
        /// <summary>
        /// Returns null when no row has this key.
        /// </summary>
        public SISTEMA GetItem(string chave)
        {
            return _conexao.Table<SISTEMA>()
                .Where(a => a.CHAVE == chave)
                .FirstOrDefault();
        }

        public bool SetItem(SISTEMA item)
        {
            // Acts as an upsert: Update when a row with the same CHAVE exists, otherwise Insert.
            // Always returns true.
            if (GetItem(item.CHAVE) != null) {
                this._conexao.Update(item);
            }
            else
            {
                this._conexao.Insert(item);
            }
            return true;
        }

        public bool DeleteItem(string chave)
        {
            // The stored row is looked up first, so Delete receives the persisted instance; a key
            // that is not stored leaves nothing to delete.
            var item = this.GetItem(chave);
            if (item != null)
                _conexao.Delete(item);
            return true;
        }
        #endregion

        #region Usuario

        /// <summary>
        /// Compared without case, so a login stored in lower case (an e-mail) is found too; chave
        /// must not be null.
        /// </summary>
        public USUARIO GetUsuario(string chave)
        {
            return _conexao.Table<USUARIO>()
                .Where(a => a.DSC_USUARIO.ToUpper() == chave.ToUpper())
                .FirstOrDefault();
        }

        /// <summary>
        /// key must be the same value passed to GetHash when the user was saved. SetUsuario uses
        /// DSC_USUARIO for it.
        /// </summary>
        public bool ValidaSenhaLocal(string password, string key, string hashedPassword) {
            return SecurityCryptography.Verify(password, key, hashedPassword);
        }

        public bool SetUsuario(USUARIO item)
        {
            // The lookup upper-cases the name only for comparison. The name is stored as given.
            var usuarioExistente = this.GetUsuario(item.DSC_USUARIO);

            // item must arrive with the plain password. It is replaced by its hash, using the user
            // name as key.
            item.DSC_SENHA = SecurityCryptography.GetHash(item.DSC_SENHA, item.DSC_USUARIO);


            // An existing user with the same name is updated rather than duplicated.
            if (usuarioExistente != null)
            {
                this._conexao.Update(item);
            }
            else
            {
                this._conexao.Insert(item);
            }
            return true;
        }

        #endregion 
    }
}
