/*
 * Covers the visit screen through the Cenario driver: opening a visit, check-in and check-out by
 * QR-Code and GPS, marking the property on the map, working through technical recommendations and
 * forcing a visit to sync again. Camera and GPS input come in through the ATEG_CAMERA and ATEG_GPS
 * environment variables, which the tests set before the taps that use them. Qr renders a QR-Code
 * PNG into the scenario folder and points ATEG_CAMERA at it. The helpers chain: VisitaDeHoje
 * schedules today's visit and then calls AbrirVisita, and Visita reads the stored row back by date
 * so the tests can check what the screen saved.
 */
using System;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using SkiaSharp;
using SYSALIX.Garsarel.ATeG.Mobile.Customs;
using SYSALIX.Garsarel.ATeG.Mobile.Models;
using Xunit;
using ZXing;

namespace SYSALIX.Garsarel.ATeG.Mobile.Tests
{
    /// <summary>JOBS 10, 11, 14, 15 e 16: abrir a visita, check-in/out por QR-Code, mapa, orientações técnicas e sincronizar de novo.</summary>
    public class VisitaTests
    {
        /// <summary>
        /// Today's date as yyyy-MM-dd from Utils.DateTimeNow, the format used both by the calendar
        /// command and by the lookup in Visita.
        /// </summary>
        static string Hoje => Utils.DateTimeNow().ToString("yyyy-MM-dd");

        /// <summary>Põe na câmera o QR-Code da propriedade 1 (Fazenda Boa Vista) ou 2 (Sítio Santa Luzia) dos dados de exemplo.</summary>
        static void Qr(Cenario c, int propriedade)
        {
            string R(string s) => new string(s.Reverse().ToArray()).Replace("-", "");
            string texto = (R("8d3c7a1f-4e2b-4b95-9f06-3a7e1d5c8b5" + propriedade) + R("2e9f5b3a-8c1d-4f67-a2b4-6d0e9c3f5a4" + propriedade)
                + R("9a1d4c6e-2b3f-4e58-8c71-5d2a6b0e3f10")).ToUpper();
            // ZXing renders the text as 300x300 raw pixels, and Marshal.Copy moves those bytes
            // straight into an SKBitmap declared Bgra8888, so the copy relies on both buffers
            // having the same layout and size.
            var px = new BarcodeWriterPixelData { Format = BarcodeFormat.QR_CODE, Options = new ZXing.Common.EncodingOptions { Width = 300, Height = 300 } }.Write(texto);
            using var bmp = new SKBitmap(new SKImageInfo(px.Width, px.Height, SKColorType.Bgra8888));
            Marshal.Copy(px.Pixels, 0, bmp.GetPixels(), px.Pixels.Length);
            // The PNG is named after the property; ATEG_CAMERA is process-wide, so it keeps
            // pointing at this file until another call replaces it.
            string arquivo = Path.Combine(c.Pasta, $"qr{propriedade}.png");
            using (var f = File.Create(arquivo))
                bmp.Encode(f, SKEncodedImageFormat.Png, 100);
            Environment.SetEnvironmentVariable("ATEG_CAMERA", arquivo);
        }

        /// <summary>
        /// Selects the day in the calendar, waits for the visit list, picks the item by index and
        /// waits for the visit screen; callers pass the day as yyyy-MM-dd.
        /// </summary>
        static void AbrirVisita(Cenario c, string dia, int item)
        {
            c.Executar("date calendar " + dia);
            c.Esperar("ListaVisitas");
            c.Executar($"pick ListaVisitas {item}");
            c.Esperar("(frmVisita)");
        }

        /// <summary>Agenda (frmVisitaCad) e abre uma visita de hoje ao Sítio Santa Luzia, que não tem local marcado.</summary>
        static void VisitaDeHoje(Cenario c)
        {
            // Choosing today is expected to land straight on the scheduling form frmVisitaCad.
            c.Executar("date calendar " + Hoje);
            c.Esperar("(frmVisitaCad)");
            c.Executar("tap btnPropriedades");
            c.Esperar("ListaPropriedades");
            // Index 1 of the property list is the property whose name is checked on screen next.
            c.Executar("pick ListaPropriedades 1");
            c.Esperar("Sítio Santa Luzia");
            c.Executar("tap btnSalvar");
            // The save is confirmed through the toast text in the log rather than through the
            // screen.
            c.EsperarLog("[toast] Adicionado com Sucesso!");
            // Item 0 is opened, so the newly saved visit must be the first entry listed for today.
            AbrirVisita(c, Hoje, 0);
        }

        /// <summary>
        /// Issues the command, waits for the alert text, dismisses it with OK and returns the
        /// screen captured while the alert was shown.
        /// </summary>
        static string Alerta(Cenario c, string comando, string texto)
        {
            c.Executar(comando);
            var tela = c.Esperar(texto);
            c.Executar("answer OK");
            return tela;
        }

        /// <summary>
        /// Matches DAT_VISITA formatted as yyyy-MM-dd against data; Single throws if no visit or
        /// several visits fall on that date.
        /// </summary>
        static VISITA Visita(Cenario c, string data) => c.Telefone.NaUI(() =>
            App.Database._conexao.Table<VISITA>().ToList().Single(v => v.DAT_VISITA.ToString("yyyy-MM-dd") == data));

        [Fact]
        public void Abrir_visita_mostra_cabecalho_e_aviso_de_local_nao_marcado()
        {
            using var c = new Cenario();
            c.EntrarTecnicoSincronizado();
            VisitaDeHoje(c);
            // The warning label appears because the chosen property has no marked location.
            var tela = c.Esperar("lblAvisos: Label \"Nenhuma marcação do local da propriedade encontrada!\"");
            Assert.Contains("lblNomeProprietario: Label \"Ana Souza Lima\"", tela);
            Assert.Contains($"lblData: Label \"{Utils.DateTimeNow():dd/MM/yyyy}\"", tela);
            // O aviso leva ao mapa, que pede o check-in antes.
            Alerta(c, "tap lblAvisos", "É necessário realizar o CHECK-IN\n   para acessar o mapa da Propriedade.");
        }

        [Fact]
        public void Abrir_visita_avisos_e_paineis_por_situacao()
        {
            using var c = new Cenario();
            c.EntrarTecnicoSincronizado();
            AbrirVisita(c, Cenario.Dia("2026-12-03"), 0); // relatório mensal finalizado, propriedade sem local
            var tela = c.Esperar("VISITA JÁ VINCULADA AO RELATÓRIO MENSAL FINALIZADO");
            // The recommendations panel is disabled, and tapping its button makes the driver throw
            // InvalidOperationException.
            Assert.Contains("pnlRecomendacoes: Frame (disabled)", tela);
            Assert.Throws<InvalidOperationException>(() => c.Executar("tap btnRecomendacoes"));
            // The expected check-in time goes through Cenario.Dia, the same call used for the day
            // opened above, so the text lines up with the scenario's data.
            Alerta(c, "tap btnChekin", $"CHECK-IN já realizado em:\n   {Cenario.Dia(new DateTime(2026, 12, 3, 8, 20, 0)):dd/MM/yyyy HH:mm}");
            // Two back commands leave the visit screen before the next visit is opened.
            c.Executar("back");
            c.Executar("back");
            AbrirVisita(c, Cenario.Dia("2026-12-18"), 0); // futura: sem aviso, nada se atualiza
            Assert.DoesNotContain("lblAvisos", c.Tela);
            Alerta(c, "tap btnMaps", "Não é possivel atualizar informações da visita com data futura.");
        }

        [Fact]
        public void Checkin_e_checkout_por_qrcode_e_gps()
        {
            using var c = new Cenario();
            // This position is what check-in is expected to store, as the assert on NU_LAT_CHECKIN
            // and NU_LNG_CHECKIN shows.
            Environment.SetEnvironmentVariable("ATEG_GPS", "-16.75,-49.18");
            c.EntrarTecnicoSincronizado();
            VisitaDeHoje(c);
            // Property 2's QR-Code matches the property that VisitaDeHoje scheduled.
            Qr(c, 2);
            c.Executar("tap btnChekin");
            c.EsperarLog("[toast] Check-in realizado com Sucesso!");
            c.Esperar($"lblDatCheckin: Label \"{Utils.DateTimeNow():dd/MM/yyyy}\"");
            var v = Visita(c, Hoje);
            Assert.Equal((-16.75, -49.18), (v.NU_LAT_CHECKIN, v.NU_LNG_CHECKIN));
            c.Executar("tap btnRecomendacoes"); // liberadas pelo check-in; a propriedade não tem nenhuma
            c.Esperar("pnlSemConexao");
            c.Executar("tap btnClose");

            c.Executar("tap btnGaleria"); // a foto que o check-out pede
            c.Esperar("(frmGaleriaLista)");
            c.Executar("tap btnNovo");
            c.Esperar("(frmImageCropper)");
            c.Executar("tap btnSalvar");
            c.EsperarLog("[toast] Foto salva com Sucesso!");
            c.Executar("tap btnVoltar");
            c.Esperar("(frmVisita)");
            // A different position for check-out shows that the two coordinate pairs are stored
            // separately.
            Environment.SetEnvironmentVariable("ATEG_GPS", "-16.76,-49.19");
            c.Executar("tap btnChekout");
            c.EsperarLog("[toast] Check-out realizado com Sucesso!");
            v = Visita(c, Hoje);
            Assert.NotNull(v.DAT_CHECKOUT);
            Assert.Equal((-16.76, -49.19), (v.NU_LAT_CHECKOUT, v.NU_LNG_CHECKOUT));
            // A second check-out is refused; only the prefix of the message is matched because the
            // timestamp varies.
            Alerta(c, "tap btnChekout", "CHECK-OUT já realizado em:");
        }

        [Fact]
        public void Checkin_e_checkout_recusados()
        {
            using var c = new Cenario();
            Environment.SetEnvironmentVariable("ATEG_GPS", "0,0");
            c.EntrarTecnicoSincronizado();
            VisitaDeHoje(c);
            c.Executar("tap btnChekin"); // sem QR-Code na câmera o leitor fica aberto até cancelar
            c.Esperar("INICIAR VISITA (CHECK-IN)");
            c.Executar("tap btnClose");
            c.Esperar("(frmVisita)");
            // Without check-in and photo, check-out names both requirements.
            Alerta(c, "tap btnChekout", "É necessário realizar o CHECK-IN\n   e um REGISTRO FOTOGRÁFICO para realizar o CHECK-OUT.");
            Qr(c, 1); // QR-Code da outra propriedade
            Alerta(c, "tap btnChekin", "Código lido não corresponde a Propriedade!");
            Qr(c, 2); // posição 0,0 não vale e a foto não foi liberada
            Alerta(c, "tap btnChekin", "Não foi possivel validar as informações.");
            // Neither refused attempt wrote a check-in date.
            Assert.Null(Visita(c, Hoje).DAT_CHECKIN);
            // With a valid position the same QR-Code now passes.
            Environment.SetEnvironmentVariable("ATEG_GPS", "-16.75,-49.18");
            c.Executar("tap btnChekin");
            c.EsperarLog("[toast] Check-in realizado com Sucesso!");
            // With check-in done, the check-out message narrows to the missing photo alone.
            Alerta(c, "tap btnChekout", "É necessário realizar ao menos um REGISTRO FOTOGRÁFICO\n   para realizar o CHECK-OUT.");
            Alerta(c, "tap btnChekin", "CHECK-IN já realizado em:");
        }

        [Fact]
        public void Mapa_marca_o_local_da_propriedade()
        {
            using var c = new Cenario();
            Environment.SetEnvironmentVariable("ATEG_GPS", "-16.75,-49.18");
            c.EntrarTecnicoSincronizado();
            VisitaDeHoje(c);
            Qr(c, 2);
            c.Executar("tap btnChekin");
            c.EsperarLog("[toast] Check-in realizado com Sucesso!");
            // With check-in done, the warning opens the map instead of the alert seen in the first
            // test.
            c.Executar("tap lblAvisos");
            c.Esperar("(frmMapa)");
            c.Executar("tap btnMarcar");
            // Marking uses the GPS position and shows it on the map.
            c.Esperar("Latitude: -16.75\nLongitude: -49.18");
            c.EsperarLog("[toast] Local marcado com Sucesso!");
            c.Executar("back");
            // Back on the visit, the missing-location warning is gone.
            Assert.DoesNotContain("Nenhuma marcação", c.Esperar("(frmVisita)"));
        }

        [Fact]
        public void Mapa_pela_propriedade_atualiza_a_lista()
        {
            using var c = new Cenario();
            Environment.SetEnvironmentVariable("ATEG_GPS", "-16.75,-49.18");
            c.EntrarTecnicoSincronizado();
            c.Executar("tap btnShowMenu");
            c.Executar("pick MenuItemsListView 1");
            // Menu entry 1 opens the property list, where Sítio Santa Luzia appears as unmarked.
            c.Esperar("Sítio Santa Luzia | Nenhuma marcação");
            c.Executar("pick ListaPropriedades 1");
            c.Executar("tap btnMaps");
            c.Esperar("Nenhuma marcação do local da propriedade encontrada!");
            c.Executar("tap btnMarcar");
            c.Esperar("Latitude: -16.75");
            c.Executar("back");
            c.Executar("tap btnVoltar");
            // Back on the list, the count text confirms the reload and no entry carries the
            // unmarked label any longer.
            Assert.DoesNotContain("Nenhuma marcação", c.Esperar("2 propriedades encontradas!"));
        }

        [Fact]
        public void Orientacoes_tecnicas_concluir_reabrir_cancelar_restaurar()
        {
            using var c = new Cenario();
            c.EntrarTecnicoSincronizado();
            AbrirVisita(c, Cenario.Dia("2026-12-10"), 0);
            c.Executar("tap btnRecomendacoes");
            c.Esperar("Limpar e desinfetar os bebedouros semanalmente.");
            // Reads recommendation n's stored situation from the database; .Value throws if the
            // column is null.
            Guid Situacao(int n) => c.Telefone.NaUI(() => App.Database._conexao.Table<REL_VISITA_RECOMENDACAO>()
                .ToList().Single(r => r.COD_REL_VISITA_RECOMENDACAO == n).COD_REL_VIS_SITUACAO_RECOMENDA.Value);
            // The asserts below match list items 0, 1 and 2 to recommendations 1, 2 and 3: a plain
            // tap toggles between open and concluded, and a tap with right cancels.
            c.Executar("tap ListaVisitas 0");       // concluir (aberta)
            c.Executar("tap ListaVisitas 2");       // reabrir (concluída)
            c.Executar("tap ListaVisitas 1 right"); // cancelar
            Assert.Equal(new[] { REL_VIS_SITUACAO_RECOMENDACAO.CONCLUIDA, REL_VIS_SITUACAO_RECOMENDACAO.CANCELADA, REL_VIS_SITUACAO_RECOMENDACAO.ABERTO },
                new[] { Situacao(1), Situacao(2), Situacao(3) });
            Assert.Throws<InvalidOperationException>(() => c.Executar("tap ListaVisitas 1")); // cancelada não se marca
            c.Executar("tap ListaVisitas 1 left");  // restaurar
            Assert.Equal(REL_VIS_SITUACAO_RECOMENDACAO.ABERTO, Situacao(2));
        }

        [Fact]
        public void Sincronizar_a_visita_novamente()
        {
            using var c = new Cenario();
            c.EntrarTecnicoSincronizado();
            AbrirVisita(c, Cenario.Dia("2026-12-10"), 0);
            // Forcing a resync asks for confirmation first and then goes through the usual sync
            // dialogs.
            c.Executar("tap btnSincNovamente");
            c.Esperar("Deseja forçar a sincronização dessa visita novamente?");
            c.Executar("answer SIM");
            c.Esperar("Irá ser realizado o processo de sincronização");
            c.Executar("answer OK");
            c.Esperar("Sincronização realizada com sucesso!");
            c.Executar("answer OK");
            var servidor = File.ReadAllText(Path.Combine(c.Pasta, "servidor.json"));
            // The server file is read with Newtonsoft's JObject so the stored sync dates can be
            // cast straight to DateTime.
            var dados = Newtonsoft.Json.Linq.JObject.Parse(servidor)["DADOS"]["tecnico"];
            // A visita e a sua foto voltam a ser enviadas (a última sincronização delas era a de 10/12 no exemplo).
            Assert.Equal(Utils.DateTimeNow().Date, ((DateTime)dados["VISITA"]["0a6d2f8b-3c5e-4a17-9d42-7e1b4c9f2a82"]["DAT_SINCRONIZACAO"]).Date);
            // Only the date part is compared, because the exact sync time varies.
            Assert.Equal(Utils.DateTimeNow().Date, ((DateTime)dados["ARQUIVO_VISITA"]["b3f8d1c6-2a9e-4b54-8c17-4e6a0d2f9c01"]["DAT_SINCRONIZACAO"]).Date);
        }
    }
}
