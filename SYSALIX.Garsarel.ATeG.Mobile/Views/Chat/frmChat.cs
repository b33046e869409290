/*
 * Shows a conversation as message bubbles: the ListView is bound to Mensagens, so adding a Message
 * to that collection adds a row, and each row is built through SeletorTemplateChat.
 */
using SYSALIX.Garsarel.ATeG.Mobile.CustomComponents;
using SYSALIX.Garsarel.ATeG.Mobile.Models.Sistema;
using System.Collections.ObjectModel;
using Xamarin.Forms;

namespace SYSALIX.Garsarel.ATeG.Mobile.Views.Chat
{
    /// <summary>
    /// Conversa: as mensagens em balões (SeletorTemplateChat).
    /// </summary>
    public class frmChat : ContentPage
    {
        public ObservableCollection<Message> Mensagens { get; } = new ObservableCollection<Message>();

        public frmChat()
        {
            Title = "CHAT";
            // HasUnevenRows lets each bubble take the height of its own text instead of one fixed
            // row height.
            Content = new ListView { ItemsSource = Mensagens, ItemTemplate = new SeletorTemplateChat(), HasUnevenRows = true, SeparatorVisibility = SeparatorVisibility.None };
        }
    }
}
