/*
 * Shows one news item: the constructor builds the page controls and then fills the title, a
 * long-form publication date and a web view that renders the item's HTML body; the close button
 * pops the page while a loading indicator is shown.
 */
using SYSALIX.Garsarel.ATeG.Mobile.Models;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Acr.UserDialogs;

namespace SYSALIX.Garsarel.ATeG.Mobile.Views.Noticia
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class frmNoticiaCad : ContentPage
	{
		private void CarregaDados(SYSALIX.Garsarel.ATeG.Mobile.Models.NOTICIA NOTICIA)
		{

			lblDscTitulo.Text = NOTICIA.NM_TITULO;
			// The month uses its full name in the current culture.
			lblDataPublicacao.Text = String.Format("{0} de {1} de {2}",NOTICIA.DAT_PUBLICACAO.ToString("dd"), NOTICIA.DAT_PUBLICACAO.ToString("MMMM"), NOTICIA.DAT_PUBLICACAO.ToString("yyyy"));

         
            HtmlWebViewSource  html= new HtmlWebViewSource();
            html.Html = NOTICIA.DSC_CONTEUDO; 

            txtDscConteudo.Source = html; 

        }

		public frmNoticiaCad(SYSALIX.Garsarel.ATeG.Mobile.Models.NOTICIA NOTICIA)
		{

			InitializeComponent();
			// Must follow InitializeComponent, which creates the labels and web view being filled.
			CarregaDados(NOTICIA);

		}
		private async void btnClose_Clicked(object sender, EventArgs e)
		{
			try
			{
				// Disposing the dialog at block end hides the indicator once PopAsync finishes or
				// throws.
				using (UserDialogs.Instance.Loading("", null, null, true))
				{
					await Navigation.PopAsync();
				}
			}
			catch (Exception)
			{

			}
		}
	}
}
