/*
 * Backs the visit agenda screen. ListarTodos fills Visitas with one day's visits, and
 * AddItemToCalendar fills CalendarInlineEvents with colored marks for a date range; both color
 * each visit through getColorVisita, by check-in, check-out and data-collection state. IsLista and
 * IsImage are kept opposite, so the screen shows either the list or an empty-state image. The date
 * constructor sets these flags but loads no visits; ListarTodosCommand loads the day given at
 * construction.
 */
using SYSALIX.Garsarel.ATeG.Mobile.CustomComponents;
using SYSALIX.Garsarel.ATeG.Mobile.Customs;
using SYSALIX.Garsarel.ATeG.Mobile.Models;
using SYSALIX.Garsarel.ATeG.Mobile.Services;
using Syncfusion.SfCalendar.XForms;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace SYSALIX.Garsarel.ATeG.Mobile.ViewModel.Visita
{
    class VisitaViewModel : BaseViewModel
    {
        public ObservableCollection<VW_VISITA> Visitas { get; }
        public Command ListarTodosCommand { get; set; }
        private VisitaService serVisita;
        private DateTime DATA_VISITA;
        public CalendarEventCollection CalendarInlineEvents { get; set; } = new CalendarEventCollection();
        private bool isLista;
        private bool isImage;
        private int pedidoCalendario;

        public bool IsLista
        {
            get
            {
                return isLista;
            }
            set
            {
                SetProperty(ref isLista, value);
            }
        }

        public bool IsImage
        {
            get 
            { 
                return isImage; 
            } 
            set 
            { 
                SetProperty(ref isImage, value); 
            } 
        }

        private Global global = Global.Instance();

        public VisitaViewModel(DateTime dateTime)
        {
            serVisita = new VisitaService();
            DATA_VISITA = dateTime;
            Visitas = new ObservableCollection<VW_VISITA>();
            ListarTodosCommand = new Command(async () => await ListarTodos(DATA_VISITA));

            // The list is the default; AdicionarItens switches to the image when there are no visits.
            IsLista = true;
            IsImage = false;

            AdicionarItens();
        }

        /// <summary>
        /// Only the service is created: Visitas and ListarTodosCommand stay null, so this instance
        /// serves just the direct service calls.
        /// </summary>
        public VisitaViewModel()
        {
            serVisita = new VisitaService();
        }

        /// <summary>
        /// A call made while another load runs is ignored. The list is cleared first, and finally
        /// resets IsBusy on every path. On failure, IsLista and IsImage keep their previous values.
        /// </summary>
        public async Task ListarTodos(DateTime data)
        {
            if (IsBusy)
                return;

            IsBusy = true;
            try
            {
                Visitas.Clear();
                var visitasDoDia = await serVisita.GetItemsAsync(data);

                foreach (var item in visitasDoDia)
                {
                    // e.g. order 2 gives "2 ª Visita"; a null or zero order gives an empty label.
                    item.LB_PERIODO = item.NU_ORDEM_VISITA != null && item.NU_ORDEM_VISITA != 0 ? item.NU_ORDEM_VISITA.ToString() + " ª Visita" : "";
                    item.LB_COLOR = getColorVisita(item);

                    Visitas.Add(item);
                }

                // Empty day switches to the image, and a later non-empty load switches back to the
                // list.
                IsLista = visitasDoDia.Count != 0;
                IsImage = visitasDoDia.Count == 0;

                return;
            }
            catch (Exception ex)
            {
                ToastMessage.DangerAlert(ex.Message);
            }
            finally
            {
                IsBusy = false;
            }
        }

        public void AddItem(Models.VISITA item)
        {
            serVisita.AddItem(item);
        }

        public void AddItemProp(Models.PROPRIEDADE item)
        {
            PropriedadeService proService = new PropriedadeService();
            proService.AddItem(item);
        }

        public void UptItem(Models.VISITA item)
        {
            serVisita.UptItem(item);
        }

        public void DltItem(Models.VISITA item)
        {
            serVisita.DltItem(item);
        }

        public bool CheckVisitaByData(DateTime DataVisita)
        {
            return serVisita.CheckVisitaByData(DataVisita);
        }

        /// <summary>
        /// async void: the calendar is cleared and filled when the query returns, and only by the
        /// latest call, so overlapping calls leave the marks of the last month asked for. A failure
        /// is shown to the user.
        /// </summary>
        public async void AddItemToCalendar(DateTime dataInicial, DateTime dataFinal)
        {
            try
            {
                int pedido = ++pedidoCalendario;
                List<VISITA> visitasDoMes = await serVisita.GetItemsByMonth(dataInicial, dataFinal);
                if (pedido != pedidoCalendario)
                    return;

                CalendarInlineEvents.Clear();
                foreach (var item in visitasDoMes) 
                { 
                    var color = getColorVisita(item);

                    // Start and end are both DAT_VISITA, so each visit is a point mark on its own
                    // day.
                    var eventInfo = new CalendarInlineEvent 
                    { 
                        StartTime=item.DAT_VISITA, 
                        EndTime=item.DAT_VISITA, 
                        Color = color 
                    };

                    CalendarInlineEvents.Add(eventInfo);
                }
            }
            catch (Exception ex)
            {
                ToastMessage.DangerAlert(ex.Message);
            }
        }

        /// <summary>
        /// Gray when not checked in, orange when checked in but not out, and teal when both are
        /// set. FLG_COLETA_DADOS overrides all three with a light teal, and the first assignment is
        /// replaced in every branch.
        /// </summary>
        private static Color getColorVisita(VISITA item)
        {
            Color color = Color.FromHex("#007b6f");

            if (item.DAT_CHECKIN == null)
                color = Color.FromHex("#b4b4b4");
            else if (item.DAT_CHECKOUT == null)
                color = Color.FromHex("#ffa500");
            else
                color = Color.FromHex("#007b6f");

            if (item.FLG_COLETA_DADOS)
                color = Color.FromHex("#96deda");

            return color;
        }

        public void AtualizaOrdem(Guid rowid_visita, int ordem)
        {
            serVisita.AtualizaOrdem(rowid_visita, ordem);
        }

        /// <summary>
        /// Switches to the image only when the store holds no visits at all, on any date; otherwise
        /// the flags stay as they are. Errors are swallowed, so a failed read keeps the list view.
        /// </summary>
        public void AdicionarItens()
        {
            try
            {
                var todasVisitas = serVisita.GetItems();

                if (todasVisitas.Count == 0)
                {
                    IsLista = false;
                    IsImage = true;
                    return;
                }

                return;
            }
            catch (Exception)
            {
            }
        }

        public VISITA getVisitaByID(Guid ROWID)
        {
            return serVisita.GetItemById(ROWID);
        }

        public List<VW_VISITA> GetAllItems()
        {
            return serVisita.GetAllItems();
        }

        /// <summary>
        /// Counts one day's visits by loading all of them.
        /// </summary>
        public async Task<int> GetQtdItemsToDate(DateTime data)
        {
            return (await serVisita.GetItemsAsync(data)).Count;
        }
    }

}
