using Android.App;
using Android.OS;

namespace SYSALIX.Garsarel.ATeG.Mobile.Droid
{

    /// <summary>
    /// Classe que faz a inicialização da primeira activity do sistema. Substitui a primeira página usada pelo Xamarin nos tempos primórdios
    /// </summary>
    [Activity(Theme = "@style/Theme.Splash",
              MainLauncher = true,
              NoHistory = true,
              Exported = true)]
    public class SplashActivity : Activity
    {
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            // NoHistory drops this activity from the back stack once MainActivity opens, so Back
            // does not return to the splash.
            StartActivity(typeof(MainActivity));
        }
    }
}
