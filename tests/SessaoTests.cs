/*
 * Walks the session flows: start-up, online and offline login, sign-up, visitor access, the menu
 * pages and logout. The helpers Menu, Sair, Alerta and Cadastrar script the common steps through
 * Cenario. Offline cases stop the server mid-test, so the app must decide from the users already
 * stored on the phone. Reabrir restarts the app over the same data folder to show what a session
 * keeps.
 */
using System;
using System.Security.Cryptography;
using System.Text;
using Xunit;

namespace SYSALIX.Garsarel.ATeG.Mobile.Tests
{
    /// <summary>JOBS 1–6: início, login, cadastro, visitante, menu e logout.</summary>
    public class SessaoTests
    {
        /// <summary>
        /// Returns the screen text with the menu open.
        /// </summary>
        static string Menu(Cenario c)
        {
            c.Executar("tap btnShowMenu");
            return c.Esperar("MainPageMaster");
        }

        static void Sair(Cenario c)
        {
            // Opens the menu only when it is not already showing, so Sair works right after Menu
            // or from any page.
            if (!c.Tela.Contains("(MainPageMaster)"))
                Menu(c);
            c.Executar("tap btnLogout");
            c.Esperar("Deseja realmente SAIR da aplicação?");
            c.Executar("answer SIM");
            c.Esperar("(frmLogin)");
        }

        /// <summary>Responde um alerta e confere que a tela continua a mesma.</summary>
        static void Alerta(Cenario c, string mensagem, string pagina)
        {
            c.Esperar(mensagem);
            c.Executar("answer OK");
            // Dismissing an error must leave the user on the same page.
            Assert.Contains(pagina, c.Tela);
        }

        static void Cadastrar(Cenario c, string nome, string email, string senha, string confirmacao)
        {
            c.Executar($"type txtNome {nome}");
            c.Executar($"type txtEmail {email}");
            c.Executar($"type txtSenha {senha}");
            c.Executar($"type txtConfirmarSenha {confirmacao}");
            c.Executar("tap btnSalvar");
        }

        [Fact]
        public void Inicio_abre_o_login_e_uma_sessao_aberta_volta_ao_usuario()
        {
            using var c = new Cenario();
            c.Esperar("(frmLogin)");
            c.Entrar("tecnico", "1234");
            c.Esperar("(frmAgendaLista)");
            // Reabrir resets the app's static state and starts again on the same data, so reaching
            // the agenda without a login shows the session was stored.
            c.Reabrir();
            c.Esperar("(frmAgendaLista)");
            Assert.Contains("lblVendedor: Label \"JOÃO BATISTA FERREIRA\"", Menu(c));
        }

        [Fact]
        public void Login_online_e_depois_offline_com_o_usuario_comum()
        {
            using var c = new Cenario();
            // The stored user is read as COMUM although the login was typed in lower case.
            string SenhaGuardada() => c.Telefone.NaUI(() => App.DatabaseSistema.GetUsuario("COMUM").DSC_SENHA);
            c.Entrar("comum", "1234");
            c.Esperar("(frmNoticiaLista)");
            string primeira = SenhaGuardada();
            Sair(c);
            // A senha guardada leva sal: o mesmo login grava outro texto.
            c.Entrar("comum", "1234");
            c.Esperar("(frmNoticiaLista)");
            // Same password, different stored text: each login writes a new salted value.
            Assert.NotEqual(primeira, SenhaGuardada());
            Sair(c);
            // Sem servidor entra também quem foi guardado na forma antiga (HMAC-SHA1 com o login como chave).
            c.Telefone.NaUI(() => App.DatabaseSistema._conexao.Execute("UPDATE USUARIO SET DSC_SENHA = ? WHERE DSC_USUARIO = 'COMUM'",
                Convert.ToBase64String(new HMACSHA1(Encoding.UTF8.GetBytes("COMUM")).ComputeHash(Encoding.UTF8.GetBytes("1234")))));
            c.DesligarServidor();
            // Typed in mixed case, offline, against the old-format value written just above.
            c.Entrar("Comum", "1234");
            c.Esperar("(frmNoticiaLista)");
            Assert.Contains("MARIA APARECIDA ROCHA", Menu(c));
        }

        [Fact]
        public void Login_recusa_campo_vazio_senha_errada_e_usuario_desconhecido()
        {
            using var c = new Cenario();
            // The checks run in order: user first, then password.
            c.Executar("tap btnEntrar");
            Alerta(c, "Informe o Usuário!", "(frmLogin)");
            c.Executar("type txtUsuario tecnico");
            c.Executar("tap btnEntrar");
            Alerta(c, "Informe a senha!", "(frmLogin)");
            c.Entrar("tecnico", "4321");
            // With the server up, a wrong password and an unknown user get different messages.
            Alerta(c, "Usuário ou senha inválidos.\n   Tente novamente.", "(frmLogin)");
            c.Entrar("ninguem", "1234");
            Alerta(c, "Usuário não encontrado.", "(frmLogin)");
            // sem servidor, só entra quem já entrou neste telefone com a mesma senha
            c.Entrar("tecnico", "1234");
            c.Esperar("(frmAgendaLista)");
            Sair(c);
            c.DesligarServidor();
            c.Entrar("tecnico", "4321");
            Alerta(c, "(Sem Conexão)\n   Usuário e/ou senha inválidos.", "(frmLogin)");
            c.Entrar("comum", "1234");
            // The common user never logged in on this phone, so offline it gets the same refusal
            // as a wrong password.
            Alerta(c, "(Sem Conexão)\n   Usuário e/ou senha inválidos.", "(frmLogin)");
        }

        [Fact]
        public void Cadastro_pelo_login_e_pelo_menu_do_visitante_abre_a_sessao_do_novo_usuario()
        {
            using var c = new Cenario();
            c.Executar("tap btnCadastro");
            // The e-mail is given in mixed case and later typed in other cases.
            Cadastrar(c, "Ana Souza", "Ana@Exemplo.com", "abc", "abc");
            c.EsperarLog("[toast] Cadastrado com Sucesso!");
            c.Esperar("(frmNoticiaLista)");
            Assert.Contains("ANA SOUZA", Menu(c));
            // The new user's session survives a restart.
            c.Reabrir();
            c.Esperar("(frmNoticiaLista)");
            Sair(c);

            // um segundo cadastro no mesmo telefone, pelo rodapé do menu do visitante
            c.Executar("tap btnHome");
            Menu(c);
            // From the visitor menu, the footer label opens sign-up.
            c.Executar("tap lblVendedor");
            Cadastrar(c, "Ana Lima", "ana@exemplo.com", "xyz", "xyz");
            // The same e-mail in other letter case counts as already registered.
            Alerta(c, "Login já cadastrado.", "(frmCadastro)");
            Cadastrar(c, "Bruno Lima", "bruno@exemplo.com", "xyz", "xyz");
            c.Esperar("(frmNoticiaLista)");
            Assert.Contains("BRUNO LIMA", Menu(c));
            Sair(c);

            // o e-mail e a senha valem sem servidor, digitados com outras maiúsculas
            c.DesligarServidor();
            // Offline login by e-mail ignores letter case, and the password is checked against the
            // stored one.
            c.Entrar("ANA@exemplo.COM", "abc");
            c.Esperar("(frmNoticiaLista)");
            Assert.Contains("ANA SOUZA", Menu(c));
        }

        [Fact]
        public void Cadastro_recusa_campos_vazios_email_invalido_e_senhas_diferentes()
        {
            using var c = new Cenario();
            c.Executar("tap btnCadastro");
            c.Executar("tap btnSalvar");
            Alerta(c, "Informe o nome!", "(frmCadastro)");
            c.Executar("type txtNome Ana");
            c.Executar("tap btnSalvar");
            Alerta(c, "Informe o e-mail!", "(frmCadastro)");
            c.Executar("type txtEmail ana");
            c.Executar("tap btnSalvar");
            // Validation runs in a fixed order: name, e-mail, e-mail format, password,
            // confirmation, then match. Each alert appears only after the fields before it are
            // filled.
            Alerta(c, "E-mail inválido!", "(frmCadastro)");
            c.Executar("type txtEmail ana@exemplo.com");
            c.Executar("tap btnSalvar");
            Alerta(c, "Informe a senha!", "(frmCadastro)");
            c.Executar("type txtSenha abc");
            c.Executar("tap btnSalvar");
            Alerta(c, "Informe a confirmação de senha!", "(frmCadastro)");
            c.Executar("type txtConfirmarSenha abd");
            c.Executar("tap btnSalvar");
            Alerta(c, "A confirmação de senha está diferente da senha!", "(frmCadastro)");
        }

        [Fact]
        public void Cadastro_sem_servidor_so_aceita_quem_ja_esta_no_telefone_com_a_mesma_senha()
        {
            using var c = new Cenario();
            c.Executar("tap btnCadastro");
            // The online sign-up stores the user, so the offline sign-ups below are checked
            // against it.
            Cadastrar(c, "Ana Souza", "ana@exemplo.com", "abc", "abc");
            c.Esperar("(frmNoticiaLista)");
            Sair(c);
            c.DesligarServidor();
            c.Executar("tap btnCadastro");
            // Offline, the same e-mail with another password is refused.
            Cadastrar(c, "Ana Souza", "ana@exemplo.com", "abd", "abd");
            Alerta(c, "Usuário já cadastrado e a senha não confere com a cadastrada.", "(frmCadastro)");
            // Offline, the same e-mail with the stored password signs in.
            Cadastrar(c, "Ana Souza", "ana@exemplo.com", "abc", "abc");
            c.EsperarLog("[toast] Cadastrado com Sucesso!");
            c.Esperar("(frmNoticiaLista)");
            Assert.Contains("btnLogout: Button \"SAIR\"", Menu(c));
            Sair(c);
        }

        [Fact]
        public void Visitante_ve_noticias_e_o_rodape_cadastre_se_e_login()
        {
            using var c = new Cenario();
            c.Executar("tap btnHome");
            c.Esperar("(frmNoticiaLista)");
            var menu = Menu(c);
            // A visitor's menu holds only two items, and its footer label invites sign-up instead
            // of showing a name.
            Assert.Contains("MenuItemsListView: ListView 2 items\n  [0] NOTÍCIAS\n  [1] CONFIGURAÇÕES\n", menu);
            Assert.Contains("lblVendedor: Label \"CADASTRE-SE\"", menu);
            c.Executar("tap lblVendedor");
            c.Esperar("(frmCadastro)");
            c.Executar("tap btnClose");
            c.Esperar("MainPageMaster");
            // A visitor leaves straight to the login page, with no confirmation asked.
            c.Executar("tap btnLogout");
            c.Esperar("(frmLogin)");
        }

        [Fact]
        public void Menu_do_tecnico_abre_cada_pagina()
        {
            using var c = new Cenario();
            c.Entrar("tecnico", "1234");
            c.Esperar("(frmAgendaLista)");
            // The technician's menu has five items in this order, and paginas lists the page each
            // index opens.
            Assert.Contains("  [0] VISITAS\n  [1] PROPRIEDADES\n  [2] VISITA ZERO\n  [3] NOTÍCIAS\n  [4] CONFIGURAÇÕES\n", Menu(c));
            var paginas = new[] { "frmAgendaLista", "frmPropriedadesLista", "frmPrimeiraVisitaLista", "frmNoticiaLista", "frmConfiguracoes" };
            for (int i = 0; i < paginas.Length; i++)
            {
                // The menu is already open from the assertion above for index 0; later rounds must
                // open it again.
                if (i > 0)
                    Menu(c);
                c.Executar($"pick MenuItemsListView {i}");
                c.Esperar($"({paginas[i]})");
            }
            // None of the pages may have logged a crash.
            Assert.DoesNotContain("[crash]", c.Telefone.Log);
        }

        [Fact]
        public void Logout_pede_confirmacao_e_fecha_a_sessao()
        {
            using var c = new Cenario();
            c.Entrar("tecnico", "1234");
            c.Esperar("(frmAgendaLista)");
            Menu(c);
            c.Executar("tap btnLogout");
            c.Esperar("Deseja realmente SAIR da aplicação?");
            // Answering NÃO keeps the menu open with the session intact.
            c.Executar("answer NÃO");
            Assert.Contains("btnLogout: Button \"SAIR\"", c.Tela);
            Sair(c);
            // After logout, a restart lands on the login page, so the stored session was cleared.
            c.Reabrir();
            c.Esperar("(frmLogin)");
        }
    }
}
