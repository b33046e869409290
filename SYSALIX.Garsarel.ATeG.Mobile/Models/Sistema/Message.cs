using System;

namespace SYSALIX.Garsarel.ATeG.Mobile.Models.Sistema
{
    /// <summary>
    /// Mensagem do chat: IsIncoming escolhe o balão (MyChat ou YourChat).
    /// </summary>
    public class Message
    {
        public string Text { get; set; }
        public DateTime MessagDateTime { get; set; }
        public bool IsIncoming { get; set; }
    }
}
