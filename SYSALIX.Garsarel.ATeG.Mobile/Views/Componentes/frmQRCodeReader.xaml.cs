/*
 * Shows a modal page that scans only QR codes and hands the decoded text to whoever subscribes to
 * BarcodeReaded. The constructor sets the labels for the chosen mode, configures the scanner, and
 * attaches a scan handler. That handler stops analysis, pops the page, then raises the event.
 * Scanning runs only while the page is on screen, and cancelling pops the page without raising the
 * event.
 */
using System;
using System.Collections.Generic;
using Acr.UserDialogs;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using ZXing;
using ZXing.Mobile;

namespace SYSALIX.Garsarel.ATeG.Mobile.Views.Componentes
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class frmQRCodeReader : ContentPage
    {
        /// <summary>
        /// Raised after the page has left the modal stack, with the scanned text as the argument.
        /// </summary>
        public event EventHandler<string> BarcodeReaded;

        /// <summary>
        /// _tipo 3 is a test mode that hides the property and reference labels; 1 gives the
        /// check-in title, and any other value gives check-out.
        /// </summary>
        public frmQRCodeReader(int _tipo, string _nomePropriedade = null, string _referencia = null)
        {
            InitializeComponent();

            if (_tipo == 3)
            {
                lblTitle.Text = "Teste de QR-CODE";
                lblReferencia.IsVisible = false;
                lblPropriedade.IsVisible = false;
            }
            else
            {
                lblTitle.Text = _tipo == 1 ? "INICIAR VISITA (CHECK-IN)" : "CONCLUIR VISITA (CHECK-OUT)";
                lblPropriedade.Text = _nomePropriedade;
                lblReferencia.Text = $"REFERÊNCIA - {_referencia}";
            }

            var options = new MobileBarcodeScanningOptions
            {
                AutoRotate = false,
                UseFrontCameraIfAvailable = false,
                TryHarder = true,
                PossibleFormats = new List<BarcodeFormat> { BarcodeFormat.QR_CODE }
            };

            QRCodeView.Options = options;
            // Analysis stops first so that later frames don't repeat the pop. Exceptions are
            // swallowed, so a failed pop also skips the event.
            QRCodeView.OnScanResult += result => { Device.BeginInvokeOnMainThread(async () => { try { QRCodeView.IsAnalyzing = false; await Navigation.PopModalAsync(); BarcodeReaded?.Invoke(this, result.Text); } catch (Exception) { } }); };
        }

        private async void btnCancelar_Clicked(object sender, EventArgs e)
        {
            if (Navigation.ModalStack.Count > 0)
            {
                QRCodeView.IsScanning = false;

                Device.BeginInvokeOnMainThread(async () =>
                {
                    try
                    {
                        // Re-checked because the stack can change before this queued action runs,
                        // for example if a scan already popped the page.
                        if (Navigation.ModalStack.Count > 0)
                        {
                            // A loading dialog is shown while the pop runs and closes when it is
                            // disposed.
                            using (UserDialogs.Instance.Loading())
                                await Navigation.PopModalAsync();
                        }
                    }
                    catch (Exception) {; }
                });
            }
        }

        private async void QRCodeView_OnScanResult(Result result)
        {
            try
            {
                QRCodeView.IsAnalyzing = false;
                await Navigation.PopModalAsync();
                BarcodeReaded?.Invoke(this, result.Text);
            }
            catch (Exception) {; }
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // The camera is active only while the page is visible.
            QRCodeView.IsScanning = true;
        }

        protected override void OnDisappearing()
        {
            QRCodeView.IsScanning = false;
            base.OnDisappearing();
        }
    }    
}
