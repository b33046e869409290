using Xamarin.Forms;

namespace SYSALIX.Garsarel.ATeG.Mobile.Views.VisitaZero
{
    public partial class frmPrimeiraVisita : ContentPage
    {
        #region ... Controles e cores ...
        private Button btnVoltar, btnEditar, btnDeletar;
        private Grid pnlPropriedade, pnlNewPropriedade, grdAvisos;
        private StackLayout stkAvisos;
        private Label lblNomePropriedade, lblNomeProprietario, lblNomeAtividade, lblData, lblCPF, lblAvisos;
        private Frame pnlCheckin, pnlRegistroProdutor, pnlGaleria, pnlCheckout, pnlRecomendacoes;
        private TapGestureRecognizer btnChekin, btnRegistroProdutor, btnGaleria, btnChekout, btnRecomendacoes;
        private Image imgCheckin, imgRegistroProdutor, imgGaleria, imgCheckout, imgRecomendacoes;
        private Label lblCheckin, lblDatCheckin, lblRegistroProdutor, lblRegistroProdutor2, lblGaleria, lblGaleria2,
            lblCheckout, lblDatCheckout, lblRecomendacoes, lblRecomendacoes2;

        /// <summary>
        /// The enabled colors match the tile and label colors set in InitializeComponent, so
        /// switching a panel back to active restores its starting look.
        /// </summary>
        static Color _enabledPainelColor = Color.FromHex("#4DB7AD");
        static Color _disabledPainelColor = Color.FromHex("#CACCD0");
        static Color _enabledLabelColor = Color.FromHex("#007B6F");
        static Color _disabledLabelColor = Color.FromHex("#808080");
        #endregion

        /// <summary>
        /// This must run before any panel method, because those methods read the controls assigned
        /// here.
        /// </summary>
        private void InitializeComponent()
        {
            var ubuntuFont = (string)Application.Current.Resources["UbuntuFont"];
            var verdeEscuro = Color.FromHex("#007B6F");
            var verdeClaro = Color.FromHex("#96DEDA");
            var verdeTile = Color.FromHex("#4DB7AD");
            var cinza = Color.FromHex("#808080");
            var cinzaAviso = Color.FromHex("#808184");

            NavigationPage.SetHasNavigationBar(this, false);
            BackgroundColor = Color.White;
            SetValue(Xamarin.Forms.PlatformConfiguration.iOSSpecific.Page.UseSafeAreaProperty, true);

            var grdPrincipal = new Grid
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                RowSpacing = 0,
                ColumnSpacing = 0
            };
            grdPrincipal.RowDefinitions.Add(new RowDefinition { Height = new GridLength(226) });
            grdPrincipal.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });

            // Header
            var stkCabecalho = new CustomComponents.GradientColorStack
            {
                StartColor = verdeEscuro,
                EndColor = verdeClaro,
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand
            };

            var grdCabecalho = new Grid
            {
                RowSpacing = 0,
                ColumnSpacing = 0,
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand
            };

            var grdBotoes = new Grid
            {
                RowSpacing = 0,
                ColumnSpacing = 0,
                Padding = new Thickness(10)
            };

            btnVoltar = new Button
            {
                HorizontalOptions = LayoutOptions.Start,
                ImageSource = "ic_back_24.png",
                VerticalOptions = LayoutOptions.CenterAndExpand,
                HeightRequest = 50,
                WidthRequest = 50,
                BackgroundColor = Color.Transparent
            };
            btnVoltar.Clicked += btnVoltar_Clicked;
            grdBotoes.Children.Add(btnVoltar);

            btnEditar = new Button
            {
                HorizontalOptions = LayoutOptions.End,
                ImageSource = "ic_edit_white_32.png",
                VerticalOptions = LayoutOptions.CenterAndExpand,
                HeightRequest = 50,
                WidthRequest = 50,
                BackgroundColor = Color.Transparent,
                IsVisible = false
            };
            btnEditar.Clicked += btnEditar_Clicked;
            grdBotoes.Children.Add(btnEditar);

            btnDeletar = new Button
            {
                HorizontalOptions = LayoutOptions.End,
                ImageSource = "ic_trash_white_24.png",
                VerticalOptions = LayoutOptions.CenterAndExpand,
                HeightRequest = 50,
                WidthRequest = 50,
                BackgroundColor = Color.Transparent,
                IsVisible = false
            };
            btnDeletar.Clicked += btnDeletar_Clicked;
            grdBotoes.Children.Add(btnDeletar);

            grdCabecalho.Children.Add(grdBotoes);

            // Property panel
            pnlPropriedade = new Grid
            {
                HorizontalOptions = LayoutOptions.Center,
                ColumnSpacing = 0,
                RowSpacing = 0,
                Margin = new Thickness(10, 0, 10, 0),
                IsVisible = true
            };
            Grid.SetRow(pnlPropriedade, 1);
            for (int i = 0; i < 4; i++)
                pnlPropriedade.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

            lblNomePropriedade = new Label
            {
                HorizontalOptions = LayoutOptions.Center,
                HorizontalTextAlignment = TextAlignment.Center,
                TextColor = Color.White,
                FontFamily = ubuntuFont,
                FontSize = Device.GetNamedSize(NamedSize.Large, typeof(Label)),
                Text = "",
                LineBreakMode = LineBreakMode.TailTruncation
            };
            Grid.SetRow(lblNomePropriedade, 0);
            pnlPropriedade.Children.Add(lblNomePropriedade);

            lblNomeProprietario = new Label
            {
                HorizontalOptions = LayoutOptions.Center,
                HorizontalTextAlignment = TextAlignment.Center,
                TextColor = Color.White,
                FontFamily = ubuntuFont,
                FontSize = Device.GetNamedSize(NamedSize.Default, typeof(Label)),
                Text = "INFORME O REGISTRO DO PRODUTOR",
                LineBreakMode = LineBreakMode.TailTruncation
            };
            Grid.SetRow(lblNomeProprietario, 1);
            pnlPropriedade.Children.Add(lblNomeProprietario);

            lblNomeAtividade = new Label
            {
                HorizontalOptions = LayoutOptions.Center,
                HorizontalTextAlignment = TextAlignment.Center,
                TextColor = Color.White,
                FontFamily = ubuntuFont,
                FontSize = Device.GetNamedSize(NamedSize.Micro, typeof(Label)),
                Text = ""
            };
            Grid.SetRow(lblNomeAtividade, 2);
            pnlPropriedade.Children.Add(lblNomeAtividade);

            lblData = new Label
            {
                HorizontalOptions = LayoutOptions.Center,
                HorizontalTextAlignment = TextAlignment.Center,
                TextColor = Color.White,
                FontFamily = ubuntuFont,
                FontSize = Device.GetNamedSize(NamedSize.Micro, typeof(Label)),
                Text = ""
            };
            Grid.SetRow(lblData, 3);
            pnlPropriedade.Children.Add(lblData);

            grdCabecalho.Children.Add(pnlPropriedade);

            // New property panel
            pnlNewPropriedade = new Grid
            {
                HorizontalOptions = LayoutOptions.Center,
                ColumnSpacing = 0,
                RowSpacing = 0,
                Margin = new Thickness(10, 0, 10, 0),
                IsVisible = false
            };
            Grid.SetRow(pnlNewPropriedade, 1);
            for (int i = 0; i < 4; i++)
                pnlNewPropriedade.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

            lblCPF = new Label
            {
                HorizontalOptions = LayoutOptions.Center,
                HorizontalTextAlignment = TextAlignment.Center,
                TextColor = Color.White,
                FontFamily = ubuntuFont,
                FontSize = Device.GetNamedSize(NamedSize.Large, typeof(Label)),
                Text = "CPF:    .   .   -",
                LineBreakMode = LineBreakMode.TailTruncation
            };
            Grid.SetRow(lblCPF, 0);
            pnlNewPropriedade.Children.Add(lblCPF);

            grdCabecalho.Children.Add(pnlNewPropriedade);

            var imgCurva = new Image
            {
                VerticalOptions = LayoutOptions.EndAndExpand,
                Source = "bg_transp_curva_sm.png",
                Aspect = Aspect.Fill
            };
            Grid.SetRow(imgCurva, 2);
            grdCabecalho.Children.Add(imgCurva);

            stkCabecalho.Children.Add(grdCabecalho);
            grdPrincipal.Children.Add(stkCabecalho);

            // Body
            var grdCorpo = new Grid
            {
                BackgroundColor = Color.White,
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand
            };
            Grid.SetRow(grdCorpo, 1);
            grdCorpo.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            grdCorpo.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            grdCorpo.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });

            grdAvisos = new Grid
            {
                Padding = new Thickness(5),
                IsVisible = false
            };
            Grid.SetRow(grdAvisos, 0);

            stkAvisos = new StackLayout
            {
                BackgroundColor = Color.Red,
                Padding = new Thickness(5)
            };

            lblAvisos = new Label
            {
                FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)),
                TextColor = Color.White,
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalOptions = LayoutOptions.Center,
                FontFamily = ubuntuFont
            };
            stkAvisos.Children.Add(lblAvisos);
            grdAvisos.Children.Add(stkAvisos);
            grdCorpo.Children.Add(grdAvisos);

            var grdOpcao = new Grid
            {
                Padding = new Thickness(5)
            };
            Grid.SetRow(grdOpcao, 1);
            grdOpcao.Children.Add(new Label
            {
                Text = "Escolha a opção",
                TextColor = cinzaAviso,
                HorizontalTextAlignment = TextAlignment.Center,
                FontFamily = ubuntuFont
            });
            grdCorpo.Children.Add(grdOpcao);

            var scrOpcoes = new ScrollView
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            Grid.SetRow(scrOpcoes, 2);

            var grdOpcoes = new Grid
            {
                Padding = new Thickness(15, 0, 15, 0),
                HorizontalOptions = LayoutOptions.CenterAndExpand
            };
            for (int i = 0; i < 3; i++)
                grdOpcoes.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            grdOpcoes.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            grdOpcoes.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });

            // Check-in
            var stkCheckin = new StackLayout { Padding = new Thickness(10) };
            Grid.SetRow(stkCheckin, 0);
            Grid.SetColumn(stkCheckin, 0);

            pnlCheckin = new Frame
            {
                BackgroundColor = verdeTile,
                HeightRequest = 100,
                WidthRequest = 100
            };
            btnChekin = new TapGestureRecognizer { NumberOfTapsRequired = 1 };
            btnChekin.Tapped += btnChekin_Tapped;
            pnlCheckin.GestureRecognizers.Add(btnChekin);

            var stkCheckinConteudo = new StackLayout();
            imgCheckin = new Image
            {
                HeightRequest = 70,
                WidthRequest = 70,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                Source = "ic_sign_in_128.png",
                Aspect = Aspect.AspectFit
            };
            stkCheckinConteudo.Children.Add(imgCheckin);

            lblCheckin = new Label
            {
                FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
                Text = "CHECK-IN",
                TextColor = verdeEscuro,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand
            };
            stkCheckinConteudo.Children.Add(lblCheckin);

            lblDatCheckin = new Label
            {
                FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
                Text = "",
                TextColor = cinza,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                IsVisible = false
            };
            stkCheckinConteudo.Children.Add(lblDatCheckin);

            pnlCheckin.Content = stkCheckinConteudo;
            stkCheckin.Children.Add(pnlCheckin);
            grdOpcoes.Children.Add(stkCheckin);

            // Producer registration
            var stkRegistroProdutor = new StackLayout { Padding = new Thickness(10) };
            Grid.SetRow(stkRegistroProdutor, 0);
            Grid.SetColumn(stkRegistroProdutor, 1);

            pnlRegistroProdutor = new Frame
            {
                BackgroundColor = verdeTile,
                HeightRequest = 100,
                WidthRequest = 100
            };
            btnRegistroProdutor = new TapGestureRecognizer { NumberOfTapsRequired = 1 };
            btnRegistroProdutor.Tapped += btnRegistroProdutor_Tapped;
            pnlRegistroProdutor.GestureRecognizers.Add(btnRegistroProdutor);

            var stkRegistroProdutorConteudo = new StackLayout();
            imgRegistroProdutor = new Image
            {
                WidthRequest = 60,
                HeightRequest = 60,
                Source = "ic_produtor_green.png",
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                Aspect = Aspect.AspectFit
            };
            stkRegistroProdutorConteudo.Children.Add(imgRegistroProdutor);

            lblRegistroProdutor = new Label
            {
                FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
                Text = "REGISTRO DO",
                HorizontalTextAlignment = TextAlignment.Center,
                TextColor = verdeEscuro,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand
            };
            stkRegistroProdutorConteudo.Children.Add(lblRegistroProdutor);

            lblRegistroProdutor2 = new Label
            {
                FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
                Margin = new Thickness(0, -10, 0, 0),
                Text = "PRODUTOR",
                HorizontalTextAlignment = TextAlignment.Center,
                TextColor = verdeEscuro,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center
            };
            stkRegistroProdutorConteudo.Children.Add(lblRegistroProdutor2);

            pnlRegistroProdutor.Content = stkRegistroProdutorConteudo;
            stkRegistroProdutor.Children.Add(pnlRegistroProdutor);
            grdOpcoes.Children.Add(stkRegistroProdutor);

            // Photo records
            var stkGaleria = new StackLayout { Padding = new Thickness(10) };
            Grid.SetRow(stkGaleria, 1);
            Grid.SetColumn(stkGaleria, 0);

            pnlGaleria = new Frame
            {
                BackgroundColor = verdeTile,
                HeightRequest = 100,
                WidthRequest = 100
            };
            btnGaleria = new TapGestureRecognizer { NumberOfTapsRequired = 1 };
            btnGaleria.Tapped += btnGaleria_Tapped;
            pnlGaleria.GestureRecognizers.Add(btnGaleria);

            var stkGaleriaConteudo = new StackLayout { Margin = new Thickness(0, 0, 0, -10) };
            imgGaleria = new Image
            {
                HeightRequest = 60,
                WidthRequest = 60,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                Source = "if_photo_128.png",
                Aspect = Aspect.AspectFit
            };
            stkGaleriaConteudo.Children.Add(imgGaleria);

            lblGaleria = new Label
            {
                FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
                Text = "REGISTRO",
                HorizontalTextAlignment = TextAlignment.Center,
                TextColor = verdeEscuro,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand
            };
            stkGaleriaConteudo.Children.Add(lblGaleria);

            lblGaleria2 = new Label
            {
                FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
                Margin = new Thickness(0, -10, 0, 0),
                Text = "FOTOGRÁFICO",
                HorizontalTextAlignment = TextAlignment.Center,
                TextColor = verdeEscuro,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center
            };
            stkGaleriaConteudo.Children.Add(lblGaleria2);

            pnlGaleria.Content = stkGaleriaConteudo;
            stkGaleria.Children.Add(pnlGaleria);
            grdOpcoes.Children.Add(stkGaleria);

            // Check-out
            var stkCheckout = new StackLayout { Padding = new Thickness(10) };
            Grid.SetRow(stkCheckout, 1);
            Grid.SetColumn(stkCheckout, 1);

            pnlCheckout = new Frame
            {
                BackgroundColor = verdeTile,
                HeightRequest = 100,
                WidthRequest = 100
            };
            btnChekout = new TapGestureRecognizer { NumberOfTapsRequired = 1 };
            btnChekout.Tapped += btnChekout_Tapped;
            pnlCheckout.GestureRecognizers.Add(btnChekout);

            var stkCheckoutConteudo = new StackLayout();
            imgCheckout = new Image
            {
                HeightRequest = 70,
                WidthRequest = 70,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                Source = "ic_sign_out_128.png",
                Aspect = Aspect.AspectFit
            };
            stkCheckoutConteudo.Children.Add(imgCheckout);

            lblCheckout = new Label
            {
                FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
                Text = "CHECK-OUT",
                TextColor = verdeEscuro,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand
            };
            stkCheckoutConteudo.Children.Add(lblCheckout);

            lblDatCheckout = new Label
            {
                FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
                Text = "",
                TextColor = cinza,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                IsVisible = false
            };
            stkCheckoutConteudo.Children.Add(lblDatCheckout);

            pnlCheckout.Content = stkCheckoutConteudo;
            stkCheckout.Children.Add(pnlCheckout);
            grdOpcoes.Children.Add(stkCheckout);

            // Technical guidance
            var stkRecomendacoes = new StackLayout { Padding = new Thickness(10) };
            Grid.SetRow(stkRecomendacoes, 2);
            Grid.SetColumn(stkRecomendacoes, 0);

            pnlRecomendacoes = new Frame
            {
                BackgroundColor = verdeTile,
                HeightRequest = 100,
                WidthRequest = 100,
                IsVisible = false
            };
            btnRecomendacoes = new TapGestureRecognizer { NumberOfTapsRequired = 1 };
            btnRecomendacoes.Tapped += btnRecomendacoes_Tapped;
            pnlRecomendacoes.GestureRecognizers.Add(btnRecomendacoes);

            var stkRecomendacoesConteudo = new StackLayout();
            imgRecomendacoes = new Image
            {
                HeightRequest = 60,
                WidthRequest = 60,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                Source = "ic_recomendacao.png",
                Aspect = Aspect.AspectFit
            };
            stkRecomendacoesConteudo.Children.Add(imgRecomendacoes);

            lblRecomendacoes = new Label
            {
                FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
                Text = "ORIENTAÇÃO",
                TextColor = verdeEscuro,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand
            };
            stkRecomendacoesConteudo.Children.Add(lblRecomendacoes);

            lblRecomendacoes2 = new Label
            {
                FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
                Margin = new Thickness(0, -10, 0, 0),
                Text = "TÉCNICA",
                HorizontalTextAlignment = TextAlignment.Center,
                TextColor = verdeEscuro,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center
            };
            stkRecomendacoesConteudo.Children.Add(lblRecomendacoes2);

            pnlRecomendacoes.Content = stkRecomendacoesConteudo;
            stkRecomendacoes.Children.Add(pnlRecomendacoes);
            grdOpcoes.Children.Add(stkRecomendacoes);

            var stkVazio = new StackLayout { Padding = new Thickness(10) };
            Grid.SetRow(stkVazio, 2);
            Grid.SetColumn(stkVazio, 1);
            grdOpcoes.Children.Add(stkVazio);

            scrOpcoes.Content = grdOpcoes;
            grdCorpo.Children.Add(scrOpcoes);
            grdPrincipal.Children.Add(grdCorpo);

            Content = grdPrincipal;
        }
    }
}
