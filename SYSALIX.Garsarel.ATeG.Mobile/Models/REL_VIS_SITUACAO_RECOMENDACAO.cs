/*
 * Three fixed situation GUIDs named ABERTO, CONCLUIDA and CANCELADA, parsed once when the class is
 * first used.
 */
using System;

namespace SYSALIX.Garsarel.ATeG.Mobile.Models
{
    public static class REL_VIS_SITUACAO_RECOMENDACAO
    {
        public static readonly Guid ABERTO = Guid.Parse("C8857167-667B-4F29-90E5-4D208763F98E");
        public static readonly Guid CONCLUIDA = Guid.Parse("86A4003C-29CE-4239-BC95-6D0E9F2C0244");
        public static readonly Guid CANCELADA = Guid.Parse("BF760A96-E2BF-49D2-B21A-2A5D36DE4DA5");
    }
}
