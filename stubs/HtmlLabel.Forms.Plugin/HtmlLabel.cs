// Stand-in for HtmlLabel.Forms.Plugin (namespace LabelHtml.Forms.Plugin.Abstractions): a plain Label.
using Xamarin.Forms;

namespace LabelHtml.Forms.Plugin.Abstractions
{
    public class HtmlLabel : Label { }
}
