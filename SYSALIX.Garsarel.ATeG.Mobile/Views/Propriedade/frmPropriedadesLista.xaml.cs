using System;
using Xamarin.Forms;

namespace SYSALIX.Garsarel.ATeG.Mobile.Views.Propriedade
{

	[global::Xamarin.Forms.Xaml.XamlCompilation(global::Xamarin.Forms.Xaml.XamlCompilationOptions.Compile)]
	public partial class frmPropriedadesLista : global::Xamarin.Forms.ContentPage
	{
		private global::SYSALIX.Garsarel.ATeG.Mobile.Services.PropriedadeService serPropriedade;
		private global::SYSALIX.Garsarel.ATeG.Mobile.ViewModel.Propriedade.PropriedadeViewModel viewModel;

		public frmPropriedadesLista()
		{
			this.serPropriedade = new global::SYSALIX.Garsarel.ATeG.Mobile.Services.PropriedadeService();
			this.InitializeComponent();

			this.BindingContext = this.viewModel = new SYSALIX.Garsarel.ATeG.Mobile.ViewModel.Propriedade.PropriedadeViewModel(false, true);

			this.viewModel.SearchCommand.Execute(null);

			viewModel.IsBusy = false;

		}
		
		private void ListarTodos(object sender, global::SYSALIX.Garsarel.ATeG.Mobile.Models.PROPRIEDADE e)
		{
			if (e != null)
			{
				this.viewModel.SearchCommand.Execute(null);
			}
		}

		private async void ListaPropriedades_ItemSelected(object sender, Xamarin.Forms.SelectedItemChangedEventArgs e)
		{
			try
			{
				var propriedadeScreen = e.SelectedItem as global::SYSALIX.Garsarel.ATeG.Mobile.Models.vwPROPRIEDADE;

				if (propriedadeScreen == null)
					return;

				var Propriedade = viewModel.getPropriedade(propriedadeScreen.ROWID);

				if (Propriedade != null)
				{
					using (Acr.UserDialogs.UserDialogs.Instance.Loading())
					{
						var frmPropriedadeScreen = new global::SYSALIX.Garsarel.ATeG.Mobile.Views.Propriedade.frmPropriedade(Propriedade);
						frmPropriedadeScreen.ListarTodos += ListarTodos;

						await Navigation.PushAsync(frmPropriedadeScreen);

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
			viewModel.SearchCommand.Execute(null);
		}

		private void btnShowMenu_Clicked(object sender, EventArgs e)
		{
			MessagingCenter.Send(EventArgs.Empty, "OpenMenu");
		}

		public bool IsScanning { get; set; }

		private async void btnNovo_Clicked(object sender, System.EventArgs e)
		{
			try
			{
				if (IsScanning)
					return;

				IsScanning = true;

				using (Acr.UserDialogs.UserDialogs.Instance.Loading())
				{
					var frmQrCodeReaderPropriedadeScreen = new SYSALIX.Garsarel.ATeG.Mobile.Views.Componentes.frmQRCodeReaderPropriedade();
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
				using (Acr.UserDialogs.UserDialogs.Instance.Loading())
				{
					//Converter os itens do QRCode...
					var qrPropriedade = global::SYSALIX.Garsarel.ATeG.Mobile.Helpers.QRCodePropriedadeHelper.ReturnValueQrPropriedade(e);

					var Propriedade = global::SYSALIX.Garsarel.ATeG.Mobile.Helpers.QRCodePropriedadeHelper.ReturnPropriedadeByQR(qrPropriedade);
					var Usuario = global::SYSALIX.Garsarel.ATeG.Mobile.Helpers.QRCodePropriedadeHelper.ReturnUsuarioProdutorByQR(qrPropriedade);
					var PropriedadeAtividade = global::SYSALIX.Garsarel.ATeG.Mobile.Helpers.QRCodePropriedadeHelper.ReturnPropriedadeAtividadeByQR(qrPropriedade);
					var PropriedadeUsuario = global::SYSALIX.Garsarel.ATeG.Mobile.Helpers.QRCodePropriedadeHelper.ReturnPropriedadeUsuarioByQR(qrPropriedade);

					//Verificar se propriedade existe!
					if (serPropriedade.GetItemById(Propriedade.ROWID) == null)
					{
						serPropriedade.AddItem(Propriedade);
						serPropriedade.AddUsuario(Usuario);

						//Adicionar as outras tabelas!
						if (PropriedadeAtividade != null)
							serPropriedade.AddPropriedadeAtividade(PropriedadeAtividade);

						if (PropriedadeUsuario != null)
							serPropriedade.AddPropriedadeUsuario(PropriedadeUsuario);

						global::SYSALIX.Garsarel.ATeG.Mobile.CustomComponents.ToastMessage.SuccessAlert("Propriedade adicionada com Sucesso!");

						viewModel.SearchCommand.Execute(null);
					}
					else
					{
						global::SYSALIX.Garsarel.ATeG.Mobile.CustomComponents.ToastMessage.WarningAlert("Propriedade já cadastrada!");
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
