using System.Linq;
using System.Text.RegularExpressions;

namespace SYSALIX.Garsarel.ATeG.Mobile.CustomComponents
{
    /// <summary>
    /// Funções de apoio usadas pelas telas: tipo do usuário, validação de e-mail e inversão de texto.
    /// </summary>
    public static class ComponentsFunctions
    {
        /// <summary>
        /// Usuário comum (ou visitante): o usuário logado não tem o perfil de técnico.
        /// </summary>
        public static bool IsUsuarioComum()
        {
            string usuario = Global.Instance().UsuarioLogado;
            return usuario == null || App.DatabaseSistema.GetUsuario(usuario)?.TECNICO != true;
        }

        public static bool IsValidEmail(string email)
        {
            return email != null && Regex.IsMatch(email, @"^[^@\s]+@[^@\s]+\.[^@\s]+$");
        }

        public static string Reverse(string texto)
        {
            return texto == null ? null : new string(texto.Reverse().ToArray());
        }
    }
}
