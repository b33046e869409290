/*
 * A page that only loads its compiled XAML and, when its menu button is clicked, broadcasts an
 * "OpenMenu" message through MessagingCenter.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using SYSALIX.Garsarel.ATeG.Mobile.CustomComponents;

namespace SYSALIX.Garsarel.ATeG.Mobile.Views.Estatistica
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class frmEstatistica : ContentPage
    {
        public frmEstatistica()
        {
            InitializeComponent();
        }

        void btnShowMenu_Clicked(object sender, EventArgs e)
        {
            // Subscribers receive this only if they subscribe with the same EventArgs sender type
            // and the same "OpenMenu" message string.
            MessagingCenter.Send<EventArgs>(EventArgs.Empty, "OpenMenu");
        }
    }
}
