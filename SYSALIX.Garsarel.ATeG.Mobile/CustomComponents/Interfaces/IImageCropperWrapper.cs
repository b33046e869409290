/*
 * An abstraction for showing an image file in a cropper and reading its bytes.
 */
namespace SYSALIX.Garsarel.ATeG.Mobile.CustomComponents.Interfaces
{
    public interface IImageCropperWrapper
    {
        void ShowFromFile(ImageCropper imageCropper, string imageFile);
        byte[] GetBytes(string imageFile);
    }
}
