/*
 * Lists news items through a NoticiaViewModel that the page creates, binds and asks to search at
 * construction. Tapping an item loads its full record by code under a loading dialog and opens it
 * in frmNoticiaCad.
 */
using SYSALIX.Garsarel.ATeG.Mobile.CustomComponents;
using Plugin.DeviceInfo;
using System;

using SYSALIX.Garsarel.ATeG.Mobile.ViewModel.Noticia;
using SYSALIX.Garsarel.ATeG.Mobile.Models;
using Acr.UserDialogs;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SYSALIX.Garsarel.ATeG.Mobile.Views.Noticia
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class frmNoticiaLista : ContentPage
    {
        NoticiaViewModel viewModel;

        public frmNoticiaLista()
        {
            InitializeComponent();

            BindingContext = viewModel = new NoticiaViewModel();
            viewModel.SearchCommand.Execute(null);
            viewModel.IsBusy = false;
        }

        async void Handle_ItemTapped(object sender, Xamarin.Forms.ItemTappedEventArgs e)
        {
            try
            {
                // Disposing the dialog on every exit closes it, including on the early return and
                // on a thrown exception.
                using (UserDialogs.Instance.Loading(""))
                {
                    var tapedItem = e.Item as NOTICIA;

                    if (tapedItem == null)
                        return;

                    var noticia = await viewModel.getNoticia(tapedItem.COD_NOTICIA);

                    await Navigation.PushAsync(new frmNoticiaCad(noticia));

                    ((Xamarin.Forms.ListView)sender).SelectedItem = null;
                }
            }
            catch (Exception ex)
            {
                // Errors from the lookup or from navigation end up here, so the list selection
                // stays set.
                await DisplayAlert("Error...", ex.Message, "OK");
            }
        }

        void btnShowMenu_Clicked(object sender, EventArgs e)
        {
            // A subscriber must listen for "OpenMenu" with EventArgs as the sender type.
            MessagingCenter.Send(EventArgs.Empty, "OpenMenu");
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
        }
    }
}
