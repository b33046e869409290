/*
 * Subclasses StackLayout without adding members; its constructor does nothing.
 */
using Xamarin.Forms;

namespace SYSALIX.Garsarel.ATeG.Mobile.Customs
{
    public class MyStackLayout : StackLayout
    {
        public MyStackLayout()
        {
        }
    }
}
