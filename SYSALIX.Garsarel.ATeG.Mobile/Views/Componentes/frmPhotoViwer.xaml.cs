/*
 * Displays one image on a page, loading it from the path string given to the constructor.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SYSALIX.Garsarel.ATeG.Mobile.Views.Componentes
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class frmPhotoViwer : ContentPage
    {
        public frmPhotoViwer(string pathIMG)
        {
            // Must run first, because it creates the XAML-declared img element that the next line
            // assigns.
            InitializeComponent();
            // The string converts implicitly to an ImageSource.
            img.Source = pathIMG;
        }
    }
}
