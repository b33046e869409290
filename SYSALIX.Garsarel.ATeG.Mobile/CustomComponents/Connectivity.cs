using System.Linq;
using System.Threading.Tasks;
using Plugin.Connectivity;
using Plugin.Connectivity.Abstractions;

namespace SYSALIX.Garsarel.ATeG.Mobile.CustomComponents
{
    /// <summary>
    /// Classe para verificar se ha conexao com a rede ou com internet
    /// </summary>
    public class Connectivity
    {
        /// <summary>
        /// returns true se houver conexao com a rede
        /// </summary>
        /// <returns></returns>
        public static bool IsConnected()
        {
            return CrossConnectivity.Current.IsConnected;
        }

        public async static Task<bool> IsReachableAndRunning()
		{
            var connectivity = CrossConnectivity.Current;
            if (!connectivity.IsConnected)
            {
                return false;
            }
            // Probes Global.BASE_ADDRESS on port 80 with a 5000 ms timeout; skipped when there is
            // no network at all.
            return await connectivity.IsRemoteReachable(Global.BASE_ADDRESS, 80, 5000);
        }


        /// <summary>
        /// Metodo para verificar se eh possivel fazer requisicao web atraves da internet wifi.
        /// </summary>
        /// <returns></returns>
        public static bool MakeWebRequestWifiOnly()
        {
            if (!Connectivity.IsConnected()) return false;

            // Requires WiFi among the active connection types; cellular alone returns false.
            if (!CrossConnectivity.Current.ConnectionTypes.Contains(ConnectionType.WiFi)) return false;

            return true;
        }

    }
}
