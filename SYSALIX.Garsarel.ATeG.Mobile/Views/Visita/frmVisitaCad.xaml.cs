/*
 * Form page that creates or edits a field visit. The user picks a date, a visit-order slot on that
 * day, a property and a reference month, and sets the coleta de dados and retorno toggles; the
 * page writes these into a VISITA through VisitaCadViewModel. The edit constructor fills the
 * controls from the stored visit through CarregaDados. It then locks what can no longer change:
 * the property, the date and toggles after check-in, and the toggles when a return visit exists.
 * Free slots come from getOrdensVisita for the chosen date and are rebuilt whenever the date
 * changes; an empty list hides Save behind a limit warning. Saving runs a confirmation, a per-day
 * limit check, ValidaDados, CarregaRow and SalvaDados in that order, then closes the page and
 * raises ListarTodos or ListarPropriedade for the caller.
 */
using System;
using System.Collections.Generic;
using Acr.UserDialogs;
using SYSALIX.Garsarel.ATeG.Mobile.CustomComponents;
using SYSALIX.Garsarel.ATeG.Mobile.Customs;
using SYSALIX.Garsarel.ATeG.Mobile.Models;
using SYSALIX.Garsarel.ATeG.Mobile.ViewModel.Visita;
using SYSALIX.Garsarel.ATeG.Mobile.Views.Modals;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SYSALIX.Garsarel.ATeG.Mobile.Views.Visita
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class frmVisitaCad : ContentPage
    {
        VisitaCadViewModel viewModel;
        PROPRIEDADE Propriedade;
        REFERENCIA_DTO Referencia;
        VISITA Visita;
        DateTime? DataUltimaSincronizacao;
        /// <summary>
        /// Order the visit had when the edit form opened, or 0 if it had none. SalvaDados compares
        /// it with the saved order to decide whether the other visits of that day must be
        /// renumbered.
        /// </summary>
        int _oldOrdemVisita;
        /// <summary>
        /// Editando is set only by the edit constructor and switches slot handling, reference
        /// auto-selection and the save path. ToastVisita asks OnAppearing to show the no-visits
        /// toast once.
        /// </summary>
        bool Editando, ToastVisita;
        /// <summary>
        /// Shared colors for the active and inactive look of the property and reference panels.
        /// </summary>
        static Color _enabledColor = Color.FromHex("#007B6F");
        static Color _disabledColor = Color.FromHex("#CACCD0");

        /// <summary>
        /// Raised after an existing visit is updated, while ListarTodos is raised after a new one
        /// is added; both carry the saved VISITA.
        /// </summary>
        public event EventHandler<VISITA> ListarPropriedade;
        public event EventHandler<VISITA> ListarTodos;

        public frmVisitaCad()
        {
            InitializeComponent();

            cboData.Date = Utils.DateTimeNow();

            Visita = new VISITA();
            viewModel = new VisitaCadViewModel();

            // Must run after viewModel is assigned, because _checkOrdemVisita returns early while
            // it is null.
            _checkOrdemVisita();
        }

        public frmVisitaCad(DateTime data, bool _toastVisita = false)
        {
            InitializeComponent();

            // Only this constructor can request the no-visits toast shown in OnAppearing.
            ToastVisita = _toastVisita;
            cboData.Date = data;
            Visita = new VISITA();
            viewModel = new VisitaCadViewModel();

            _checkOrdemVisita();
        }

        public frmVisitaCad(VISITA _Visita)
        {
            InitializeComponent();

            Visita = _Visita;
            _oldOrdemVisita = (_Visita.NU_ORDEM_VISITA.HasValue ? _Visita.NU_ORDEM_VISITA.Value : 0);
            viewModel = new VisitaCadViewModel();
            Editando = true;

            lblTitle.Text = "Editando Visita";

            // CarregaDados runs first so the date, toggles and panels reflect the stored visit.
            // _checkOrdemVisita then builds the slot list for the visit's own date, and
            // _selectedOrdemVisita selects the visit's current slot in it.
            CarregaDados();
            _checkOrdemVisita();
            _selectedOrdemVisita();
        }

        private void CarregaDados()
        {
            VISITA _visitaRetorno = null;
            try
            {
                cboData.Date = Visita.DAT_VISITA.Date;
                flgColetaDados.IsToggled  = Visita.FLG_COLETA_DADOS;
                flgVisitaRetorno.IsToggled = Visita.FLG_RETORNO;

                string _label = string.Empty;

                if (Visita.COD_PROPRIEDADE != null)
                {
                    // When editing, the property is shown but locked: inactive and not clickable.
                    this.Propriedade = viewModel.getPropriedade(Visita.COD_PROPRIEDADE);
                    _painelPropriedade(false, false);
                }

                if (Visita.DAT_REFERENCIA != null) _label = Visita.DAT_REFERENCIA.ToString("MM/yyyy");

                // A return visit is tied to the visit it follows, so that visit's date becomes the
                // earliest date the picker allows.
                if (Visita.FLG_RETORNO)
                {
                    Referencia = viewModel.getReferenciaByVisitaRetorno(Visita);
                    if (Referencia != null)
                    {
                        _label = _label + string.Format(" ({0})", Referencia.LABEL_VISITA.ToUpper());
                        cboData.MinimumDate = Referencia.DAT_VISITA.Value;
                    }
                }
                else
                {
                    // For an ordinary visit, look for a return visit made after it. If one exists,
                    // the toggles are frozen, this visit cannot move past the return's date, and
                    // the reference panel is locked showing that date.
                    _visitaRetorno = viewModel.verificaVisitaRetorno(Visita);
                    Referencia = new REFERENCIA_DTO { DAT_REFERENCIA = Visita.DAT_REFERENCIA };
                    if (_visitaRetorno != null)
                    {
                        lblVisitaRetorno.IsEnabled = false;
                        flgVisitaRetorno.IsEnabled = false;
                        lblColetaDados.IsEnabled = false;
                        flgColetaDados.IsEnabled = false;
                        cboData.MaximumDate = _visitaRetorno.DAT_VISITA;
                        _painelReferencia(false, false, _label + string.Format(" (Retorno: {0})", _visitaRetorno.DAT_VISITA.ToString("dd/MM/yyyy")));
                    }
                }

                // No return visit was found, so the reference stays editable.
                if (_visitaRetorno == null)
                    _painelReferencia(true, true, _label);

                // Once a real check-in exists (not MinValue), the date and toggles are frozen. The
                // reference panel is locked too, unless the return branch already locked it with
                // its own label.
                if (Visita.DAT_CHECKIN != null && Visita.DAT_CHECKIN != DateTime.MinValue)
                {
                    lblData.IsEnabled = false;
                    cboData.IsEnabled = false;
                    lblVisitaRetorno.IsEnabled = false;
                    flgVisitaRetorno.IsEnabled = false;
                    lblColetaDados.IsEnabled = false;
                    flgColetaDados.IsEnabled = false;

                    if (_visitaRetorno == null)
                        _painelReferencia(false, false, _label);
                }
            }
            catch (Exception ex) { }
        }

        private void _checkOrdemVisita()
        {
            if (viewModel == null) return;

            grdAvisos.IsVisible = false;
            cboOrdemDaVisita.IsEnabled = true;
            btnSalvar.IsVisible = true;
            lblOrdemDaVisita.IsEnabled = true;

            // Free order slots for the day; when editing, the lookup uses the visit's stored date.
            List<int> ordemVisitas = viewModel.getOrdensVisita(Editando ? Visita.DAT_VISITA : cboData.Date);

            /*** padrão para edição atual ***/
            if (Editando)
            {
                // The visit's own slot is not among the free ones, so it is added back and the
                // list sorted. For example, free slots [3, 4] with own order 2 give 2ª, 3ª and 4ª
                // Visita.
                if (Visita.NU_ORDEM_VISITA.HasValue)
                {
                    cboOrdemDaVisita.Items.Clear();
                    ordemVisitas.Add(Visita.NU_ORDEM_VISITA.Value);
                    ordemVisitas.Sort();
                }
            }

            // For a new visit an empty list means the day is full: the warning is shown, Save is
            // hidden and the property is locked. An edit keeps the form usable.
            if (ordemVisitas.Count > 0)
            {
                foreach (int _ordem in ordemVisitas) cboOrdemDaVisita.Items.Add(_ordem.ToString() + "ª Visita");
            }
            else if (!Editando) this._limiteVisitasAtingido();

            // New visits default to the first free slot; edits get their selection afterwards from
            // _selectedOrdemVisita.
            if (!Editando) cboOrdemDaVisita.SelectedIndex = 0;
        }

        /// <summary>
        /// Undoes _limiteVisitasAtingido when a date with free slots is picked. The property panel
        /// and coleta toggle are reopened only for new visits, because editing keeps the property
        /// locked.
        /// </summary>
        private void _liberaLimiteVisitas()
        {
            if (!Editando)
            {
                lblColetaDados.IsEnabled = true;
                flgColetaDados.IsEnabled = true;
                lblPropriedade.IsEnabled = true;
                this._painelPropriedade(true, true);
            }
            grdAvisos.IsVisible = false;
            btnSalvar.IsVisible = true;
            lblOrdemDaVisita.IsEnabled = true;
            cboOrdemDaVisita.IsEnabled = true;
        }

        private void _limiteVisitasAtingido()
        {
            this.lblAvisos.Text = "Limite de visitas atingido!";

            grdAvisos.IsVisible = true;
            btnSalvar.IsVisible = false;
            lblPropriedade.IsEnabled = false;
            lblOrdemDaVisita.IsEnabled = false;
            cboOrdemDaVisita.IsEnabled = false;
            this._painelPropriedade(false, false);
        }

        /// <summary>
        /// The period comes from the current clock hour, not from the visit date: 09h gives "M",
        /// while 12h and later give "V".
        /// </summary>
        private string _selecionaPeriodo()
        {
            int _plantaoAtual = Int32.Parse(Utils.DateTimeNow().ToString("HH"));
            if (_plantaoAtual < 12) return "M";
            else return "V";
        }

        /// <summary>
        /// Reverses the "Nª Visita" labels built in _checkOrdemVisita and CboData_DateSelected.
        /// Only 1 to 4 are recognised; anything else, including no selection, throws, and the save
        /// handler shows the message.
        /// </summary>
        private int _selecionaOrdemVisita()
        {
            switch (cboOrdemDaVisita.SelectedItem as string)
            {
                case "1ª Visita": return 1;
                case "2ª Visita": return 2;
                case "3ª Visita": return 3;
                case "4ª Visita": return 4;
            }

            throw new Exception("Nenhuma ordem de visita selecionada!");
        }

        /// <summary>
        /// Selects the visit's stored order. A null order or one outside 1 to 4 leaves the
        /// selection unchanged.
        /// </summary>
        private void _selectedOrdemVisita()
        {
            switch (Visita.NU_ORDEM_VISITA)
            {
                case 1:
                    cboOrdemDaVisita.SelectedItem = "1ª Visita";
                    break;
                case 2:
                    cboOrdemDaVisita.SelectedItem = "2ª Visita";
                    break;
                case 3:
                    cboOrdemDaVisita.SelectedItem = "3ª Visita";
                    break;
                case 4:
                    cboOrdemDaVisita.SelectedItem = "4ª Visita";
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Handler for the property list. A new property invalidates the chosen reference, so the
        /// reference is cleared before the panel is re-enabled.
        /// </summary>
        private void PropriedadeSelecionada(object sender, PROPRIEDADE prop)
        {
            using (var _loading = UserDialogs.Instance.Loading())
            {
                this.Propriedade = prop;

                //ao selecionar a propriedade, limpa o campo referência;
                ReferenciaSelecionada(null, null);
                //habilita o painel da propriedade;
                _painelPropriedade(true, true);

                // For new visits, the previous-month reference is picked automatically when one
                // exists; otherwise the reference picker opens right away.
                if (!Editando)
                {
                    //verifica regra da referência;
                    REFERENCIA_DTO _regraReferencia = this._verificaRegraReferencia();
                    if (_regraReferencia != null) ReferenciaSelecionada(null, _regraReferencia);
                    else btnReferencias_Clicked(null, null);
                }
            }
        }

        /// <summary>
        /// Looks for the enabled reference of the month before the visit date, matching both month
        /// and year: a January visit matches a December reference of the year before. If several
        /// match, the last one in the list wins. Returns null when there is no property or no
        /// match.
        /// </summary>
        private REFERENCIA_DTO _verificaRegraReferencia()
        {
            if (this.Propriedade == null) return null;

            REFERENCIA_DTO _regra = null;
            // The list depends on the return toggle, so the result can change after that toggle
            // changes.
            ReferenciaViewModel _viewModel = new ReferenciaViewModel(this.Propriedade.ROWID, flgVisitaRetorno.IsToggled);
            List<REFERENCIA_DTO> referencias = _viewModel.ListaReferenciasPropriedade(this.Propriedade.ROWID);

            foreach (REFERENCIA_DTO _ref in referencias)
            {
                if (!_ref.disabled)
                {
                    if (_ref.DAT_REFERENCIA.HasValue && _ref.DAT_REFERENCIA.Value.Month == cboData.Date.AddMonths(-1).Month)
                    {
                        if (_ref.DAT_REFERENCIA.Value.Year == cboData.Date.AddMonths(-1).Year)
                        {
                            _regra = _ref;
                        }
                    }
                }
            }

            return _regra;
        }

        /// <summary>
        /// Handler for the reference list and for internal resets; null returns the panel to
        /// SELECIONE.
        /// </summary>
        private void ReferenciaSelecionada(object sender, REFERENCIA_DTO _referencia)
        {
            Referencia = _referencia;

            if (_referencia == null)
            {
                _painelReferencia(true, true);
                return;
            }

            string _label = _referencia.LABEL;
            // In return mode the label names the visit being returned to, and the picker's minimum
            // date is raised to that visit's date. The alert is not awaited, so the reference is
            // still applied; ValidaDados refuses the save later if the date is still earlier.
            if (flgVisitaRetorno.IsToggled)
            {
                _label = _label + string.Format(" ({0})", _referencia.LABEL_VISITA.ToUpper());

                if (cboData.Date < Referencia.DAT_VISITA.Value.Date)
                {
                    this.DisplayAlert("Ooops...", "A data da visita retorno deve ser superior a da Visita.", "OK");
                }

                cboData.MinimumDate = Referencia.DAT_VISITA.Value;
            }

            _painelReferencia(true, true, _label);
        }

        /// <summary>
        /// Throws, with the message shown to the user, on the first missing item: property, then a
        /// reference with a month, then for return visits a date not earlier than the referenced
        /// visit's.
        /// </summary>
        private void ValidaDados()
        {
            if (cboData.Date == null)
            {
                throw new Exception("Informe a Data da Visita!");
            }

            if (this.Propriedade == null || this.Propriedade.ROWID == null)
            {
                throw new Exception("Informe a Propriedade!");
            }

            if (Referencia == null || Referencia.DAT_REFERENCIA == null)
            {
                throw new Exception("Informe a Referência!");
            }

            if (flgVisitaRetorno.IsToggled)
            {
                if (cboData.Date < Referencia.DAT_VISITA.Value.Date)
                {
                    throw new Exception("A data da visita retorno deve ser superior a da Visita.");
                }
            }
        }

        private void _validaVisitas()
        {
            if (cboData.Date == null || cboOrdemDaVisita.SelectedIndex == null)
            {
                throw new Exception("Campo(s) Data e Ordem da Visita(s) é(são) obrigatório(s)!");
            }
        }

        /// <summary>
        /// Copies the form into Visita. Relies on ValidaDados having passed, because it
        /// dereferences Propriedade and Referencia.DAT_REFERENCIA.Value; the property's activity,
        /// producer and project codes are copied along with its ROWID.
        /// </summary>
        private void CarregaRow()
        {
            Visita.DAT_VISITA = cboData.Date;
            Visita.NU_PERIODO = _selecionaPeriodo();
            Visita.DAT_REFERENCIA = Referencia.DAT_REFERENCIA.Value;
            Visita.COD_PROPRIEDADE = Propriedade.ROWID;
            Visita.COD_ATIVIDADE = Propriedade.COD_ATIVIDADE;
            Visita.COD_PRODUTOR = Propriedade.COD_PRODUTOR;
            Visita.COD_PROJETO = Propriedade.COD_PROJETO;
            Visita.NU_ORDEM_VISITA = _selecionaOrdemVisita();
            Visita.FLG_COLETA_DADOS = flgColetaDados.IsToggled;
            Visita.FLG_RETORNO = flgVisitaRetorno.IsToggled;
        }

        /// <summary>
        /// New visits are added and ListarTodos is raised; edits are updated and ListarPropriedade
        /// is raised. When the slot changed, UptAndAdjustVisitOrder also receives the old order to
        /// renumber the day. PopAsync is not awaited, so the event and toast run while the page is
        /// closing.
        /// </summary>
        private void SalvaDados()
        {
            if (!Editando)
            {
                viewModel.AddItem(Visita);
                Navigation.PopAsync();
                ListarTodos?.Invoke(this, Visita);
                ToastMessage.SuccessAlert("Adicionado com Sucesso!");
            }
            else
            {
                if (_oldOrdemVisita == Visita.NU_ORDEM_VISITA)
                {
                    viewModel.UptItem(Visita);
                }
                else
                {
                    //ajustando ordem das visitas (VISIT_DIA_OLD e VISIT_DAY_NEW)
                    viewModel.UptItem(Visita);
                    viewModel.UptAndAdjustVisitOrder(Visita, _oldOrdemVisita);
                }

                Navigation.PopAsync();
                ListarPropriedade?.Invoke(this, Visita);
                ToastMessage.InfoAlert("Atualizado com Sucesso!");
            }
        }

        /// <summary>
        /// Coleta de dados visits skip check-in/check-out, so they need confirmation first;
        /// answering NÃO returns with nothing saved.
        /// </summary>
        private async void btnSalvar_Clicked(object sender, EventArgs e)
        {
            try
            {
                bool flgSalva = true;

                if (flgColetaDados.IsToggled) flgSalva = await DisplayAlert("SALVAR", "Deseja realmente SALVAR a visita como Coleta de Dados?\n\nVisita coleta de dados não será realizado o check-in/check-out.", "SIM", "NÃO");

                if (flgSalva == false) return;


                using (var _loading = UserDialogs.Instance.Loading())
                {
                    await System.Threading.Tasks.Task.Delay(100);

                    // Refuses a date that already has 4 or more visits, except the visit's own
                    // stored date, where the visit itself counts among them.
                    if ((await this.viewModel.GetQtdItemsToDate(this.cboData.Date)) >= 4 && Visita.DAT_VISITA.Date != this.cboData.Date.Date) throw new Exception("Limite de visitas atingido para esse dia!");

                    // Order matters: validation comes before CarregaRow, which assumes property
                    // and reference exist, and CarregaRow comes before SalvaDados. Any exception
                    // ends in the alert below.
                    ValidaDados();
                    _validaVisitas();
                    CarregaRow();
                    SalvaDados();
                }
            }
            catch (Exception ex)
            {
                await DisplayAlert("Ooops...", ex.Message, "OK");
            }
        }

        private void btnPropriedades_Clicked(object sender, EventArgs e)
        {
            try
            {
                // The current property is passed as preselection only when it has a name; this
                // page then listens for the chosen item.
                frmListaPropriedades _list = new Modals.frmListaPropriedades(this.Propriedade != null && this.Propriedade.NM_IMOVEL != "" ? this.Propriedade : null, false);
                _list.ItemSelecionado += PropriedadeSelecionada;
                Navigation.PushAsync(_list);
            }
            catch (Exception ex) { }
        }

        async void btnReferencias_Clicked(object sender, EventArgs e)
        {
            try
            {
                if (this.Propriedade == null || this.Propriedade.ROWID == null) throw new Exception("Selecione a Propriedade!");

                // The reference list is filtered by property and return mode; the current
                // reference is preselected only if it has a month.
                var _ref = new frmListaReferencias(this.Propriedade.ROWID, flgVisitaRetorno.IsToggled, Referencia != null && Referencia.DAT_REFERENCIA != null ? Referencia : null);
                _ref.ItemSelecionado += ReferenciaSelecionada;
                await Navigation.PushAsync(_ref);
            }
            catch (Exception ex) { await DisplayAlert("Ooops...", ex.Message, "OK"); }
        }

        private void btnClose_Clicked(object sender, EventArgs e)
        {
            try { Navigation.PopAsync(); }
            catch (Exception ex) { }
        }

        private void CboData_DateSelected(object sender, DateChangedEventArgs e)
        {
            try
            {
                // Rebuilds the slot list for the newly chosen date, then shows the limit warning
                // or lifts it.
                cboOrdemDaVisita.Items.Clear();

                if (viewModel != null)
                {
                    List<int> ordemVisitas = viewModel.getOrdensVisita(cboData.Date);
                    // Back on the edited visit's own date, its own slot is offered again, as in
                    // _checkOrdemVisita, and chosen.
                    bool _diaDaVisita = Editando && Visita.NU_ORDEM_VISITA.HasValue && Visita.DAT_VISITA.Date == cboData.Date.Date;
                    if (_diaDaVisita)
                    {
                        ordemVisitas.Add(Visita.NU_ORDEM_VISITA.Value);
                        ordemVisitas.Sort();
                    }

                    if (ordemVisitas.Count == 0) this._limiteVisitasAtingido();
                    else
                    {
                        foreach (int _ordem in ordemVisitas) cboOrdemDaVisita.Items.Add(_ordem.ToString() + "ª Visita");
                        cboOrdemDaVisita.SelectedIndex = 0;
                        // Index 0 is selected first; on the edited visit's own day, its stored
                        // slot then overrides that.
                        if (_diaDaVisita) _selectedOrdemVisita();

                        _liberaLimiteVisitas();
                    }
                }

                // Only new visits get the previous-month reference applied; unlike
                // PropriedadeSelecionada, the picker is not opened when nothing matches.
                if (!Editando)
                {
                    //verifica regra da referência;
                    REFERENCIA_DTO _regraReferencia = this._verificaRegraReferencia();
                    if (_regraReferencia != null) ReferenciaSelecionada(null, _regraReferencia);
                }
            }
            catch (Exception ex) { }
        }

        /// <summary>
        /// active sets the colors, clickable enables the button, and text defaults to SELECIONE.
        /// </summary>
        private void _painelReferencia(bool active = true, bool clickable = true, string text = "SELECIONE")
        {
            btnReferencias.IsEnabled = clickable;

            btnReferencias.Text = text;
            if (active)
            {
                btnReferencias.BorderColor = _enabledColor;
                btnReferencias.TextColor = _enabledColor;
                lblReferencia.TextColor = _enabledColor;
            }
            else
            {
                btnReferencias.BorderColor = _disabledColor;
                btnReferencias.TextColor = _disabledColor;
                lblReferencia.TextColor = _disabledColor;
            }
        }

        private void _painelPropriedade(bool active = true, bool clickable = true)
        {
            btnPropriedades.IsEnabled = clickable;

            if (active)
            {
                btnPropriedades.BorderColor = _enabledColor;
                btnPropriedades.TextColor = _enabledColor;
                lblPropriedade.TextColor = _enabledColor;
            }
            else
            {
                btnPropriedades.BorderColor = _disabledColor;
                btnPropriedades.TextColor = _disabledColor;
                lblPropriedade.TextColor = _disabledColor;
            }

            // The button shows the property's NM_IMOVEL, or SELECIONE when no property is chosen.
            if (this.Propriedade != null) btnPropriedades.Text = this.Propriedade?.NM_IMOVEL;
            else btnPropriedades.Text = "SELECIONE";
        }

        /// <summary>
        /// Coleta de dados and retorno exclude each other: turning coleta on disables and clears
        /// retorno. Skipped once the visit has a check-in, where both stay locked.
        /// </summary>
        private void flgColetaDados_Toggled(object sender, ToggledEventArgs e)
        {
            if (!Visita.DAT_CHECKIN.HasValue)
            {
                lblVisitaRetorno.IsEnabled = !flgColetaDados.IsToggled;
                flgVisitaRetorno.IsEnabled = !flgColetaDados.IsToggled;

                if (flgColetaDados.IsToggled) flgVisitaRetorno.IsToggled = false;
            }
        }

        /// <summary>
        /// Turning retorno on clears coleta, and turning it off removes the minimum date set by
        /// ReferenciaSelecionada. Any chosen reference is dropped, because the reference list
        /// differs by return mode.
        /// </summary>
        private void flgVisitaRetorno_Toggled(object sender, ToggledEventArgs e)
        {
            lblColetaDados.IsEnabled = !flgVisitaRetorno.IsToggled;
            flgColetaDados.IsEnabled = !flgVisitaRetorno.IsToggled;

            if (flgVisitaRetorno.IsToggled) flgColetaDados.IsToggled = false;
            else cboData.MinimumDate = DateTime.MinValue;

            if (Referencia != null)
            {
                ReferenciaSelecionada(null, null);
            }
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // The flag is reset before the toast shows, so returning from the property or
            // reference pages, which triggers OnAppearing again, does not repeat it.
            if (ToastVisita)
            {
                ToastVisita = false;
                ToastMessage.LongAlert("Nenhuma visita encontrada!");
            }
        }
    }
}
