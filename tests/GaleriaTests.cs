/*
 * Drives the visit photo gallery from start to finish. Each test builds a fresh Cenario, logs the
 * technician in with a full sync, and opens the gallery of the first visit on a chosen calendar
 * day. Assertions check two things: the rendered screen and log text, and the ARQUIVO_VISITA rows
 * read straight from the app's local database. Server data is changed by stopping the server,
 * editing its servidor.json and starting it again, because the file is handed to the server when
 * it starts. Camera and GPS input come from environment variables set before the tap that uses
 * them.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using SkiaSharp;
using SYSALIX.Garsarel.ATeG.Mobile.Models;
using Xunit;

namespace SYSALIX.Garsarel.ATeG.Mobile.Tests
{
    /// <summary>JOBS 12–13: fotos da visita (câmera → carimbo → editor) e ver, renomear, deletar e baixar uma foto.</summary>
    public class GaleriaTests
    {
        // A visita de 10/12/2026 do exemplo (Fazenda Boa Vista) tem check-in e uma foto que só o servidor tem.
        const string FotoServidor = "b3f8d1c6-2a9e-4b54-8c17-4e6a0d2f9c01";

        /// <summary>
        /// The day must already be shifted by Cenario.Dia, because the date command takes it as
        /// typed and the server's sample dates have been moved forward to the current date.
        /// </summary>
        static void AbrirGaleria(Cenario c, string dia)
        {
            c.EntrarTecnicoSincronizado();
            c.Executar("date calendar " + dia);
            c.Executar("pick ListaVisitas 0");
            c.Executar("tap btnGaleria");
        }

        /// <summary>
        /// The query runs on the UI thread through Telefone.NaUI. ToArray makes the result a
        /// snapshot taken at call time, so rows changed later by the app need another call.
        /// </summary>
        static ARQUIVO_VISITA[] Fotos(Cenario c) =>
            c.Telefone.NaUI(() => App.Database._conexao.Table<ARQUIVO_VISITA>().ToArray());

        /// <summary>Muda o servidor parado e o liga de novo (ele lê o arquivo ao ligar).</summary>
        static void MudarServidor(Cenario c, Action<JsonNode> mudanca)
        {
            // DesligarServidor also points the app at the address where nothing listens, and
            // LigarServidor switches it back once the edited file is in place.
            c.DesligarServidor();
            var arquivo = Path.Combine(c.Pasta, "servidor.json");
            var dados = JsonNode.Parse(File.ReadAllText(arquivo));
            // Only the node under DADOS.tecnico reaches the change, and edits to it are part of
            // the tree written back below; a missing key makes this line throw.
            mudanca(dados["DADOS"]["tecnico"]);
            File.WriteAllText(arquivo, dados.ToJsonString());
            c.LigarServidor();
        }

        [Fact]
        public void Fotos_da_visita_passam_pelo_editor_e_ficam_carimbadas_com_a_posicao()
        {
            using var c = new Cenario();
            var foto = Path.Combine(c.Pasta, "camera.png");
            // The camera file is a plain green 600x400 PNG, so any yellow pixel found later must
            // have been drawn by the app's stamp.
            using (var bmp = new SKBitmap(600, 400))
            {
                bmp.Erase(SKColors.Green);
                File.WriteAllBytes(foto, bmp.Encode(SKEncodedImageFormat.Png, 100).ToArray());
            }
            // The Cenario constructor clears these variables, so they are set here, after it and
            // before any tap on btnNovo.
            Environment.SetEnvironmentVariable("ATEG_CAMERA", foto);
            Environment.SetEnvironmentVariable("ATEG_GPS", "-16.68,-49.25");
            AbrirGaleria(c, Cenario.Dia("2026-12-10"));

            // Each round opens the editor, saves, and waits for the next generated name: n=1 waits
            // for IMAGEM-02 and n=2 for IMAGEM-03.
            foreach (var n in new[] { 1, 2 })
            {
                c.Executar("tap btnNovo");
                c.Esperar("EDITANDO IMAGEM");
                c.Executar("tap btnSalvar");
                c.Esperar("IMAGEM-0" + (n + 1));
            }
            // Splitting on the toast text gives k+1 pieces for k occurrences, so exactly two saves
            // must have logged it.
            Assert.Equal(2, c.Telefone.Log.Split("[toast] Foto salva com Sucesso!").Length - 1);
            // Three rows: the server photo plus the two new ones.
            Assert.Contains("ListaGaleria: SfListView 3 items", c.Tela);

            var novas = Fotos(c).Where(f => f.ROWID != Guid.Parse(FotoServidor)).ToArray();
            Assert.Equal(2, novas.Length);
            foreach (var f in novas)
            {
                Assert.Equal(-16.68, f.NUM_LATITUDE);
                Assert.Equal(-49.25, f.NUM_LONGITUDE);
                // The new photos have not been synced yet.
                Assert.Null(f.DAT_SINCRONIZACAO);
                // O carimbo amarelo: posição no alto, data embaixo; o meio continua verde.
                using var img = SKBitmap.Decode(Convert.FromBase64String(f.BASE64));
                Assert.Equal((600, 400), (img.Width, img.Height));
                // Scans rows y0 to y1-1 over the left half (x from 0 to 299) for a pixel with red
                // and green above 200 and blue below 100. For example, Amarelo(0, 25) checks the
                // top 25 rows.
                bool Amarelo(int y0, int y1) => Enumerable.Range(y0, y1 - y0).Any(y =>
                    Enumerable.Range(0, 300).Any(x => img.GetPixel(x, y) is var p && p.Red > 200 && p.Green > 200 && p.Blue < 100));
                Assert.True(Amarelo(0, 25));
                Assert.True(Amarelo(375, 400));
                // Rows 150 to 249 must show no yellow, so the stamp stays at the edges.
                Assert.False(Amarelo(150, 250));
            }
        }

        [Fact]
        public void Sem_checkin_nao_ha_galeria_e_com_relatorio_mensal_nao_ha_camera()
        {
            using var c = new Cenario();
            // The date is taken as UTC minus three hours, like the app's clock. At 01:00 UTC the
            // app's day is still the previous one, while the plain UTC date would be a day ahead.
            string hoje = DateTime.UtcNow.AddHours(-3).ToString("yyyy-MM-dd");
            // The visit is set to today at 14:00. It is not shifted by Cenario.Dia, because the
            // copy has already been made; the test expects this visit to have no check-in.
            MudarServidor(c, t => t["VISITA"]["0a6d2f8b-3c5e-4a17-9d42-7e1b4c9f2a84"]["DAT_VISITA"] = hoje + "T14:00:00");
            AbrirGaleria(c, hoje);
            c.Esperar("É necessário realizar o CHECK-IN");
            c.Executar("answer OK");
            // Answering OK leaves the app on the visit page instead of the gallery.
            Assert.Contains("(frmVisita)", c.Tela);

            c.Executar("back");
            c.Executar("back");
            c.Executar("date calendar " + Cenario.Dia("2026-12-03"));
            c.Executar("pick ListaVisitas 0");
            c.Executar("tap btnGaleria");
            // A visit tied to a finished monthly report still opens its gallery, but without
            // btnNovo, so no new photo can be taken.
            var tela = c.Esperar("VISITA JÁ VINCULADA AO RELATÓRIO MENSAL FINALIZADO");
            Assert.DoesNotContain("btnNovo", tela);
        }

        [Fact]
        public void Foto_do_servidor_e_baixada_renomeada_e_deletada()
        {
            using var c = new Cenario();
            AbrirGaleria(c, Cenario.Dia("2026-12-10"));
            // That visit's only photo has no image on the phone until it is downloaded.
            c.Executar("pick ListaGaleria 0");
            c.Executar("tap grdDownload");
            c.EsperarLog("[toast] Download realizado com sucesso!");
            Assert.Contains("imgGaleria", c.Tela);
            // Single confirms the download fills the existing row instead of adding another.
            var baixada = Fotos(c).Single();
            Assert.StartsWith("iVBORw0KGgo", baixada.BASE64);
            // O download não conta como mudança local: não volta ao servidor.
            Assert.Equal(Cenario.Dia(new DateTime(2026, 12, 10, 9, 20, 0)), baixada.DAT_ALTERACAO);

            // The text after the field name is whitespace only, which the save must reject.
            c.Executar("type txtNome  ");
            c.Executar("tap btnSalvar");
            c.Esperar("Informe um nome para a imagem!");
            c.Executar("answer OK");
            c.Executar("type txtNome Curral");
            c.Executar("tap btnSalvar");
            c.EsperarLog("[toast] Atualizado com Sucesso!");
            c.Esperar("[0] Curral");

            c.Executar("pick ListaGaleria 0");
            c.Executar("tap btnDeletar");
            c.Esperar("Deseja realmente deletar o item:");
            c.Executar("answer SIM");
            c.EsperarLog("[toast] Deletado com Sucesso!");
            // The gallery page must still be open while ListaGaleria has left the screen; the
            // screen text is the failure message.
            Assert.True(c.Telefone.Esperar(t => t.Contains("(frmGaleriaLista)") && !t.Contains("ListaGaleria")), c.Tela);
            // Já sincronizada: fica marcada como excluída para a exclusão subir.
            var excluida = Fotos(c).Single();
            // The row keeps the caption from the rename and gains DAT_EXCLUSAO instead of being
            // removed.
            Assert.Equal("Curral", excluida.DSC_LEGENDA);
            Assert.NotNull(excluida.DAT_EXCLUSAO);
        }

        [Fact]
        public void Download_sem_servidor_ou_sem_a_imagem_no_servidor_avisa_e_mantem_o_botao()
        {
            using var c = new Cenario();
            AbrirGaleria(c, Cenario.Dia("2026-12-10"));
            c.Executar("pick ListaGaleria 0");

            // The app's base address now points where nothing listens, so the download ends in the
            // connection alert.
            c.DesligarServidor();
            c.Executar("tap grdDownload");
            c.Esperar("Falha ao baixar os dados.");
            c.Executar("answer OK");

            // The server runs again but has no image for that photo, which gives a toast instead
            // of an alert.
            MudarServidor(c, t => t["ARQUIVO_VISITA"][FotoServidor]["BASE64"] = null);
            c.Executar("tap grdDownload");
            c.EsperarLog("[toast] Falha ao baixar o arquivo!");
            // The button stays and the row still has no image, so the download can be tried again.
            Assert.Contains("grdDownload", c.Tela);
            Assert.Null(Fotos(c).Single().BASE64);
        }
    }
}
