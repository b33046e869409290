/*
 * Sync metadata sent with a payload: a nullable timestamp per table, plus read-only app and device
 * fields. The app and device fields have no backing storage and query the LatestVersion and
 * DeviceInfo plugins on every read. They therefore report the device the object is read on, not
 * stored values.
 */
using Plugin.DeviceInfo;
using Plugin.LatestVersion;

namespace SYSALIX.Garsarel.ATeG.Mobile.Api.Comum.Sincronizar.Model
{
    [System.Runtime.Serialization.DataContract]
    public class UltimaSincronizacao
    {
        /// <summary>
        /// Nullable, one per table; null means no time is set for that table.
        /// </summary>
        [System.Runtime.Serialization.DataMember] public System.DateTimeOffset? PROPRIEDADE { get; set; }
        [System.Runtime.Serialization.DataMember] public System.DateTimeOffset? VISITA { get; set; }
        [System.Runtime.Serialization.DataMember] public System.DateTimeOffset? VISITA_ZERO { get; set; }
        [System.Runtime.Serialization.DataMember] public System.DateTimeOffset? ARQUIVO_VISITA { get; set; }
        [System.Runtime.Serialization.DataMember] public System.DateTimeOffset? REL_VISITA_RECOMENDACAO { get; set; }
        /// <summary>
        /// The installed app version, fetched from the LatestVersion plugin on each access.
        /// </summary>
        [System.Runtime.Serialization.DataMember] public string Versao { get => CrossLatestVersion.Current.InstalledVersionNumber; }
        [System.Runtime.Serialization.DataMember] public string DscDeviceModel { get => CrossDeviceInfo.Current.Model; }
        [System.Runtime.Serialization.DataMember] public string DscDeviceManufacturer { get => CrossDeviceInfo.Current.Manufacturer; }
        [System.Runtime.Serialization.DataMember] public string DscDeviceName { get => CrossDeviceInfo.Current.DeviceName; }
        [System.Runtime.Serialization.DataMember] public string DscDevicePlatform { get => CrossDeviceInfo.Current.Platform.ToString(); }
        [System.Runtime.Serialization.DataMember] public string DscDeviceIdioms { get => CrossDeviceInfo.Current.Idiom.ToString(); }
        [System.Runtime.Serialization.DataMember] public string DscDeviceType { get => CrossDeviceInfo.Current.IsDevice ? "Physical" : "Emulator/Simulator"; }
    }
}
