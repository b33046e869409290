/*
 * Builds a settings page whose constructor wires a tap handler to each entry: a store version
 * check, a QR-code property lookup, the privacy terms page, exporting the local SQLite files as a
 * shared zip, and clearing the sync folders. Most handlers catch exceptions and show the message
 * in an alert instead of rethrowing. The QR flow spans three members: the tap handler sets
 * IsScanning and opens a modal reader, qrCodeView_Readed looks up the scanned text, and
 * QrCodeView_Disappearing clears the flag so another scan can start. Folder paths come from the
 * ICaminho dependency service by key.
 */
using System;
using System.IO;
using System.IO.Compression;
using Acr.UserDialogs;
using SYSALIX.Garsarel.ATeG.Mobile.CustomComponents;
using SYSALIX.Garsarel.ATeG.Mobile.CustomControls;
using SYSALIX.Garsarel.ATeG.Mobile.Customs;
using SYSALIX.Garsarel.ATeG.Mobile.Database.Interfaces;
using SYSALIX.Garsarel.ATeG.Mobile.Services;
using SYSALIX.Garsarel.ATeG.Mobile.Views.Componentes;
using Newtonsoft.Json;
using Plugin.LatestVersion;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using static System.Environment;

namespace SYSALIX.Garsarel.ATeG.Mobile.Views.Configuracoes
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class frmConfiguracoes : ContentPage
    {
        /// <summary>
        /// Keeps a second reader from opening while one is shown. It is set before the modal push
        /// and reset when the reader disappears or the push throws.
        /// </summary>
        public bool IsScanning { get; set; }

        public frmConfiguracoes()
        {
            InitializeComponent();
            btnClose.Clicked += (sender, e) =>
            {
                // Closing does not pop this page. It broadcasts an "OpenMenu" message with an
                // empty payload, and the subscriber decides what to show.
                MessagingCenter.Send(EventArgs.Empty, "OpenMenu");
            };
            version.Tapped += async (sender, e) =>
            {
                try
                {
                    // The loading overlay stays up until the using block ends, which includes the
                    // time the alerts below are open.
                    using (UserDialogs.Instance.Loading())
                    {
                        var latestVersion = CrossLatestVersion.Current;

                        // When a newer store version exists, the store opens only if the user
                        // answers "Sim".
                        if (!await latestVersion.IsUsingLatestVersion())
                        {
                            var res = await DisplayAlert("Nova versão disponivel", "Existe uma nova versão deste app, deseja atualizar?", "Sim", "Não");
                            if (res)
                            {
                                await latestVersion.OpenAppInStore();
                            }
                        }
                        else
                        {
                            // The app is already current, so the installed and store version
                            // numbers are shown only for information.
                            var instaledVersion = latestVersion.InstalledVersionNumber;
                            var storeVersion = await latestVersion.GetLatestVersionNumber();
                            await DisplayAlert("VERSÃO DO APLICATIVO", $"Versão Atual: {instaledVersion}\nVersão Disponível: {storeVersion}", "OK");
                        }
                    }
                }
                catch (Exception ex)
                {
                    await DisplayAlert("Ooops...", ex.Message, "OK");
                }
            };
            qrcode.Tapped += async (sender, e) =>
            {
                try
                {
                    // Taps while a reader is already open are ignored.
                    if (IsScanning)
                        return;
                    IsScanning = true;
                    var qrCodeView = new frmQRCodeReader(3);
                    // A new reader is created and subscribed on each scan, so each subscription
                    // belongs to one reader.
                    qrCodeView.BarcodeReaded += qrCodeView_Readed;
                    qrCodeView.Disappearing += QrCodeView_Disappearing;
                    await Navigation.PushModalAsync(qrCodeView);
                }
                catch (Exception ex)
                {
                    // A failed push leaves no reader to raise Disappearing, so the flag is cleared
                    // here to allow a retry.
                    IsScanning = false;
                    await DisplayAlert("Ooops...", ex.Message, "OK");
                }
            };
            terms.Tapped += async (sender, e) =>
            {
                try
                {
                    using (UserDialogs.Instance.Loading())
                    {
                        await Navigation.PushAsync(new frmTerms("http://app.example/ateg/public/privacidade.html"));
                    }
                }
                catch (Exception ex)
                {
                    await DisplayAlert("Ooops...", ex.Message, "OK");
                }
            };

            sendDatabase.Tapped += async (sender, e) =>
            {
                ICaminho servicoCaminho = DependencyService.Get<ICaminho>();
                var SYNC_PATH_COPY = servicoCaminho.GetCaminho("TEMP_DB");
                var SYNC_PATH_TEMP = servicoCaminho.GetCaminho("TEMP_SEND");
                try
                {
                    using (UserDialogs.Instance.Loading("Bucando dados..."))
                    {
                        var global = Global.Instance();
                        // The parent folder is found by removing "/TEMP_DB" from the copy path.
                        // For example, ".../files/TEMP_DB" becomes ".../files", and every .sqlite
                        // file there is copied.
                        var dir = new DirectoryInfo(SYNC_PATH_COPY.Replace("/TEMP_DB", ""));
                        foreach (FileInfo file in dir.GetFiles("*.sqlite"))
                        {
                            string destFile = servicoCaminho.GetCaminhoArquivo(SYNC_PATH_COPY, file.Name);
                            // The copy does not overwrite, so it throws if the destination file
                            // already exists.
                            File.Copy(file.ToString(), destFile);
                        }

                        // The zip name joins the logged-in user with the current time formatted
                        // ddMMyyyyHHmmss, which is 14 digits, day first, down to the second.
                        var filePath = servicoCaminho.GetCaminhoArquivo(SYNC_PATH_TEMP, $"SISATeG_{global.UsuarioLogado}_{Utils.DateTimeNow():ddMMyyyyHHmmss}.zip");
                        // The archive is written to the separate send folder, outside the folder
                        // being zipped, so it does not include itself.
                        ZipFile.CreateFromDirectory(SYNC_PATH_COPY, filePath);

                        var ssr = new ShareFileRequest();
                        ssr.Title = Title;
                        ssr.File = new ShareFile(filePath);
                        await Share.RequestAsync(ssr);
                    }
                    // This alert appears only after the share request returns and the loading
                    // overlay has closed.
                    await DisplayAlert("Sucesso!", "Exportado com sucesso!", "OK");
                }
                catch (Exception ex)
                {
                    await DisplayAlert("Ooops...", ex.Message, "OK");
                }
                finally
                {
                    // Both temporary folders are deleted recursively whether the export succeeded
                    // or failed. This runs after any error alert has been dismissed.
                    Directory.Delete(SYNC_PATH_COPY, true);
                    Directory.Delete(SYNC_PATH_TEMP, true);
                }
            };
            limpaArqSincronizacao.Tapped += async (sender, e) =>
            {
                ICaminho servicoCaminho = DependencyService.Get<ICaminho>();
                var SYNC_PATH = servicoCaminho.GetCaminho("SYNC_DATA");
                var SYNC_PATH_TEMP = servicoCaminho.GetCaminho("TEMP");
                var SYNC_UPLOAD = servicoCaminho.GetCaminho("UPLOAD");
                try
                {
                    using (UserDialogs.Instance.Loading("Processando arquivos ...")) {
                        // Each folder is checked before deletion because Directory.Delete throws
                        // on a missing path. The recursive flag also removes the folder's
                        // contents.
                        if (Directory.Exists(SYNC_PATH)) {
                            Directory.Delete(SYNC_PATH, true);
                        }
                        if (Directory.Exists(SYNC_PATH_TEMP))
                        {
                            Directory.Delete(SYNC_PATH_TEMP, true);
                        }
                        if (Directory.Exists(SYNC_UPLOAD))
                        {
                            Directory.Delete(SYNC_UPLOAD, true);
                        }
                    }
                    await DisplayAlert("Sucesso!", "Dados processados com sucesso!", "OK");
                }
                catch (Exception ex)
                {
                    await DisplayAlert("Ooops...", ex.Message, "OK");
                }
            };
        }
        /// <summary>
        /// Called by the reader with the scanned text. It shows the property, producer and activity
        /// returned by the service, or a not-found message when the service returns null.
        /// </summary>
        async void qrCodeView_Readed(object sender, string e)
        {
            var propriedadeService = new PropriedadeService();
            var propriedade = await propriedadeService.getPropTecByQRCode(e);
            if (propriedade != null)
            {
                await DisplayAlert("Resultado:", $"Propriedade: {propriedade.NM_IMOVEL}\nProdutor: {propriedade.DSC_NOME}\nAtividade: {propriedade.NM_ATIVIDADE}", "OK");
            }
            else
            {
                await DisplayAlert("Resultado:", $"Nenhuma propriedade encontrada para o QR-Code lido.", "OK");
            }
        }
        /// <summary>
        /// Clears the guard so the next tap can open a new reader.
        /// </summary>
        void QrCodeView_Disappearing(object sender, EventArgs e)
        {
            IsScanning = false;
        }
        /// <summary>
        /// Only defers to the base page; this page does nothing extra when it appears.
        /// </summary>
        protected override void OnAppearing()
        {
            base.OnAppearing();
        }
    }
}
