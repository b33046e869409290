/*
 * An internal file classification of normal, check-in or check-out, with fixed int values.
 */
namespace SYSALIX.Garsarel.ATeG.Mobile.Models
{
    enum EnumArquivoClassificacao : int
    {
        Normal = 0,
        Checkin = 1,
        Checkout = 2,

    }
}
