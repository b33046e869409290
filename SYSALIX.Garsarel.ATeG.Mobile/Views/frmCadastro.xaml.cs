/*
 * A registration page validates the name, e-mail and password fields, then either reuses a
 * matching locally stored user when there is no connection or registers and logs in through
 * AtegWebClient. It saves the resulting user data and session keys to both the SistemaService and
 * App.DatabaseSistema stores. It then signals "GoToLogin" through MessagingCenter. The Completed
 * handlers chain focus from field to field, and the last field's Completed event triggers the save
 * handler.
 */
using Acr.UserDialogs;
using SYSALIX.Garsarel.ATeG.Mobile.Api;
using SYSALIX.Garsarel.ATeG.Mobile.CustomComponents;
using SYSALIX.Garsarel.ATeG.Mobile.Models;
using SYSALIX.Garsarel.ATeG.Mobile.Services;
using System;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SYSALIX.Garsarel.ATeG.Mobile.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class frmCadastro : ContentPage
    {
        /// <summary>
        /// Set by the constructor; chooses between PopModalAsync and PopAsync when closing, so it
        /// must match how the page was pushed.
        /// </summary>
        bool isMenu = false;
        /// <summary>
        /// Shared singleton; setting UsuarioLogado here changes the logged-in user seen by the rest
        /// of the app.
        /// </summary>
        CustomComponents.Global global = CustomComponents.Global.Instance();

        public frmCadastro(bool _menu = false)
        {
            InitializeComponent();

            isMenu = _menu;

            // Pressing Completed on the confirmation field submits the form; the save handler
            // ignores sender and args, so null is passed for both.
            txtConfirmarSenha.Completed += async (sender, args) =>
            {
                btnSalvar_Clicked(null, null);
            };
        }

        /// <summary>
        /// Checks fields in screen order and stops at the first problem, focusing that field and
        /// throwing; the message reaches the user through the catch in btnSalvar_Clicked. A
        /// whitespace-only value counts as empty.
        /// </summary>
        void ValidaDados()
        {
            if (txtNome.Text == null || txtNome.Text.Trim() == "")
            {
                txtNome.Focus();
                throw new Exception("Informe o nome!");
            }
            if (txtEmail.Text == null || txtEmail.Text.Trim() == "")
            {
                txtEmail.Focus();
                throw new Exception("Informe o e-mail!");
            }
            if (!ComponentsFunctions.IsValidEmail(txtEmail.Text.Trim()))
            {
                txtEmail.Focus();
                throw new Exception("E-mail inválido!");
            }
            if (txtSenha.Text == null || txtSenha.Text.Trim() == "")
            {
                txtSenha.Focus();
                throw new Exception("Informe a senha!");
            }
            if (txtConfirmarSenha.Text == null || txtConfirmarSenha.Text.Trim() == "")
            {
                txtConfirmarSenha.Focus();
                throw new Exception("Informe a confirmação de senha!");
            }
            // The comparison trims both values, so "abc " and "abc" count as equal here.
            if (!txtSenha.Text.Trim().Equals(txtConfirmarSenha.Text.Trim()))
            {
                txtConfirmarSenha.Focus();
                throw new Exception("A confirmação de senha está diferente da senha!");
            }
        }

        void TxtNome_Completed(object sender, System.EventArgs e)
        {
            txtEmail.Focus();
        }

        void TxtEmail_Completed(object sender, System.EventArgs e)
        {
            txtSenha.Focus();
        }

        void TxtSenha_Completed(object sender, System.EventArgs e)
        {
            txtConfirmarSenha.Focus();
        }

        /// <summary>
        /// Any navigation exception is swallowed, so a failed pop leaves the page open without a
        /// message.
        /// </summary>
        async void btnClose_Clicked(object sender, System.EventArgs e)
        {
            try
            {
                using (UserDialogs.Instance.Loading(""))
                {
                    if (isMenu)
                        await Navigation.PopModalAsync();
                    else
                        await Navigation.PopAsync();
                }
            }
            catch (Exception) { }
        }

        /// <summary>
        /// Runs under a loading dialog that the using block disposes before the catch shows the
        /// alert, so the error is not hidden behind the spinner.
        /// </summary>
        async void btnSalvar_Clicked(object sender, System.EventArgs e)
        {
            try
            {
                using (UserDialogs.Instance.Loading(""))
                {
                    ValidaDados();

                    var databaseSistema = App.DatabaseSistema;
                    USUARIO UserSistema = null;
                    // The offline path is taken when either check fails: the device has no
                    // network, or the server is not reachable and running.
                    bool Conected = Connectivity.IsConnected();
                    bool ReachRunning = await Connectivity.IsReachableAndRunning();

                    string login = txtEmail.Text.Trim();
                    if (!ComponentsFunctions.IsValidEmail(txtEmail.Text.Trim()))
                        login = txtEmail.Text.Trim().ToUpper();
                    else
                        login = txtEmail.Text.Trim().ToLower();

                    // The password is uppercased but not trimmed, so "abc" is stored and sent as
                    // "ABC".
                    string password = txtSenha.Text.ToUpper();
                    
                    // When offline with no local user of that login, UserSistema stays null and
                    // the web registration below is still attempted.
                    if (!Conected || !ReachRunning)
                    {
                        UserSistema = databaseSistema.GetUsuario(login);
                        if (UserSistema != null)
                        {
                            // A known local user can only proceed offline if the entered password
                            // matches the stored one; otherwise the page refuses to re-register
                            // that login.
                            if (!databaseSistema.ValidaSenhaLocal(password, login, UserSistema.DSC_SENHA))
                                throw new Exception("Usuário já cadastrado e a senha não confere com a cadastrada.");

                            global.UsuarioLogado = login;
                        }
                    }

                    if (UserSistema == null)
                    {
                        var authAdd = await AtegWebClient.AddUsuario(txtNome.Text.Trim(), login, password);
                        if (authAdd == null)
                            throw new Exception("Falha ao realizar o cadastro.");

                        if (authAdd == null || !authAdd.Success)
                        {
                            string messageErro = string.Empty;
                            // Builds one alert text from every app message, each followed by a
                            // newline.
                            foreach (ResultMessage message in authAdd.Messages.App)
                            {
                                messageErro += $"{message.Text}\n";
                            }
                            throw new Exception(messageErro);
                        }

                        // A login follows a successful registration to obtain the token and
                        // profile data that the local records need.
                        var auth = await AtegWebClient.Login(login, password);
                        if (auth == null)
                            throw new Exception("Falha ao realizar o login.");

                        if (auth == null || !auth.Success)
                        {
                            string messageErro = string.Empty;
                            foreach (ResultMessage message in auth.Messages.App)
                            {
                                messageErro += $"{message.Text}\n";
                            }
                            throw new Exception(messageErro);
                        }

                        global.UsuarioLogado = login;

                        // Caches the user locally so a later offline attempt with the same login
                        // finds it in GetUsuario.
                        var user = new USUARIO();
                        user.DSC_USUARIO = login;
                        user.DSC_SENHA = password;
                        user.DSC_NOME = auth.Data.Nome;
                        user.DSC_TOKEN = auth.Data.Token;
                        user.DSC_LOGIN = auth.Data.Login;
                        user.COD_USUARIO = auth.Data.Cod_Usuario;
                        user.NUM_CPF = auth.Data.Cpf;
                        // A null RowId from the server is stored as Guid.Empty.
                        user.ROWID = auth.Data.RowId ?? Guid.Empty;
                        databaseSistema.SetUsuario(user);

                        SistemaService sistemaService = new SistemaService();
                        // This key stores the raw field text, not the lowercased login.
                        sistemaService.SetItem(new SISTEMA() { CHAVE = "DSC_ULT_USUARIO", VALOR = txtEmail.Text });
                        sistemaService.SetItem(new SISTEMA() { CHAVE = "DSC_TOKEN", VALOR = auth.Data.Token });
                        sistemaService.SetItem(new SISTEMA() { CHAVE = "NUM_CPF", VALOR = auth.Data.Cpf });
                        sistemaService.SetItem(new SISTEMA() { CHAVE = "COD_USUARIO", VALOR = auth.Data.Cod_Usuario.ToString() });
                        sistemaService.SetItem(new SISTEMA() { CHAVE = "DSC_NOME", VALOR = auth.Data.Nome });
                        sistemaService.SetItem(new SISTEMA() { CHAVE = "DSC_LOGIN", VALOR = auth.Data.Login });
                        sistemaService.SetItem(new SISTEMA() { CHAVE = "DSC_EMAIL", VALOR = auth.Data.Email });
                        // Stores the first entry of UF_Regional, or null when the list is null or
                        // empty.
                        sistemaService.SetItem(new SISTEMA() { CHAVE = "SIGLA_UF", VALOR = auth.Data.UF_Regional?.FirstOrDefault() });
                        // DSC_LOGIN, DSC_TOKEN and COD_USUARIO are written to both stores.
                        databaseSistema.SetItem(new SISTEMA() { CHAVE = "DSC_LOGIN", VALOR = auth.Data.Login });
                        databaseSistema.SetItem(new SISTEMA() { CHAVE = "DSC_TOKEN", VALOR = auth.Data.Token });
                        databaseSistema.SetItem(new SISTEMA() { CHAVE = "COD_USUARIO", VALOR = auth.Data.Cod_Usuario.ToString() });
                    }
                    else
                    {
                        // The offline branch rebuilds the session from the cached user; it writes
                        // no DSC_EMAIL or SIGLA_UF keys.
                        SistemaService sistemaService = new SistemaService();
                        sistemaService.SetItem(new SISTEMA() { CHAVE = "DSC_ULT_USUARIO", VALOR = txtEmail.Text });
                        sistemaService.SetItem(new SISTEMA() { CHAVE = "DSC_TOKEN", VALOR = UserSistema.DSC_TOKEN });
                        sistemaService.SetItem(new SISTEMA() { CHAVE = "DSC_LOGIN", VALOR = UserSistema.DSC_LOGIN });
                        sistemaService.SetItem(new SISTEMA() { CHAVE = "COD_USUARIO", VALOR = UserSistema.COD_USUARIO.ToString() });
                        sistemaService.SetItem(new SISTEMA() { CHAVE = "DSC_NOME", VALOR = UserSistema.DSC_NOME });
                        sistemaService.SetItem(new SISTEMA() { CHAVE = "NUM_CPF", VALOR = UserSistema.NUM_CPF });
                        databaseSistema.SetItem(new SISTEMA() { CHAVE = "DSC_LOGIN", VALOR = UserSistema.DSC_LOGIN });
                        databaseSistema.SetItem(new SISTEMA() { CHAVE = "DSC_TOKEN", VALOR = UserSistema.DSC_TOKEN });
                        databaseSistema.SetItem(new SISTEMA() { CHAVE = "COD_USUARIO", VALOR = UserSistema.COD_USUARIO.ToString() });
                    }
                    // Written on both branches, after either the offline match or the online
                    // registration has succeeded.
                    databaseSistema.SetItem(new SISTEMA() { CHAVE = "USUARIO_LOGADO", VALOR = login });

                    ToastMessage.SuccessAlert("Cadastrado com Sucesso!");

                    // The page does not navigate itself; moving to the login screen is left to
                    // subscribers of "GoToLogin".
                    MessagingCenter.Send(EventArgs.Empty, "GoToLogin");
                }
            }
            catch (Exception ex)
            {
                // Validation, offline-password and server messages all reach the user here.
                await DisplayAlert("Ooops!", "\n" + ex.Message, "OK");
            }
        }
    }
}
