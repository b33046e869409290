/*
 * Builds the home shell, with the menu as the flyout and the chosen page as the detail. Each
 * selection creates a fresh page and a new navigation stack.
 */
using SYSALIX.Garsarel.ATeG.Mobile.Models.Sistema;
using System;
using Xamarin.Forms;

namespace SYSALIX.Garsarel.ATeG.Mobile
{
    /// <summary>
    /// Página principal: o menu (MainPageMaster) ao lado e a página escolhida nele, numa NavigationPage.
    /// </summary>
    public class MainPage : FlyoutPage
    {
        public MainPage()
        {
            var menu = new MainPageMaster();
            Flyout = menu;
            // Pages are created by reflection, so each TargetType needs a public parameterless
            // constructor.
            Detail = new NavigationPage((Page)Activator.CreateInstance(new MainPageMenuItem().TargetType));

            menu.ListView.ItemSelected += (sender, e) =>
            {
                // Skips the null selection raised when the handler itself clears SelectedItem
                // below.
                if (!(e.SelectedItem is MainPageMenuItem item))
                    return;

                Detail = new NavigationPage((Page)Activator.CreateInstance(item.TargetType));
                IsPresented = false;
                // Clearing the selection lets the same item be chosen again.
                menu.ListView.SelectedItem = null;
            };
        }
    }
}
