/*
 * Link row pairing a property GUID with an activity GUID in PROPRIEDADE_ATIVIDADE.
 */
using System;

namespace SYSALIX.Garsarel.ATeG.Mobile.Models
{
    [SQLite.Table("PROPRIEDADE_ATIVIDADE")]
    public class PROPRIEDADE_ATIVIDADE : Database.EntityBase
    {
        public Guid CD_PROPRIEDADE { get; set; }
        public Guid CD_ATIVIDADE { get; set; }
    }
}
