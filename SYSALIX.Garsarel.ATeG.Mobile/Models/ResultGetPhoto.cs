/*
 * Generic outcome holding a success flag and the typed result, both overridable.
 */
namespace SYSALIX.Garsarel.ATeG.Mobile.Models
{
    public class ResultGetPhoto<TData>
    {
        public virtual bool Success { get; set; }
        public virtual TData Data { get; set; }
    }
}
