/*
 * Code-behind for a Xamarin.Forms page that fills a contact list with a fixed set of names and
 * lets the user close the page by popping it off the navigation stack.
 */
using SYSALIX.Garsarel.ATeG.Mobile.Customs;
using System;
using System.Collections.ObjectModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SYSALIX.Garsarel.ATeG.Mobile.Views.Chat
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class frmGrupoCad : ContentPage
    {
        public ObservableCollection<string> Items { get; set; }

        public frmGrupoCad()
        {
            // This must run first, because it creates grdListaContatos, which is used below.
            InitializeComponent();

            Items = new ObservableCollection<string>
            {
                "Júlia",
                "Maria",
                "Lina",
                "José",
                "João"
            };

            grdListaContatos.ItemsSource = Items;
        }

        private async void btnClose_Clicked(object sender, EventArgs e)
        {
            try
            {
                await Navigation.PopAsync();
            }
            catch (Exception ex)
            {
                // The exception message is shown instead of being let out of the async void
                // handler.
                await DisplayAlert("Error...", ex.Message, "OK");
            }
        }

        private void grdListaContatos_ItemSelected(object sender, Syncfusion.ListView.XForms.ItemTappedEventArgs e)
        {
        }
    }
}
