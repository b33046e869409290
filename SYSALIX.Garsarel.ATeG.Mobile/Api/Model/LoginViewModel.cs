using System;
using System.Collections.Generic;

namespace SYSALIX.Garsarel.ATeG.Mobile.Api.Model
{
    /// <summary>
    /// Dados do usuário devolvidos pelo login e pelo cadastro (campo "data" do envelope).
    /// Perfis vazio indica usuário comum; "ATEG_TECNICO_CAMPO" indica técnico de campo.
    /// </summary>
    public class LoginViewModel
    {
        public string Token { get; set; }
        public string Nome { get; set; }
        public string Login { get; set; }
        public int? Cod_Usuario { get; set; }
        public string Cpf { get; set; }
        public string Email { get; set; }
        public IEnumerable<string> UF_Regional { get; set; }
        public IEnumerable<string> Perfis { get; set; }
        /// <summary>
        /// ROWID do registro do usuário no servidor.
        /// </summary>
        public Guid? RowId { get; set; }
    }
}
