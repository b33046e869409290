/*
 * Xamarin.Forms page that lists five fixed strings and handles navigation from them. Tapping a row
 * opens a chat page, the new button opens the group page, and the menu button sends an "OpenMenu"
 * message. Errors while navigating are shown to the user in an alert.
 */
using FFImageLoading.Transformations;
using System;
using System.Collections.ObjectModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SYSALIX.Garsarel.ATeG.Mobile.Views.Chat
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class frmContatoLista : ContentPage
    {
        public ObservableCollection<string> Items { get; set; }

        public frmContatoLista()
        {
            InitializeComponent();

            Items = new ObservableCollection<string>
            {
                "Item 1",
                "Item 2",
                "Item 3",
                "Item 4",
                "Item 5"
            };

            // Because Items is an ObservableCollection, later adds or removes show up in the list
            // without resetting ItemsSource.
            MyListView.ItemsSource = Items;
        }

        async void Handle_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            try
            {
                if (e.Item == null)
                    return;

                // The tapped value is not passed on, so every row opens the same new chat page.
                await Navigation.PushAsync(new frmChat());

                //Deselect Item
                ((ListView)sender).SelectedItem = null;
            }
            catch (Exception ex)
            {
                await DisplayAlert("Error...", ex.Message, "OK");
            }
        }

        private void btnShowMenu_Clicked(object sender, EventArgs e)
        {
            // The message is sent with EventArgs.Empty as its sender, so only subscribers
            // registered for EventArgs under "OpenMenu" receive it.
            MessagingCenter.Send(EventArgs.Empty, "OpenMenu");
        }

        private async void btnNovo_Clicked(object sender, EventArgs e)
        {
            try
            {
                await Navigation.PushAsync(new frmGrupoCad());               
            }
            catch (Exception ex)
            {
                await DisplayAlert("Error...", ex.Message, "OK");
            }
        }
    }
}
