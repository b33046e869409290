/*
 * A Xamarin.Forms list cell whose content is built from its compiled XAML.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SYSALIX.Garsarel.ATeG.Mobile.Views.Chat.Componentes
{
    [XamlCompilation(XamlCompilationOptions.Compile)]

    public partial class YourChat : ViewCell
    {
        public YourChat()
        {
            // Builds the cell's XAML-declared view tree; without it the cell stays empty.
            InitializeComponent();
        }
    }
}
