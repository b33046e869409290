/*
 * Typed static accessors over the Plugin.Settings store given by CrossSettings.Current. Each
 * property reads with GetValueOrDefault and writes with AddOrUpdateValue under its own name, taken
 * by nameof. Renaming a property therefore changes its key and leaves values saved under the old
 * name unreachable. Unset values read as an empty string, 0 or false; ForceInitialSync is the
 * exception and reads true. Nothing is kept in memory here, so every get and set goes straight to
 * the store.
 */
using Plugin.Settings;
using Plugin.Settings.Abstractions;

namespace SYSALIX.Garsarel.ATeG.Mobile.Helpers
{
    public static class Settings
    {

        /// <summary>
        /// Resolved on each access instead of being held in a field.
        /// </summary>
        private static ISettings AppSettings
        {
            get
            {
                return CrossSettings.Current;
            }
        }

        public static string dscLogin
        {
            get
            {
                // A login that was never saved reads as an empty string, not null.
                return AppSettings.GetValueOrDefault(nameof(dscLogin), "");
            }
            set
            {
                AppSettings.AddOrUpdateValue(nameof(dscLogin), value);
            }
        }

        public static string dscToken
        {
            get
            {
                return AppSettings.GetValueOrDefault(nameof(dscToken), "");
            }
            set
            {
                AppSettings.AddOrUpdateValue(nameof(dscToken), value);
            }
        }

        public static string dscNome
        {
            get
            {
                return AppSettings.GetValueOrDefault(nameof(dscNome), "");
            }
            set
            {
                AppSettings.AddOrUpdateValue(nameof(dscNome), value);
            }
        }

        public static string dscEmail
        {
            get
            {
                return AppSettings.GetValueOrDefault(nameof(dscEmail), "");
            }
            set
            {
                AppSettings.AddOrUpdateValue(nameof(dscEmail), value);
            }
        }

        /// <summary>
        /// No length check here, unlike USUARIO.SIGLA_UF, which is declared with MaxLength(2).
        /// </summary>
        public static string siglaUF
        {
            get
            {
                return AppSettings.GetValueOrDefault(nameof(siglaUF), "");
            }
            set
            {
                AppSettings.AddOrUpdateValue(nameof(siglaUF), value);
            }
        }

        /// <summary>
        /// Stored as any string with no format check; the USUARIO.NUM_CPF column allows up to 14
        /// characters.
        /// </summary>
        public static string numCPF
        {
            get
            {
                return AppSettings.GetValueOrDefault(nameof(numCPF), "");
            }
            set
            {
                AppSettings.AddOrUpdateValue(nameof(numCPF), value);
            }
        }

        public static int codUsuario
        {
            get
            {
                // Reads 0 when nothing has been saved, so a saved 0 cannot be told apart from no
                // user.
                return AppSettings.GetValueOrDefault(nameof(codUsuario), 0);
            }
            set
            {
                AppSettings.AddOrUpdateValue(nameof(codUsuario), value);
            }
        }

        /// <summary>
        /// Uses a key separate from dscLogin, so writing one never changes the other.
        /// </summary>
        public static string dscUltUsuario
        {
            get
            {
                return AppSettings.GetValueOrDefault(nameof(dscUltUsuario), "");
            }
            set
            {
                AppSettings.AddOrUpdateValue(nameof(dscUltUsuario), value);
            }
        }

        public static bool isUser
        {
            get
            {
                // Stays false until something writes it.
                return AppSettings.GetValueOrDefault(nameof(isUser), false);
            }
            set
            {
                AppSettings.AddOrUpdateValue(nameof(isUser), value);
            }
        }

        /// <summary>
        /// The check-in and check-out photo flags are independent keys; setting one leaves the
        /// other as it was.
        /// </summary>
        public static bool CheckInLiberacaoFoto
        {
            get
            {
                return AppSettings.GetValueOrDefault(nameof(CheckInLiberacaoFoto), false);
            }
            set
            {
                AppSettings.AddOrUpdateValue(nameof(CheckInLiberacaoFoto), value);
            }
        }

        public static bool CheckOutLiberacaoFoto
        {
            get
            {
                return AppSettings.GetValueOrDefault(nameof(CheckOutLiberacaoFoto), false);
            }
            set
            {
                AppSettings.AddOrUpdateValue(nameof(CheckOutLiberacaoFoto), value);
            }
        }

        public static bool CheckVersion
        {
            get
            {
                return AppSettings.GetValueOrDefault(nameof(CheckVersion), false);
            }
            set
            {
                AppSettings.AddOrUpdateValue(nameof(CheckVersion), value);
            }
        }

        public static bool CheckSync
        {
            get
            {
                return AppSettings.GetValueOrDefault(nameof(CheckSync), false);
            }
            set
            {
                AppSettings.AddOrUpdateValue(nameof(CheckSync), value);
            }
        }

        /// <summary>
        /// Reads false until first written.
        /// </summary>
        public static bool DidInitialSync
        {
            get
            {
                return AppSettings.GetValueOrDefault(nameof(DidInitialSync), false);
            }
            set
            {
                AppSettings.AddOrUpdateValue(nameof(DidInitialSync), value);
            }
        }

        public static bool ForceInitialSync
        {
            get
            {
                // Unlike every other flag here, this one reads true before it is ever written.
                // Turning it off needs an explicit set to false.
                return AppSettings.GetValueOrDefault(nameof(ForceInitialSync), true);
            }
            set
            {
                AppSettings.AddOrUpdateValue(nameof(ForceInitialSync), value);
            }
        }
    }
}
