/*
 * Tests the Visita Zero flow: GPS check-in on a new visit, registering the producer from a list or
 * from a QR-Code carrying JSON, photo, check-out, editing, the daily visit limit, refusals, and
 * deleting an incomplete visit. CenarioComDados edits the stopped server's servidor.json to add a
 * property with no visits and a chosen number of visits for today, then logs in and opens the
 * Visita Zero list, where the tests built on it begin. Fazer waits for new log lines rather than
 * for screen text, so a toast that repeats still counts as a fresh event.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using SkiaSharp;
using Xunit;

namespace SYSALIX.Garsarel.ATeG.Mobile.Tests
{
    /// <summary>JOBS 19: Visita Zero (check-in por GPS, registro do produtor por lista ou QR-Code, fotos, check-out, edição, exclusão).</summary>
    public class VisitaZeroTests
    {
        /// <summary>
        /// Today's date in the America/Sao_Paulo zone, computed once when the class loads and used
        /// both to date the seeded visits and to build the expected screen text.
        /// </summary>
        static readonly DateTime Hoje = TimeZoneInfo.ConvertTimeFromUtc(DateTime.UtcNow, TimeZoneInfo.FindSystemTimeZoneById("America/Sao_Paulo")).Date;
        /// <summary>
        /// Used as both the key and the ROWID of the cloned property.
        /// </summary>
        const string PropriedadeLivre = "8d3c7a1f-4e2b-4b95-9f06-3a7e1d5c8b59";

        /// <summary>Executa o comando e espera uma nova linha <paramref name="log"/> no console.</summary>
        static void Fazer(Cenario c, string comando, string log)
        {
            // Counts occurrences of log by how much the log shrinks once they are removed: a
            // 10-character message found twice shortens it by 20, giving 2.
            int Contar() => (c.Telefone.Log.Length - c.Telefone.Log.Replace(log, "").Length) / log.Length;
            int antes = Contar();
            c.Executar(comando);
            // Waits, with the timeout of 20000 passed to Esperar, until the count passes its value
            // from before the command, so a toast already in the log cannot satisfy the wait.
            if (!c.Telefone.Esperar(_ => Contar() > antes, 20000))
                Assert.Fail($"'{log}' não apareceu no log:\n{c.Telefone.Log}\n--- tela ---\n{c.Tela}");
        }

        /// <summary>A câmera passa a ver o QR-Code de uma propriedade do técnico <paramref name="tecnico"/>.</summary>
        static void Qr(Cenario c, int n, int tecnico = 101, string codPropriedade = null)
        {
            // The QR content is a JSON object: property and producer codes are built from n, the
            // technician code is numeric with a default of 101, and codPropriedade replaces the
            // built property code when given; for n = 4 both built codes end in 04.
            string texto = $"{{\"COD_PROPRIEDADE\":\"{codPropriedade ?? $"11111111-2222-3333-4444-5555555555{n:00}"}\",\"COD_PRODUTOR\":\"11111111-2222-3333-4444-66666666660{n}\","
                + $"\"COD_TECNICO\":{tecnico},\"NM_IMOVEL\":\"Sitio {n}\",\"DSC_PRODUTOR\":\"Produtor {n}\",\"FLG_SEXO\":\"M\"}}";
            var px = new ZXing.BarcodeWriterPixelData { Format = ZXing.BarcodeFormat.QR_CODE, Options = new ZXing.Common.EncodingOptions { Width = 400, Height = 400 } }.Write(texto);
            // The bitmap is declared premultiplied, and the file name carries n and the
            // technician, so each code gets its own file.
            using var bmp = new SKBitmap(new SKImageInfo(px.Width, px.Height, SKColorType.Bgra8888, SKAlphaType.Premul));
            System.Runtime.InteropServices.Marshal.Copy(px.Pixels, 0, bmp.GetPixels(), px.Pixels.Length);
            string arquivo = Path.Combine(c.Pasta, $"qr{n}-{tecnico}.png");
            using (var f = File.Create(arquivo))
                bmp.Encode(f, SKEncodedImageFormat.Png, 100);
            Environment.SetEnvironmentVariable("ATEG_CAMERA", arquivo);
        }

        /// <summary>O servidor ganha uma propriedade sem visitas e <paramref name="visitasHoje"/> visitas agendadas para hoje.</summary>
        static Cenario CenarioComDados(int visitasHoje)
        {
            var c = new Cenario();
            // The server is stopped while its file is edited and started again before logging in.
            c.DesligarServidor();
            string arquivo = Path.Combine(c.Pasta, "servidor.json");
            var raiz = JsonNode.Parse(File.ReadAllText(arquivo));
            var tecnico = raiz["DADOS"]["tecnico"];
            // The first stored property is deep-cloned as a template, so the copy keeps every
            // field and only its ROWID and name change.
            var prop = tecnico["PROPRIEDADE"].AsObject().First().Value.DeepClone();
            prop["ROWID"] = PropriedadeLivre;
            prop["NM_IMOVEL"] = "Chacara Tres Irmaos";
            tecnico["PROPRIEDADE"][PropriedadeLivre] = prop;
            for (int i = 1; i <= visitasHoje; i++)
            {
                // Each visit is cloned from the first stored one and gets a ROWID ending in i, a
                // time of 7 + i hours today (08:00, 09:00, 10:00 for three visits), no check-in or
                // check-out, and order i.
                var v = tecnico["VISITA"].AsObject().First().Value.DeepClone();
                string id = $"0a6d2f8b-3c5e-4a17-9d42-7e1b4c9f2b0{i}";
                v["ROWID"] = id;
                v["DAT_VISITA"] = Hoje.AddHours(7 + i).ToString("s");
                v["DAT_CHECKIN"] = v["DAT_CHECKOUT"] = null;
                v["NU_ORDEM_VISITA"] = i;
                tecnico["VISITA"][id] = v;
            }
            File.WriteAllText(arquivo, raiz.ToJsonString());
            c.LigarServidor();
            c.EntrarTecnicoSincronizado();
            // The position is set before the list opens, so it is in place before any check-in.
            Environment.SetEnvironmentVariable("ATEG_GPS", "-16.68,-49.25");
            AbrirVisitaZero(c);
            return c;
        }

        static void AbrirVisitaZero(Cenario c)
        {
            c.Executar("tap btnShowMenu");
            c.Executar("pick MenuItemsListView 2");
            c.Esperar("frmPrimeiraVisitaLista");
        }

        /// <summary>Nova Visita Zero com check-in feito; fica na tela dela.</summary>
        static void NovaComCheckin(Cenario c)
        {
            c.Executar("tap btnNovo");
            // The closing parenthesis keeps this from matching the list screen's
            // frmPrimeiraVisitaLista.
            c.Esperar("frmPrimeiraVisita)");
            Fazer(c, "tap pnlCheckin", "[toast] Check-in realizado com Sucesso!");
        }

        static void RegistrarProdutor(Cenario c, string forma)
        {
            // The producer panel offers a choice, and forma is the button text used to answer it.
            c.Executar("tap pnlRegistroProdutor");
            c.Esperar("Escolha a forma de inserção:");
            c.Executar("answer " + forma);
        }

        [Fact]
        public void Visita_zero_do_checkin_ao_checkout_com_QR_Code_foto_e_edicao()
        {
            using var c = new Cenario();
            c.EntrarTecnicoSincronizado();
            Environment.SetEnvironmentVariable("ATEG_GPS", "-16.68,-49.25");
            AbrirVisitaZero(c);
            c.Esperar("Nenhum registro encontrado!");

            NovaComCheckin(c);
            Qr(c, 1);
            RegistrarProdutor(c, "LER QR-CODE");
            // Reading the QR registers the visit at once, and the property name from the code
            // shows on screen.
            c.EsperarLog("[toast] Visita Cadastrada com Sucesso!");
            c.Esperar("Sitio 1");

            c.Executar("tap pnlGaleria");
            c.Esperar("frmGaleriaLista");
            c.Executar("tap btnNovo");
            c.Esperar("frmImageCropper");
            Fazer(c, "tap btnSalvar", "[toast] Foto salva com Sucesso!");
            c.Executar("tap btnVoltar");
            // The check-out icon's file name is the cue that the visit screen is back.
            c.Esperar("ic_sign_out_128.png");
            c.Executar("tap pnlCheckout");
            c.Esperar("Deseja finalizar a VISITA?");
            Fazer(c, "answer SIM", "[toast] Check-out realizado com Sucesso!");

            c.Executar("tap btnEditar");
            c.Esperar("Editando Visita Zero");
            c.Executar("pick cboOrdemDaVisita 2");
            Fazer(c, "tap btnSalvar", "[toast] Atualizado com Sucesso!");

            c.Executar("tap btnVoltar");
            var tela = c.Esperar("1 visitas encontradas!");
            // Each list line shows producer, visit date, property and a reference month set to the
            // previous month.
            Assert.Contains($"Produtor 1 | Dat. Visita {Hoje:dd/MM/yyyy} | Sitio 1 | Ref. {Hoje.AddMonths(-1):MM/yyyy}", tela);
        }

        [Fact]
        public void Quatro_visitas_no_dia_barram_o_registro_do_produtor_e_uma_nova_visita_zero()
        {
            // Two Visita Zero records are started on top of the three seeded visits, and only the
            // second gets a producer, by picking from the list.
            using var c = CenarioComDados(visitasHoje: 3);
            NovaComCheckin(c);
            c.Executar("tap btnVoltar");
            NovaComCheckin(c);
            RegistrarProdutor(c, "SELECIONAR PROPRIEDADE");
            c.Esperar("Chacara Tres Irmaos");
            // Index 0 is picked only after Chacara Tres Irmaos has appeared in the list.
            Fazer(c, "pick ListaPropriedades 0", "[toast] Visita Cadastrada com Sucesso!");

            // Sem foto não há check-out.
            c.Executar("tap pnlGaleria");
            c.Esperar("frmGaleriaLista");
            c.Executar("tap btnVoltar");
            c.Executar("tap pnlCheckout");
            c.Esperar("É necessário realizar ao menos um REGISTRO FOTOGRÁFICO");
            c.Executar("answer OK");

            c.Executar("tap btnVoltar");
            c.Esperar("2 visitas encontradas!");
            c.Executar("type txtPesquisa Tres");
            // Filtering by the property name leaves one visit, the registered one, which is not
            // marked INCOMPLETA.
            Assert.DoesNotContain("INCOMPLETA", c.Esperar("1 visitas encontradas!"));
            // A type command with no text clears the search.
            c.Executar("type txtPesquisa");
            c.Executar("pick ListaPrimeirasVisitas 0");
            c.Executar("tap pnlRegistroProdutor");
            // Opening the first listed entry, registering a producer is refused because the day's
            // limit is reached, and a new Visita Zero is refused after it.
            c.Esperar($"Limite de visitas para o dia {Hoje:dd/MM/yyyy} atingido!");
            c.Executar("answer OK");
            c.Executar("tap btnVoltar");
            c.Executar("tap btnNovo");
            c.Esperar("Limite de visitas do dia atingido!");
        }

        [Fact]
        public void Visita_zero_incompleta_recusa_QR_Code_alheio_fica_salva_e_so_sai_confirmando()
        {
            using var c = CenarioComDados(visitasHoje: 0);
            NovaComCheckin(c);
            // A second check-in tap on the same visit is refused with the already-done alert.
            c.Executar("tap pnlCheckin");
            c.Esperar("CHECK-IN já realizado em:");
            c.Executar("answer OK");

            // Technician 999 differs from the default 101 used by the codes that are accepted.
            Qr(c, 3, tecnico: 999);
            RegistrarProdutor(c, "LER QR-CODE");
            c.Esperar("Usuário do ATeG do Computador diferente do acessado pelo aplicativo do Celular.");
            c.Executar("answer OK");
            // This property code names a property that already has a visit, so registration is
            // refused.
            Qr(c, 4, codPropriedade: "8d3c7a1f-4e2b-4b95-9f06-3a7e1d5c8b51");
            RegistrarProdutor(c, "LER QR-CODE");
            c.Esperar("Propriedade já cadastrada e com visita vinculada.");
            c.Executar("answer OK");

            // After the app reopens the visit is still listed as incomplete, so it was saved
            // despite both refusals.
            c.Reabrir();
            AbrirVisitaZero(c);
            c.Esperar("VISITA ZERO - INCOMPLETA");
            c.Executar("pick ListaPrimeirasVisitas 0");
            c.Executar("tap btnDeletar");
            c.Esperar("Deseja realmente deletar essa Visita Zero Incompleta?");
            // NÃO keeps the record, so delete is tapped again and confirmed with SIM, which leaves
            // the list empty.
            c.Executar("answer NÃO");
            c.Executar("tap btnDeletar");
            c.Executar("answer SIM");
            c.Esperar("Nenhum registro encontrado!");
        }
    }
}
