/*
 * Covers the news list and detail pages, for a logged-in technician and for a visitor, with
 * Cenario's sample server as the news source. The second test edits servidor.json between listing
 * and tapping, so the server no longer has an item that is still on screen. It then stops the
 * server to show the empty list with its offline panel.
 */
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using Xamarin.Forms;
using Xunit;

namespace SYSALIX.Garsarel.ATeG.Mobile.Tests
{
    /// <summary>JOBS 21: notícias (frmNoticiaLista, frmNoticiaCad), do técnico e do visitante.</summary>
    public class NoticiaTests
    {
        [Fact]
        public void Tecnico_abre_as_noticias_pelo_menu_e_le_uma()
        {
            using var c = new Cenario();
            c.Entrar("tecnico", "1234");
            c.Esperar("pnlSincronizacao");
            c.Executar("tap btnShowMenu");
            // Index 3 is NOTÍCIAS in the technician's menu.
            c.Executar("pick MenuItemsListView 3");
            c.Esperar("MyListView: ListView 2 items");
            Assert.Contains("[1] Dia de campo sobre horticultura", c.Tela);

            c.Executar("pick MyListView 1");
            var tela = c.Esperar("(frmNoticiaCad)");
            Assert.Contains("lblDscTitulo: Label \"Dia de campo sobre horticultura\"", tela);
            Assert.Contains("irrigação por gotejamento", tela);

            c.Executar("tap btnClose");
            c.Esperar("(frmNoticiaLista)");
        }

        [Fact]
        public void Visitante_ve_o_erro_da_noticia_que_sumiu_e_o_painel_sem_servidor()
        {
            using var c = new Cenario();
            // btnHome enters as a visitor without logging in.
            c.Executar("tap btnHome");
            c.Esperar("MyListView: ListView 2 items");
            Assert.DoesNotContain("pnlSemConexao", c.Tela);

            // A notícia 2 sai do servidor depois de listada: o toque mostra a recusa do servidor.
            c.DesligarServidor();
            string dados = Path.Combine(c.Pasta, "servidor.json");
            var raiz = JsonNode.Parse(File.ReadAllText(dados));
            var noticias = raiz["NOTICIAS"].AsArray();
            // Single throws unless exactly one item has COD_NOTICIA 2.
            noticias.Remove(noticias.Single(n => (int)n["COD_NOTICIA"] == 2));
            File.WriteAllText(dados, raiz.ToJsonString());
            c.LigarServidor();
            // The list on screen still holds the item removed above, so the tap asks the server
            // for something it no longer has.
            c.Executar("pick MyListView 1");
            c.Esperar("-- alert: Error...");
            Assert.Contains("Notícia não encontrada.", c.Tela);
            c.Executar("answer OK");

            // Sem servidor, a lista aberta de novo fica vazia e mostra o painel com o aviso.
            c.DesligarServidor();
            c.Executar("tap btnShowMenu");
            // Index 0 is NOTÍCIAS in the visitor menu, and choosing it loads the list again.
            c.Executar("pick MenuItemsListView 0");
            c.Esperar("pnlSemConexao");
            Assert.Contains("MyListView: ListView 0 items", c.Tela);
            // Reads the panel's first child on the UI thread; the cast fails if that child is not
            // a Label.
            string aviso = c.Telefone.NaUI(() => ((Label)c.Telefone.Achar<Grid>("pnlSemConexao").Children[0]).Text);
            Assert.Equal("Não foi possível carregar as notícias.\nVerifique sua conexão.", aviso);
        }
    }
}
