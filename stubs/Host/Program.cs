// Stand-in for the phone's owner: `dotnet run --project stubs/Host -- [dataDir]`, one command a line on stdin.
using System;
using System.IO;

namespace SYSALIX.Garsarel.ATeG.Mobile.Host
{
    static class Program
    {
        static int Main(string[] args)
        {
            string dataDir = args.Length > 0 ? args[0] : "./data";
            Telefone telefone;
            try
            {
                telefone = Telefone.Iniciar(dataDir);
            }
            catch (Exception e)
            {
                Console.Error.WriteLine($"The app could not start: {e.Message}");
                return 1;
            }
            using (telefone)
            {
                Console.Write(telefone.Tela());
                Console.WriteLine("> commands: show, tap NAME [INDEX [left|right]], type NAME [TEXT], complete NAME, pick NAME INDEX, date NAME yyyy-MM-dd, drag NAME FROM TO, toggle NAME, back, answer TEXT, set NAME VALUE, quit");
                string linha;
                while ((linha = Console.In.ReadLine()) != null)
                {
                    linha = linha.Trim();
                    if (linha == "quit")
                        break;
                    if (linha.Length == 0)
                        continue;
                    Console.WriteLine("> " + linha);
                    try
                    {
                        Console.Write(telefone.Executar(linha));
                    }
                    catch (Exception e)
                    {
                        Console.WriteLine($"error: {e.Message}");
                    }
                }
            }
            return 0;
        }
    }
}
