/*
 * Starts the Android side of the app. It initialises Xamarin.Forms, registers the platform
 * services that shared code resolves through DependencyService, and stores the screen size. It
 * then binds the sync service and loads App last, so everything App needs is ready first.
 */
using Android.App;
using Android.Content;
using Android.OS;
using SYSALIX.Garsarel.ATeG.Mobile.CustomComponents.Interfaces;
using SYSALIX.Garsarel.ATeG.Mobile.Database.Interfaces;
using Xamarin.Forms;

namespace SYSALIX.Garsarel.ATeG.Mobile.Droid
{
    /// <summary>
    /// Activity principal: inicia o Xamarin.Forms, registra os serviços do Android, liga o serviço de sincronização e carrega o App.
    /// </summary>
    [Activity(Label = "ATeG", Theme = "@style/MainTheme", MainLauncher = false)]
    public class MainActivity : global::Xamarin.Forms.Platform.Android.FormsAppCompatActivity
    {
        public static SincronizacaoServiceBinder binder;
        public bool isBound;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            // Must run before any DependencyService registration or Forms page is created.
            global::Xamarin.Forms.Forms.Init(this, savedInstanceState);

            DependencyService.Register<ICaminho, Banco.Caminho>();
            DependencyService.Register<ISaveToGallery, Banco.SaveToGallery>();
            DependencyService.Register<IImageCropperWrapper, ImageCropperWrapper>();

            var metrics = Resources.DisplayMetrics;
            // Pixels divided by Density give device-independent units; for example, 1080 px at
            // density 3 gives 360.
            App.ScreenWidth = metrics.WidthPixels / metrics.Density;
            App.ScreenHeight = metrics.HeightPixels / metrics.Density;

            // AutoCreate starts the service if it is not running; the connection callback arrives
            // later, asynchronously.
            BindService(new Intent(this, typeof(SincronizacaoService)), new SyncServiceConnection(this), Bind.AutoCreate);

            LoadApplication(new App());
        }
    }
}
