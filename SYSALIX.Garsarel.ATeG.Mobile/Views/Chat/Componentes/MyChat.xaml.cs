/*
 * A list cell whose layout comes entirely from its XAML markup, compiled at build time.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SYSALIX.Garsarel.ATeG.Mobile.Views.Chat.Componentes
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MyChat : ViewCell
    {
        public MyChat()
        {
            // Builds the XAML-declared views; named elements are null until this runs.
            InitializeComponent();
        }
    }
}
