/*
 * Chat entry with an integer code, text, sender name and timestamp, built on Database.EntityBase.
 */
using System;

namespace SYSALIX.Garsarel.ATeG.Mobile.Models
{
    public class CHAT: Database.EntityBase
    {
        public int COD { get; set; }
        public string DSC_DESCRICAO { get; set; }
        public string USUARIO { get; set; }
        public DateTime DATA { get; set; }
    }
}
