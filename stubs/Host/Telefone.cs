// Stand-in for the phone around the app: Android's start of the launcher activity, the screen (as text) and the finger.
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Dialogs = Xamarin.Forms.Platform.Android.Dialogs;

namespace SYSALIX.Garsarel.ATeG.Mobile.Host
{
    public sealed class Telefone : IDisposable
    {
        const string AssemblyAndroid = "SYSALIX.Garsarel.ATeG.Mobile.Droid";
        static readonly string[] variaveisCasa = { "HOME", "XDG_DOCUMENTS_DIR", "XDG_CONFIG_HOME" };

        readonly FilaUI ui = new FilaUI();
        readonly string[] casaAnterior;
        readonly Tee tee;

        Telefone(string dataDir)
        {
            casaAnterior = variaveisCasa.Select(Environment.GetEnvironmentVariable).ToArray();
            // MyDocuments is $HOME/Documents when no XDG setting names another folder.
            Environment.SetEnvironmentVariable("XDG_DOCUMENTS_DIR", null);
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", null);
            // A device gives each app its own data folder, but this sets HOME for the whole
            // process, so anything else running in it also sees dataDir. Dispose puts the old
            // values back.
            Environment.SetEnvironmentVariable("HOME", dataDir);
            tee = new Tee(Console.Out);
            Console.SetOut(tee);
        }

        /// <summary>Turns the phone on: the app's data under <paramref name="dataDir"/>, then Android starts the launcher activity.</summary>
        public static Telefone Iniciar(string dataDir)
        {
            dataDir = Path.GetFullPath(dataDir);
            string documentos = Path.Combine(dataDir, "Documents");
            Directory.CreateDirectory(documentos);
            var telefone = new Telefone(dataDir);
            try
            {
                string meusDocumentos = Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments);
                if (meusDocumentos != documentos)
                    throw new InvalidOperationException($"MyDocuments is '{meusDocumentos}', not '{documentos}'.");
                telefone.NaUI(() =>
                {
                    Type launcher = Assembly.Load(AssemblyAndroid).GetTypes()
                        .FirstOrDefault(t => t.GetCustomAttribute<Android.App.ActivityAttribute>()?.MainLauncher == true)
                        ?? throw new InvalidOperationException($"No activity marked [Activity(MainLauncher = true)] in {AssemblyAndroid}: nothing to start.");
                    Android.App.Activity.Launch(launcher);
                });
                telefone.Assentar();
                return telefone;
            }
            catch
            {
                telefone.Dispose();
                throw;
            }
        }

        /// <summary>Everything written to the console (the stand-ins' [tags] included) since the phone was turned on.</summary>
        public string Log => tee.Texto;

        public Page PaginaVisivel => NaUI(() => Host.Tela.PaginaVisivel());

        public string Tela() => NaUI(() => Host.Tela.Texto());

        public T Achar<T>(string nome) where T : class => NaUI(() =>
            Host.Tela.Achar(Host.Tela.PaginaVisivel(), nome) as T
            ?? throw new InvalidOperationException($"'{nome}' is not a {typeof(T).Name} on the visible page."));

        public void NaUI(Action acao) => ui.Executar(acao);

        public T NaUI<T>(Func<T> funcao)
        {
            T resultado = default;
            ui.Executar(() => resultado = funcao());
            return resultado;
        }

        /// <summary>Polls the screen until <paramref name="condicao"/> holds; false on timeout.</summary>
        public bool Esperar(Func<string, bool> condicao, int ms = 15000)
        {
            var limite = Environment.TickCount64 + ms;
            while (true)
            {
                Assentar(100, 1000);
                if (condicao(Tela()))
                    return true;
                if (Environment.TickCount64 > limite)
                    return false;
                Thread.Sleep(100);
            }
        }

        /// <summary>Runs one command (show, tap, type, complete, pick, date, drag, toggle, back, answer, set), settles, returns the screen.</summary>
        public string Executar(string comando)
        {
            var partes = (comando ?? "").Trim().Split(' ', 2, StringSplitOptions.RemoveEmptyEntries);
            string verbo = partes.Length > 0 ? partes[0].ToLowerInvariant() : "show";
            string resto = partes.Length > 1 ? partes[1] : "";
            var args = resto.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            string Arg(int i) => i < args.Length ? args[i] : throw new ArgumentException($"'{verbo}' needs more arguments.");

            switch (verbo)
            {
                case "show":
                    break;
                case "set":
                    var nv = resto.Split(' ', 2, StringSplitOptions.RemoveEmptyEntries);
                    Environment.SetEnvironmentVariable(Arg(0), nv.Length > 1 ? nv[1] : null);
                    break;
                case "answer":
                    NaUI(() => Responder(resto));
                    break;
                case "back":
                    NaUI(Voltar);
                    break;
                case "type":
                    var nt = resto.Split(' ', 2);
                    NaUI(() => Dedo.Digitar(Alvo(Arg(0)), nt.Length > 1 ? nt[1] : ""));
                    break;
                case "tap":
                    if (args.Length > 1) // tap LIST INDEX [left|right]: inside a row of a list
                        NaUI(() => Dedo.TocarLinha(Alvo(Arg(0)), int.Parse(Arg(1), CultureInfo.InvariantCulture), args.Length > 2 ? args[2] : null));
                    else
                        NaUI(() => Dedo.Tocar(Alvo(Arg(0))));
                    break;
                case "complete":
                    NaUI(() => Dedo.Concluir(Alvo(Arg(0))));
                    break;
                case "pick":
                    NaUI(() => Dedo.Escolher(Alvo(Arg(0)), int.Parse(Arg(1), CultureInfo.InvariantCulture)));
                    break;
                case "date":
                    NaUI(() => Dedo.Data(Alvo(Arg(0)), DateTime.ParseExact(Arg(1), "yyyy-MM-dd", CultureInfo.InvariantCulture)));
                    break;
                case "drag":
                    NaUI(() => Dedo.Arrastar(Alvo(Arg(0)), int.Parse(Arg(1), CultureInfo.InvariantCulture), int.Parse(Arg(2), CultureInfo.InvariantCulture)));
                    break;
                case "toggle":
                    NaUI(() => Dedo.Alternar(Alvo(Arg(0))));
                    break;
                default:
                    throw new ArgumentException($"Unknown command '{verbo}'. Commands: show, tap, type, complete, pick, date, drag, toggle, back, answer, set, quit.");
            }
            Assentar();
            return Tela();
        }

        /// <summary>A control the finger can reach: named on the visible page and shown.</summary>
        static Element Alvo(string nome)
        {
            var pagina = Host.Tela.PaginaVisivel();
            var elemento = Host.Tela.Achar(pagina, nome)
                ?? throw new InvalidOperationException($"No control '{nome}' on the visible page.");
            if (!Host.Tela.Visivel(elemento, pagina))
                throw new InvalidOperationException($"'{nome}' is not shown.");
            if ((elemento is TapGestureRecognizer ? elemento.Parent : elemento) is VisualElement v && !v.IsEnabled) // a disabled view takes no touch
                throw new InvalidOperationException($"'{nome}' is disabled.");
            return elemento;
        }

        static void Responder(string texto)
        {
            switch (Dialogs.Current)
            {
                case AlertArguments a when texto == a.Accept:
                    a.SetResult(true);
                    break;
                case AlertArguments a when texto == a.Cancel:
                    a.SetResult(false);
                    break;
                case ActionSheetArguments s when texto == s.Cancel || texto == s.Destruction || s.Buttons.Contains(texto):
                    s.SetResult(texto);
                    break;
                case PromptArguments p:
                    // One answer both types the text and presses the accept button, which are two
                    // steps on a device. Answering with the Cancel text gives null, as the Cancel
                    // button would.
                    p.SetResult(texto == p.Cancel ? null : texto);
                    break;
                case null:
                    throw new InvalidOperationException("No dialog is open.");
                default:
                    throw new InvalidOperationException($"The dialog has no button '{texto}'.");
            }
        }

        // Android's back key.
        static void Voltar()
        {
            var main = Application.Current?.MainPage ?? throw new InvalidOperationException("No page is shown.");
            var modais = main.Navigation.ModalStack;
            if (modais.Count > 0)
            {
                if (!modais[modais.Count - 1].SendBackButtonPressed())
                    main.Navigation.PopModalAsync();
            }
            else if (main is FlyoutPage menu && menu.IsPresented)
                menu.IsPresented = false;
            else if (!main.SendBackButtonPressed())
                Console.WriteLine("[back] nothing to go back to: Android would close the app");
        }

        /// <summary>Waits until the UI queue has been empty for <paramref name="quietoMs"/> ms (or the timeout).</summary>
        void Assentar(int quietoMs = 200, int timeoutMs = 5000)
        {
            var limite = Environment.TickCount64 + timeoutMs;
            // Returns once timeoutMs has passed even if the queue never goes quiet, without an
            // error, so the screen read next may still be changing. Work that a timer or
            // background task posts after the queue has been quiet for quietoMs is not waited for.
            while (!ui.Quieta(quietoMs) && Environment.TickCount64 < limite)
                Thread.Sleep(20);
        }

        public void Dispose()
        {
            ui.Parar();
            Console.SetOut(tee.Original);
            for (int i = 0; i < variaveisCasa.Length; i++)
                Environment.SetEnvironmentVariable(variaveisCasa[i], casaAnterior[i]);
        }
    }
}
