/*
 * Link row tying a property to a user and category. The QR helper fills COD_USUARIO with the
 * producer code.
 */
using System;

namespace SYSALIX.Garsarel.ATeG.Mobile.Models
{
    [SQLite.Table("PROPRIEDADE_USUARIO")]
    public class PROPRIEDADE_USUARIO : Database.EntityBase
    {
        public Guid COD_PROPRIEDADE { get; set; }
        public Guid COD_USUARIO { get; set; }
        public Guid COD_CATEGORIA { get; set; }
    }
}
