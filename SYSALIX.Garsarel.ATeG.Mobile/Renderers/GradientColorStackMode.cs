/*
 * The eight directions a gradient can run toward: four edges and four corners.
 */
using Xamarin.Forms;

namespace SYSALIX.Garsarel.ATeG.Mobile.Renderers
{
    public enum GradientColorStackMode
    {
        ToRight,
        ToLeft,
        ToTop,
        ToBottom,
        ToTopLeft,
        ToTopRight,
        ToBottomLeft,
        ToBottomRight,
    }
}
