using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.Json.Nodes;
using Microsoft.AspNetCore.Builder;
using SYSALIX.Garsarel.ATeG.Mobile.Customs;
using SYSALIX.Garsarel.ATeG.Mobile.Host;
using SYSALIX.Garsarel.ATeG.Mobile.Server;
using Xamarin.Forms;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace SYSALIX.Garsarel.ATeG.Mobile.Tests
{
    /// <summary>
    /// Um telefone novo (pasta de dados própria) com o app aberto como o Android abre, e, quando pedido,
    /// o servidor substituto no 127.0.0.2:80 sobre uma cópia dos dados de exemplo, com as datas trazidas para hoje.
    /// </summary>
    public sealed class Cenario : IDisposable
    {
        /// <summary>ATEG_TESTE_IP troca o endereço de loopback do servidor (para rodar dois conjuntos de testes ao mesmo tempo).</summary>
        public static readonly string EnderecoServidor = "http://" + (Environment.GetEnvironmentVariable("ATEG_TESTE_IP") ?? "127.0.0.2");
        public const string EnderecoSemServidor = "http://127.0.0.3";

        /// <summary>As datas dos dados de exemplo foram escritas para este dia como hoje.</summary>
        static readonly DateTime HojeDoExemplo = new DateTime(2026, 12, 13);
        static readonly DateTime Hoje = Utils.DateTimeNow().Date; // o relógio do app (São Paulo)
        /// <summary>Quanto a cópia dos dados de exemplo anda: as datas em dias (cada visita fica no passado, hoje ou
        /// futuro como no exemplo), as referências em meses (cada uma fica, diante do mês atual, onde estava no exemplo).</summary>
        public static readonly int Dias = (Hoje - HojeDoExemplo).Days,
            Meses = (Hoje.Year - HojeDoExemplo.Year) * 12 + Hoje.Month - HojeDoExemplo.Month;

        /// <summary>Onde uma data dos dados de exemplo está na cópia do servidor.</summary>
        public static DateTime Dia(DateTime exemplo) => exemplo.AddDays(Dias);

        /// <summary>O mesmo para um dia "aaaa-mm-dd" (o formato do comando date).</summary>
        public static string Dia(string exemplo) =>
            Dia(DateTime.ParseExact(exemplo, "yyyy-MM-dd", CultureInfo.InvariantCulture)).ToString("yyyy-MM-dd");

        public string Pasta { get; }
        public Telefone Telefone { get; private set; }
        public string Documentos => Path.Combine(Pasta, "app", "Documents");
        WebApplication servidor;

        public Cenario(bool comServidor = true)
        {
            Pasta = Directory.CreateTempSubdirectory("ateg-teste-").FullName;
            foreach (var v in new[] { "ATEG_CAMERA", "ATEG_GPS", "ATEG_LATEST_VERSION" })
                Environment.SetEnvironmentVariable(v, null);
            if (comServidor)
                LigarServidor();
            else
                Environment.SetEnvironmentVariable("ATEG_BASE_ADDRESS", EnderecoSemServidor);
            Telefone = Telefone.Iniciar(Path.Combine(Pasta, "app"));
        }

        public void LigarServidor()
        {
            string dados = Path.Combine(Pasta, "servidor.json");
            if (!File.Exists(dados))
            {
                var exemplo = JsonNode.Parse(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "dados-exemplo.json")));
                Deslocar(exemplo);
                File.WriteAllText(dados, exemplo.ToJsonString());
            }
            servidor = ServidorAteg.Criar(dados, EnderecoServidor + ":80");
            servidor.StartAsync().GetAwaiter().GetResult();
            Environment.SetEnvironmentVariable("ATEG_BASE_ADDRESS", EnderecoServidor);
        }

        /// <summary>Anda as datas "aaaa-mm-ddThh:mm:ss" <see cref="Dias"/> dias e as referências (DAT_REFERENCIA,
        /// NUM_MES/NUM_ANO_REFERENCIA) <see cref="Meses"/> meses.</summary>
        static void Deslocar(JsonNode no)
        {
            if (no is JsonArray lista)
                foreach (var item in lista)
                    Deslocar(item);
            if (no is not JsonObject objeto)
                return;
            foreach (var (campo, valor) in objeto.ToList())
            {
                if (valor is JsonValue v && v.TryGetValue(out string texto)
                    && DateTime.TryParseExact(texto, "yyyy-MM-dd'T'HH:mm:ss", CultureInfo.InvariantCulture, DateTimeStyles.None, out var data))
                    objeto[campo] = (campo == "DAT_REFERENCIA" ? data.AddMonths(Meses) : data.AddDays(Dias))
                        .ToString("yyyy-MM-dd'T'HH:mm:ss", CultureInfo.InvariantCulture);
                else
                    Deslocar(valor);
            }
            if (objeto["NUM_ANO_REFERENCIA"] is JsonValue ano && objeto["NUM_MES_REFERENCIA"] is JsonValue mes)
            {
                var referencia = new DateTime((int)ano, (int)mes, 1).AddMonths(Meses);
                objeto["NUM_ANO_REFERENCIA"] = referencia.Year;
                objeto["NUM_MES_REFERENCIA"] = referencia.Month;
            }
        }

        public void DesligarServidor()
        {
            servidor?.StopAsync().GetAwaiter().GetResult();
            servidor?.DisposeAsync().AsTask().GetAwaiter().GetResult();
            servidor = null;
            Environment.SetEnvironmentVariable("ATEG_BASE_ADDRESS", EnderecoSemServidor);
        }

        public string Executar(string comando) => Telefone.Executar(comando);

        public string Tela => Telefone.Tela();

        /// <summary>Espera a tela conter o texto; falha o teste mostrando a tela se não aparecer.</summary>
        public string Esperar(string texto, int ms = 20000)
        {
            if (!Telefone.Esperar(t => t.Contains(texto), ms))
                Assert.Fail($"'{texto}' não apareceu na tela:\n{Tela}\n--- log ---\n{Telefone.Log}");
            return Tela;
        }

        /// <summary>Espera uma linha no console dos substitutos ([toast] …).</summary>
        public void EsperarLog(string texto, int ms = 20000)
        {
            var limite = Environment.TickCount64 + ms;
            while (!Telefone.Log.Contains(texto))
            {
                if (Environment.TickCount64 > limite)
                    Assert.Fail($"'{texto}' não apareceu no log:\n{Telefone.Log}\n--- tela ---\n{Tela}");
                Telefone.Esperar(_ => false, 100);
            }
        }

        /// <summary>Login pela tela de login, como o usuário faz.</summary>
        public void Entrar(string usuario, string senha)
        {
            Executar($"type txtUsuario {usuario}");
            Executar($"type txtSenha {senha}");
            Executar("tap btnEntrar");
        }

        /// <summary>O técnico entra e faz a sincronização inicial (o painel vermelho da agenda).</summary>
        public void EntrarTecnicoSincronizado()
        {
            Entrar("tecnico", "1234");
            Esperar("pnlSincronizacao");
            Executar("tap btnSinc");
            Esperar("Irá ser realizado o processo de sincronização");
            Executar("answer OK");
            Esperar("Sincronização realizada com sucesso!");
            Executar("answer OK");
        }

        /// <summary>Desliga o telefone e volta o estado estático do app ao de um processo novo.</summary>
        public void Desligar()
        {
            Telefone.NaUI(() =>
            {
                foreach (var msg in new[] { "GoToLogin", "GoToHome", "OpenMenu" })
                    MessagingCenter.Unsubscribe<EventArgs>(Application.Current, msg);
            });
            Telefone.Dispose();
            Telefone = null;
            var app = typeof(App);
            foreach (var campo in new[] { "database", "usuarioDatabase", "databaseSistema" })
                app.GetField(campo, BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
            app.Assembly.GetType("SYSALIX.Garsarel.ATeG.Mobile.CustomComponents.Global")
                .GetField("_instance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
        }

        /// <summary>Abre o app de novo sobre a mesma pasta de dados (um novo processo do Android).</summary>
        public void Reabrir()
        {
            Desligar();
            Telefone = Telefone.Iniciar(Path.Combine(Pasta, "app"));
        }

        public void Dispose()
        {
            if (Telefone != null)
                Desligar();
            DesligarServidor();
            try { Directory.Delete(Pasta, true); } catch (IOException) { }
        }
    }
}
