using Acr.UserDialogs;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using SYSALIX.Garsarel.ATeG.Mobile.Api.AtegWeb;
using SYSALIX.Garsarel.ATeG.Mobile.Api.Comum.Sincronizar.Model;
using SYSALIX.Garsarel.ATeG.Mobile.Api.Interfaces;
using SYSALIX.Garsarel.ATeG.Mobile.Api.Model;
using SYSALIX.Garsarel.ATeG.Mobile.CustomComponents;
using SYSALIX.Garsarel.ATeG.Mobile.Customs;
using SYSALIX.Garsarel.ATeG.Mobile.Database;
using SYSALIX.Garsarel.ATeG.Mobile.Models;
using SYSALIX.Garsarel.ATeG.Mobile.Services;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace SYSALIX.Garsarel.ATeG.Mobile.Api
{
    /// <summary>
    /// Cliente da API do ATeG (sincronia-mobile): login, cadastro, notícias, fotos e a
    /// sincronização dos dados do técnico. As URLs vêm de Global, lidas a cada chamada.
    /// </summary>
    public static class AtegWebClient
    {
        #region ... Atributos ...
        private static readonly HttpClient httpClient = new HttpClient();
        #endregion

        #region ... Login e Cadastro ...
        /// <summary>
        /// Autentica o usuário. A senha já chega em maiúsculas de quem chama.
        /// </summary>
        public static async Task<IResourceResult<LoginViewModel>> Login(string login, string password)
        {
            return await PostAsync<LoginViewModel>(Global.BASE_ADDRESS + Global.BASE_ADDRESS_LOGIN,
                new { login = login, senha = password });
        }

        /// <summary>
        /// Cadastra um usuário comum (sem perfis). Em caso de sucesso, Data traz os mesmos dados do
        /// login; um login já existente volta com Success false e a mensagem do servidor.
        /// </summary>
        public static async Task<IResourceResult<LoginViewModel>> AddUsuario(string nome, string login, string password)
        {
            return await PostAsync<LoginViewModel>(Global.BASE_ADDRESS + Global.BASE_ADDRESS_ADD_USER,
                new { nome = nome, login = login, senha = password });
        }
        #endregion

        #region ... Notícias e Fotos ...
        /// <summary>
        /// Lista as notícias publicadas (não exige token).
        /// </summary>
        public static async Task<IResourceResult<List<NOTICIA>>> GetNoticias()
        {
            return await GetAsync<List<NOTICIA>>(Global.BASE_ADDRESS_ATEG + "noticias");
        }

        /// <summary>
        /// Busca uma notícia pelo código (não exige token).
        /// </summary>
        public static async Task<IResourceResult<NOTICIA>> GetNoticia(int codNoticia)
        {
            return await GetAsync<NOTICIA>(Global.BASE_ADDRESS_ATEG + "noticias/" + codNoticia);
        }

        /// <summary>
        /// Baixa a foto (ARQUIVO_VISITA) pelo ROWID; Data traz o conteúdo em base64. Usa o token do
        /// usuário logado.
        /// </summary>
        public static async Task<ResultGetPhoto<string>> GetFoto(Guid rowId)
        {
            using (var requisicao = new HttpRequestMessage(HttpMethod.Get, Global.BASE_ADDRESS_ATEG + "foto/" + rowId))
            {
                requisicao.Headers.TryAddWithoutValidation("Authorization", "Bearer " + ObterToken());
                string conteudo = await EnviarAsync(requisicao);
                return JsonConvert.DeserializeObject<ResultGetPhoto<string>>(conteudo);
            }
        }
        #endregion

        #region ... Sincronização ...
        /// <summary>
        /// Envia os registros pendentes e grava o que o servidor devolve. A primeira requisição leva
        /// todas as tabelas e os dez primeiros arquivos; as seguintes levam só os próximos dez
        /// arquivos, até não restar nenhum. Uma recusa do servidor vira uma Exception com as suas
        /// mensagens. Ao final grava "Sincronizacao" = "true" no SISTEMA do usuário.
        /// </summary>
        /// <param name="dialog">Diálogo de carregamento; o título mostra o andamento.</param>
        /// <param name="sincronizarTudo">true envia as datas de última sincronização vazias, e o
        /// servidor devolve todos os registros.</param>
        public static async Task Sinconizar(IProgressDialog dialog, bool sincronizarTudo)
        {
            string token = ObterToken();
            var sincronizacaoService = new SincronizacaoService();
            string idSincronizacao = Guid.NewGuid().ToString();
            bool primeiroLote = true;

            while (true)
            {
                var arquivos = sincronizacaoService.retornaArquivosNaoSincronizadas();

                if (!primeiroLote && arquivos.Count == 0)
                    break;

                var envio = MontarEnvio(sincronizacaoService, primeiroLote, arquivos, sincronizarTudo);

                var info = new InfoSincronizacaoDictionary().SetExportacao(envio, idSincronizacao);
                AtualizarProgresso(dialog, info, new InfoProgressSinc
                {
                    TipoSinc = "Enviando",
                    ItemSinc = "dados",
                    QtdItensSinc = 0,
                    QtdTotalItens = info.Sum(s => s.Value.Exportados.Quantidade)
                });

                ResultSincronizacaoDTO recebido = await EnviarLote(envio, token);

                foreach (var item in info.Values)
                    item.Exportados.QuantidadeProcessada = item.Exportados.Quantidade;

                MarcarTabelasDeLigacao(envio);
                GravarRecebidos(dialog, info, idSincronizacao, recebido);

                primeiroLote = false;
            }

            new SistemaService().SetItem(new SISTEMA { CHAVE = "Sincronizacao", VALOR = "true" });
            AtualizarProgresso(dialog, null, new InfoProgressSinc { IsFinish = true });
        }

        /// <summary>
        /// Monta o envio de um lote. Fora do primeiro lote as tabelas vão vazias e só os arquivos
        /// seguem.
        /// </summary>
        private static ResultSincronizacao MontarEnvio(SincronizacaoService sincronizacaoService, bool primeiroLote, List<ARQUIVO_VISITA> arquivos, bool sincronizarTudo)
        {
            var envio = new ResultSincronizacao();
            if (primeiroLote)
            {
                envio.USUARIO = sincronizacaoService.retornaUsuariosSincronizadas();
                envio.VISITA = sincronizacaoService.retornaVisitasNaoSincronizadas();
                envio.REL_VISITA_RECOMENDACAO = sincronizacaoService.retornaRelVisitaRecomendacaoNaoSincronizadas();
                envio.PROPRIEDADE = sincronizacaoService.retornaPropriedadesNaoSincronizadas();
                envio.PROPRIEDADE_ATIVIDADE = sincronizacaoService.retornaPropriedadeAtividadeSincronizadas();
                envio.PROPRIEDADE_USUARIO = sincronizacaoService.retornaPropriedadeUsuarioSincronizadas();
                envio.VISITA_ZERO = sincronizacaoService.retornaVisitasZeroNaoSincronizadas();
            }
            else
            {
                envio.USUARIO = new List<USUARIO>();
                envio.VISITA = new List<VISITA>();
                envio.REL_VISITA_RECOMENDACAO = new List<REL_VISITA_RECOMENDACAO>();
                envio.PROPRIEDADE = new List<PROPRIEDADE>();
                envio.PROPRIEDADE_ATIVIDADE = new List<PROPRIEDADE_ATIVIDADE>();
                envio.PROPRIEDADE_USUARIO = new List<PROPRIEDADE_USUARIO>();
                envio.VISITA_ZERO = new List<VISITA_ZERO>();
            }
            envio.ARQUIVO_VISITA = arquivos;

            // Nulo = nunca sincronizada: o servidor devolve todos os registros da tabela.
            if (!sincronizarTudo)
            {
                envio.UltimaSincronizacao.PROPRIEDADE = sincronizacaoService.UltimaSicronizacao("PROPRIEDADE");
                envio.UltimaSincronizacao.VISITA = sincronizacaoService.UltimaSicronizacao("VISITA");
                envio.UltimaSincronizacao.VISITA_ZERO = sincronizacaoService.UltimaSicronizacao("VISITA_ZERO");
                envio.UltimaSincronizacao.ARQUIVO_VISITA = sincronizacaoService.UltimaSicronizacao("ARQUIVO_VISITA");
                envio.UltimaSincronizacao.REL_VISITA_RECOMENDACAO = sincronizacaoService.UltimaSicronizacao("REL_VISITA_RECOMENDACAO");
            }
            return envio;
        }

        /// <summary>
        /// POST do lote com o token. Devolve o "data" da resposta ou lança Exception com as
        /// mensagens do servidor.
        /// </summary>
        private static async Task<ResultSincronizacaoDTO> EnviarLote(ResultSincronizacao envio, string token)
        {
            string corpo = JsonConvert.SerializeObject(envio);
            string resposta;

            // AtegHttpClient: a sincronização pode ser longa (arquivos em base64).
            using (var cliente = new AtegHttpClient())
            {
                cliente.Encoding = Encoding.UTF8;
                cliente.Headers[HttpRequestHeader.ContentType] = "application/json";
                cliente.Headers[HttpRequestHeader.Authorization] = "Bearer " + token;
                resposta = await cliente.UploadStringTaskAsync(Global.BASE_ADDRESS_SINCRONIZAR, "POST", corpo);
            }

            var retorno = JsonConvert.DeserializeObject<RetornoSincronizacao>(resposta);
            if (retorno == null || !retorno.success)
            {
                var erro = JsonConvert.DeserializeObject<RetornoErrorSincronizacao>(resposta);
                var textos = (erro?.messages?.app ?? new List<Error>())
                    .Select(s => s.text)
                    .Where(w => !string.IsNullOrEmpty(w))
                    .ToList();
                throw new Exception(textos.Count > 0 ? string.Join("\n", textos) : "Falha na sincronização.");
            }

            return retorno.data == null
                ? new ResultSincronizacaoDTO()
                : ((JToken)retorno.data).ToObject<ResultSincronizacaoDTO>();
        }

        /// <summary>
        /// Usuários e tabelas de ligação enviados só ficam pendentes enquanto não têm data de
        /// sincronização; depois de aceitos pelo servidor recebem a data atual.
        /// </summary>
        private static void MarcarTabelasDeLigacao(ResultSincronizacao envio)
        {
            var propriedadeService = new PropriedadeService();
            DateTime agora = Utils.DateTimeNow();

            foreach (var usuario in envio.USUARIO)
                propriedadeService.UpdateSincUsuarioProdutor(usuario.ROWID, agora);

            foreach (var propriedadeAtividade in envio.PROPRIEDADE_ATIVIDADE)
                propriedadeService.UpdateSincPropriedadeAtividade(propriedadeAtividade.CD_PROPRIEDADE, propriedadeAtividade.CD_ATIVIDADE, agora);

            foreach (var propriedadeUsuario in envio.PROPRIEDADE_USUARIO)
                propriedadeService.UpdateSincPropriedadeUsuario(propriedadeUsuario.COD_PROPRIEDADE, propriedadeUsuario.COD_USUARIO, agora);
        }

        /// <summary>
        /// Grava o retorno do servidor pelos AddOrUpdate dos serviços: USUARIO antes de PROPRIEDADE
        /// (a propriedade atualiza a data do seu produtor). Os registros enviados voltam com a nova
        /// DAT_SINCRONIZACAO e deixam de ficar pendentes.
        /// </summary>
        private static void GravarRecebidos(IProgressDialog dialog, InfoSincronizacaoDictionary info, string idSincronizacao, ResultSincronizacaoDTO recebido)
        {
            // SetImportacao conta os itens pelas coleções de ResultSincronizacao.
            info.SetImportacao(new ResultSincronizacao
            {
                USUARIO = recebido.USUARIO,
                PROPRIEDADE = recebido.PROPRIEDADE,
                VISITA = recebido.VISITA?.Select(ParaVisita).ToList(),
                VISITA_ZERO = recebido.VISITA_ZERO,
                REL_VISITA_RECOMENDACAO = recebido.REL_VISITA_RECOMENDACAO?.Select(ParaRelVisitaRecomendacao).ToList(),
                ARQUIVO_VISITA = recebido.ARQUIVO_VISITA
            }, idSincronizacao);

            var propriedadeService = new PropriedadeService();
            var visitaService = new VisitaService();
            var visitaZeroService = new VisitaZeroService();
            var recomendacaoService = new RecomendacaoService();
            var galeriaService = new GaleriaService();
            DateTime agora = Utils.DateTimeNow();

            GravarTabela(dialog, info, "USUARIO", recebido.USUARIO, usuario =>
            {
                propriedadeService.AddUsuario(usuario);
                propriedadeService.UpdateSincUsuarioProdutor(usuario.ROWID, usuario.DAT_SINCRONIZACAO ?? agora);
            });
            GravarTabela(dialog, info, "PROPRIEDADE", recebido.PROPRIEDADE, propriedadeService.AddOrUpdate);
            GravarTabela(dialog, info, "VISITA", recebido.VISITA, visitaService.AddOrUpdate);
            GravarTabela(dialog, info, "VISITA_ZERO", recebido.VISITA_ZERO, visitaZeroService.AddOrUpdate);
            GravarTabela(dialog, info, "REL_VISITA_RECOMENDACAO", recebido.REL_VISITA_RECOMENDACAO, recomendacaoService.AddOrUpdate);
            GravarTabela(dialog, info, "ARQUIVO_VISITA", recebido.ARQUIVO_VISITA, galeriaService.AddOrUpdate);
        }

        private static void GravarTabela<T>(IProgressDialog dialog, InfoSincronizacaoDictionary info, string tabela, IEnumerable<T> registros, Action<T> gravar)
        {
            if (registros == null || !registros.Any())
                return;

            var item = info[tabela];
            foreach (var registro in registros)
            {
                gravar(registro);
                item.Importados.QuantidadeProcessada++;
            }

            AtualizarProgresso(dialog, info, new InfoProgressSinc
            {
                TipoSinc = "Recebendo",
                ItemSinc = tabela,
                QtdItensSinc = item.Importados.QuantidadeProcessada,
                QtdTotalItens = item.Importados.Quantidade
            });
        }

        /// <summary>
        /// Mostra o andamento no título do diálogo, com a porcentagem geral do lote.
        /// </summary>
        private static void AtualizarProgresso(IProgressDialog dialog, InfoSincronizacaoDictionary info, InfoProgressSinc progresso)
        {
            if (dialog == null)
                return;

            if (progresso.IsFinish)
            {
                dialog.Title = "Sincronização concluída.";
                return;
            }

            decimal porcentagem = info.Quantidade > 0 ? (decimal)info.QuantidadeProcessada * 100 / info.Quantidade : 0m;
            dialog.Title = $"{progresso.TipoSinc} {progresso.ItemSinc}: {progresso.QtdItensSinc} de {progresso.QtdTotalItens} ({porcentagem:0}%)";
        }

        private static VISITA ParaVisita(VISITA_DTO dto)
        {
            var visita = new VISITA
            {
                DAT_VISITA = dto.DAT_VISITA,
                DAT_REFERENCIA = dto.DAT_REFERENCIA,
                NU_PERIODO = dto.NU_PERIODO,
                COD_ATIVIDADE = dto.COD_ATIVIDADE,
                COD_PROPRIEDADE = dto.COD_PROPRIEDADE,
                COD_PROJETO = dto.COD_PROJETO,
                COD_PRODUTOR = dto.COD_PRODUTOR,
                COD_TECNICO = dto.COD_TECNICO,
                DAT_CHECKIN = dto.DAT_CHECKIN,
                NU_LAT_CHECKIN = dto.NU_LAT_CHECKIN,
                NU_LNG_CHECKIN = dto.NU_LNG_CHECKIN,
                DAT_CHECKOUT = dto.DAT_CHECKOUT,
                NU_LAT_CHECKOUT = dto.NU_LAT_CHECKOUT,
                NU_LNG_CHECKOUT = dto.NU_LNG_CHECKOUT,
                NU_ORDEM_VISITA = dto.NU_ORDEM_VISITA,
                RELATORIO_MENSAL = dto.RELATORIO_MENSAL,
                FLG_COLETA_DADOS = dto.FLG_COLETA_DADOS,
                FLG_RETORNO = dto.FLG_RETORNO,
                FLG_PRIMEIRA_VISITA = dto.FLG_PRIMEIRA_VISITA,
                FLG_ORIGEM = dto.FLG_ORIGEM
            };
            CopiarControle(dto, visita);
            return visita;
        }

        private static REL_VISITA_RECOMENDACAO ParaRelVisitaRecomendacao(REL_VISITA_RECOMENDACAO_DTO dto)
        {
            var relacao = new REL_VISITA_RECOMENDACAO
            {
                COD_REL_VISITA_RECOMENDACAO = dto.COD_REL_VISITA_RECOMENDACAO,
                DAT_PERIODO_INICIAL = dto.DAT_PERIODO_INICIAL,
                DAT_PERIODO_FINAL = dto.DAT_PERIODO_FINAL,
                COD_INDICADOR = dto.COD_INDICADOR,
                COD_REL_VIS_SITUACAO_RECOMENDA = dto.COD_REL_VIS_SITUACAO_RECOMENDA,
                COD_RECOMENDACAO = dto.COD_RECOMENDACAO,
                COD_GRUPO_RECOMENDACAO = dto.COD_GRUPO_RECOMENDACAO,
                DSC_RECOMENDACAO = dto.DSC_RECOMENDACAO,
                COD_VISITA = dto.COD_VISITA
            };
            CopiarControle(dto, relacao);
            return relacao;
        }

        /// <summary>
        /// Copia a chave e os campos de controle (inclusão, alteração, sincronização, exclusão).
        /// </summary>
        private static void CopiarControle(EntityBase origem, EntityBase destino)
        {
            destino.ROWID = origem.ROWID;
            destino.DAT_INCLUSAO = origem.DAT_INCLUSAO;
            destino.DAT_ALTERACAO = origem.DAT_ALTERACAO;
            destino.DAT_SINCRONIZACAO = origem.DAT_SINCRONIZACAO;
            destino.DAT_EXCLUSAO = origem.DAT_EXCLUSAO;
            destino.COD_USUARIO_INCLUSAO = origem.COD_USUARIO_INCLUSAO;
            destino.COD_USUARIO_ALTERACAO = origem.COD_USUARIO_ALTERACAO;
            destino.COD_USUARIO_EXCLUSAO = origem.COD_USUARIO_EXCLUSAO;
        }
        #endregion

        #region ... Métodos Privados ...
        /// <summary>
        /// Token do usuário logado (SISTEMA "DSC_TOKEN" da base do usuário).
        /// </summary>
        private static string ObterToken()
        {
            return new SistemaService().GetItem("DSC_TOKEN")?.VALOR;
        }

        private static async Task<IResourceResult<T>> PostAsync<T>(string url, object corpo) where T : class
        {
            using (var requisicao = new HttpRequestMessage(HttpMethod.Post, url))
            {
                requisicao.Content = new StringContent(JsonConvert.SerializeObject(corpo), Encoding.UTF8, "application/json");
                string conteudo = await EnviarAsync(requisicao);
                return JsonConvert.DeserializeObject<ResourceResult<T>>(conteudo);
            }
        }

        private static async Task<IResourceResult<T>> GetAsync<T>(string url) where T : class
        {
            using (var requisicao = new HttpRequestMessage(HttpMethod.Get, url))
            {
                string conteudo = await EnviarAsync(requisicao);
                return JsonConvert.DeserializeObject<ResourceResult<T>>(conteudo);
            }
        }

        /// <summary>
        /// Envia a requisição e devolve o corpo (o servidor responde as recusas com status 200 e as
        /// mensagens no JSON); um status de erro vira HttpRequestException.
        /// </summary>
        private static async Task<string> EnviarAsync(HttpRequestMessage requisicao)
        {
            using (var resposta = await httpClient.SendAsync(requisicao))
            {
                resposta.EnsureSuccessStatusCode();
                return await resposta.Content.ReadAsStringAsync();
            }
        }
        #endregion
    }
}
