/*
 * A generic result envelope holding a success flag, a base response, messages and typed data, with
 * the data limited to reference types.
 */
namespace SYSALIX.Garsarel.ATeG.Mobile.Api.Interfaces
{
    public interface IResourceResult<TData> where TData : class
    {
        bool Success { get; set; }
        ResponseBase Response { get; set; }
        ResultMessageObject Messages { get; set; }
        TData Data { get; set; }
    }
}
