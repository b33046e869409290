using SYSALIX.Garsarel.ATeG.Mobile.CustomComponents;
using SYSALIX.Garsarel.ATeG.Mobile.CustomComponents.Interfaces;
using SYSALIX.Garsarel.ATeG.Mobile.Views.Componentes;
using System.IO;

namespace SYSALIX.Garsarel.ATeG.Mobile.Droid
{
    /// <summary>
    /// Editor de imagem do Android: abre frmImageCropper e entrega o arquivo salvo ao Success do ImageCropper.
    /// </summary>
    public class ImageCropperWrapper : IImageCropperWrapper
    {
        public void ShowFromFile(ImageCropper imageCropper, string imageFile)
        {
            var frm = new frmImageCropper(imageFile) { Title = imageCropper.PageTitle };
            frm.saveImage += (sender, path) => imageCropper.Success?.Invoke(path);
            Xamarin.Forms.Application.Current.MainPage.Navigation.PushModalAsync(frm);
        }

        public byte[] GetBytes(string imageFile)
        {
            return File.ReadAllBytes(imageFile);
        }
    }
}
