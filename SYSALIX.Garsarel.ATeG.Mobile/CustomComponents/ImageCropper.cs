using SYSALIX.Garsarel.ATeG.Mobile.CustomComponents.Interfaces;
using System;
using Xamarin.Forms;

namespace SYSALIX.Garsarel.ATeG.Mobile.CustomComponents
{
    /// <summary>
    /// Abre a imagem no editor da plataforma (IImageCropperWrapper); Success recebe o arquivo salvo.
    /// </summary>
    public class ImageCropper
    {
        public enum CropShapeType
        {
            Rectangle
        }

        public string PageTitle { get; set; }
        public CropShapeType CropShape { get; set; } = CropShapeType.Rectangle;
        public Action<string> Success { get; set; }

        public void Show(Page page, string imageFile)
        {
            DependencyService.Get<IImageCropperWrapper>().ShowFromFile(this, imageFile);
        }
    }
}
