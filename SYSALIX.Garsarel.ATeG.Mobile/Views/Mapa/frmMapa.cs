/*
 * Shows the saved location of one property and lets the user replace it with the device's current
 * GPS position. The constructor builds the layout and shows the stored coordinates. The button
 * handler reads the GPS and writes latitude, longitude and change date onto the PROPRIEDADE it was
 * given. It then saves that object through PropriedadeService, redraws the label and raises
 * ItemAtualizado with true. The caller's object itself is changed, so the opener sees the new
 * coordinates even without the event.
 */
using SYSALIX.Garsarel.ATeG.Mobile.CustomComponents;
using SYSALIX.Garsarel.ATeG.Mobile.Customs;
using SYSALIX.Garsarel.ATeG.Mobile.Models;
using SYSALIX.Garsarel.ATeG.Mobile.Services;
using System;
using System.Globalization;
using Xamarin.Forms;

namespace SYSALIX.Garsarel.ATeG.Mobile.Views
{
    /// <summary>
    /// Local da propriedade: mostra a posição marcada e marca a posição atual do GPS, gravando na propriedade.
    /// </summary>
    public class frmMapa : ContentPage
    {
        /// <summary>
        /// Disparado com true quando o local da propriedade é marcado.
        /// </summary>
        public event EventHandler<bool> ItemAtualizado;

        private readonly PROPRIEDADE Registro;
        private readonly Label lblLocal;
        private readonly Button btnMarcar;

        public frmMapa(PROPRIEDADE registro)
        {
            Registro = registro;
            Title = "MAPA";

            lblLocal = new Label { HorizontalTextAlignment = TextAlignment.Center };
            btnMarcar = new Button { Text = "MARCAR LOCAL ATUAL", BackgroundColor = Color.FromHex("#007B6F"), TextColor = Color.White };
            btnMarcar.Clicked += btnMarcar_Clicked;

            Content = new StackLayout
            {
                Padding = new Thickness(20),
                Spacing = 20,
                Children = { new Label { Text = registro.NM_IMOVEL, FontAttributes = FontAttributes.Bold, HorizontalTextAlignment = TextAlignment.Center }, lblLocal, btnMarcar }
            };
            MostrarLocal();
        }

        private void MostrarLocal()
        {
            // A latitude of null or 0 counts as unmarked, the same rule the property list uses for
            // its red notice. InvariantCulture keeps a dot as the decimal separator whatever the
            // device language.
            if (Registro.DSC_LATITUDE == null || Registro.DSC_LATITUDE == 0)
                lblLocal.Text = "Nenhuma marcação do local da propriedade encontrada!";
            else
                lblLocal.Text = string.Format(CultureInfo.InvariantCulture, "Latitude: {0}\nLongitude: {1}", Registro.DSC_LATITUDE, Registro.DSC_LONGITUDE);
        }

        private async void btnMarcar_Clicked(object sender, EventArgs e)
        {
            try
            {
                var posicao = await GPS.GetCurrentLocation();
                if (posicao == null)
                {
                    await DisplayAlert("Ooops!", "Não foi possível obter a localização.", "OK");
                    // With no position nothing is written, so the stored location and change date
                    // stay as they were.
                    return;
                }

                Registro.DSC_LATITUDE = posicao.Latitude;
                Registro.DSC_LONGITUDE = posicao.Longitude;
                // Stamping the change date makes the new location go out on the next sync.
                Registro.DAT_ALTERACAO = Utils.DateTimeNow();
                new PropriedadeService().UptItem(Registro);

                MostrarLocal();
                ToastMessage.SuccessAlert("Local marcado com Sucesso!");
                ItemAtualizado?.Invoke(this, true);
            }
            catch (Exception ex)
            {
                // An exception from the GPS or from saving ends here. If saving throws, the new
                // coordinates are already set on Registro.
                await DisplayAlert("Ooops!", ex.Message, "OK");
            }
        }
    }
}
