/*
 * Tests the property list search and adding a property by scanning a QR code. LerQr renders text
 * as a QR PNG with ZXing and SkiaSharp, points the app's camera at it through ATEG_CAMERA, and
 * taps btnNovo. QrPropriedade builds the JSON payload and splices in the technician field, so a
 * test can leave it out or choose its code. Results are read from the count label, list rows,
 * toasts in the log and alerts.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using SkiaSharp;
using Xunit;

namespace SYSALIX.Garsarel.ATeG.Mobile.Tests
{
    /// <summary>JOBS 17–18: lista de propriedades com pesquisa e cadastro de propriedade pelo QR-Code.</summary>
    public class PropriedadeTests
    {
        static void AbrirPropriedades(Cenario c)
        {
            c.EntrarTecnicoSincronizado();
            c.Executar("tap btnShowMenu");
            c.Executar("pick MenuItemsListView 1");
            // The sample data gives the technician two properties.
            c.Esperar("2 propriedades encontradas!");
        }

        /// <summary>A câmera passa a ver um QR-Code com o texto; o leitor abre pelo btnNovo.</summary>
        static string LerQr(Cenario c, string texto)
        {
            // Produces raw pixels of a 400x400 QR code with a 2-module margin.
            var px = new ZXing.BarcodeWriterPixelData
            {
                Format = ZXing.BarcodeFormat.QR_CODE,
                Options = new ZXing.Common.EncodingOptions { Width = 400, Height = 400, Margin = 2 }
            }.Write(texto);
            // The pixel writer gives 4 bytes per pixel, so a Bgra8888 bitmap of the same size
            // takes the bytes in one straight copy.
            using var bmp = new SKBitmap(new SKImageInfo(px.Width, px.Height, SKColorType.Bgra8888));
            Marshal.Copy(px.Pixels, 0, bmp.GetPixels(), px.Pixels.Length);
            // A new file name on each call keeps a later scan from reusing an earlier image.
            var arquivo = Path.Combine(c.Pasta, Guid.NewGuid() + ".png");
            File.WriteAllBytes(arquivo, bmp.Encode(SKEncodedImageFormat.Png, 100).ToArray());
            Environment.SetEnvironmentVariable("ATEG_CAMERA", arquivo);
            c.Executar("tap btnNovo");
            // Waits until the reader page is gone, whether the scan was accepted or refused.
            Assert.True(c.Telefone.Esperar(t => !t.Contains("LER PROPRIEDADE")), c.Tela);
            return c.Tela;
        }

        /// <summary>
        /// final is appended to fixed ids and names: "1" gives ids ending in 51 and 61 and the name
        /// Chácara 1. tecnico is inserted as typed, so it must be empty or a whole field ending in
        /// a comma.
        /// </summary>
        static string QrPropriedade(string final, string tecnico) =>
            $"{{\"COD_PROPRIEDADE\":\"11111111-2222-3333-4444-55555555555{final}\",\"COD_PRODUTOR\":\"11111111-2222-3333-4444-66666666666{final}\"," +
            $"{tecnico}\"NM_IMOVEL\":\"Chácara {final}\",\"DSC_PRODUTOR\":\"Zé {final}\",\"FLG_SEXO\":\"M\"}}";

        [Fact]
        public void Lista_de_propriedades_pesquisa_e_abre_a_propriedade()
        {
            using var c = new Cenario();
            AbrirPropriedades(c);
            var tela = c.Executar("type txtPesquisa luzia");
            // The search matches text beyond the names shown, as "leite" also finds one property,
            // and a blank search brings both back.
            Assert.Contains("1 propriedades encontradas!", tela);
            Assert.Contains("[0] Sítio Santa Luzia", tela);
            Assert.Contains("1 propriedades encontradas!", c.Executar("type txtPesquisa leite"));
            Assert.Contains("Nenhum registro encontrado!", c.Executar("type txtPesquisa zzz"));
            Assert.Contains("2 propriedades encontradas!", c.Executar("type txtPesquisa"));

            tela = c.Executar("pick ListaPropriedades 1");
            Assert.Contains("(frmPropriedade)", tela);
            Assert.Contains("lblNomePropriedade: Label \"Sítio Santa Luzia\"", tela);
            Assert.Contains("lblNomeProprietario: Label \"Ana Souza Lima\"", tela);
        }

        [Fact]
        public void QR_Code_da_propriedade_adiciona_a_propriedade_uma_vez()
        {
            using var c = new Cenario();
            AbrirPropriedades(c);
            // Code 101 is accepted for the logged-in technician, while 102 in the next test is
            // refused.
            LerQr(c, QrPropriedade("1", "\"COD_TECNICO\":101,"));
            c.EsperarLog("[toast] Propriedade adicionada com Sucesso!");
            var tela = c.Esperar("3 propriedades encontradas!");
            Assert.Contains("[0] Chácara 1 | Nenhuma marcação do local da propriedade encontrada! | Zé 1", tela);

            // Sem COD_USUARIO no SISTEMA do usuário, o técnico do QR-Code é conferido pelo login guardado.
            c.Telefone.NaUI(() => new SYSALIX.Garsarel.ATeG.Mobile.Services.SistemaService().DeleteItem("COD_USUARIO"));
            // The same payload again must be refused as a duplicate and leave the count at three.
            LerQr(c, QrPropriedade("1", "\"COD_TECNICO\":101,"));
            c.EsperarLog("[toast] Propriedade já cadastrada!");
            Assert.Contains("3 propriedades encontradas!", c.Tela);
        }

        [Fact]
        public void QR_Code_incorreto_invalido_ou_de_outro_tecnico_e_recusado()
        {
            using var c = new Cenario();
            AbrirPropriedades(c);
            // Each pair is a payload and its expected alert. Plain text that is not JSON, a
            // payload with no COD_TECNICO, code 0 and another technician's code are each refused
            // in turn.
            foreach (var (qr, mensagem) in new[]
            {
                (new string('A', 96), "QR-Code Incorreto."),
                (QrPropriedade("1", ""), "QR-Code Inválido."),
                (QrPropriedade("1", "\"COD_TECNICO\":0,"), "Técnico não encontrado no QR-Code."),
                (QrPropriedade("1", "\"COD_TECNICO\":102,"), "Usuário do ATeG do Computador diferente do acessado pelo aplicativo do Celular."),
            })
            {
                Assert.Contains(mensagem, LerQr(c, qr));
                // The alert must be dismissed before the next scan.
                c.Executar("answer OK");
            }
            Assert.Contains("2 propriedades encontradas!", c.Tela);
            // None of the refused scans added a property.
            Assert.DoesNotContain("Propriedade adicionada", c.Telefone.Log);
        }
    }
}
