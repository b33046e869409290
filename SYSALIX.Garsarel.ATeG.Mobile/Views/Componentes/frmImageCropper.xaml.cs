/*
 * Shows an image file in a Syncfusion image editor on a modal page and hands the edited image's
 * saved location to saveImage subscribers. The save button calls the editor's Save, and the editor
 * then raises ImageSaved. That handler fires saveImage with the location and pops the page, so
 * subscribers must attach before the user saves. A custom footer item resets edits, and cancel
 * closes the page without firing saveImage.
 */
using SYSALIX.Garsarel.ATeG.Mobile.Views.Componentes;
using System;
using Syncfusion.SfImageEditor.XForms;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using SYSALIX.Garsarel.ATeG.Mobile.CustomComponents;

namespace SYSALIX.Garsarel.ATeG.Mobile.Views.Componentes
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class frmImageCropper : ContentPage
    {
        public frmImageCropper(string path)
        {
            InitializeComponent();
            editor.Source = ImageSource.FromFile(path);
            editor.ImageSaved += editor_ImageSavedAsync;
            editor.ToolbarSettings.HeaderToolbarHeight = 0;
            // Hides the built-in tools named in the comma-separated list, leaving the remaining
            // editing tools plus the reset item added next.
            editor.SetToolbarItemVisibility("path,shape,reset,undo,redo,text,save", false);
            editor.ToolbarSettings.ToolbarItems.Add(new FooterToolbarItem { Icon = ImageSource.FromResource("ImageEditor.delete.png"), Text = "RESETAR" });
            editor.ToolbarSettings.ToolbarItemSelected += ToolbarSettings_ToolbarItemSelected;
        }
        private void ToolbarSettings_ToolbarItemSelected(object sender, ToolbarItemSelectedEventArgs e)
        {
            // The item is matched by its Text, so this label must stay identical to the one given
            // when the item was added.
            if (e.ToolbarItem != null && e.ToolbarItem is FooterToolbarItem && e.ToolbarItem.Text == "RESETAR")
            {                
                e.MoveSubItemsToFooterToolbar = false;
                this.editor.Reset();
            }
        }

        public event System.EventHandler<string> saveImage;

        private void btnSalvar_Clicked(object sender, EventArgs e)
        {
            try
            {
                // The saved location arrives later through the ImageSaved event; this catch covers
                // only exceptions thrown by the Save call itself.
                this.editor.Save();
            }            
            catch(Exception ex)
            {
                this.DisplayAlert("Oooops...", $"Falha ao salvar a imagen...", "OK");
            }
        }

        private async void editor_ImageSavedAsync(object sender, ImageSavedEventArgs args)
        {
            try
            {
                // Subscribers get the location before the page is dismissed.
                saveImage?.Invoke(this, args.Location);
                await Navigation.PopModalAsync();
            }
            catch(Exception ex)
            {
                await this.DisplayAlert("Oooops...", $"Falha ao salvar a imagen.", "OK");
            }
        }

        private async void btnCancelar_Clicked(object sender, EventArgs e)
        {
            try
            {
                await Navigation.PopModalAsync();
            }
            catch (Exception ex)
            {
            }
        }
    }
}
