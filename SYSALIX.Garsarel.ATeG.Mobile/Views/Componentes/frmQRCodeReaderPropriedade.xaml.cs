/*
 * Shows a modal page that scans for QR codes only, using the back camera, and stops after the
 * first result. On a result it closes itself and then raises BarcodeReaded with the decoded text.
 * Scanning runs only while the page is visible, and the cancel button closes the page under a
 * loading dialog.
 */
using Acr.UserDialogs;
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Essentials;
using ZXing.Mobile;
using ZXing.Net.Mobile.Forms;

namespace SYSALIX.Garsarel.ATeG.Mobile.Views.Componentes
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class frmQRCodeReaderPropriedade : ContentPage
	{
		public event EventHandler<string> BarcodeReaded;
		public frmQRCodeReaderPropriedade()
		{
			InitializeComponent();

			var options = new MobileBarcodeScanningOptions();

			options.AutoRotate = false;
			options.UseFrontCameraIfAvailable = false;
			options.TryHarder = true;
			options.PossibleFormats = new List<ZXing.BarcodeFormat>
			{
				 ZXing.BarcodeFormat.QR_CODE
			};

			QRCodeView.Options = options;

			// Results are handled on the main thread because navigation must run there.
			QRCodeView.OnScanResult += (result) =>
			Device.BeginInvokeOnMainThread(async () =>
			{
				try
				{
					// Analysis stops before the page closes so later frames cannot trigger a
					// second close. The event fires once the page is off the modal stack.
					QRCodeView.IsAnalyzing = false;
					await Navigation.PopModalAsync();
					BarcodeReaded?.Invoke(this, result.Text);
				}
				catch (Exception)
				{

				}
			});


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
						// The count is checked again because the queued callback runs later, when
						// the stack may already be empty.
						if (Navigation.ModalStack.Count > 0)
						{
							using (UserDialogs.Instance.Loading(""))
							{
								await Navigation.PopModalAsync();
							}
						}
					}
					catch (Exception)
					{

					}
				});


			}
		}

		private async void QRCodeView_OnScanResult(ZXing.Result result)
		{
			try
			{
				QRCodeView.IsAnalyzing = false;
				await Navigation.PopModalAsync();
				BarcodeReaded?.Invoke(this, result.Text);
			}
			catch (Exception)
			{

			}
		}

		protected override void OnAppearing()
		{
			base.OnAppearing();
			QRCodeView.IsScanning = true;
		}

		protected override void OnDisappearing()
		{
			QRCodeView.IsScanning = false;
			base.OnDisappearing();
		}

	}
}
