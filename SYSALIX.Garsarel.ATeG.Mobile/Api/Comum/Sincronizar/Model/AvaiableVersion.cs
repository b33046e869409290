/*
 * Describes a version with a download link; setting Versao also parses it into Version.
 */
namespace SYSALIX.Garsarel.ATeG.Mobile.Api.Comum.Sincronizar.Model
{
    public class AvaiableVersion
    {
        private string versao;

        [System.Runtime.Serialization.DataMember]
        public System.Version Version { get; set; }
        [System.Runtime.Serialization.DataMember]
        public string Versao
        {
            get => versao;
            set
            {
                versao = value;
                if (versao.Split('.').Length == 3)
                {
                    versao += ".0";
                }
                System.Version.TryParse(versao, out System.Version version);
                Version = version;
            }
        }
        [System.Runtime.Serialization.DataMember]
        public string LinkDownload { get; set; }
    }
}
