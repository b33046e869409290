using Xamarin.Forms;

namespace SYSALIX.Garsarel.ATeG.Mobile.CustomControls
{
    /// <summary>
    /// Mostra a página dos termos de uso (política de privacidade) do endereço recebido.
    /// </summary>
    public class frmTerms : ContentPage
    {
        WebView webTermos;

        public frmTerms(string url)
        {
            Title = "TERMOS DE USO";
            Content = webTermos = new WebView { Source = url };
        }
    }
}
