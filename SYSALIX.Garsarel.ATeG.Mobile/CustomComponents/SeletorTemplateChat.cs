/*
 * Chooses the chat view for each Message in a list. Incoming messages get the MyChat template and
 * outgoing ones the YourChat template.
 */
using SYSALIX.Garsarel.ATeG.Mobile.Models.Sistema;
using SYSALIX.Garsarel.ATeG.Mobile.Views.Chat.Componentes;
using Xamarin.Forms;

namespace SYSALIX.Garsarel.ATeG.Mobile.CustomComponents
{
    public class SeletorTemplateChat : DataTemplateSelector
    {
        private readonly DataTemplate incomingDataTemplate;
        private readonly DataTemplate outgoingDataTemplate;

        /// <summary>
        /// Both templates are built once here and reused for every item.
        /// </summary>
        public SeletorTemplateChat()
        {
            incomingDataTemplate = new DataTemplate(typeof(MyChat));
            outgoingDataTemplate = new DataTemplate(typeof(YourChat));
        }

        protected override DataTemplate OnSelectTemplate(object item, BindableObject container)
        {
            var mensagem = item as Message;
            // Items that are not a Message get no template.
            if (mensagem == null)
                return null;

            return mensagem.IsIncoming
                ? incomingDataTemplate
                : outgoingDataTemplate;
        }
    }
}
