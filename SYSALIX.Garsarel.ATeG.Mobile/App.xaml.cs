/*
 * Holds two databases: one per logged-in user, reopened when the user changes, and one shared
 * system base. It also chooses the first page and swaps MainPage in response to the
 * MessagingCenter messages it subscribes to: GoToLogin, GoToHome and OpenMenu.
 */
using SYSALIX.Garsarel.ATeG.Mobile.CustomComponents;
using SYSALIX.Garsarel.ATeG.Mobile.Database;
using SYSALIX.Garsarel.ATeG.Mobile.Database.Sistema;
using SYSALIX.Garsarel.ATeG.Mobile.Helpers;
using SYSALIX.Garsarel.ATeG.Mobile.Views;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SYSALIX.Garsarel.ATeG.Mobile
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class App : Application
    {
        #region ... Bases de dados e tela ...
        private static DbContextUsuario database;
        private static string usuarioDatabase;
        private static DbContextSistema databaseSistema;

        /// <summary>
        /// Base do usuário logado (ATeG_{usuário}.sqlite): aberta na primeira leitura e reaberta quando o usuário muda.
        /// </summary>
        public static DbContextUsuario Database
        {
            get
            {
                string usuario = Global.Instance().UsuarioLogado;
                // A user switch is detected by name: with A open and B now logged in, "A" != "B"
                // creates a new context. A null user is treated like any other name.
                if (database == null || usuarioDatabase != usuario)
                {
                    database = new DbContextUsuario();
                    usuarioDatabase = usuario;
                }
                return database;
            }
            set
            {
                // This does not update usuarioDatabase, so the next get replaces the assigned
                // context if the logged-in user differs from the last one the getter opened.
                database = value;
            }
        }

        /// <summary>
        /// Base do sistema (ATeG_Sistema.sqlite), comum a todos os usuários.
        /// </summary>
        public static DbContextSistema DatabaseSistema
        {
            get
            {
                // Created once on first read and kept for the whole process.
                if (databaseSistema == null)
                    databaseSistema = new DbContextSistema();
                return databaseSistema;
            }
        }

        /// <summary>
        /// Set by the platform activity before App is constructed, in device-independent units.
        /// </summary>
        public static double ScreenWidth { get; set; }
        public static double ScreenHeight { get; set; }
        #endregion

        public App()
        {
            InitializeComponent();

            // verifica a versão apenas uma vez por abertura
            Settings.CheckVersion = false;

            // Even when asked for login, a user who is still logged in goes to the home page. The
            // login page is wrapped in a NavigationPage so it can push further pages.
            MessagingCenter.Subscribe<EventArgs>(this, "GoToLogin", (sender) =>
            {
                if (Global.Instance().UsuarioLogado != null)
                    MainPage = new MainPage();
                else
                    MainPage = new NavigationPage(new frmLogin());
            });
            MessagingCenter.Subscribe<EventArgs>(this, "GoToHome", (sender) => MainPage = new MainPage());
            // Ignored while the login page is showing, because only MainPage is a FlyoutPage.
            MessagingCenter.Subscribe<EventArgs>(this, "OpenMenu", (sender) =>
            {
                if (MainPage is FlyoutPage menu)
                    menu.IsPresented = true;
            });

            // Sessão ainda aberta (o logout apaga COD_USUARIO): volta ao usuário que estava logado.
            if (DatabaseSistema.GetItem("COD_USUARIO") != null)
            {
                // If USUARIO_LOGADO is absent, UsuarioLogado becomes null while MainPage is still
                // shown.
                Global.Instance().UsuarioLogado = DatabaseSistema.GetItem("USUARIO_LOGADO")?.VALOR;
                MainPage = new MainPage();
            }
            else
            {
                MainPage = new NavigationPage(new frmLogin());
            }
        }
    }
}
