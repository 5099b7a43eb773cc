// Stand-in for the Midas type library's IAppServer interface, which COM and Midas clients call
// through and which no package registry serves. It declares only the seven AS_ members that
// KBiNopla implements, with the same signatures; it carries no logic.
namespace Midas
{
    /// <summary>
    /// The Midas application server contract that a client dataset calls.
    /// </summary>
    public interface IAppServer
    {
        object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData);

        object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object Params, ref object OwnerData);

        object AS_DataRequest(string ProviderName, object Data);

        object AS_GetProviderNames();

        object AS_GetParams(string ProviderName, ref object OwnerData);

        object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData);

        void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData);
    }
}
