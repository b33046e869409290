/*
 * Runs the help-centre ticket list screen. Both load paths clear Items and refill it from the
 * shared ChamadoService, then write a count message to QtdTotalItens. ListarTodos shows every
 * ticket. The first time the ticket store is empty, it seeds statuses, subjects, ticket types and
 * sample tickets, then reads the store again. Pesquisa runs behind SearchCommand: it filters by
 * the Keyword text or falls back to ListarTodos, and uses IsBusy to refuse a second search while
 * one is running. Single records are read and written as CHAMADO by Guid. The list itself holds
 * vwCHAMADO rows.
 */
using SYSALIX.Garsarel.ATeG.Mobile.CustomComponents;
using SYSALIX.Garsarel.ATeG.Mobile.Customs;
using SYSALIX.Garsarel.ATeG.Mobile.Models;
using SYSALIX.Garsarel.ATeG.Mobile.Services;
using System;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace SYSALIX.Garsarel.ATeG.Mobile.ViewModel.CentralDeAjuda
{
    class CentralDeAjudaViewModel : BaseViewModel
    {
        /// <summary>
        /// Created once in the constructor. Listing, seeding statuses and tickets, lookup and
        /// update all go through this instance.
        /// </summary>
        private ChamadoService serChamado;

        /// <summary>
        /// Get-only and created once, so a bound view keeps the same collection. Changes reach the
        /// view through Clear and Add, never through a new instance.
        /// </summary>
        public ObservableCollection<vwCHAMADO> Items { get; }
        public Command SearchCommand { get; set; }

        /// <summary>
        /// Pesquisa reads and may rewrite this backing field directly. Turning null into "" there
        /// raises no property-changed event.
        /// </summary>
        private string _keyword;
        public string Keyword
        {
            get => this._keyword;
            set
            {
                _keyword = value;
                OnPropertyChanged(nameof(Keyword));
            }
        }

        /// <summary>
        /// Written only through SetQtdTotalItens, so it always reflects Items at the moment of the
        /// last load or failure.
        /// </summary>
        private string _qtdTotalItens;
        public string QtdTotalItens
        {
            get => this._qtdTotalItens;
            set
            {
                _qtdTotalItens = value;
                OnPropertyChanged(nameof(QtdTotalItens));
            }
        }

        public CentralDeAjudaViewModel()
        {
            serChamado = new ChamadoService();
            Items = new ObservableCollection<vwCHAMADO>();
            // The async lambda lets the command start Pesquisa without the caller awaiting it.
            // Overlap is held off by the IsBusy check inside Pesquisa.
            SearchCommand = new Command(async () => await Pesquisa());
        }

        /// <summary>
        /// Returns the stored CHAMADO entity, not the vwCHAMADO row shown in Items. Edits made
        /// through UptItem use this type.
        /// </summary>
        public CHAMADO getChamado(Guid cod)
        {
            return serChamado.GetItemById(cod);
        }

        /// <summary>
        /// Loads every ticket into Items. When the ticket store is empty it first seeds statuses,
        /// subjects, ticket types and demo tickets, then reads the store again. An exception is
        /// shown, leaving Items as far as it got with its count, and IsBusy is always reset on exit.
        /// </summary>
        public async Task ListarTodos()
        {
            try
            {
                // Cleared before the fetch, so a failing fetch leaves an empty list and the catch
                // reports zero records.
                Items.Clear();
                var items = await serChamado.GetItemsAsync();
                // Seeding depends only on the ticket store being empty. Once any ticket exists,
                // none of the statuses, subjects or types below are added again by this method.
                if(items.Count == 0)
                {
                    #region REGISTRO INICIAL DE SITUACAO DE CHAMADO
                    // These two services exist only for seeding. Statuses and tickets are written
                    // through serChamado instead.
                    TipoChamadoService serTipoChamado = new TipoChamadoService();
                    TipoAssuntoChamadoService serTipoAssuntoChamado = new TipoAssuntoChamadoService();

                    // Six statuses with codes 1 to 6, all active and with a null colour. The
                    // seeded tickets below use exactly these codes.
                    foreach (SITUACAO_CHAMADO st in new[]{
                          new SITUACAO_CHAMADO{ COD_SITUACAO_CHAMADO = 1, DSC_SITUACAO = "EM ABERTO", FLG_ATIVO = true, DSC_COR = null}
                        , new SITUACAO_CHAMADO{ COD_SITUACAO_CHAMADO = 2, DSC_SITUACAO = "AGUARDANDO ANÁLISE", FLG_ATIVO = true, DSC_COR = null}
                        , new SITUACAO_CHAMADO{ COD_SITUACAO_CHAMADO = 3, DSC_SITUACAO = "EM ANÁLISE", FLG_ATIVO = true, DSC_COR = null}
                        , new SITUACAO_CHAMADO{ COD_SITUACAO_CHAMADO = 4, DSC_SITUACAO = "RESPONDIDO", FLG_ATIVO = true, DSC_COR = null}
                        , new SITUACAO_CHAMADO{ COD_SITUACAO_CHAMADO = 5, DSC_SITUACAO = "ENCERRADO", FLG_ATIVO = true, DSC_COR = null}
                        , new SITUACAO_CHAMADO{ COD_SITUACAO_CHAMADO = 6, DSC_SITUACAO = "AGUARDANDO RESPOSTA", FLG_ATIVO = true, DSC_COR = null}
                    })
                        serChamado.AddSituacaoChamado(st);
                    #endregion

                    #region REGISTO INICIAL ASSUNTOS CHAMADO
                    // Eleven subjects with codes 3 to 9 and 11 to 14. The seeded tickets refer to
                    // codes 3, 6, 7, 13 and 14 from this set.
                    foreach (TIPO_ASSUNTO_CHAMADO tac in new[]{
                          new TIPO_ASSUNTO_CHAMADO{COD_ASSUNTO_CHAMADO = 3, DSC_ASSUNTO = "Como faço para abrir um chamado na Central de Ajuda?"}
                        , new TIPO_ASSUNTO_CHAMADO{COD_ASSUNTO_CHAMADO = 4, DSC_ASSUNTO = "Como faço para cadastrar um grupo de produtores?"}
                        , new TIPO_ASSUNTO_CHAMADO{COD_ASSUNTO_CHAMADO = 5, DSC_ASSUNTO = "Como faço para cadastrar um produtor?"}
                        , new TIPO_ASSUNTO_CHAMADO{COD_ASSUNTO_CHAMADO = 6, DSC_ASSUNTO = "Como faço para cadastrar uma nova propriedade?"}
                        , new TIPO_ASSUNTO_CHAMADO{COD_ASSUNTO_CHAMADO = 7, DSC_ASSUNTO = "Como faço para cadastrar um novo usuário?"}
                        , new TIPO_ASSUNTO_CHAMADO{COD_ASSUNTO_CHAMADO = 8, DSC_ASSUNTO = "Como faço para cadastrar os dados de uma nova visita (online)?"}
                        , new TIPO_ASSUNTO_CHAMADO{COD_ASSUNTO_CHAMADO = 9, DSC_ASSUNTO = "Tenho dúvidas. Como escolher o tipo e assunto do chamado?"}
                        , new TIPO_ASSUNTO_CHAMADO{COD_ASSUNTO_CHAMADO = 11, DSC_ASSUNTO = "Como faço para cadastrar uma nova propriedade?"}
                        , new TIPO_ASSUNTO_CHAMADO{COD_ASSUNTO_CHAMADO = 12, DSC_ASSUNTO = "Como faço para cadastrar uma nova atividade produtiva?"}
                        , new TIPO_ASSUNTO_CHAMADO{COD_ASSUNTO_CHAMADO = 13, DSC_ASSUNTO = "Posso solicitar a inclusão de uma nova atividade produtiva?"}
                        , new TIPO_ASSUNTO_CHAMADO{COD_ASSUNTO_CHAMADO = 14, DSC_ASSUNTO = "O que é o Plano de Contas?"}

                    })
                    {
                        // Uppercased before storing, so the stored subject text is all capitals.
                        // "Como faço..." becomes "COMO FAÇO...".
                        tac.DSC_ASSUNTO = tac.DSC_ASSUNTO.ToUpper();
                        serTipoAssuntoChamado.AddItem(tac);
                    }
                    #endregion

                    #region REGISTRO INICIAL DE TIPO DE CHAMADO
                    // Thirteen ticket types. All are grouped under code 3 "SISTEMA" except code
                    // 46, which is under code 4 "SERVIÇOS".
                    foreach (TIPO_CHAMADO tc in new[]{
                        new TIPO_CHAMADO { COD_TIPO_CHAMADO = 4, DSC_TIPO_CHAMADO = "Cadastro de propriedades"
                            , COD_TIPO_CHAMADO_AGRUPADOR = 3, DSC_TIPO_CHAMADO_AGRUPADOR = "SISTEMA" }
                        , new TIPO_CHAMADO { COD_TIPO_CHAMADO = 5, DSC_TIPO_CHAMADO = "Cadastro de usuários"
                            , COD_TIPO_CHAMADO_AGRUPADOR = 3, DSC_TIPO_CHAMADO_AGRUPADOR = "SISTEMA" }
                        , new TIPO_CHAMADO { COD_TIPO_CHAMADO = 6, DSC_TIPO_CHAMADO = "Cadastro de produtor"
                            , COD_TIPO_CHAMADO_AGRUPADOR = 3, DSC_TIPO_CHAMADO_AGRUPADOR = "SISTEMA" }
                        , new TIPO_CHAMADO { COD_TIPO_CHAMADO = 7, DSC_TIPO_CHAMADO = "Cadastro de grupo de produtores"
                            , COD_TIPO_CHAMADO_AGRUPADOR = 3, DSC_TIPO_CHAMADO_AGRUPADOR = "SISTEMA" }
                        , new TIPO_CHAMADO { COD_TIPO_CHAMADO = 8, DSC_TIPO_CHAMADO = "Visitas (Cadastro online)"
                            , COD_TIPO_CHAMADO_AGRUPADOR = 3, DSC_TIPO_CHAMADO_AGRUPADOR = "SISTEMA" }
                        , new TIPO_CHAMADO { COD_TIPO_CHAMADO = 9, DSC_TIPO_CHAMADO = "Cadastro da central de ajuda"
                            , COD_TIPO_CHAMADO_AGRUPADOR = 3, DSC_TIPO_CHAMADO_AGRUPADOR = "SISTEMA" }
                        , new TIPO_CHAMADO { COD_TIPO_CHAMADO = 40, DSC_TIPO_CHAMADO = "Baixar aplicativo off-line"
                            , COD_TIPO_CHAMADO_AGRUPADOR = 3, DSC_TIPO_CHAMADO_AGRUPADOR = "SISTEMA" }
                        , new TIPO_CHAMADO { COD_TIPO_CHAMADO = 42, DSC_TIPO_CHAMADO = "Recomendações"
                            , COD_TIPO_CHAMADO_AGRUPADOR = 3, DSC_TIPO_CHAMADO_AGRUPADOR = "SISTEMA" }
                        , new TIPO_CHAMADO { COD_TIPO_CHAMADO = 43, DSC_TIPO_CHAMADO = "Indicadores"
                            , COD_TIPO_CHAMADO_AGRUPADOR = 3, DSC_TIPO_CHAMADO_AGRUPADOR = "SISTEMA" }
                        , new TIPO_CHAMADO { COD_TIPO_CHAMADO = 44, DSC_TIPO_CHAMADO = "Parceiro"
                            , COD_TIPO_CHAMADO_AGRUPADOR = 3, DSC_TIPO_CHAMADO_AGRUPADOR = "SISTEMA" }
                        , new TIPO_CHAMADO { COD_TIPO_CHAMADO = 45, DSC_TIPO_CHAMADO = "Serviços"
                            , COD_TIPO_CHAMADO_AGRUPADOR = 3, DSC_TIPO_CHAMADO_AGRUPADOR = "SISTEMA" }
                        , new TIPO_CHAMADO { COD_TIPO_CHAMADO = 46, DSC_TIPO_CHAMADO = "Solicitação de serviços"
                            , COD_TIPO_CHAMADO_AGRUPADOR = 4, DSC_TIPO_CHAMADO_AGRUPADOR = "SERVIÇOS" }
                        , new TIPO_CHAMADO { COD_TIPO_CHAMADO = 47, DSC_TIPO_CHAMADO = "Erro no sistema"
                            , COD_TIPO_CHAMADO_AGRUPADOR = 3, DSC_TIPO_CHAMADO_AGRUPADOR = "SISTEMA" }
                    })
                    {
                        // Uppercased the same way as the subjects before the insert.
                        tc.DSC_TIPO_CHAMADO = tc.DSC_TIPO_CHAMADO.ToUpper();
                        serTipoChamado.AddItem(tc);
                    }
                    #endregion

                    #region REGISTRO INICIAL CHAMADOS
                    // Thirteen sample tickets with codes 7 to 19. Their dates step one day apart
                    // from six days before now to six days after, with code 13 dated now. Their
                    // status codes run 1 to 6 and then repeat. Each type/subject pair used, (9,3),
                    // (5,7), (4,6), (47,13) and (46,14), names a type and a subject seeded above.
                    // Messages are stored as HTML with character entities.
                    foreach (CHAMADO ca in new[] {
                        new CHAMADO {
                            // Utils.DateTimeNow is called separately for each ticket, so the
                            // offsets are relative to slightly different instants.
                            COD_CHAMADO = 7, DAT_INCLUSAO = Utils.DateTimeNow().AddDays(-6),
                            COD_TIPO_CHAMADO = 9, COD_ASSUNTO_CHAMADO = 3,
                            DSC_MENSAGEM = "<p>Posso abrir um chamado para outro supervisor?</p>" ,
                            COD_SITUACAO_CHAMADO = 1 }
                        , new CHAMADO {
                            COD_CHAMADO = 8, DAT_INCLUSAO = Utils.DateTimeNow().AddDays(-5),
                            COD_TIPO_CHAMADO = 9, COD_ASSUNTO_CHAMADO = 3,
                            DSC_MENSAGEM = "<p>BOA TARDE, FAZENDO O CADASTRO DOS PRODUTORES NESTE SISTEMA, ALGUNS TEM O NOME E CPF AO LADO, E OUTROS N&Atilde;O, N&Atilde;O SEI O QUE FAZER, TEM UM PRODUTOR QUE FOI DUAS VEZES CADASTRADO. O QUE DEVO FAZER. SEGUE UMA IMAGEM.</p>",
                            COD_SITUACAO_CHAMADO = 2 }
                        , new CHAMADO {
                            COD_CHAMADO = 9, DAT_INCLUSAO = Utils.DateTimeNow().AddDays(-4),
                            COD_TIPO_CHAMADO = 9, COD_ASSUNTO_CHAMADO = 3,
                            DSC_MENSAGEM = "<p>N&atilde;o consigo selecionar o tipo de chamado e por conseguinte o Assunto.</p>",
                            COD_SITUACAO_CHAMADO = 3 }
                        , new CHAMADO {
                            COD_CHAMADO = 10, DAT_INCLUSAO = Utils.DateTimeNow().AddDays(-3),
                            COD_TIPO_CHAMADO = 5, COD_ASSUNTO_CHAMADO = 7,
                            DSC_MENSAGEM = "<p>Como fa&ccedil;o para excluir uma propriedade j&aacute; vinculada no software?</p>",
                            COD_SITUACAO_CHAMADO = 4 }
                        , new CHAMADO {
                            COD_CHAMADO = 11, DAT_INCLUSAO = Utils.DateTimeNow().AddDays(-2),
                            COD_TIPO_CHAMADO = 5, COD_ASSUNTO_CHAMADO = 7,
                            DSC_MENSAGEM = "<p>Quando estou corrigindo as inconsist&ecirc;ncias nas visitas e coloco acento em alguma palavra ela deconfigura</p>",
                            COD_SITUACAO_CHAMADO = 5 }
                        , new CHAMADO {
                            COD_CHAMADO = 12, DAT_INCLUSAO = Utils.DateTimeNow().AddDays(-1),
                            COD_TIPO_CHAMADO = 9, COD_ASSUNTO_CHAMADO = 3,
                            DSC_MENSAGEM = "<p>COMO FA&Ccedil;O PARA INSERIR O SUPERVISOR , O T&Eacute;CNICO E A DATA DE INICIO DAS ATIVIDADES?</p>",
                            COD_SITUACAO_CHAMADO = 6 }
                        , new CHAMADO {
                            COD_CHAMADO = 13, DAT_INCLUSAO = Utils.DateTimeNow(),
                            COD_TIPO_CHAMADO = 5, COD_ASSUNTO_CHAMADO = 7,
                            DSC_MENSAGEM = "<p>como eu fa&ccedil;o para realizar o cadastro do produtor sendo que ele n&atilde;o tem email e sendo assim eu n&atilde;o consigo cadastr&aacute; - lo! como eu posso proseguir???</p>",
                            COD_SITUACAO_CHAMADO = 1 }
                        , new CHAMADO {
                            COD_CHAMADO = 14, DAT_INCLUSAO = Utils.DateTimeNow().AddDays(1),
                            COD_TIPO_CHAMADO = 5, COD_ASSUNTO_CHAMADO = 7,
                            DSC_MENSAGEM = "<p>a op&ccedil;&atilde;o de selecionar &nbsp;o programa Mais leite n&atilde;o tem nos cadastramentos ou produtores vinculados antigamente, como fa&ccedil;o para corrigi - los???</p>",
                            COD_SITUACAO_CHAMADO = 2 }
                        , new CHAMADO {
                            COD_CHAMADO = 15, DAT_INCLUSAO = Utils.DateTimeNow().AddDays(2),
                            COD_TIPO_CHAMADO = 4, COD_ASSUNTO_CHAMADO = 6,
                            DSC_MENSAGEM = "<p>Boa tarde,</p><p>N&atilde;o consegue alterar o v&iacute;nculo das pessoas cadastradas na propriedade.</p><p>Segue anexo.</p>",
                            COD_SITUACAO_CHAMADO = 3 }
                        , new CHAMADO {
                            COD_CHAMADO = 16, DAT_INCLUSAO = Utils.DateTimeNow().AddDays(3),
                            COD_TIPO_CHAMADO = 4, COD_ASSUNTO_CHAMADO = 6,
                            DSC_MENSAGEM = "<h2>Na aba de Recomenda&ccedil;&otilde;es:</h2><h2 class=\"MsoNormal\">Na aba de recomenda&ccedil;&atilde;o deixar em aberto para editar.</h2>",
                            COD_SITUACAO_CHAMADO = 4 }
                        , new CHAMADO {
                            COD_CHAMADO = 17, DAT_INCLUSAO = Utils.DateTimeNow().AddDays(4),
                            COD_TIPO_CHAMADO = 47, COD_ASSUNTO_CHAMADO = 13,
                            DSC_MENSAGEM = "<p>Boa tarde !!!!</p><p>Nao estou conseguindo sincronizar !</p>",
                            COD_SITUACAO_CHAMADO = 5 }
                        , new CHAMADO {
                            COD_CHAMADO = 18, DAT_INCLUSAO = Utils.DateTimeNow().AddDays(5),
                            COD_TIPO_CHAMADO = 47, COD_ASSUNTO_CHAMADO = 13,
                            DSC_MENSAGEM = "<p>Produtora Ana Pereira Lima aparece no agendamento 13 visitas no dia 09/10/17</p>",
                            COD_SITUACAO_CHAMADO = 6 }
                        , new CHAMADO {
                            COD_CHAMADO = 19, DAT_INCLUSAO = Utils.DateTimeNow().AddDays(6),
                            COD_TIPO_CHAMADO = 46, COD_ASSUNTO_CHAMADO = 14,
                            DSC_MENSAGEM = "<p>Bom dia, gostaria de atualizar o sistema para a vers&atilde;o atual.</p><p>Obrigado.</p><p>&nbsp;</p>",
                            COD_SITUACAO_CHAMADO = 1 }
                    })
                        serChamado.AddItem(ca);

                    #endregion
                    // Reads the store again so Items shows what was actually stored, as vwCHAMADO
                    // rows, rather than the CHAMADO objects built above.
                    items = await serChamado.GetItemsAsync();
                }
                foreach (vwCHAMADO item in items)
                    AddItem(item);

                // Example: after a fresh seed with all thirteen tickets read back, this sets "13
                // chamados encontrados!".
                SetQtdTotalItens();
            }
            catch (Exception ex)
            {
                // The count matches what is left in the list, and the failure is shown.
                SetQtdTotalItens();
                ToastMessage.DangerAlert(ex.Message);
            }
            finally
            {
                // ListarTodos never sets IsBusy to true. When Pesquisa calls it, this clears the
                // flag Pesquisa set, before Pesquisa's own finally runs.
                IsBusy = false;
            }
        }

        /// <summary>
        /// The only caller shown is SearchCommand. A non-empty keyword other than exactly "*" runs
        /// a filtered search. "*", "" and null all list everything.
        /// </summary>
        async Task Pesquisa()
        {
            try
            {
                // A search started while IsBusy is true returns without touching Items.
                if (IsBusy)
                    return;

                IsBusy = true;

                // Cleared here as well as in ListarTodos, so a failing filtered search leaves an
                // empty list.
                Items.Clear();
                if (_keyword == null) _keyword = "";
                // The length test uses the untrimmed text. "*" lists all, but " *" fails the
                // equality test and is searched as "*" after trimming. " Erro " is sent as "erro".
                if (_keyword.Length >= 1 && _keyword != "*")
                {
                    // The trimmed, lowercased keyword is passed to the service. How it matches is
                    // decided there.
                    foreach (vwCHAMADO item in await serChamado.GetItemsAsync(_keyword.Trim().ToLower()))
                        AddItem(item);

                    SetQtdTotalItens();
                }
                else if (_keyword == "*")
                {
                    await ListarTodos();
                }
                else
                {
                    await ListarTodos();
                }
            }
            catch (Exception ex)
            {
                // The count matches what is left in the list, and the failure is shown.
                SetQtdTotalItens();
                ToastMessage.DangerAlert(ex.Message);
            }
            finally
            {
                IsBusy = false;
            }
        }

        /// <summary>
        /// Both load paths add through here, one row at a time, so the bound view gets one add
        /// notification per row.
        /// </summary>
        private void AddItem(vwCHAMADO item)
        {
            Items.Add(item);
        }

        /// <summary>
        /// An empty list gives "Nenhum registro encontrado!". A list of 4 gives "4 chamados
        /// encontrados!".
        /// </summary>
        private void SetQtdTotalItens()
        {
            if (Items.Count == 0)
                QtdTotalItens = "Nenhum registro encontrado!";
            else
                QtdTotalItens = $"{Items.Count} chamados encontrados!";
        }

        /// <summary>
        /// Stamps DAT_ALTERACAO on the passed entity before saving, so the caller's object carries
        /// the new change time too.
        /// </summary>
        public void UptItem(CHAMADO item)
        {
            item.DAT_ALTERACAO = Utils.DateTimeNow();
            serChamado.UptItem(item);
        }
    }
}
