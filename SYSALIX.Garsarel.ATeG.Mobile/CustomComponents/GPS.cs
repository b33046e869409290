/*
 * Reports whether geolocation is supported and enabled, and fetches one position under a loading
 * dialog. In GetCurrentLocation, a one-second timer counts a shared variable down from 180 and
 * updates the dialog. Meanwhile a loop keeps asking Xamarin.Essentials for a location until the
 * count falls to 30. At zero the timer cancels the shared token. The paths that end without a fix
 * unlock photo check-in and check-out in settings.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Acr.UserDialogs;
using Plugin.Geolocator;
using Plugin.Geolocator.Abstractions;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace SYSALIX.Garsarel.ATeG.Mobile.CustomComponents
{
    public static class GPS
    {
        /// <summary>
        /// returns true se for possivel obter localizacao no aparelho
        /// </summary>
        /// <returns></returns>
        public static bool IsLocationAvailable()
        {
            // When the plugin reports no support, this returns false without reading Current.
            if (!CrossGeolocator.IsSupported)
                return false;

            return CrossGeolocator.Current.IsGeolocationAvailable;
        }

        /// <summary>
        /// returns true se a localizacao estiver habilitada no aparelho
        /// </summary>
        /// <returns></returns>
        public static bool IsLocationEnabled()
        {
            return CrossGeolocator.Current.IsGeolocationEnabled;
        }

        /// <summary>
        /// Busca a localizacao atual do celular
        /// </summary>
        /// <returns></returns>
        public async static Task<Position> GetCurrentLocation()
        {
            // Shared by the timer, which cancels it at zero, and by every GetLocationAsync call in
            // the loop.
            var cts = new CancellationTokenSource();
            try
            {
                var _dialog =
                UserDialogs.Instance.Loading("Buscando localização...", () => { }, "\nCANCELAR", true);
                using (_dialog)
                {
                    var tentativas = 0;

                    var tempoLimiteEmSegundos = 180;

                    // Returning true keeps the timer running. It stops once the dialog is no
                    // longer showing or the countdown reaches zero.
                    Device.StartTimer(TimeSpan.FromSeconds(1), () =>
                    {
                        tempoLimiteEmSegundos--;
                        if (_dialog.IsShowing)
                        {
                            // Cancelling here makes a pending GetLocationAsync throw
                            // TaskCanceledException carrying this token, which the catch below
                            // recognises.
                            if (tempoLimiteEmSegundos <= 0)
                            {
                                _dialog.Title = "Tentando buscar sua localização...";
                                habilitarCheckInOutFoto();
                                _dialog.Dispose();
                                _dialog.Hide();
                                cts.Cancel();
                                return false;
                            }
                            _dialog.Title = "Tentando buscar sua localização...\nTempo limite: " +
                                            tempoLimiteEmSegundos.ToString() + "s.";
                            // From 30 seconds left, photo check-in/out is unlocked on every tick
                            // while the dialog shows.
                            if (tempoLimiteEmSegundos <= 30)
                            {
                                habilitarCheckInOutFoto();
                            }

                            return true;
                        }

                        return false;
                    });

                    // The 3-minute timeout per call matches the 180-second countdown.
                    GeolocationRequest request = new GeolocationRequest(GeolocationAccuracy.Medium, TimeSpan.FromMinutes(3));
                    
                    Location location = null;

                    // The loop reads the countdown but never changes it; only the timer decrements
                    // it.
                    while (tempoLimiteEmSegundos > 30)
                    {
                        await Task.Delay(100);
                        location = await Geolocation.GetLocationAsync(request, cts.Token);

                        if (location != null)
                        {
                            // Fixes older than five minutes are skipped while tentativas is 0 to
                            // 5, so six stale fixes are dropped. The seventh is accepted.
                            if (tentativas <= 5)
                            {
                                // Verificar se a localização atual de mais de 5minutos 
                                if (location.Timestamp < DateTimeOffset.UtcNow.AddMinutes(-5))
                                {
                                    tentativas++;
                                    continue;
                                }
                            }

                            return retornarLocalizacao(location);
                        }
                    }

                    // This is reached once 30 seconds or less remain. location then holds the last
                    // value read, which may be a skipped stale fix. That fix is returned unless it
                    // is null or has a coordinate exactly 0.
                    if (location == null || location.Latitude == 0 || location.Longitude == 0)
                    {
                        habilitarCheckInOutFoto();
                        return null;
                    }

                    return retornarLocalizacao(location);
                }
            }
            catch (TaskCanceledException ex)
            {
                // Only a cancellation from this method's own timer unlocks photo check-in/out. Any
                // other cancellation just returns null.
                if (ex.CancellationToken == cts.Token)
                {
                    habilitarCheckInOutFoto();
                }

                return null;
            }
            catch (Exception)
            {
                // Location off or not allowed: photo check-in/out is unlocked, as on the other
                // paths with no fix.
                habilitarCheckInOutFoto();
                return null;
            }
        }

        /// <summary>
        /// A missing altitude or accuracy becomes 0.
        /// </summary>
        private static Position retornarLocalizacao(Location location) => new Position()
        {
            Latitude = location.Latitude,
            Longitude = location.Longitude,
            Altitude = location.Altitude ?? 0,
            Accuracy = location.Accuracy ?? 0
        };

        private static void habilitarCheckInOutFoto()
        {
            Helpers.Settings.CheckInLiberacaoFoto = true;
            Helpers.Settings.CheckOutLiberacaoFoto = true;
        }
    }
}
