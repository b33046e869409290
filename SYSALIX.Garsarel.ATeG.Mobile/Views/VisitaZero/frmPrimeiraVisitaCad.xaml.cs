/*
 * Drives a Xamarin.Forms page that creates or edits a first visit (FLG_PRIMEIRA_VISITA) for a
 * property, built from a date, a property, a reference month and a visit order. Creating starts
 * from the current date or a given date; editing loads an existing VISITA and locks fields that
 * must not change. The order picker is refilled from VisitaCadViewModel.getOrdensVisita whenever
 * the date is set; an empty list shows the limit warning and hides the save button. Property and
 * reference are chosen on pushed list pages that call back through their ItemSelecionado events.
 * Saving runs a per-day count check, ValidaDados, CarregaRow and SalvaDados in that order, then
 * pops the page and raises ListarTodos.
 */
using Acr.UserDialogs;
using SYSALIX.Garsarel.ATeG.Mobile.CustomComponents;
using SYSALIX.Garsarel.ATeG.Mobile.Customs;
using SYSALIX.Garsarel.ATeG.Mobile.Models;
using SYSALIX.Garsarel.ATeG.Mobile.ViewModel.Visita;
using SYSALIX.Garsarel.ATeG.Mobile.Views.Modals;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using Xamarin.Forms.Xaml;

namespace SYSALIX.Garsarel.ATeG.Mobile.Views.VisitaZero
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class frmPrimeiraVisitaCad : ContentPage
    {
        /// <summary>
        /// Shared by _painelReferencia and _painelPropriedade: the first colours an active panel,
        /// the second an inactive one.
        /// </summary>
        private static Color _enabledColor = Color.FromHex("#007B6F");
        private static Color _disabledColor = Color.FromHex("#CACCD0");

        private VisitaCadViewModel viewModel;
        private PROPRIEDADE Propriedade;
        private REFERENCIA_DTO Referencia;
        private VISITA Visita;

        /// <summary>
        /// Order the edited visit had when the page opened, with 0 when it had none; SalvaDados
        /// compares it with the new order to decide whether the other visits must be reordered.
        /// </summary>
        private int _oldOrdemVisita;
        /// <summary>
        /// Set only by the editing constructor; it changes how the order list is built and turns
        /// off the automatic reference rule.
        /// </summary>
        private bool Editando;
        /// <summary>
        /// Read once in OnAppearing and then cleared.
        /// </summary>
        private bool ToastVisita;

        /// <summary>
        /// Raised after a successful add or update, carrying the saved visit.
        /// </summary>
        public event EventHandler<VISITA> ListarTodos;

        public frmPrimeiraVisitaCad()
        {
            InitializeComponent();

            // The date must be set before _checkOrdemVisita, because a new visit's free orders are
            // queried for cboData.Date.
            cboData.Date = Utils.DateTimeNow();
            this.Visita = new VISITA();

            viewModel = new VisitaCadViewModel();
            _checkOrdemVisita();
        }

        public frmPrimeiraVisitaCad(DateTime data, bool _toastVisita = false)
        {
            InitializeComponent();

            ToastVisita = _toastVisita;

            cboData.Date = data;
            this.Visita = new VISITA();

            viewModel = new VisitaCadViewModel();
            _checkOrdemVisita();
        }

        public frmPrimeiraVisitaCad(VISITA _Visita)
        {
            InitializeComponent();

            //o que editou
            this.Visita = _Visita;
            // A visit with no order is stored as 0, so choosing any order 1–4 counts as a change
            // and triggers the reorder in SalvaDados.
            _oldOrdemVisita = _Visita.NU_ORDEM_VISITA != null ? _Visita.NU_ORDEM_VISITA.Value : 0;
            viewModel = new VisitaCadViewModel();
            Editando = true;
            lblTitle.Text = "Editando Visita Zero";

            // Order matters: CarregaDados needs viewModel, _checkOrdemVisita needs Editando
            // already true to re-add the visit's own order, and _selectedOrdemVisita needs the
            // picker items in place.
            CarregaDados();
            _checkOrdemVisita();
            _selectedOrdemVisita();
        }

        /// <summary>
        /// Reference text starts as "MM/yyyy" of the visit's reference month. A return visit
        /// appends the label of the visit it returns to and cannot be dated before it; a normal
        /// visit with a return visit cannot be dated after that return and its reference is locked.
        /// </summary>
        private void CarregaDados()
        {
            VISITA _visitaRetorno = null;

            try
            {
                cboData.Date = this.Visita.DAT_VISITA.Date;
                string textoReferencia = string.Empty;
                if (this.Visita.COD_PROPRIEDADE != null)
                {
                    this.Propriedade = viewModel.getPropriedade(this.Visita.COD_PROPRIEDADE);
                    // The edited visit's property is shown greyed out and cannot be changed.
                    _painelPropriedade(false, false);
                }

                if (this.Visita.DAT_REFERENCIA != null)
                    textoReferencia = this.Visita.DAT_REFERENCIA.ToString("MM/yyyy");

                if (this.Visita.FLG_RETORNO == true)
                {
                    this.Referencia = viewModel.getReferenciaByVisitaRetorno(this.Visita);

                    if (this.Referencia != null)
                    {
                        textoReferencia += string.Format(" ({0})", this.Referencia.LABEL_VISITA.ToUpper());
                        cboData.MinimumDate = this.Referencia.DAT_VISITA.Value;
                    }
                }
                else
                {
                    _visitaRetorno = viewModel.verificaVisitaRetorno(this.Visita);
                    // Holds only the month, which is enough for ValidaDados to pass and for
                    // CarregaRow to copy it back without reopening the reference list.
                    this.Referencia = new REFERENCIA_DTO
                    {
                        DAT_REFERENCIA = this.Visita.DAT_REFERENCIA
                    };

                    if (_visitaRetorno != null)
                    {
                        this.cboData.MaximumDate = _visitaRetorno.DAT_VISITA;
                        this._painelReferencia(false, false, textoReferencia + string.Format(" (Retorno: {0})", _visitaRetorno.DAT_VISITA.ToString("dd/MM/yyyy")));
                    }
                }

                // With no return visit, the reference button stays active and clickable, showing
                // the current month text.
                if (_visitaRetorno == null)
                {
                    _painelReferencia(clickable: true, text: textoReferencia);
                }

                // A check-in date, whether null or DateTime.MinValue, means not checked in; a
                // checked-in visit cannot change its date, and its reference is locked unless the
                // return-visit branch already locked it.
                if (this.Visita.DAT_CHECKIN != null && this.Visita.DAT_CHECKIN != DateTime.MinValue)
                {
                    lblData.IsEnabled = false;
                    cboData.IsEnabled = false;

                    if (_visitaRetorno == null)
                        _painelReferencia(false, false, textoReferencia);
                }
            }
            catch (Exception) { }
        }

        /// <summary>
        /// Resets the warning and save state, then lists the free orders for the date. When
        /// editing, the visit's own order is added back and sorted, e.g. free [1, 3] plus own 2
        /// gives "1ª Visita", "2ª Visita", "3ª Visita".
        /// </summary>
        private void _checkOrdemVisita()
        {
            if (viewModel == null)
            {
                return;
            }
            grdAvisos.IsVisible = false;
            cboOrdemDaVisita.IsEnabled = true;
            btnSalvar.IsVisible = true;
            lblOrdemDaVisita.IsEnabled = true;

            // Editing queries the visit's stored date, not the picker date.
            List<int> Ordens = viewModel.getOrdensVisita(Editando ? Visita.DAT_VISITA : cboData.Date);
            if (Editando)
            {
                if (Visita.NU_ORDEM_VISITA != null)
                {
                    cboOrdemDaVisita.Items.Clear();
                    Ordens.Add(Visita.NU_ORDEM_VISITA.Value);
                    Ordens.Sort();
                }
            }

            if (Ordens.Count != 0)
            {
                foreach (var ordem in Ordens)
                    cboOrdemDaVisita.Items.Add(ordem + "ª Visita");
            }
            else if (!Editando)
            {
                _limiteVisitasAtingido();
            }

            // When editing, the selection is left to _selectedOrdemVisita so the stored order is
            // shown instead of the first item.
            if (!Editando)
                cboOrdemDaVisita.SelectedIndex = 0;
        }

        /// <summary>
        /// Undoes _limiteVisitasAtingido; the property panel is reopened only for new visits, since
        /// an edited visit keeps its property.
        /// </summary>
        private void _liberaLimiteVisitas()
        {
            if (!Editando)
            {
                lblPropriedade.IsEnabled = true;
                _painelPropriedade(true, true);
            }
            grdAvisos.IsVisible = false;
            btnSalvar.IsVisible = true;
            lblOrdemDaVisita.IsEnabled = true;
            cboOrdemDaVisita.IsEnabled = true;
        }

        /// <summary>
        /// Hiding btnSalvar is what stops a save on a full day; the property panel is locked as
        /// well.
        /// </summary>
        private void _limiteVisitasAtingido()
        {
            lblAvisos.Text = "Limite de visitas atingido!";
            grdAvisos.IsVisible = true;
            btnSalvar.IsVisible = false;
            lblPropriedade.IsEnabled = false;
            lblOrdemDaVisita.IsEnabled = false;
            cboOrdemDaVisita.IsEnabled = false;
            _painelPropriedade(false, false);
        }

        private string _selecionaPeriodo()
        {
            // Uses the current clock, not the picked date: hours 0–11 give "M", e.g. 09 → "M" and
            // 14 → "V".
            return int.Parse(Utils.DateTimeNow().ToString("HH")) < 12 ? "M" : "V";
        }

        /// <summary>
        /// Reverses the "Nª Visita" labels; only 1 to 4 are mapped, and anything else throws, which
        /// the save handler shows as an alert.
        /// </summary>
        private int _selecionaOrdemVisita()
        {
            switch (cboOrdemDaVisita.SelectedItem as string)
            {
                case ("1ª Visita"):
                    return 1;
                case ("2ª Visita"):
                    return 2;
                case ("3ª Visita"):
                    return 3;
                case ("4ª Visita"):
                    return 4;
            }

            throw new Exception("Nenhuma ordem de visita selecionada!");
        }

        /// <summary>
        /// Must run after the picker is filled, or the label cannot be selected; orders outside 1–4
        /// leave the selection as it was.
        /// </summary>
        private void _selectedOrdemVisita()
        {

            if (Visita.NU_ORDEM_VISITA != null)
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
                }
            }
        }

        /// <summary>
        /// Callback from the property list. The reference is cleared first so one belonging to the
        /// old property is not kept. For new visits the month rule picks a reference, or the
        /// reference list opens when nothing matches.
        /// </summary>
        private void PropriedadeSelecionada(object sender, PROPRIEDADE prop)
        {

            using (var loading = UserDialogs.Instance.Loading(""))
            {
                this.Propriedade = prop;
                ReferenciaSelecionada(null, null);
                _painelPropriedade();
                if (!Editando)
                {
                    REFERENCIA_DTO responseRegraReferencia = _verificaRegraReferencia();
                    if (responseRegraReferencia != null)
                    {
                        ReferenciaSelecionada(null, responseRegraReferencia);
                    }
                    else
                    {
                        // Called without await, so the page push continues on its own while the
                        // loading dialog is disposed.
                        btnReferencias_Clicked(null, null);
                    }
                }
            }
        }

        /// <summary>
        /// Returns the enabled reference whose month and year equal the month before the picked
        /// date; when several match, the last one wins. A January date looks for December of the
        /// previous year, since AddMonths rolls the year.
        /// </summary>
        private REFERENCIA_DTO _verificaRegraReferencia()
        {
            if (this.Propriedade == null)
                return null;

            REFERENCIA_DTO returnReferencia = null;
            ReferenciaViewModel rVM = new ReferenciaViewModel(this.Propriedade.ROWID, false);

            foreach (var r in rVM.ListaReferenciasPropriedade(this.Propriedade.ROWID))
            {
                if (r.disabled)
                    continue;

                if (r.DAT_REFERENCIA != null)
                {
                    DateTime? dataLiberada = this.cboData.Date.AddMonths(-1);

                    if (r.DAT_REFERENCIA.Value.Month == dataLiberada.Value.Month)
                    {
                        if (r.DAT_REFERENCIA.Value.Year == dataLiberada.Value.Year)
                        {
                            returnReferencia = r;
                        }
                    }
                }
            }

            return returnReferencia;
        }

        /// <summary>
        /// Also the handler for the reference list's ItemSelecionado; a null reference resets the
        /// button to "SELECIONE", and both paths leave the panel active and clickable.
        /// </summary>
        private void ReferenciaSelecionada(object sender, REFERENCIA_DTO _referencia)
        {
            Referencia = _referencia;

            if (_referencia == null)
            {
                _painelReferencia(true, true, "SELECIONE");
                return;
            }

            _painelReferencia(true, true, _referencia.LABEL);
        }



        /// <summary>
        /// Throws with a user-facing message, which btnSalvar_Clicked shows; a reference without a
        /// month counts as missing.
        /// </summary>
        private void ValidaDados()
        {
            var data = this.cboData.Date;

            if (this.Propriedade == null)
                throw new Exception("Informe a Propriedade!");


            var _rowID = this.Propriedade.ROWID;

            //REFERENCIA OU RODADA DE FORMULÁRIO
            if (Referencia == null || Referencia.DAT_REFERENCIA == null)
                throw new Exception("Informe a Referência!");
        }

        private void _validaVisitas()
        {
            var data = this.cboData.Date;
            var ordemVisita = cboOrdemDaVisita.SelectedIndex;
        }

        /// <summary>
        /// Relies on ValidaDados having run, because it dereferences Propriedade and
        /// Referencia.DAT_REFERENCIA.Value; the order lookup can still throw if nothing is
        /// selected.
        /// </summary>
        private void CarregaRow()
        {
            //VISITA
            Visita.DAT_VISITA = this.cboData.Date;
            Visita.NU_PERIODO = _selecionaPeriodo();
            Visita.DAT_REFERENCIA = this.Referencia.DAT_REFERENCIA.Value;

            //PROPRIEDADE
            Visita.COD_PROPRIEDADE = this.Propriedade.ROWID;
            Visita.COD_ATIVIDADE = this.Propriedade.COD_ATIVIDADE;
            Visita.COD_PRODUTOR = this.Propriedade.COD_PRODUTOR;
            Visita.COD_PROJETO = this.Propriedade.COD_PROJETO;

            //ORDEM DA VISITA
            Visita.NU_ORDEM_VISITA = _selecionaOrdemVisita();

            //REGRAS
            Visita.FLG_COLETA_DADOS = false;
            // These flags mark the record as a first visit that is neither a return nor a data
            // collection.
            Visita.FLG_RETORNO = false;
            Visita.FLG_PRIMEIRA_VISITA = true;
        }

        /// <summary>
        /// A new visit is added; an edited one is updated, and if its order changed
        /// UptAndAdjustVisitOrder is also given the old order. The page is popped before
        /// ListarTodos is raised.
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
                    viewModel.UptItem(Visita);
                    viewModel.UptAndAdjustVisitOrder(Visita, _oldOrdemVisita);
                }

                Navigation.PopAsync();
                ListarTodos?.Invoke(this, Visita);
                ToastMessage.InfoAlert("Atualizado com Sucesso!");
            }
        }

        /// <summary>
        /// Every exception from the count check, the validations or the save ends up in one alert
        /// with its message.
        /// </summary>
        private async void btnSalvar_Clicked(object sender, EventArgs e)
        {
            try
            {
                using (var loading = UserDialogs.Instance.Loading(""))
                {
                    await Task.Delay(100);
                    //VERIFICA SE ESTÁ COMPLETA
                    int qtdVisitasDia = await viewModel.GetQtdItemsToDate(cboData.Date);

                    // At 4 or more visits the day is full, but only when the chosen date differs
                    // from the visit's stored date. An edit that stays on its own day passes even
                    // at 4, since the visit is one of those 4.
                    if (qtdVisitasDia >= 4 && this.Visita.DAT_VISITA.Date != cboData.Date.Date)
                    {
                        throw new Exception("Limite de visitas atingido para esse dia!");

                    }

                    //VALIDAÇÕES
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
                // The current property is passed as a preselection only when its name is not
                // empty.
                var frmListaPropriedades = new frmListaPropriedades(this.Propriedade != null && this.Propriedade.NM_IMOVEL != "" ? this.Propriedade : null, true);
                frmListaPropriedades.ItemSelecionado += PropriedadeSelecionada;
                Navigation.PushAsync(frmListaPropriedades);
            }
            catch (Exception) { }
        }

        private async void btnReferencias_Clicked(object sender, EventArgs e)
        {

            try
            {
                // The reference list needs a property id, so without one the message goes to the
                // alert below.
                if (this.Propriedade == null || this.Propriedade.ROWID == null)
                    throw new Exception("Selecione a Propriedade!");

                var propId = this.Propriedade.ROWID;

                // The current reference is passed as a preselection only when it has a month.
                var frmListaReferencias = new frmListaReferencias(propId, false, Referencia != null && Referencia.DAT_REFERENCIA != null ? Referencia : null);
                frmListaReferencias.ItemSelecionado += ReferenciaSelecionada;
                await Navigation.PushAsync(frmListaReferencias);
            }
            catch (Exception ex)
            {
                await DisplayAlert("Ooops...", ex.Message, "OK");
            }
        }

        private void btnClose_Clicked(object sender, EventArgs e)
        {
            try
            {
                Navigation.PopAsync();
            }
            catch (Exception) { }
        }

        /// <summary>
        /// Rebuilds the order list for the new date and reopens the form when orders are free.
        /// Afterwards, new visits re-run the month rule; when it finds nothing, the previous
        /// reference stays.
        /// </summary>
        private void CboData_DateSelected(object sender, DateChangedEventArgs e)
        {
            try
            {
                cboOrdemDaVisita.Items.Clear();

                if (viewModel != null)
                {
                    var ordemVisita = viewModel.getOrdensVisita(this.cboData.Date);
                    // Back on the edited visit's own day, its own order is offered again, as in
                    // _checkOrdemVisita, and chosen.
                    bool diaDaVisita = Editando && Visita.NU_ORDEM_VISITA != null && Visita.DAT_VISITA.Date == cboData.Date.Date;
                    if (diaDaVisita)
                    {
                        ordemVisita.Add(Visita.NU_ORDEM_VISITA.Value);
                        ordemVisita.Sort();
                    }

                    if (ordemVisita.Count == 0)
                    {
                        _limiteVisitasAtingido();
                    }
                    else
                    {
                        foreach (var ordem in ordemVisita)
                            cboOrdemDaVisita.Items.Add(ordem + "ª Visita");

                        cboOrdemDaVisita.SelectedIndex = 0;
                        if (diaDaVisita)
                            _selectedOrdemVisita();

                        _liberaLimiteVisitas();
                    }
                }

                if (!Editando)
                {
                    REFERENCIA_DTO responseRegraReferencia = _verificaRegraReferencia();
                    if (responseRegraReferencia != null)
                        ReferenciaSelecionada(null, responseRegraReferencia);
                }
            }
            catch (Exception) { }
        }

        /// <summary>
        /// active sets the colours and clickable sets IsEnabled; the text replaces the button
        /// caption.
        /// </summary>
        void _painelReferencia(bool active = true, bool clickable = true, string text = "SELECIONE")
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

        /// <summary>
        /// Same as _painelReferencia, but the caption always comes from the current property.
        /// </summary>
        void _painelPropriedade(bool active = true, bool clickable = true)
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

            // Shows the chosen property's name, or "SELECIONE" when none is chosen.
            if (this.Propriedade != null)
            {
                btnPropriedades.Text = this.Propriedade?.NM_IMOVEL;
            }
            else
            {
                btnPropriedades.Text = "SELECIONE";
            }
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            // The flag is cleared so that returning to this page does not show the toast again.
            if (ToastVisita)
            {
                ToastVisita = false;
                ToastMessage.LongAlert("Nenhuma visita encontrada!", 0);
            }
        }
    }
}
