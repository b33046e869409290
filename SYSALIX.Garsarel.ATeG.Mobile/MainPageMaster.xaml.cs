/*
 * Builds the side menu page that shows who is signed in and offers login, logout and registration.
 * The constructor first deletes the app's temporary folders. If a user is logged in, it reads the
 * stored name and CPF through SistemaService and uses them to set the header label and the text of
 * the login/logout button. It then fills the menu from a nested view model whose items depend on
 * the user type. The logout handler clears the stored credentials after confirmation and sends
 * "GoToLogin". The register handler opens registration only while the header still shows
 * "CADASTRE-SE".
 */
using Acr.UserDialogs;
using SYSALIX.Garsarel.ATeG.Mobile.CustomComponents;
using SYSALIX.Garsarel.ATeG.Mobile.Database.Interfaces;
using SYSALIX.Garsarel.ATeG.Mobile.Database.Sistema;
using SYSALIX.Garsarel.ATeG.Mobile.Models;
using SYSALIX.Garsarel.ATeG.Mobile.Models.Sistema;
using SYSALIX.Garsarel.ATeG.Mobile.Services;
using SYSALIX.Garsarel.ATeG.Mobile.Views;
using SYSALIX.Garsarel.ATeG.Mobile.Views.Configuracoes;
using SYSALIX.Garsarel.ATeG.Mobile.Views.Noticia;
using SYSALIX.Garsarel.ATeG.Mobile.Views.Propriedade;
using SYSALIX.Garsarel.ATeG.Mobile.Views.Visita;
using SYSALIX.Garsarel.ATeG.Mobile.Views.VisitaZero;
using Plugin.DeviceInfo;
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SYSALIX.Garsarel.ATeG.Mobile
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MainPageMaster : ContentPage
    {
        /// <summary>
        /// Exposes the menu list to outside code; it is assigned only at the end of the
        /// constructor, so it is null until construction finishes.
        /// </summary>
        public ListView ListView;

        Global global = Global.Instance();

        public MainPageMaster()
        {
            InitializeComponent();
            // Cleanup runs before anything else, and any error it raises escapes the constructor.
            limparPastaTemp();
            // Both values stay null when no user is logged in, so that case falls into the
            // "CADASTRE-SE" branch below.
            SISTEMA sistemaNome = null, sistemaCPF = null;

            //Verificar se o usuário está logado
            if (global.UsuarioLogado != null)
            {
                var sistema = new SistemaService();
                sistemaNome = sistema.GetItem("DSC_NOME");
                sistemaCPF = sistema.GetItem("NUM_CPF");
            }

            // Appends to the text already set in XAML, for example the text plus "v. " and the app
            // version.
            lblSISATeG.Text += "v. " + CrossDeviceInfo.Current.AppVersion;

            // Only iOS adds the build number in parentheses after the version.
            if (Device.RuntimePlatform == Device.iOS)
            {
                lblSISATeG.Text += " (" + CrossDeviceInfo.Current.AppBuild + ")";
            }

            // No stored name means the anonymous state: the button reads LOGIN and its image is
            // cleared.
            if (sistemaNome == null)
            {
                lblVendedor.Text = "CADASTRE-SE";
                btnLogout.Text = "LOGIN";
                btnLogout.ImageSource = "";

            }
            else
            {
                lblVendedor.Text = sistemaNome.VALOR.ToUpper();

                // A stored name without a CPF still shows the name, but the button offers LOGIN
                // instead of SAIR.
                if (sistemaCPF == null)
                {
                    btnLogout.Text = "LOGIN";
                    btnLogout.ImageSource = "";
                }
                else
                    btnLogout.Text = "SAIR";
            }

            // The menu items come from the view model, and only then is the list exposed through
            // the ListView field.
            BindingContext = new MainPageMasterViewModel();
            ListView = MenuItemsListView;

        }

        //EXCLUIR PASTA TEMPORARIA
        private void limparPastaTemp()
        {
            // Each of the seven folders is deleted recursively, and only if it exists. Any failure
            // is rethrown as a new exception whose message is the prefix text followed by the
            // original message.
            try
            {
                ICaminho servicoCaminho = DependencyService.Get<ICaminho>();
                string pastaTempDB = servicoCaminho.GetCaminho("TEMP_DB");
                string pastaTempEnviaServidor = servicoCaminho.GetCaminho("TEMP_SEND");
                string pastaSyncData = servicoCaminho.GetCaminho("SYNC_DATA");
                string pastaTemp = servicoCaminho.GetCaminho("TEMP");
                string pastaUpload = servicoCaminho.GetCaminho("UPLOAD");
                string pastaPicture = servicoCaminho.GetCaminho("Pictures");
                string pastaImagensAteg = servicoCaminho.GetCaminho("ImagensATeG");


                if (Directory.Exists(pastaTempDB))
                {
                    Directory.Delete(pastaTempDB, true);
                }

                if (Directory.Exists(pastaTempEnviaServidor))
                {
                    Directory.Delete(pastaTempEnviaServidor, true);
                }

                if (Directory.Exists(pastaSyncData))
                {
                    Directory.Delete(pastaSyncData, true);
                }

                if (Directory.Exists(pastaTemp))
                {
                    Directory.Delete(pastaTemp, true);
                }

                if (Directory.Exists(pastaUpload))
                {
                    Directory.Delete(pastaUpload, true);
                }

                if (Directory.Exists(pastaPicture))
                {
                    Directory.Delete(pastaPicture, true);
                }

                if(Directory.Exists(pastaImagensAteg))
                {
                    Directory.Delete(pastaImagensAteg, true);
                }

            }
            catch (Exception ex)
            {
                throw new Exception("Erro ao tentar excluir arquivos temporários " + ex.Message);
            }
        }
        /// <summary>
        /// Holds the menu entries bound by the page; the items are fixed when it is constructed.
        /// </summary>
        private class MainPageMasterViewModel : INotifyPropertyChanged
        {
            public ObservableCollection<MainPageMenuItem> MenuItems { get; set; }

            //CARREGAR O MENU INTERNO DA APLICAÇÃO
            public MainPageMasterViewModel()
            {
                MenuItems = new ObservableCollection<MainPageMenuItem>();

                // Common users get two entries (NOTÍCIAS with Id 0 and CONFIGURAÇÕES with Id 4).
                // Others get five, where NOTÍCIAS has Id 3, so the same Id can point to different
                // pages depending on the user type.
                if (ComponentsFunctions.IsUsuarioComum())
                {

                    MenuItems.Add(new MainPageMenuItem { Id = 0, Title = "NOTÍCIAS", TargetType = typeof(frmNoticiaLista) });
                    MenuItems.Add(new MainPageMenuItem { Id = 4, Title = "CONFIGURAÇÕES", TargetType = typeof(frmConfiguracoes) });
                }
                else
                {
                    MenuItems.Add(new MainPageMenuItem { Id = 0, Title = "VISITAS", TargetType = typeof(frmAgendaLista) });
                    MenuItems.Add(new MainPageMenuItem { Id = 1, Title = "PROPRIEDADES", TargetType = typeof(frmPropriedadesLista) });
                    MenuItems.Add(new MainPageMenuItem { Id = 2, Title = "VISITA ZERO", TargetType = typeof(frmPrimeiraVisitaLista) });
                    MenuItems.Add(new MainPageMenuItem { Id = 3, Title = "NOTÍCIAS", TargetType = typeof(frmNoticiaLista) });

                    MenuItems.Add(new MainPageMenuItem { Id = 4, Title = "CONFIGURAÇÕES", TargetType = typeof(frmConfiguracoes) });

                }
            }

            #region INotifyPropertyChanged Implementation
            public event PropertyChangedEventHandler PropertyChanged;
            void OnPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string propertyName = "")
            {
                // Returns without raising the event when nothing has subscribed.
                if (PropertyChanged == null)
                    return;

                PropertyChanged.Invoke(this, new PropertyChangedEventArgs(propertyName));
            }
            #endregion
        }

        /// <summary>
        /// Signs the user out after confirmation, or sends the user to login when there is nothing
        /// to sign out of.
        /// </summary>
        private async void btnLogout_Clicked(object sender, EventArgs e)
        {
            try
            {
                // The loading dialog stays open for the whole block, including while the
                // confirmation alert is awaited, and closes when the using block ends.
                using (UserDialogs.Instance.Loading(""))
                {
                    if (global.UsuarioLogado != null)
                    {
                        var sistema = new SistemaService();
                        var sistemaNome = sistema.GetItem("DSC_NOME");
                        var sistemaCPF = sistema.GetItem("NUM_CPF");

                        // If either the name or the CPF is missing, the handler goes straight to
                        // login without asking for confirmation.
                        if (sistemaNome == null || sistemaCPF == null)
                        {
                            MessagingCenter.Send(EventArgs.Empty, "GoToLogin");
                        }
                        else
                        {
                            if (await DisplayAlert("SAIR", "Deseja realmente SAIR da aplicação?", "SIM", "NÃO") == true)
                            {
                                // Login, token and user code are removed through
                                // App.DatabaseSistema, and name and CPF through SistemaService.
                                // Then the global user and App.Database are cleared before the
                                // login message is sent.
                                DbContextSistema sis = App.DatabaseSistema;
                                sis.DeleteItem("DSC_LOGIN");
                                sis.DeleteItem("DSC_TOKEN");
                                sis.DeleteItem("COD_USUARIO");
                                sistema.DeleteItem("DSC_NOME");
                                sistema.DeleteItem("NUM_CPF");

                                global.UsuarioLogado = null;
                                App.Database = null;

                                MessagingCenter.Send(EventArgs.Empty, "GoToLogin");
                            }
                        }
                    }
                    else
                    {
                        MessagingCenter.Send(EventArgs.Empty, "GoToLogin");
                    }
                }
            }
            catch (Exception)
            {

            }
        }
        /// <summary>
        /// Acts only when the constructor left the header as "CADASTRE-SE", meaning no name was
        /// stored. For logged-in users it does nothing.
        /// </summary>
        private void btnCadastro_Clicked(object sender, EventArgs e)
        {
            //LÓGICA PARA FUNCIONAR APENAS QUEM ESTÁ DESLOGADO

            try
            {
                if (lblVendedor.Text.Equals("CADASTRE-SE"))
                {
                    // Opens the registration page modally with true as its argument; the push is
                    // started without awaiting it.
                    Navigation.PushModalAsync(new frmCadastro(true));

                    return;
                }
            }
            catch (Exception)
            {

            }
        }
    }
}
