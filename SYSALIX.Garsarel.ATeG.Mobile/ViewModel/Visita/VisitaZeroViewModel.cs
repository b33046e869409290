using SYSALIX.Garsarel.ATeG.Mobile.Models;
using SYSALIX.Garsarel.ATeG.Mobile.Services;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace SYSALIX.Garsarel.ATeG.Mobile.ViewModel.Visita
{
    /// <summary>
    /// Lists the "visita zero" screen: check-ins still waiting for a property (VISITA_ZERO rows
    /// with no COD_VISITA) and the first visits they became (VISITA rows with
    /// FLG_PRIMEIRA_VISITA), and saves the VISITA_ZERO rows.
    /// </summary>
    class VisitaZeroViewModel : BaseViewModel
    {
        private VisitaZeroService serVisitaZero;
        private VisitaService serVisita;

        public ObservableCollection<VW_VISITA_ZERO> PrimeirasVisitas { get; }
        public Command SearchCommand { get; set; }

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

        public VisitaZeroViewModel()
        {
            serVisitaZero = new VisitaZeroService();
            serVisita = new VisitaService();
            PrimeirasVisitas = new ObservableCollection<VW_VISITA_ZERO>();
            SearchCommand = new Command(async () => await Pesquisa());
        }

        #region Listar
        /// <summary>
        /// Busy requests are dropped, not queued. Null, empty and "*" list everything; other text
        /// is trimmed and matched against producer, property and activity. Incomplete check-ins
        /// have no property to match, so a keyword leaves them out (the service returns none).
        /// Incomplete check-ins come first, newest check-in first, then the first visits, newest
        /// visit first. Exceptions are swallowed and IsBusy is reset on every exit.
        /// </summary>
        async Task Pesquisa()
        {
            try
            {
                if (IsBusy)
                    return;

                IsBusy = true;

                PrimeirasVisitas.Clear();
                if (_keyword == null) _keyword = "";
                string palavraChave = _keyword == "*" ? "" : _keyword.Trim();

                foreach (VISITA_ZERO item in await serVisitaZero.GetVisitasZeroWithoutVisitaAsync(palavraChave))
                {
                    PrimeirasVisitas.Add(new VW_VISITA_ZERO
                    {
                        ROWID = item.ROWID,
                        COD_VISITA = item.COD_VISITA,
                        DAT_CHECKIN = item.DAT_CHECKIN
                    });
                }

                // A visit row carries the visit's ROWID in both ROWID and COD_VISITA; the list
                // opens it through COD_VISITA (isVisita).
                foreach (VW_VISITA item in await serVisita.GetItemsPrimeiraVisitaAsync(palavraChave))
                {
                    PrimeirasVisitas.Add(new VW_VISITA_ZERO
                    {
                        ROWID = item.ROWID,
                        COD_VISITA = item.ROWID,
                        DAT_CHECKIN = item.DAT_CHECKIN ?? item.DAT_VISITA,
                        DSC_NOME = item.DSC_NOME,
                        NM_IMOVEL = item.NM_IMOVEL,
                        DAT_VISITA = item.DAT_VISITA,
                        DAT_REFERENCIA = item.DAT_REFERENCIA
                    });
                }

                SetQtdTotalItens();
            }
            catch (Exception)
            {
            }
            finally
            {
                IsBusy = false;
            }
        }

        private void SetQtdTotalItens()
        {
            if (PrimeirasVisitas.Count == 0)
                QtdTotalItens = "Nenhum registro encontrado!";
            else
                QtdTotalItens = $"{PrimeirasVisitas.Count} visitas encontradas!";
        }
        #endregion

        #region Metodos
        public VISITA getVisita(Guid ROWID)
        {
            return serVisita.GetItemById(ROWID);
        }

        public VISITA_ZERO getVisitaZero(Guid ROWID)
        {
            return serVisitaZero.GetItemById(ROWID);
        }

        /// <summary>
        /// The service gives an empty ROWID a new Guid and stamps DAT_INCLUSAO.
        /// </summary>
        public void AddItem(VISITA_ZERO item)
        {
            serVisitaZero.AddItem(item);
        }

        /// <summary>
        /// The service stamps DAT_ALTERACAO on the caller's item.
        /// </summary>
        public void UptItem(VISITA_ZERO item)
        {
            serVisitaZero.UptItem(item);
        }

        /// <summary>
        /// A row never synchronised is removed; a synchronised one is marked deleted so the
        /// deletion can be sent.
        /// </summary>
        public void DltItem(VISITA_ZERO item)
        {
            serVisitaZero.DltItem(item);
        }

        /// <summary>
        /// Number of live visits on that day, for the limit of four visits a day.
        /// </summary>
        public async Task<int> GetQtdItemsToDate(DateTime data)
        {
            return (await serVisita.GetItemsAsync(data)).Count;
        }
        #endregion
    }
}
