/*
 * Builds the visit page's whole visual tree in code, with no XAML. The main grid has a fixed
 * 226-unit gradient header and a content area that fills the rest. The header holds the back and
 * edit buttons and four centered labels. The content area holds a hidden red warning bar, a title
 * and a scrollable two-column grid of six tappable option panels. Small static factories create
 * the repeated labels and images, and MontarPainel places each panel and wires its tap handler.
 * The controls are stored in fields so other members of the class can change them later.
 */
using SYSALIX.Garsarel.ATeG.Mobile.CustomComponents;
using Plugin.Media;
using Syncfusion.SfImageEditor.XForms;
using System;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using Xamarin.Forms.Xaml;

namespace SYSALIX.Garsarel.ATeG.Mobile.Views.Visita
{
    public partial class frmVisita : ContentPage
    {
        #region ... Controles e cores ...
        private Button btnVoltar, btnEditar;
        private Label lblNomePropriedade, lblNomeProprietario, lblNomeAtividade, lblData, lblAvisos;
        private Grid grdAvisos;
        private StackLayout stkAvisos;
        private Frame pnlCheckin, pnlGaleria, pnlCheckout, pnlMaps, pnlRecomendacoes, pnlNovamente;
        private TapGestureRecognizer btnChekin, btnGaleria, btnChekout, btnMaps, btnRecomendacoes, btnSincNovamente;
        private Image imgCheckin, imgGaleria, imgCheckout, imgMaps, imgRecomendacoes, imgSincNovamente;
        private Label lblCheckin, lblDatCheckin, lblGaleria, lblGaleria2, lblCheckout, lblDatCheckout, lblMaps,
            lblRecomendacoes, lblRecomendacoes2, lblSincNovamente, lblSincNovamente2;

        /// <summary>
        /// The enabled panel color is painted on every option panel by MontarPainel when the panel
        /// is built.
        /// </summary>
        static Color _enabledPainelColor = Color.FromHex("#4DB7AD");
        static Color _disabledPainelColor = Color.FromHex("#CACCD0");
        static Color _enabledLabelColor = Color.FromHex("#007B6F");
        static Color _disabledLabelColor = Color.FromHex("#808080");
        #endregion

        /// <summary>
        /// Assigns every control field, so it must run before anything reads them. Each subtree is
        /// built before it is added to its parent, and Content is set last, so the finished tree
        /// appears at once.
        /// </summary>
        private void InitializeComponent()
        {
            var fonteUbuntu = (string)Xamarin.Forms.Application.Current.Resources["UbuntuFont"];
            var corPrimaria = Color.FromHex("#007B6F");

            Xamarin.Forms.NavigationPage.SetHasNavigationBar(this, false);
            BackgroundColor = Color.White;
            On<Xamarin.Forms.PlatformConfiguration.iOS>().SetUseSafeArea(true);

            var grdPrincipal = new Grid
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                RowSpacing = 0,
                ColumnSpacing = 0
            };
            grdPrincipal.RowDefinitions.Add(new RowDefinition { Height = new GridLength(226) });
            grdPrincipal.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });

            // Cabeçalho com gradiente
            var stkGradiente = new GradientColorStack
            {
                StartColor = corPrimaria,
                EndColor = Color.FromHex("#96DEDA"),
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
                BackgroundColor = Color.Transparent
            };
            btnEditar.Clicked += btnEditar_Clicked;
            grdBotoes.Children.Add(btnEditar);

            grdCabecalho.Children.Add(grdBotoes);

            var grdDados = new Grid
            {
                HorizontalOptions = LayoutOptions.Center,
                ColumnSpacing = 0,
                RowSpacing = 0,
                Margin = new Thickness(10, 0, 10, 0)
            };
            Grid.SetRow(grdDados, 1);
            for (int i = 0; i < 4; i++)
                grdDados.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

            lblNomePropriedade = CriarLabelCabecalho("NOME PROPRIEDADE", NamedSize.Large, fonteUbuntu);
            lblNomePropriedade.LineBreakMode = LineBreakMode.TailTruncation;
            Grid.SetRow(lblNomePropriedade, 0);
            grdDados.Children.Add(lblNomePropriedade);

            lblNomeProprietario = CriarLabelCabecalho("NOME PROPRIETÁRIO", NamedSize.Default, fonteUbuntu);
            lblNomeProprietario.LineBreakMode = LineBreakMode.TailTruncation;
            Grid.SetRow(lblNomeProprietario, 1);
            grdDados.Children.Add(lblNomeProprietario);

            lblNomeAtividade = CriarLabelCabecalho("ATIVIDADE", NamedSize.Micro, fonteUbuntu);
            Grid.SetRow(lblNomeAtividade, 2);
            grdDados.Children.Add(lblNomeAtividade);

            lblData = CriarLabelCabecalho("DATA VISITA", NamedSize.Micro, fonteUbuntu);
            Grid.SetRow(lblData, 3);
            grdDados.Children.Add(lblData);

            grdCabecalho.Children.Add(grdDados);

            var imgCurva = new Image
            {
                VerticalOptions = LayoutOptions.EndAndExpand,
                Source = "bg_transp_curva_sm.png",
                Aspect = Aspect.Fill
            };
            Grid.SetRow(imgCurva, 2);
            grdCabecalho.Children.Add(imgCurva);

            stkGradiente.Children.Add(grdCabecalho);
            grdPrincipal.Children.Add(stkGradiente);

            // Conteúdo
            var grdConteudo = new Grid
            {
                BackgroundColor = Color.White,
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand
            };
            Grid.SetRow(grdConteudo, 1);
            grdConteudo.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            grdConteudo.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            grdConteudo.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });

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
            var tapAvisos = new TapGestureRecognizer { NumberOfTapsRequired = 1 };
            tapAvisos.Tapped += lblAvisos_Tapped;
            stkAvisos.GestureRecognizers.Add(tapAvisos);

            lblAvisos = new Label
            {
                FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)),
                TextColor = Color.White,
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalOptions = LayoutOptions.Center,
                FontFamily = fonteUbuntu
            };
            stkAvisos.Children.Add(lblAvisos);
            grdAvisos.Children.Add(stkAvisos);
            grdConteudo.Children.Add(grdAvisos);

            var grdTitulo = new Grid { Padding = new Thickness(5) };
            Grid.SetRow(grdTitulo, 1);
            grdTitulo.Children.Add(new Label
            {
                Text = "Escolha a opção",
                TextColor = Color.FromHex("#808184"),
                HorizontalTextAlignment = TextAlignment.Center,
                FontFamily = fonteUbuntu
            });
            grdConteudo.Children.Add(grdTitulo);

            var scrOpcoes = new Xamarin.Forms.ScrollView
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
            pnlCheckin = new Frame();
            btnChekin = new TapGestureRecognizer { NumberOfTapsRequired = 1 };
            var stkCheckin = new StackLayout();
            imgCheckin = CriarImagem("ic_sign_in_128.png", 70);
            stkCheckin.Children.Add(imgCheckin);
            lblCheckin = CriarLabelOpcao("CHECK-IN", corPrimaria);
            stkCheckin.Children.Add(lblCheckin);
            lblDatCheckin = CriarLabelData();
            stkCheckin.Children.Add(lblDatCheckin);
            MontarPainel(grdOpcoes, pnlCheckin, btnChekin, btnChekin_Tapped, stkCheckin, 0, 0);

            // Registro fotográfico
            pnlGaleria = new Frame();
            btnGaleria = new TapGestureRecognizer { NumberOfTapsRequired = 1 };
            var stkGaleria = new StackLayout { Margin = new Thickness(0, 0, 0, -10) };
            imgGaleria = CriarImagem("if_photo_128.png", 60);
            stkGaleria.Children.Add(imgGaleria);
            lblGaleria = CriarLabelOpcao("REGISTRO", corPrimaria);
            lblGaleria.HorizontalTextAlignment = TextAlignment.Center;
            stkGaleria.Children.Add(lblGaleria);
            lblGaleria2 = CriarLabelSegundaLinha("FOTOGRÁFICO", corPrimaria);
            stkGaleria.Children.Add(lblGaleria2);
            MontarPainel(grdOpcoes, pnlGaleria, btnGaleria, btnGaleria_Tapped, stkGaleria, 0, 1);

            // Check-out
            pnlCheckout = new Frame();
            btnChekout = new TapGestureRecognizer { NumberOfTapsRequired = 1 };
            var stkCheckout = new StackLayout();
            imgCheckout = CriarImagem("ic_sign_out_128.png", 70);
            stkCheckout.Children.Add(imgCheckout);
            lblCheckout = CriarLabelOpcao("CHECK-OUT", corPrimaria);
            stkCheckout.Children.Add(lblCheckout);
            lblDatCheckout = CriarLabelData();
            stkCheckout.Children.Add(lblDatCheckout);
            MontarPainel(grdOpcoes, pnlCheckout, btnChekout, btnChekout_Tapped, stkCheckout, 1, 0);

            // Mapa
            pnlMaps = new Frame();
            btnMaps = new TapGestureRecognizer { NumberOfTapsRequired = 1 };
            var stkMaps = new StackLayout();
            imgMaps = CriarImagem("ic_map_marker_128.png", 70);
            stkMaps.Children.Add(imgMaps);
            lblMaps = CriarLabelOpcao("MAPA", corPrimaria);
            stkMaps.Children.Add(lblMaps);
            MontarPainel(grdOpcoes, pnlMaps, btnMaps, btnMaps_Tapped, stkMaps, 1, 1);

            // Orientação técnica
            pnlRecomendacoes = new Frame();
            btnRecomendacoes = new TapGestureRecognizer { NumberOfTapsRequired = 1 };
            var stkRecomendacoes = new StackLayout();
            imgRecomendacoes = CriarImagem("ic_recomendacao.png", 60);
            stkRecomendacoes.Children.Add(imgRecomendacoes);
            lblRecomendacoes = CriarLabelOpcao("ORIENTAÇÃO", corPrimaria);
            stkRecomendacoes.Children.Add(lblRecomendacoes);
            lblRecomendacoes2 = CriarLabelSegundaLinha("TÉCNICA", corPrimaria);
            stkRecomendacoes.Children.Add(lblRecomendacoes2);
            MontarPainel(grdOpcoes, pnlRecomendacoes, btnRecomendacoes, btnRecomendacoes_Tapped, stkRecomendacoes, 2, 0);

            // Sincronizar novamente
            pnlNovamente = new Frame();
            btnSincNovamente = new TapGestureRecognizer { NumberOfTapsRequired = 1 };
            var stkNovamente = new StackLayout();
            imgSincNovamente = CriarImagem("ic_refresh.png", 60);
            stkNovamente.Children.Add(imgSincNovamente);
            lblSincNovamente = CriarLabelOpcao("SINCRONIZAR", corPrimaria);
            stkNovamente.Children.Add(lblSincNovamente);
            lblSincNovamente2 = CriarLabelSegundaLinha("NOVAMENTE", corPrimaria);
            stkNovamente.Children.Add(lblSincNovamente2);
            MontarPainel(grdOpcoes, pnlNovamente, btnSincNovamente, btnSincNovamente_Tapped, stkNovamente, 2, 1);

            scrOpcoes.Content = grdOpcoes;
            grdConteudo.Children.Add(scrOpcoes);
            grdPrincipal.Children.Add(grdConteudo);

            Content = grdPrincipal;
        }

        private static Label CriarLabelCabecalho(string texto, NamedSize tamanho, string fonte)
        {
            return new Label
            {
                HorizontalOptions = LayoutOptions.Center,
                HorizontalTextAlignment = TextAlignment.Center,
                TextColor = Color.White,
                FontFamily = fonte,
                FontSize = Device.GetNamedSize(tamanho, typeof(Label)),
                Text = texto
            };
        }

        /// <summary>
        /// Makes a square image; with AspectFit the icon keeps its proportions inside that square.
        /// </summary>
        private static Image CriarImagem(string arquivo, double tamanho)
        {
            return new Image
            {
                HeightRequest = tamanho,
                WidthRequest = tamanho,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                Source = arquivo,
                Aspect = Aspect.AspectFit
            };
        }

        private static Label CriarLabelOpcao(string texto, Color cor)
        {
            return new Label
            {
                FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
                Text = texto,
                TextColor = cor,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand
            };
        }

        /// <summary>
        /// The -10 top margin pulls the second word up under the first, so two-line captions such
        /// as "REGISTRO / FOTOGRÁFICO" read as one block.
        /// </summary>
        private static Label CriarLabelSegundaLinha(string texto, Color cor)
        {
            return new Label
            {
                FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
                Margin = new Thickness(0, -10, 0, 0),
                Text = texto,
                HorizontalTextAlignment = TextAlignment.Center,
                TextColor = cor,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center
            };
        }

        /// <summary>
        /// Starts empty and hidden, so the check-in and check-out panels show only the icon and
        /// caption until text is set and the label is made visible.
        /// </summary>
        private static Label CriarLabelData()
        {
            return new Label
            {
                FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
                Text = "",
                TextColor = Color.FromHex("#808080"),
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                IsVisible = false
            };
        }

        /// <summary>
        /// Each call adds a padded wrapper to the given cell. For example, check-out uses linha 1
        /// and coluna 0, so it lands in the second row, first column. The handler is attached with
        /// +=, so reusing a recognizer would run its handler more than once.
        /// </summary>
        private static void MontarPainel(Grid grade, Frame painel, TapGestureRecognizer toque, EventHandler aoTocar, View conteudo, int linha, int coluna)
        {
            var stkPainel = new StackLayout { Padding = new Thickness(10) };
            Grid.SetRow(stkPainel, linha);
            Grid.SetColumn(stkPainel, coluna);

            painel.BackgroundColor = _enabledPainelColor;
            painel.HeightRequest = 100;
            painel.WidthRequest = 100;

            toque.Tapped += aoTocar;
            painel.GestureRecognizers.Add(toque);

            painel.Content = conteudo;
            stkPainel.Children.Add(painel);
            grade.Children.Add(stkPainel);
        }
    }
}
