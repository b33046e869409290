/*
 * Signs a user in from a login page, either against the server or against a locally stored user
 * when there is no connection. The Entrar handler validates the fields and normalises login and
 * password. It then either calls AtegWebClient.Login and stores the returned user, or calls
 * verificaLoginOffline. Both successful paths end in saveDataLogin, which writes session keys to
 * two stores and then sends the "GoToLogin" message. Any exception lands in one catch block, which
 * first retries offline verification unless the server explicitly refused the credentials.
 */
using System;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Acr.UserDialogs;
using SYSALIX.Garsarel.ATeG.Mobile.Models;
using SYSALIX.Garsarel.ATeG.Mobile.Customs;
using Xamarin.Forms.Internals;
using SYSALIX.Garsarel.ATeG.Mobile.Api;
using SYSALIX.Garsarel.ATeG.Mobile.CustomComponents;
using SYSALIX.Garsarel.ATeG.Mobile.Api.Interfaces;
using SYSALIX.Garsarel.ATeG.Mobile.Api.Model;
using SYSALIX.Garsarel.ATeG.Mobile.Services;

namespace SYSALIX.Garsarel.ATeG.Mobile.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class frmLogin : ContentPage
    {
        private readonly Global global = Global.Instance();

        /// <summary>
        /// Pre-fills the user field from the shared Global instance and chains the Enter keys:
        /// Enter in the user field moves focus to the password, and Enter in the password starts
        /// the login with null sender and arguments.
        /// </summary>
        public frmLogin()
        {
            InitializeComponent();

            imgLogin.Source = "login.png";
            txtUsuario.Text = global.UsuarioLogado;

            txtUsuario.Completed += (sender, args) => { txtSenha.Focus(); };
            txtSenha.Completed += (sender, args) => { btnEntrar_Clicked(null, null); };
            Utils.DateTimeNow();
    }

        /// <summary>
        /// Reports a blank field by focusing it and throwing. The catch in btnEntrar_Clicked
        /// matches these exact message texts, so changing either string moves it to the generic
        /// error alert.
        /// </summary>
        private void ValidaDados()
        {
            if (txtUsuario.Text == null || txtUsuario.Text.Trim() == "")
            {
                txtUsuario.Focus();
                throw new Exception("Informe o Usuário!");
            }

            if (txtSenha.Text == null || txtSenha.Text.Trim() == "")
            {
                txtSenha.Focus();
                throw new Exception("Informe a senha!");
            }

        }

        /// <summary>
        /// Writes session keys to a new SistemaService and to App.DatabaseSistema. USUARIO_LOGADO
        /// is taken from global.UsuarioLogado, so callers must set that before calling; both
        /// callers do.
        /// </summary>
        private void saveDataLogin(USUARIO user)
        {
            SistemaService service = new SistemaService();
            service.SetItem(new SISTEMA { CHAVE = "DSC_ULT_USUARIO", VALOR =  user.DSC_LOGIN });
            service.SetItem(new SISTEMA { CHAVE = "NUM_CPF", VALOR = user.NUM_CPF });
            service.SetItem(new SISTEMA { CHAVE = "COD_USUARIO", VALOR = user.COD_USUARIO.ToString() });
            service.SetItem(new SISTEMA { CHAVE = "DSC_NOME", VALOR = user.DSC_NOME });
            service.SetItem(new SISTEMA { CHAVE = "ROWID", VALOR = user.ROWID.ToString() });
            // Technicians keep their login and server token; other users are keyed by e-mail and
            // get an empty token.
            if (user.TECNICO)
            {
                service.SetItem(new SISTEMA { CHAVE = "DSC_LOGIN", VALOR = user.DSC_LOGIN });
                service.SetItem(new SISTEMA { CHAVE = "DSC_TOKEN", VALOR = user.DSC_TOKEN });
            }
            else
            {
                service.SetItem(new SISTEMA { CHAVE = "DSC_LOGIN", VALOR = user.DSC_EMAIL });
                service.SetItem(new SISTEMA { CHAVE = "DSC_TOKEN", VALOR = "" });
            }
            service.SetItem(new SISTEMA { CHAVE = "DSC_EMAIL", VALOR = user.DSC_EMAIL });
            service.SetItem(new SISTEMA { CHAVE = "SIGLA_UF", VALOR = user.SIGLA_UF });
            var _db = App.DatabaseSistema;
            _db.SetItem(new SISTEMA { CHAVE = "USUARIO_LOGADO", VALOR = global.UsuarioLogado });
            if (user.TECNICO)
            {
                _db.SetItem(new SISTEMA { CHAVE = "DSC_LOGIN", VALOR = user.DSC_LOGIN });
                _db.SetItem(new SISTEMA { CHAVE = "DSC_TOKEN", VALOR = user.DSC_TOKEN });
            }
            else
            {
                _db.SetItem(new SISTEMA { CHAVE = "DSC_LOGIN", VALOR = user.DSC_EMAIL });
                _db.SetItem(new SISTEMA { CHAVE = "DSC_TOKEN", VALOR = "" });
            }
            _db.SetItem(new SISTEMA { CHAVE = "COD_USUARIO", VALOR = user.COD_USUARIO.ToString() });


            // Sent only after all keys are written, so a subscriber reacting to it reads the new
            // values.
            MessagingCenter.Send(EventArgs.Empty, "GoToLogin");
        }

        /// <summary>
        /// Returns true only when a local user exists for the login and ValidaSenhaLocal accepts
        /// the password against the stored DSC_SENHA. On success it also sets the logged user and
        /// runs saveDataLogin, which sends the navigation message.
        /// </summary>
        private bool verificaLoginOffline(string login, string password)
        {
            var _db = App.DatabaseSistema;
            var userDb = _db.GetUsuario(login);
            if (userDb != null)
            {
                if (!_db.ValidaSenhaLocal(password, login, userDb.DSC_SENHA))
                {
                    return false;
                }
                else
                {
                    global.UsuarioLogado = login;
                    saveDataLogin(userDb);
                }
            }
            else
            {
                return false;
            }
            return true;
        }
        /// <summary>
        /// Declared async void because it is an event handler and is also called directly from the
        /// password field's Completed event.
        /// </summary>
        private async void btnEntrar_Clicked(object sender, EventArgs e)
        {
            string login = "";
            string password = "";
            // Set only when the server answers with Success false, so the catch skips the offline
            // fallback for an explicit refusal.
            bool recusadoPeloServidor = false;
            try
            {
                // The loading dialog is disposed when the using block ends, whether by return,
                // normal exit or exception.
                using (IProgressDialog _dialog = UserDialogs.Instance.Loading("Validando dados...", null, null, true))
                {

                    ValidaDados();
                    // Both checks must pass for the server path; failing either one takes the
                    // offline path.
                    bool Conected = Connectivity.IsConnected();
                    bool online = await Connectivity.IsReachableAndRunning();

                    login = txtUsuario.Text.Trim();
                    if (!ComponentsFunctions.IsValidEmail(txtUsuario.Text.Trim()))
                    {
                        login = txtUsuario.Text.Trim().ToUpper();
                    }
                    else
                    {
                        login = txtUsuario.Text.Trim().ToLower();
                    }

                    // The password is upper-cased for both the local check and the server call.
                    password = txtSenha.Text.ToUpper();
                    if (!Conected || !online)
                    {
                        if (verificaLoginOffline(login, password))
                        {
                            return;
                        }
                        else
                        {
                            await DisplayAlert("Ooops!", "(Sem Conexão)\nUsuário e/ou senha inválidos.", "OK");
                            return;
                        }

                    }
                    else
                    {
                    // The server receives the trimmed text as typed, not the case-normalised login
                    // used for local storage.
                    IResourceResult<LoginViewModel> resultadoLogin = await AtegWebClient.Login(txtUsuario.Text.Trim(), password);
                        if (resultadoLogin == null)
                        {
                            throw new Exception("Falha ao realizar o login.");
                        }
                        else
                        {
                            if (!resultadoLogin.Success)
                            {
                                string messages = string.Empty;
                                // Each server message is appended with a trailing newline. A
                                // single "Usuário não existe." therefore becomes "Usuário não
                                // existe.\n", which is the form the catch compares against. Two or
                                // more messages match none of the cases and show the generic
                                // alert.
                                foreach (ResultMessage msg in resultadoLogin.Messages.App)
                                {
                                    if (msg.Text.Equals("Usuário não existe."))
                                    {
                                        txtUsuario.Focus();
                                    }
                                    if (msg.Text.Equals("Usuário e senha inválidos."))
                                    {
                                        txtSenha.Focus();
                                    }
                                    messages += msg.Text + "\n";
                                }
                                recusadoPeloServidor = true;
                                throw new Exception(messages);
                            }
                            else
                            {
                                bool isTecnico = false;
                                // The user counts as a technician if any profile equals
                                // "ATEG_TECNICO_CAMPO"; a null profile list leaves it false.
                                if (resultadoLogin.Data.Perfis != null)
                                {
                                    foreach (string perfil in resultadoLogin.Data.Perfis)
                                    {
                                        if (perfil == "ATEG_TECNICO_CAMPO")
                                        {
                                            isTecnico = true;
                                        }
                                    }
                                }
                                // An empty token aborts the login before anything is stored.
                                if (resultadoLogin.Data.Token == "")
                                {
                                    throw new Exception("Token não encontrado.");
                                }
                                _dialog.Title = "Salvando informações...";
                                global.UsuarioLogado = login;
                                // Only the first UF_Regional entry is kept, and it is null when
                                // the list is null or empty.
                                USUARIO user = new USUARIO { DSC_USUARIO = login, DSC_NOME = resultadoLogin.Data.Nome, DSC_SENHA = password, DSC_TOKEN = resultadoLogin.Data.Token, DSC_LOGIN = resultadoLogin.Data.Login, COD_USUARIO = resultadoLogin.Data.Cod_Usuario, NUM_CPF = resultadoLogin.Data.Cpf, DSC_EMAIL = resultadoLogin.Data.Email, SIGLA_UF = resultadoLogin.Data.UF_Regional?.FirstOrDefault(), TECNICO = isTecnico };
                                // ROWID is assigned only when the server sent one; otherwise it
                                // keeps its default value.
                                if (resultadoLogin.Data.RowId != null)
                                {
                                    user.ROWID = (Guid)resultadoLogin.Data.RowId;
                                }
                                // Saving the user here is what lets verificaLoginOffline find this
                                // login and password later without a connection.
                                App.DatabaseSistema.SetUsuario(user);
                                saveDataLogin(user);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
               // If offline verification succeeds here, the login completes silently despite the
               // exception. When ValidaDados threw, login and password still hold their initial
               // empty values during this check.
               if(recusadoPeloServidor || !verificaLoginOffline(login, password))
               {
                    // These two messages are treated as connection failures.
                    if (ex.Message.Equals("Unable to resolve host \"app.portal.example\": No address associated with hostname") || ex.Message.Equals("The operation was canceled."))
                    {
                        await DisplayAlert("Ooops!", "Não foi possível conectar ao servidor\nTente novamente.", "OK");
                    }
                    else if (ex.Message.Equals("Usuário e senha inválidos.\n"))
                    {
                        await DisplayAlert("Ooops!", "Usuário ou senha inválidos.\nTente novamente.", "OK");
                    }
                    else if (ex.Message.Equals("Usuário não existe.\n"))
                    {
                        await DisplayAlert("Ooops!", "Usuário não encontrado.", "OK");
                    }
                    else if (ex.Message.Equals("Token não encontrado."))
                    {
                        await DisplayAlert("Ooops!", "Token não encontrado.", "OK");
                    }
                    else if (ex.Message.Equals("Informe a senha!"))
                    {
                        await DisplayAlert("Ooops!", "Informe a senha!", "OK");
                    }
                    else if (ex.Message.Equals("Informe o Usuário!"))
                    {
                        await DisplayAlert("Ooops!", "Informe o Usuário!", "OK");
                    }
                    else
                    {
                        // Any unmatched message shows the login base address and the stack trace.
                        await DisplayAlert("Ooops!", "Falha ao conectar no servidor\nTente novamente.\n" + Global.BASE_ADDRESS_LOGIN + ex.StackTrace, "OK");
                    }
                }
            }
        }

        /// <summary>
        /// PushAsync is not awaited, so this catch sees only exceptions raised while building
        /// frmCadastro or starting the push.
        /// </summary>
        private void btnCadastro_Clicked(object sender, EventArgs e)
        {
            try
            {
                Navigation.PushAsync(new frmCadastro(false));
            }
            catch (Exception ex)
            {
                DisplayAlert("Ooops!", "\n" + ex.Message, "OK");
            }
        }

        /// <summary>
        /// Navigation to the home page is left to whichever subscriber handles "GoToHome";
        /// exceptions from sending are ignored.
        /// </summary>
        private void BtnHome_Clicked(object sender, EventArgs e)
        {
            try
            {
                MessagingCenter.Send(EventArgs.Empty, "GoToHome");
            }
            catch(Exception)
            {

            }
        }
    }
}
