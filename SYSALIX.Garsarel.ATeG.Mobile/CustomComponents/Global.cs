/*
 * Builds the sync service addresses from the ATEG_BASE_ADDRESS environment variable, switching to
 * a developer folder path whenever that address contains "ds6", and keeps one shared instance
 * holding the logged-in user and a sync flag.
 */
using System;

namespace SYSALIX.Garsarel.ATeG.Mobile.CustomComponents
{
    internal sealed class Global
    {
        public static string PASTA_DS6 = "devfolder";

        public static string BASE_ADDRESS
        {
            get
            {
                // Read on every access, so every derived property follows the current variable;
                // unset falls back to the fixed default.
                return Environment.GetEnvironmentVariable("ATEG_BASE_ADDRESS") ?? "http://ateg.example";
            }
        }

        public static string BASE_ADDRESS_LOGIN{
            get
            {
                // Returns only the path, without the base address; for example a "ds6" base gives
                // "/dev.user/devfolder/sincronia-mobile/login", otherwise
                // "/ateg/sincronia-mobile/login".
                return (BASE_ADDRESS.Contains("ds6") ? $"/dev.user/{PASTA_DS6}/" : "/ateg/") + "sincronia-mobile/login";
            }
        }

        public static string BASE_ADDRESS_ADD_USER
        {
            get
            {
                return (BASE_ADDRESS.Contains("ds6") ? $"/dev.user/{PASTA_DS6}/" : "/ateg/") + "sincronia-mobile/addusuario";
            }
        }

        public static string BASE_ADDRESS_GETVERSION
        {
            get
            {
                return (BASE_ADDRESS.Contains("ds6") ? $"/dev.user/{PASTA_DS6}/" : "/ateg/") + "sincronia-mobile/getVersion";
            }
        }

        /// <summary>
        /// Unlike login, add-user and version, these two prefix the full base address.
        /// </summary>
        public static string BASE_ADDRESS_SINCRONIZAR { get { return BASE_ADDRESS + (BASE_ADDRESS.Contains("ds6") ? $"/dev.user/{PASTA_DS6}/" :"/ateg/") + "sincronia-mobile/sincronizar"; } }
        public static string BASE_ADDRESS_ATEG { get { return BASE_ADDRESS + (BASE_ADDRESS.Contains("ds6") ? $"/dev.user/{PASTA_DS6}/" : "/ateg/") + "sincronia-mobile/"; } }
        public static string ENV { get { 
                // "ds6" is checked before "hmg", so an address containing both yields "D";
                // anything else yields "P".
                return BASE_ADDRESS.Contains("ds6") ? "D" : (BASE_ADDRESS.Contains("hmg") ? "H": "P"); 
            } }

        private static Global _instance = null;

        public string UsuarioLogado { get; set; }

        public bool Sincronizacao { get; set; }

        #region ... Constructor ...
        private Global()
        {

        }
        #endregion

        #region ... Public Methods ...
        /// <summary>
        /// Created on the first call and reused afterwards; the private constructor makes this the
        /// only way to obtain one.
        /// </summary>
        internal static Global Instance()
        {
            if (_instance == null)
                _instance = new Global();

            return _instance;
        }
        #endregion
    }
}
