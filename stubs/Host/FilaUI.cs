// Stand-in for Android's main thread and its message queue (Looper): one thread that runs posted work in order.
using System;
using System.Collections.Concurrent;
using System.Runtime.ExceptionServices;
using System.Threading;

namespace SYSALIX.Garsarel.ATeG.Mobile.Host
{
    sealed class FilaUI : SynchronizationContext
    {
        readonly BlockingCollection<(SendOrPostCallback acao, object estado)> fila = new BlockingCollection<(SendOrPostCallback, object)>();
        readonly Thread thread;
        int pendentes;
        long ultimaAtividade = Environment.TickCount64;

        public FilaUI()
        {
            thread = new Thread(Laco) { IsBackground = true, Name = "UI" };
            thread.Start();
        }

        public bool NaThreadUI => Thread.CurrentThread == thread;

        public override SynchronizationContext CreateCopy() => this;

        public override void Post(SendOrPostCallback d, object state)
        {
            Interlocked.Increment(ref pendentes);
            try
            {
                fila.Add((d, state));
            }
            catch (InvalidOperationException)
            {
                Interlocked.Decrement(ref pendentes); // the phone is off: the work is dropped
            }
        }

        public override void Send(SendOrPostCallback d, object state) => Executar(() => d(state));

        /// <summary>Runs on the UI thread and waits; the action's exception is rethrown here.</summary>
        public void Executar(Action acao, int timeoutMs = 60000)
        {
            if (NaThreadUI)
            {
                acao();
                return;
            }
            ExceptionDispatchInfo erro = null;
            using (var feito = new ManualResetEventSlim())
            {
                Post(_ =>
                {
                    try { acao(); }
                    catch (Exception e) { erro = ExceptionDispatchInfo.Capture(e); }
                    finally { feito.Set(); }
                }, null);
                if (!feito.Wait(timeoutMs))
                    throw new TimeoutException($"The UI thread did not answer within {timeoutMs} ms.");
            }
            erro?.Throw();
        }

        /// <summary>True when nothing is queued or running and nothing ran for the last <paramref name="ms"/> ms.</summary>
        public bool Quieta(int ms) =>
            Volatile.Read(ref pendentes) == 0 && Environment.TickCount64 - Interlocked.Read(ref ultimaAtividade) >= ms;

        public void Parar()
        {
            fila.CompleteAdding();
            thread.Join(5000);
        }

        void Laco()
        {
            SetSynchronizationContext(this);
            foreach (var (acao, estado) in fila.GetConsumingEnumerable())
            {
                try
                {
                    acao(estado);
                }
                catch (Exception e)
                {
                    // On a phone an exception that nobody catches on the main thread ends the app; here it is shown.
                    Console.WriteLine($"[crash] {e}");
                }
                Interlocked.Exchange(ref ultimaAtividade, Environment.TickCount64);
                Interlocked.Decrement(ref pendentes);
            }
        }
    }

    /// <summary>Console.Out that also keeps a copy of everything written.</summary>
    sealed class Tee : System.IO.TextWriter
    {
        readonly System.IO.TextWriter saida;
        readonly System.Text.StringBuilder copia = new System.Text.StringBuilder();

        public Tee(System.IO.TextWriter saida) => this.saida = saida;

        public System.IO.TextWriter Original => saida;
        public override System.Text.Encoding Encoding => saida.Encoding;

        public string Texto
        {
            get { lock (copia) return copia.ToString(); }
        }

        public override void Write(char value)
        {
            lock (copia) copia.Append(value);
            saida.Write(value);
        }

        public override void Write(string value)
        {
            lock (copia) copia.Append(value);
            saida.Write(value);
        }

        public override void Flush() => saida.Flush();
    }
}
