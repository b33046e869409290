using System;
using SYSALIX.Garsarel.ATeG.Mobile.CustomComponents;
using SYSALIX.Garsarel.ATeG.Mobile.Database.Interfaces;
using SYSALIX.Garsarel.ATeG.Mobile.Models;
using SYSALIX.Garsarel.ATeG.Mobile.Models.Sistema;
using Plugin.Settings;
using SQLite;
using Xamarin.Forms;

namespace SYSALIX.Garsarel.ATeG.Mobile.Database
{
    /// <summary>
    /// Context for the logged-in user's own database. Each user gets a separate SQLite file, so one
    /// user's data never shares a file with another's.
    /// </summary>
    public class DbContextUsuario
    {
        public SQLite.SQLiteConnection _conexao;
        public SQLite.SQLiteAsyncConnection _conexaoAsync;
        private readonly ICaminho servicoCaminho;
        public DbContextUsuario()
        {
            // Any failure during setup is swallowed, which leaves _conexao and _conexaoAsync null.
            // Callers must not assume they are set.
            try
            {
                Global global = Global.Instance();
                servicoCaminho = DependencyService.Get<ICaminho>();
                // UsuarioLogado must be set before construction, because it picks the file. For
                // example, user "ABC" gives "ATeG_ABC.sqlite".
                string caminho = servicoCaminho.ObterCaminho(string.Format("ATeG_{0}.sqlite", global.UsuarioLogado));
                // This runs before any connection is opened. Its result is ignored.
                VerifyDatabase(caminho);
                this._conexao = CreateConnection(caminho);
                this._conexaoAsync = CreateConnectionAsync(caminho);
                CreateTables();
            }
            catch (Exception ex)
            {

            }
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
            // storeDateTimeAsTicks is true on both connections, so a DateTime written through one
            // reads back the same through the other.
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
            // CreateTable creates missing tables and adds missing columns to existing ones, so
            // this is safe to run on every start.
            this._conexao.CreateTable<MUNICIPIO>();
            this._conexao.CreateTable<USUARIO>();
            this._conexao.CreateTable<ARQUIVO_VISITA>();
            this._conexao.CreateTable<VISITA>();
            this._conexao.CreateTable<SISTEMA>();
            this._conexao.CreateTable<PROPRIEDADE>();
            this._conexao.CreateTable<REL_VISITA_RECOMENDACAO>();
            this._conexao.CreateTable<CHAMADO>();
            this._conexao.CreateTable<TIPO_CHAMADO>();
            this._conexao.CreateTable<TIPO_ASSUNTO_CHAMADO>();
            this._conexao.CreateTable<SITUACAO_CHAMADO>();
            this._conexao.CreateTable<PROPRIEDADE_ATIVIDADE>();
            this._conexao.CreateTable<PROPRIEDADE_USUARIO>();
            this._conexao.CreateTable<VISITA_ZERO>();
        }
    }
}
