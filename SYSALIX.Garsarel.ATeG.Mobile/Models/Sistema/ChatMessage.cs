/*
 * User and message text for chat display. SetProperty updates the field and raises PropertyChanged
 * only when the new value differs, so bound views follow changes.
 */
using MvvmHelpers;

namespace SYSALIX.Garsarel.ATeG.Mobile.Models.Sistema
{
    public class ChatMessage : ObservableObject
    {
        private string user;
        public string User
        {
            get => user;
            set => SetProperty(ref user, value);
        }
        private string message;
        public string Message
        {
            get => message;
            set => SetProperty(ref message, value);
        }
    }
}
