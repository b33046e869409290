/*
 * Drives the settings screen and a few others through the Cenario harness. Each test starts a
 * scenario, logs in, optionally as a synced technician, and opens settings from the menu. It then
 * taps items, waits for alerts or log lines and answers them. QR-code tests write a generated PNG
 * and point ATEG_CAMERA at it, which the scanner view reads as its camera image; version tests set
 * ATEG_LATEST_VERSION before the app checks it. The last test pushes unreachable pages onto the
 * flyout detail's navigation on the UI thread and calls a private save handler by reflection.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using SkiaSharp;
using SYSALIX.Garsarel.ATeG.Mobile.Models;
using SYSALIX.Garsarel.ATeG.Mobile.Views.CentralDeAjuda;
using SYSALIX.Garsarel.ATeG.Mobile.Views.Chat;
using SYSALIX.Garsarel.ATeG.Mobile.Views.Componentes;
using SYSALIX.Garsarel.ATeG.Mobile.Views.Estatistica;
using SYSALIX.Garsarel.ATeG.Mobile.Views.Modals;
using SYSALIX.Garsarel.ATeG.Mobile.Views.Propriedade;
using Xamarin.Forms;
using Xunit;

namespace SYSALIX.Garsarel.ATeG.Mobile.Tests
{
    /// <summary>JOBS 22–26 (CONFIGURAÇÕES: versão, termos, teste de QR-Code, envio das bases, arquivos de
    /// sincronização), a verificação de versão da agenda e as telas que nenhuma navegação alcança.</summary>
    public class ConfiguracoesTests
    {
        /// <summary>
        /// Joined by Codigo in this order, these three ids form the QR code the test expects to
        /// resolve to Fazenda Boa Vista.
        /// </summary>
        const string Fazenda = "8d3c7a1f-4e2b-4b95-9f06-3a7e1d5c8b51", Produtor = "2e9f5b3a-8c1d-4f67-a2b4-6d0e9c3f5a41",
            Projeto = "9a1d4c6e-2b3f-4e58-8c71-5d2a6b0e3f10";

        /// <summary>
        /// sincronizado picks the synced technician login; otherwise it is a plain login as
        /// tecnico/1234, with either path ending on the agenda.
        /// </summary>
        static void Configuracoes(Cenario c, bool sincronizado = false)
        {
            if (sincronizado)
                c.EntrarTecnicoSincronizado();
            else
                c.Entrar("tecnico", "1234");
            // Waiting for the agenda first makes the menu taps run only once the post-login page
            // is on screen; menu entry 4 is the one that opens frmConfiguracoes.
            c.Esperar("(frmAgendaLista)");
            c.Executar("tap btnShowMenu");
            c.Executar("pick MenuItemsListView 4");
            c.Esperar("(frmConfiguracoes)");
        }

        /// <summary>O QR-Code de uma propriedade: cada Guid de trás para frente, sem traços, em maiúsculas.</summary>
        static string Codigo(params string[] guids) =>
            string.Concat(guids.Select(g => new string(g.Reverse().ToArray()).Replace("-", ""))).ToUpper();

        static void Camera(Cenario c, string texto)
        {
            // Encodes texto as a 400x400 QR code with a margin of 2 into raw pixel bytes.
            var pixels = new ZXing.BarcodeWriterPixelData
            {
                Format = ZXing.BarcodeFormat.QR_CODE,
                Options = new ZXing.Common.EncodingOptions { Width = 400, Height = 400, Margin = 2 },
            }.Write(texto);
            // A new Guid name per call gives the scanner a new key (path plus write time), so a
            // second code is decoded even after an earlier image failed to decode.
            string arquivo = Path.Combine(c.Pasta, Guid.NewGuid() + ".png");
            using (var bmp = new SKBitmap(new SKImageInfo(pixels.Width, pixels.Height, SKColorType.Bgra8888)))
            {
                // Copies the bytes straight into the bitmap's buffer, so their layout and length
                // must match the Bgra8888 bitmap of the same width and height.
                System.Runtime.InteropServices.Marshal.Copy(pixels.Pixels, 0, bmp.GetPixels(), pixels.Pixels.Length);
                using var png = bmp.Encode(SKEncodedImageFormat.Png, 100);
                File.WriteAllBytes(arquivo, png.ToArray());
            }
            // Set only after the PNG is fully written, so the scanner never finds a half-written
            // file at this path.
            Environment.SetEnvironmentVariable("ATEG_CAMERA", arquivo);
        }

        [Fact]
        public void Versao_do_aplicativo_mostra_as_versoes_e_abre_a_loja_quando_ha_outra()
        {
            using var c = new Cenario();
            Configuracoes(c);
            c.Executar("tap version");
            // Before ATEG_LATEST_VERSION is set, both versions read 1.0 and the alert only offers
            // OK.
            c.Esperar("Versão Atual: 1.0\n   Versão Disponível: 1.0");
            c.Executar("answer OK");

            // A higher latest version turns the same tap into an update prompt; answering Sim must
            // log the store page with both versions.
            Environment.SetEnvironmentVariable("ATEG_LATEST_VERSION", "1.1");
            c.Executar("tap version");
            c.Esperar("-- alert: Nova versão disponivel");
            c.Executar("answer Sim");
            c.EsperarLog("[store] app page: installed 1.0, latest 1.1");
        }

        [Fact]
        public void Agenda_oferece_a_atualizacao_uma_vez_por_abertura()
        {
            using var c = new Cenario();
            // Set before login so the agenda's version check sees 2.0 on its first appearance.
            Environment.SetEnvironmentVariable("ATEG_LATEST_VERSION", "2.0");
            c.Entrar("tecnico", "1234");
            c.Esperar("-- alert: Nova versão disponível!");
            c.Executar("answer Não");
            c.Executar("tap btnShowMenu");
            c.Executar("pick MenuItemsListView 0");
            c.Esperar("pnlSincronizacao");
            // Checks the screen at this moment only: reopening the agenda from menu entry 0 in the
            // same launch must not ask again.
            Assert.DoesNotContain("-- alert", c.Tela);

            // Um novo início volta a perguntar; "Sim" sincroniza antes de abrir a loja.
            c.Reabrir();
            // Reabrir counts as a new start, so the prompt returns; after Sim, the wait below
            // requires the agenda without pnlSincronizacao, meaning the sync has ended.
            c.Esperar("-- alert: Nova versão disponível!");
            c.Executar("answer Sim");
            c.EsperarLog("[store] app page: installed 1.0, latest 2.0");
            c.Executar("tap btnShowMenu");
            c.Executar("pick MenuItemsListView 0");
            // On timeout the current screen text becomes the failure message.
            Assert.True(c.Telefone.Esperar(t => t.Contains("(frmAgendaLista)") && !t.Contains("pnlSincronizacao")), c.Tela);
        }

        [Fact]
        public void Termos_de_uso_abrem_a_pagina_de_privacidade()
        {
            using var c = new Cenario();
            Configuracoes(c);
            c.Executar("tap terms");
            var tela = c.Esperar("(frmTerms)");
            Assert.Contains("WebView \"http://app.example/ateg/public/privacidade.html\"", tela);
            c.Executar("back");
            c.Esperar("(frmConfiguracoes)");
        }

        [Fact]
        public void Teste_de_QR_Code_acha_a_propriedade_ou_avisa_que_nao_ha()
        {
            using var c = new Cenario();
            Configuracoes(c, sincronizado: true);
            // The three ids exist in the synced data, so the result alert lists property, producer
            // and activity.
            Camera(c, Codigo(Fazenda, Produtor, Projeto));
            c.Executar("tap qrcode");
            c.Esperar("-- alert: Resultado:");
            Assert.Contains("Propriedade: Fazenda Boa Vista\n   Produtor: Antônio Pereira da Costa\n   Atividade: Bovinocultura de Leite", c.Tela);
            c.Executar("answer OK");

            // O QR-Code de uma propriedade de outro projeto não está no telefone.
            Camera(c, Codigo(Fazenda, Produtor, Guid.NewGuid().ToString()));
            // A random project id yields a code with no match locally, and the page stays on
            // settings after the warning.
            c.Executar("tap qrcode");
            c.Esperar("Nenhuma propriedade encontrada para o QR-Code lido.");
            Assert.Contains("(frmConfiguracoes)", c.Tela);
        }

        [Fact]
        public void Enviar_dados_compacta_as_bases_e_compartilha_de_novo_sem_sobras()
        {
            using var c = new Cenario();
            Configuracoes(c);
            Assert.Contains("== CONFIGURAÇÕES (frmConfiguracoes) ==", c.Tela); // o título do compartilhamento
            // Exporting twice shows a second export still works after the first one cleaned up.
            for (int i = 0; i < 2; i++)
            {
                c.Executar("tap sendDatabase");
                c.Esperar("Exportado com sucesso!");
                c.Executar("answer OK");
            }
            var zips = c.Telefone.Log.Split('\n').Where(l => l.StartsWith("[share] ")).ToList();
            Assert.Equal(2, zips.Count);
            // The file name must end in exactly 14 digits after the prefix.
            Assert.All(zips, z => Assert.Matches(@"TEMP_SEND/SISATeG_TECNICO_\d{14}\.zip$", z));
            // Neither working folder may remain after the share.
            Assert.False(Directory.Exists(Path.Combine(c.Documentos, "TEMP_DB")));
            Assert.False(Directory.Exists(Path.Combine(c.Documentos, "TEMP_SEND")));
        }

        [Fact]
        public void Limpar_arquivos_de_sincronizacao_apaga_as_pastas_mesmo_quando_faltam()
        {
            using var c = new Cenario();
            Configuracoes(c);
            // SYNC_DATA gets a nested file, UPLOAD stays empty and TEMP is never made, so the
            // first run meets a missing folder and the second run finds all three gone.
            Directory.CreateDirectory(Path.Combine(c.Documentos, "SYNC_DATA", "lote"));
            File.WriteAllText(Path.Combine(c.Documentos, "SYNC_DATA", "lote", "a.json"), "{}");
            Directory.CreateDirectory(Path.Combine(c.Documentos, "UPLOAD"));
            for (int i = 0; i < 2; i++)
            {
                c.Executar("tap limpaArqSincronizacao");
                c.Esperar("Dados processados com sucesso!");
                c.Executar("answer OK");
            }
            foreach (var pasta in new[] { "SYNC_DATA", "TEMP", "UPLOAD" })
                Assert.False(Directory.Exists(Path.Combine(c.Documentos, pasta)));
            // Cleaning must leave the technician database in place.
            Assert.True(File.Exists(Path.Combine(c.Documentos, "ATeG_TECNICO.sqlite")));
        }

        [Fact]
        public void Telas_sem_navegacao_abrem_sem_erro()
        {
            using var c = new Cenario();
            c.Entrar("tecnico", "1234");
            c.Esperar("pnlSincronizacao");
            // Factories, so each page is built inside NaUI on the UI thread rather than here.
            var telas = new Func<Page>[]
            {
                () => new frmCentralDeAjudaLista(), () => new frmCentralDeAjudaCad(), () => new frmCentralDeAjudaCad(new CHAMADO()),
                () => new frmListaTipoChamado(null), () => new frmListaTipoAssunto(null),
                () => new frmContatoLista(), () => new frmGrupoCad(), () =>
                {
                    // The chat bubble views are only built and bound to a Message, never shown, to
                    // run their binding code.
                    new Views.Chat.Componentes.MyChat().BindingContext = new Models.Sistema.Message { Text = "oi", IsIncoming = true };
                    new Views.Chat.Componentes.YourChat().BindingContext = new Models.Sistema.Message { Text = "olá" };
                    return new frmChat();
                },
                () => new frmEstatistica(), () => new frmPhotoViwer(Path.Combine(c.Documentos, "nada.jpg")),
                () => new frmPropriedadeCad(), () => new frmPropriedadeCad(new PROPRIEDADE { DSC_NOME = "Produtor" }),
                () => new frmListaMunicipio(null), () => new frmMenu(),
            };
            foreach (var tela in telas)
            {
                // Pushes onto the FlyoutPage detail's stack; the cast throws if MainPage is some
                // other page type. The type name is returned to wait for "(name)" on screen.
                string nome = c.Telefone.NaUI(() =>
                {
                    var pagina = tela();
                    ((FlyoutPage)Application.Current.MainPage).Detail.Navigation.PushAsync(pagina);
                    return pagina.GetType().Name;
                });
                c.Esperar($"({nome})");
                Assert.DoesNotContain("[crash]", c.Telefone.Log);
                // Popping each page keeps every push on the same base stack.
                c.Telefone.NaUI(() => ((FlyoutPage)Application.Current.MainPage).Detail.Navigation.PopAsync());
            }

            // O caminho de salvar de frmPropriedadeCad (nenhum botão o chama): grava a propriedade e volta.
            c.Telefone.NaUI(() =>
            {
                var cad = new frmPropriedadeCad();
                ((FlyoutPage)Application.Current.MainPage).Detail.Navigation.PushAsync(cad);
                cad.FindByName<Entry>("txtNomeProdutor").Text = "Novo Produtor";
                // The handler is private, so it is called by reflection with a null sender; if it
                // is renamed GetMethod returns null and Invoke throws.
                typeof(frmPropriedadeCad).GetMethod("btnSalvar_Clicked", BindingFlags.NonPublic | BindingFlags.Instance)
                    .Invoke(cad, new object[] { null, EventArgs.Empty });
            });
            c.EsperarLog("[toast] Adicionado com Sucesso!");
            c.Esperar("(frmAgendaLista)");
            // Menu entry 1 must list the producer saved above.
            c.Executar("tap btnShowMenu");
            c.Executar("pick MenuItemsListView 1");
            c.Esperar("Novo Produtor");
        }
    }
}
