using SYSALIX.Garsarel.ATeG.Mobile.CustomComponents;
using SYSALIX.Garsarel.ATeG.Mobile.Models.Sistema;
using System.Collections.ObjectModel;
using Xamarin.Forms;

namespace SYSALIX.Garsarel.ATeG.Mobile.Views.Chat
{
    /// <summary>
    /// Conversa: as mensagens em balões (SeletorTemplateChat) e o campo para escrever uma nova.
    /// </summary>
    public class frmChat : ContentPage
    {
        public ObservableCollection<Message> Mensagens { get; } = new ObservableCollection<Message>();

        private readonly Entry txtMensagem;

        public frmChat()
        {
            Title = "CHAT";
            txtMensagem = new Entry { Placeholder = "Mensagem", HorizontalOptions = LayoutOptions.FillAndExpand };
            var btnEnviar = new Button { Text = "ENVIAR" };
            btnEnviar.Clicked += (sender, e) => Enviar();
            txtMensagem.Completed += (sender, e) => Enviar();

            Content = new StackLayout
            {
                Children =
                {
                    new ListView { ItemsSource = Mensagens, ItemTemplate = new SeletorTemplateChat(), HasUnevenRows = true, SeparatorVisibility = SeparatorVisibility.None, VerticalOptions = LayoutOptions.FillAndExpand },
                    new StackLayout { Orientation = StackOrientation.Horizontal, Padding = new Thickness(10), Children = { txtMensagem, btnEnviar } }
                }
            };
        }

        private void Enviar()
        {
            if (string.IsNullOrWhiteSpace(txtMensagem.Text))
                return;

            Mensagens.Add(new Message { Text = txtMensagem.Text.Trim(), MessagDateTime = Customs.Utils.DateTimeNow(), IsIncoming = false });
            txtMensagem.Text = "";
        }
    }
}
