/*
 * Exercises synchronization end to end through the Cenario driver: the first sync from the red
 * panel, pending changes going up and coming back stamped, and a server refusal, plus a plain unit
 * test of the progress dictionary. The UI tests drive the phone with text commands, read its local
 * database through c.Telefone.NaUI, and check the server's state by parsing servidor.json in the
 * scenario folder. The sync badge serves as the pending indicator: an empty string means nothing
 * left to send, and "1" means one pending record.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using SYSALIX.Garsarel.ATeG.Mobile.Api.AtegWeb;
using SYSALIX.Garsarel.ATeG.Mobile.Api.Comum.Sincronizar.Model;
using SYSALIX.Garsarel.ATeG.Mobile.Models;
using System.Collections.Generic;
using Xunit;

namespace SYSALIX.Garsarel.ATeG.Mobile.Tests
{
    /// <summary>JOB 20: a sincronização (inicial pelo painel vermelho, o envio das mudanças, a recusa do servidor).</summary>
    public class SincronizacaoTests
    {
        /// <summary>
        /// Prefix of the sync badge as it appears in a screen dump; tests append the quoted count,
        /// so Badge + "\"\"" is an empty badge and Badge + "\"1\"" is one pending item.
        /// </summary>
        const string Badge = "bgItensSinc: SfBadgeView ";

        /// <summary>
        /// Runs the whole confirmation sequence: tap, wait for the warning dialog, accept, wait for
        /// the result message, then dismiss it. resultado defaults to the success text, so a caller
        /// expecting another message must pass it.
        /// </summary>
        static void Sincronizar(Cenario c, string resultado = "Sincronização realizada com sucesso!")
        {
            c.Executar("tap btnSinc");
            c.Esperar("Irá ser realizado o processo de sincronização");
            c.Executar("answer OK");
            c.Esperar(resultado);
            c.Executar("answer OK");
        }

        /// <summary>
        /// Parses the server's persisted state from servidor.json and indexes DADOS.tecnico.VISITA
        /// by the visit's ROWID string; the JsonNode indexer gives null for a missing key, which
        /// the refusal test uses to show nothing was stored.
        /// </summary>
        static JsonNode VisitaNoServidor(Cenario c, Guid rowid) =>
            JsonNode.Parse(File.ReadAllText(Path.Combine(c.Pasta, "servidor.json")))["DADOS"]["tecnico"]["VISITA"][rowid.ToString()];

        [Fact]
        public void Sincronizacao_inicial_pelo_painel_traz_os_dados_do_servidor()
        {
            using var c = new Cenario();
            c.Entrar("tecnico", "1234");
            // A fresh login with no local data lands on the initial-sync panel rather than on the
            // agenda.
            c.Esperar("Necessário realizar a Sincronização Inicial");

            // Cancelar não sincroniza; o painel continua.
            c.Executar("tap lblSincronizacao");
            c.Esperar("Irá ser realizado o processo de sincronização");
            Assert.Contains("pnlSincronizacao", c.Executar("answer CANCELAR"));

            // The second attempt accepts the dialog, so this time the sync actually runs.
            c.Executar("tap lblSincronizacao");
            c.Executar("answer OK");
            c.Esperar("Sincronização realizada com sucesso!");
            var tela = c.Executar("answer OK");
            // Once the result is dismissed the panel is gone, and the badge is empty because
            // everything just came from the server and nothing is pending.
            Assert.DoesNotContain("pnlSincronizacao", tela);
            Assert.Contains(Badge + "\"\"", tela);

            // All four reads happen in one NaUI call; recommendations and photos are turned into
            // lists so their fields can still be checked after the call returns.
            var (propriedades, visitas, recomendacoes, fotos) = c.Telefone.NaUI(() => (App.Database._conexao.Table<PROPRIEDADE>().Count(),
                App.Database._conexao.Table<VISITA>().Count(), App.Database._conexao.Table<REL_VISITA_RECOMENDACAO>().ToList(),
                App.Database._conexao.Table<ARQUIVO_VISITA>().ToList()));
            // The expected counts are those of the data the scenario's server starts with: 2
            // properties, 5 visits, 3 recommendations and 1 photo.
            Assert.Equal((2, 5, 3, 1), (propriedades, visitas, recomendacoes.Count, fotos.Count));
            Assert.All(recomendacoes, r => Assert.False(string.IsNullOrEmpty(r.DSC_RECOMENDACAO)));
            // The photo row comes down without image content in BASE64.
            Assert.Null(fotos[0].BASE64);

            // After the app is reopened the agenda shows directly, so the finished initial sync
            // holds across restarts.
            c.Reabrir();
            Assert.DoesNotContain("pnlSincronizacao", c.Esperar("(frmAgendaLista)"));
        }

        [Fact]
        public void Mudancas_sobem_na_proxima_sincronizacao_e_voltam_marcadas()
        {
            using var c = new Cenario();
            c.EntrarTecnicoSincronizado();

            // Uma visita nova (nunca sincronizada) sobe com o técnico e volta com a data do servidor.
            AgendaTests.NovaVisita(c, AgendaTests.Dia);
            // Creating the visit raises the badge to one pending item.
            Assert.Contains(Badge + "\"1\"", c.Tela);
            Sincronizar(c);
            Assert.Contains(Badge + "\"\"", c.Tela);
            // The new visit is found by its date; Single throws if any other visit shares
            // AgendaTests.Dia.
            var visita = c.Telefone.NaUI(() => App.Database._conexao.Table<VISITA>().ToList().Single(v => v.DAT_VISITA.Date == AgendaTests.Dia));
            // The returned row carries a sync date, which marks it as having come back from the
            // server.
            Assert.NotNull(visita.DAT_SINCRONIZACAO);
            var noServidor = VisitaNoServidor(c, visita.ROWID);
            // The server stored the logged-in technician's code with the visit, so the technician
            // is attached on upload.
            Assert.Equal("3f2b8c1e-5a47-4d2e-9b61-0c7d4e8a1f01", (string)noServidor["COD_TECNICO"]);
            Assert.Equal(1, (int)noServidor["NU_ORDEM_VISITA"]);

            // Alterada depois de sincronizada: fica pendente e sobe de novo.
            c.Executar($"date calendar {AgendaTests.Dia:yyyy-MM-dd}");
            c.Executar("pick ListaVisitas 0");
            c.Executar("tap btnEditar");
            c.Executar("pick cboOrdemDaVisita 2");
            c.Executar("tap btnSalvar");
            c.Executar("tap btnVoltar");
            // Closing the screen shows the badge back at 1, because editing an already
            // synchronized visit makes it pending again.
            Assert.Contains(Badge + "\"1\"", c.Executar("tap btnClose"));
            Sincronizar(c);
            Assert.Contains(Badge + "\"\"", c.Tela);
            Assert.Equal(3, (int)VisitaNoServidor(c, visita.ROWID)["NU_ORDEM_VISITA"]);
        }

        [Fact]
        public void Recusa_do_servidor_mostra_a_mensagem_e_mantem_o_pendente()
        {
            using var c = new Cenario();
            c.EntrarTecnicoSincronizado();
            AgendaTests.NovaVisita(c, AgendaTests.Dia);

            // O servidor deixa de aceitar o token guardado no telefone.
            c.DesligarServidor();
            string arquivo = Path.Combine(c.Pasta, "servidor.json");
            // While the server is stopped, the token string is replaced wherever it appears in its
            // file, so the token the phone already holds no longer matches; the server is then
            // restarted.
            File.WriteAllText(arquivo, File.ReadAllText(arquivo).Replace("a1f3c5e7b9d24f6a8c0e2b4d6f8a0c2e", "outro-token"));
            c.LigarServidor();

            c.Executar("tap btnSinc");
            c.Executar("answer OK");
            // The refusal text appears inside an alert titled Ooops! instead of the success
            // message.
            var tela = c.Esperar("Token inválido.");
            Assert.Contains("-- alert: Ooops!", tela);
            // After the alert is dismissed the badge is still 1, so the failed sync kept the visit
            // pending.
            Assert.Contains(Badge + "\"1\"", c.Executar("answer OK"));
            // The visit still lacking DAT_SINCRONIZACAO is absent from the server file, so nothing
            // was partly uploaded.
            Assert.Null(VisitaNoServidor(c, c.Telefone.NaUI(() => App.Database._conexao.Table<VISITA>().ToList().Single(v => v.DAT_SINCRONIZACAO == null).ROWID)));
        }

        [Fact]
        public void Andamento_conta_cada_colecao_e_combina_envio_e_recebimento()
        {
            // Two visits and one property go out and four visits come in, each side under its own
            // batch id.
            var envio = new ResultSincronizacao { VISITA = new List<VISITA> { new VISITA(), new VISITA() }, PROPRIEDADE = new List<PROPRIEDADE> { new PROPRIEDADE() } };
            var info = new InfoSincronizacaoDictionary().SetExportacao(envio, "lote-1");
            info.SetImportacao(new ResultSincronizacao { VISITA = new List<VISITA> { new VISITA(), new VISITA(), new VISITA(), new VISITA() } }, "lote-2");

            // Coleções nulas contam zero; Users e UltimaSincronizacao ficam de fora; a chave guarda o primeiro lote.
            Assert.Equal(0, info["ARQUIVO_VISITA"].Exportados.Quantidade);
            Assert.False(info.ContainsKey("Users"));
            Assert.Equal("lote-1", info["VISITA"].ROWID);
            // The total sums both directions: 2 exported visits + 1 exported property + 4 imported
            // visits = 7.
            Assert.Equal(2 + 1 + 4, info.Quantidade);

            // Processed counts are set per side, and the dictionary total adds them: 2 + 1 + 1 =
            // 4.
            info["VISITA"].Exportados.QuantidadeProcessada = 2;
            info["VISITA"].Importados.QuantidadeProcessada = 1;
            info["PROPRIEDADE"].Exportados.QuantidadeProcessada = 1;
            Assert.Equal(4, info.QuantidadeProcessada);
            Assert.Equal(62.5m, info["VISITA"].PorcentagemGeral);       // (2/2 + 1/4) / 2
            Assert.Equal(100m, info["PROPRIEDADE"].PorcentagemGeral);   // só o envio
            // Reading VISITA_ZERO works although neither batch filled it, and with nothing on
            // either side its percentage is 0.
            Assert.Equal(0m, info["VISITA_ZERO"].PorcentagemGeral);     // nada dos dois lados
        }
    }
}
