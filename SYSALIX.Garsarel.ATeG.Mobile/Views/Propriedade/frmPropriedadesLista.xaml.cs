using System;
using Acr.UserDialogs;
using SYSALIX.Garsarel.ATeG.Mobile.CustomComponents;
using SYSALIX.Garsarel.ATeG.Mobile.Helpers;
using SYSALIX.Garsarel.ATeG.Mobile.Models;
using SYSALIX.Garsarel.ATeG.Mobile.Services;
using SYSALIX.Garsarel.ATeG.Mobile.ViewModel.Propriedade;
using SYSALIX.Garsarel.ATeG.Mobile.Views.Componentes;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SYSALIX.Garsarel.ATeG.Mobile.Views.Propriedade
{

	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class frmPropriedadesLista : ContentPage
	{
		/// <summary>
		/// Used directly for the QR import, which writes several related tables outside the view
		/// model.
		/// </summary>
		private PropriedadeService serPropriedade;
		private PropriedadeViewModel viewModel;

		public frmPropriedadesLista()
		{
			this.serPropriedade = new PropriedadeService();
			this.InitializeComponent();

			this.BindingContext = this.viewModel = new PropriedadeViewModel(false, true);

			this.viewModel.SearchCommand.Execute(null);

			viewModel.IsBusy = false;

		}
		
		/// <summary>
		/// A null record means no change was reported, so the search is skipped; any non-null
		/// record reruns it.
		/// </summary>
		private void ListarTodos(object sender, PROPRIEDADE e)
		{
			if (e != null)
			{
				this.viewModel.SearchCommand.Execute(null);
			}
		}

		private async void ListaPropriedades_ItemSelected(object sender, SelectedItemChangedEventArgs e)
		{
			try
			{
				var vwPropriedade = e.SelectedItem as vwPROPRIEDADE;

				if (vwPropriedade == null)
					return;

				// Loads the full record by the row's ROWID. A null result opens nothing and leaves
				// the row selected.
				var Propriedade = viewModel.getPropriedade(vwPropriedade.ROWID);

				if (Propriedade != null)
				{
					using (UserDialogs.Instance.Loading())
					{
						var frmPropriedadeScreen = new frmPropriedade(Propriedade);
						frmPropriedadeScreen.ListarTodos += ListarTodos;

						await Navigation.PushAsync(frmPropriedadeScreen);

						// Clearing the selection raises ItemSelected again with a null item, which
						// the null check above returns on.
						ListaPropriedades.SelectedItem = null;

					}
				}
			}
			catch (Exception ex)
			{
				await DisplayAlert("Error...", ex.Message, "OK");
			}
		}

		private void txtPesquisa_TextChanged(object sender, TextChangedEventArgs e)
		{
			// The search reruns on every text change; the text itself is not passed to the
			// command.
			viewModel.SearchCommand.Execute(null);
		}

		private void btnShowMenu_Clicked(object sender, EventArgs e)
		{
			MessagingCenter.Send(EventArgs.Empty, "OpenMenu");
		}

		/// <summary>
		/// Set while a reader page is being pushed, so repeated taps on the new button do not open
		/// a second reader.
		/// </summary>
		public bool IsScanning { get; set; }

		private async void btnNovo_Clicked(object sender, EventArgs e)
		{
			try
			{
				if (IsScanning)
					return;

				IsScanning = true;

				using (UserDialogs.Instance.Loading())
				{
					var frmQrCodeReaderPropriedadeScreen = new frmQRCodeReaderPropriedade();
					frmQrCodeReaderPropriedadeScreen.BarcodeReaded += QrCodeView_BarcodeReaded;
					frmQrCodeReaderPropriedadeScreen.Disappearing += QrCodeView_Disappearing;

					await Navigation.PushModalAsync(frmQrCodeReaderPropriedadeScreen);
				}
			}
			catch (Exception ex)
			{
				await DisplayAlert("Ooopss...", ex.Message, "OK");
			}
			finally
			{
				// The flag is cleared as soon as PushModalAsync returns, so the guard covers only
				// the push itself; Disappearing clears it again.
				IsScanning = false;
			}
		}

		private void QrCodeView_Disappearing(object sender, EventArgs e)
		{
			IsScanning = false;
		}

		private void QrCodeView_BarcodeReaded(object sender, string e)
		{
			try
			{
				using (UserDialogs.Instance.Loading())
				{
					//Converter os itens do QRCode...
					var qrPropriedade = QRCodePropriedadeHelper.ReturnValueQrPropriedade(e);

					// All four helpers read the same parsed value. A malformed code throws, and
					// the catch shows the error.
					var Propriedade = QRCodePropriedadeHelper.ReturnPropriedadeByQR(qrPropriedade);
					var Usuario = QRCodePropriedadeHelper.ReturnUsuarioProdutorByQR(qrPropriedade);
					var PropriedadeAtividade = QRCodePropriedadeHelper.ReturnPropriedadeAtividadeByQR(qrPropriedade);
					var PropriedadeUsuario = QRCodePropriedadeHelper.ReturnPropriedadeUsuarioByQR(qrPropriedade);

					//Verificar se propriedade existe!
					if (serPropriedade.GetItemById(Propriedade.ROWID) == null)
					{
						// Nothing is written when the ROWID already exists. For a new property,
						// the atividade and usuario rows are added only when they are not null.
						serPropriedade.AddItem(Propriedade);
						serPropriedade.AddUsuario(Usuario);

						//Adicionar as outras tabelas!
						if (PropriedadeAtividade != null)
							serPropriedade.AddPropriedadeAtividade(PropriedadeAtividade);

						if (PropriedadeUsuario != null)
							serPropriedade.AddPropriedadeUsuario(PropriedadeUsuario);

						ToastMessage.SuccessAlert("Propriedade adicionada com Sucesso!");

						viewModel.SearchCommand.Execute(null);
					}
					else
					{
						ToastMessage.WarningAlert("Propriedade já cadastrada!");
					}
				}
			}
			catch (Exception ex)
			{
				DisplayAlert("Ooopss...", ex.Message, "OK");
			}
		}
	}
}
