using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using Syncfusion.SfCalendar.XForms;
using SYSALIX.Garsarel.ATeG.Mobile.Models;
using Xunit;

namespace SYSALIX.Garsarel.ATeG.Mobile.Tests
{
    /// <summary>JOBS 7–9: calendário de visitas, visitas do dia, agendar e editar uma visita.</summary>
    public class AgendaTests
    {
        /// <summary>Um dia sem visitas de exemplo cujo mês anterior o Sítio Santa Luzia ainda não usou como referência.</summary>
        internal static readonly DateTime Dia = DateTime.Today.AddMonths(2);

        /// <summary>Agenda uma visita num dia vazio, tocando o dia no calendário, para o Sítio Santa Luzia.</summary>
        internal static void NovaVisita(Cenario c, DateTime dia)
        {
            c.Executar($"date calendar {dia:yyyy-MM-dd}");
            c.Executar("tap btnPropriedades");
            c.Executar("pick ListaPropriedades 1");
            Assert.Contains($"btnReferencias: Button \"{dia.AddMonths(-1):MM/yyyy}\"", c.Tela);
            c.Executar("tap btnSalvar");
            c.Esperar("(frmAgendaLista)");
        }

        /// <summary>As visitas de exemplo (onde estão na cópia do servidor) e a cor da sua situação no calendário:
        /// check-out feito, só check-in, sem check-in.</summary>
        static readonly (DateTime dia, string cor)[] VisitasDeExemplo =
        {
            (Cenario.Dia(new DateTime(2026, 12, 3, 8, 0, 0)), "#FF007B6F"), (Cenario.Dia(new DateTime(2026, 12, 10, 9, 0, 0)), "#FFFFA500"),
            (Cenario.Dia(new DateTime(2026, 12, 18, 8, 0, 0)), "#FFB4B4B4"), (Cenario.Dia(new DateTime(2026, 12, 18, 14, 0, 0)), "#FFB4B4B4"),
            (Cenario.Dia(new DateTime(2027, 1, 12, 9, 0, 0)), "#FFB4B4B4"),
        };

        static readonly string[] NomesDosMeses = { "JANEIRO", "FEVEREIRO", "MARÇO", "ABRIL", "MAIO", "JUNHO",
            "JULHO", "AGOSTO", "SETEMBRO", "OUTUBRO", "NOVEMBRO", "DEZEMBRO" };

        /// <summary>As marcas que o mês deve ter: as visitas de exemplo e as <paramref name="outras"/> que caem nas
        /// seis semanas que o calendário mostra (a partir do domingo antes do dia 1º).</summary>
        static string MarcasEsperadas(DateTime mes, params (DateTime dia, string cor)[] outras)
        {
            var inicio = new DateTime(mes.Year, mes.Month, 1);
            inicio = inicio.AddDays(-(int)inicio.DayOfWeek);
            return string.Join(" ", VisitasDeExemplo.Concat(outras).Where(v => v.dia >= inicio && v.dia < inicio.AddDays(42))
                .OrderBy(v => v.dia).Select(v => $"{v.dia:dd/MM}={v.cor}"));
        }

        static string Marcas(Cenario c) => c.Telefone.NaUI(() => string.Join(" ",
            c.Telefone.Achar<SfCalendar>("calendar").DataSource.OrderBy(e => e.StartTime).Select(e => $"{e.StartTime:dd/MM}={e.Color.ToHex()}")));

        /// <summary>O mês que a agenda mostra em lblCalendarioAno.</summary>
        static DateTime MesNaTela(Cenario c) =>
            DateTime.ParseExact(c.Telefone.Achar<Xamarin.Forms.Label>("lblCalendarioAno").Text, "MMMM yyyy", CultureInfo.CurrentCulture);

        static void IrParaMes(Cenario c, DateTime mes)
        {
            var atual = MesNaTela(c);
            for (int n = (mes.Year - atual.Year) * 12 + mes.Month - atual.Month; n != 0; n -= Math.Sign(n))
                c.Executar(n > 0 ? "tap btnRight" : "tap btnLeft");
        }

        static void Alerta(Cenario c, string mensagem)
        {
            c.Executar("tap btnSalvar");
            c.Esperar(mensagem);
            c.Executar("answer OK");
        }

        /// <summary>Visitas a mais no servidor (cópias de uma visita de exemplo noutro dia e ordem), antes do login.</summary>
        static void Semear(Cenario c, params (DateTime dia, int ordem, bool visitaZero)[] visitas)
        {
            c.DesligarServidor();
            string arquivo = Path.Combine(c.Pasta, "servidor.json");
            var raiz = JsonNode.Parse(File.ReadAllText(arquivo));
            var tabela = raiz["DADOS"]["tecnico"]["VISITA"].AsObject();
            foreach (var (dia, ordem, visitaZero) in visitas)
            {
                var v = tabela["0a6d2f8b-3c5e-4a17-9d42-7e1b4c9f2a83"].DeepClone();
                string id = Guid.NewGuid().ToString();
                v["ROWID"] = id;
                v["DAT_VISITA"] = dia.ToString("yyyy-MM-dd'T'08:00:00");
                v["NU_ORDEM_VISITA"] = ordem;
                v["FLG_PRIMEIRA_VISITA"] = visitaZero;
                tabela[id] = v;
            }
            File.WriteAllText(arquivo, raiz.ToJsonString());
            c.LigarServidor();
        }

        [Fact]
        public void Calendario_marca_as_visitas_do_mes_e_abre_o_dia_tocado()
        {
            using var c = new Cenario();
            c.EntrarTecnicoSincronizado();

            // Do mês da primeira visita de exemplo ao da última: cada mês marca as suas, na cor da situação
            // (com o exemplo em 13/12/2026: "03/12=#FF007B6F 10/12=#FFFFA500 18/12=#FFB4B4B4 18/12=#FFB4B4B4", depois "12/01=#FFB4B4B4").
            var mes = new DateTime(VisitasDeExemplo[0].dia.Year, VisitasDeExemplo[0].dia.Month, 1);
            IrParaMes(c, mes);
            Assert.Equal(MarcasEsperadas(mes), Marcas(c));
            while ((mes = mes.AddMonths(1)) <= VisitasDeExemplo[^1].dia)
            {
                c.Executar("tap btnRight");
                Assert.Equal(MarcasEsperadas(mes), Marcas(c));
            }

            // Dia vazio: o formulário de nova visita; salvar volta à agenda com a marca e o item pendente.
            NovaVisita(c, Dia);
            c.EsperarLog("[toast] Nenhuma visita encontrada!");
            c.EsperarLog("[toast] Adicionado com Sucesso!");
            Assert.Contains("bgItensSinc: SfBadgeView \"1\"", c.Tela);
            IrParaMes(c, Dia);
            Assert.Equal(MarcasEsperadas(Dia, (Dia, "#FFB4B4B4")), Marcas(c));

            c.Executar("tap lnkData");
            Assert.Equal(Customs.Utils.DateTimeNow().Month, MesNaTela(c).Month);
            // Dia com visita: a lista do dia.
            Assert.Contains("Sítio Santa Luzia", c.Executar($"date calendar {Dia:yyyy-MM-dd}"));
            Assert.Contains("(frmListaVista)", c.Tela);
        }

        [Fact]
        public void Visitas_do_dia_reordenam_por_arraste_e_mudam_de_dia()
        {
            using var c = new Cenario();
            c.EntrarTecnicoSincronizado();

            var tela = c.Executar("date calendar " + Cenario.Dia("2026-12-18"));
            Assert.Contains("[0] Ana Souza Lima | 1 ª Visita | Sítio Santa Luzia", tela);
            Assert.Contains("[1] Antônio Pereira da Costa | 2 ª Visita | Fazenda Boa Vista", tela);

            tela = c.Executar("drag ListaVisitas 0 1");
            c.EsperarLog("[toast] Atualizado com Sucesso!");
            Assert.Contains("[0] Antônio Pereira da Costa | 1 ª Visita", tela);
            Assert.Contains("[1] Ana Souza Lima | 2 ª Visita", tela);

            tela = c.Executar("tap btnRight");
            var seguinte = Cenario.Dia(new DateTime(2026, 12, 19));
            Assert.Contains($"{seguinte:dd} - {NomesDosMeses[seguinte.Month - 1]} - {seguinte:yyyy}", tela);
            Assert.DoesNotContain("ListaVisitas", tela);
            Assert.Contains("imgNovo", tela);
            tela = c.Executar("tap btnLeft");
            Assert.Contains("[0] Antônio Pereira da Costa | 1 ª Visita", tela);

            tela = c.Executar("pick ListaVisitas 0");
            Assert.Contains("(frmVisita)", tela);
            Assert.Contains("lblNomePropriedade: Label \"Fazenda Boa Vista\"", tela);
            Assert.Contains("(frmListaVista)", c.Executar("tap btnVoltar"));
            Assert.Contains("(frmAgendaLista)", c.Executar("tap btnClose"));
        }

        [Fact]
        public void Agendar_pede_propriedade_e_referencia_oferece_ordens_livres_e_editar_muda_a_ordem()
        {
            using var c = new Cenario();
            c.EntrarTecnicoSincronizado();

            var tela = c.Executar($"date calendar {Dia:yyyy-MM-dd}");
            Assert.Contains("cboOrdemDaVisita: Picker \"1ª Visita\" of 4", tela);
            Alerta(c, "Informe a Propriedade!");
            c.Executar("tap btnPropriedades");
            c.Executar("pick ListaPropriedades 1");
            c.Executar("tap btnSalvar");
            c.EsperarLog("[toast] Adicionado com Sucesso!");

            // Segunda visita no mesmo dia: só as ordens livres; o mês anterior já é referência da primeira.
            c.Executar($"date calendar {Dia:yyyy-MM-dd}");
            tela = c.Executar("tap btnNovo");
            Assert.Contains("cboOrdemDaVisita: Picker \"2ª Visita\" of 3", tela);
            c.Executar("tap btnPropriedades");
            tela = c.Executar("pick ListaPropriedades 1");
            Assert.Contains("(frmListaReferencias)", tela);
            Assert.Contains($"{Dia.AddMonths(-1):MM/yyyy} | Visita: {Dia:dd/MM/yyyy}", tela);
            c.Executar("back");
            Alerta(c, "Informe a Referência!");
            c.Executar("tap btnReferencias");
            c.Executar("pick ListaPropriedades 0");
            c.Executar("tap btnSalvar");
            c.Esperar("(frmVisita)");

            // Editar a visita recém-criada (frmVisita.btnEditar): a sua ordem volta à lista e pode mudar.
            tela = c.Executar("tap btnEditar");
            Assert.Contains("lblTitle: Label \"Editando Visita\"", tela);
            Assert.Contains("cboOrdemDaVisita: Picker \"2ª Visita\" of 3", tela);
            // Noutro dia e de volta ao da visita: a sua ordem volta à lista, escolhida.
            c.Executar($"date cboData {Dia.AddDays(1):yyyy-MM-dd}");
            Assert.Contains("cboOrdemDaVisita: Picker \"2ª Visita\" of 3", c.Executar($"date cboData {Dia:yyyy-MM-dd}"));
            c.Executar("pick cboOrdemDaVisita 2");
            c.Executar("tap btnSalvar");
            c.EsperarLog("[toast] Atualizado com Sucesso!");
            tela = c.Executar("tap btnVoltar");
            Assert.Contains("[0] Ana Souza Lima | 1 ª Visita", tela);
            Assert.Contains("[1] Ana Souza Lima | 4 ª Visita", tela);

            // A visita nova leva o técnico logado (ROWID da base do usuário).
            var tecnicos = c.Telefone.NaUI(() => App.Database._conexao.Table<VISITA>().ToList()
                .Where(v => v.DAT_VISITA.Date == Dia).Select(v => v.COD_TECNICO).ToList());
            Assert.Equal(new Guid?[] { Guid.Parse("3f2b8c1e-5a47-4d2e-9b61-0c7d4e8a1f01"), Guid.Parse("3f2b8c1e-5a47-4d2e-9b61-0c7d4e8a1f01") }, tecnicos);
        }

        [Fact]
        public void Limite_de_quatro_visitas_por_dia_e_ordem_fora_das_quatro()
        {
            using var c = new Cenario();
            // Dia 1: quatro visitas com uma ordem repetida (a 4ª fica livre); dia 2: as quatro ordens tomadas;
            // dia 3: uma visita na ordem 5 e uma Visita Zero.
            Semear(c, (Dia, 1, false), (Dia, 2, false), (Dia, 2, false), (Dia, 3, false),
                (Dia.AddDays(1), 1, false), (Dia.AddDays(1), 2, false), (Dia.AddDays(1), 3, false), (Dia.AddDays(1), 4, false),
                (Dia.AddDays(2), 5, false), (Dia.AddDays(2), 1, true));
            c.EntrarTecnicoSincronizado();

            c.Executar($"date calendar {Dia:yyyy-MM-dd}");
            Assert.Contains("cboOrdemDaVisita: Picker \"4ª Visita\" of 1", c.Executar("tap btnNovo"));
            Alerta(c, "Limite de visitas atingido para esse dia!");
            c.Executar("tap btnClose");

            c.Executar("tap btnRight");
            var tela = c.Executar("tap btnNovo");
            Assert.Contains("lblAvisos: Label \"Limite de visitas atingido!\"", tela);
            Assert.DoesNotContain("btnSalvar", tela);
            Assert.Contains("btnPropriedades: Button \"SELECIONE\" (disabled)", tela);
            c.Executar("tap btnClose");

            tela = c.Executar("tap btnRight");
            Assert.Contains("[0] Ana Souza Lima | (VISITA ZERO) | 1 ª Visita", tela);
            Assert.Contains("(frmPrimeiraVisita)", c.Executar("pick ListaVisitas 0"));
            // Editando a Visita Zero: do dia cheio de volta ao seu dia, a sua ordem é oferecida e escolhida.
            c.Executar("tap btnEditar");
            Assert.Contains("Limite de visitas atingido!", c.Executar($"date cboData {Dia.AddDays(1):yyyy-MM-dd}"));
            tela = c.Executar($"date cboData {Dia.AddDays(2):yyyy-MM-dd}");
            Assert.Contains("cboOrdemDaVisita: Picker \"1ª Visita\" of 4", tela);
            Assert.Contains("btnSalvar", tela);
            c.Executar("tap btnClose");
            c.Executar("back");
            c.Executar("pick ListaVisitas 1");
            Assert.Contains("cboOrdemDaVisita: Picker (none) of 4", c.Executar("tap btnEditar"));
            Alerta(c, "Nenhuma ordem de visita selecionada!");
            Assert.DoesNotContain("[crash]", c.Telefone.Log);
        }
    }
}
