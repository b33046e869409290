using Xunit;

namespace SYSALIX.Garsarel.ATeG.Mobile.Tests
{
    /// <summary>JOBS 1–6: início, login, cadastro, visitante, menu e logout.</summary>
    public class SessaoTests
    {
        [Fact]
        public void Inicio_abre_o_login_e_o_tecnico_entra_online()
        {
            using var c = new Cenario();
            c.Esperar("txtUsuario");
            c.EntrarTecnicoSincronizado();
            System.Console.Error.WriteLine(c.Tela);
            System.Console.Error.WriteLine(c.Telefone.Log);
        }
    }
}
