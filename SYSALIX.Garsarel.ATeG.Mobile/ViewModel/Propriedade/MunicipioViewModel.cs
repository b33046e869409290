using SYSALIX.Garsarel.ATeG.Mobile.Models;
using SYSALIX.Garsarel.ATeG.Mobile.Services;
using System;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace SYSALIX.Garsarel.ATeG.Mobile.ViewModel.Propriedade
{
    /// <summary>
    /// View model for the municipality picker. The service returns the names upper-cased and
    /// matches the keyword against municipality name, state abbreviation and state name.
    /// </summary>
    class MunicipioViewModel : BaseViewModel
    {
        private MunicipioService serMunicipio;

        public ObservableCollection<MUNICIPIO> Municipios { get; }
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

        public MunicipioViewModel()
        {
            serMunicipio = new MunicipioService();
            Municipios = new ObservableCollection<MUNICIPIO>();
            SearchCommand = new Command(async () => await Pesquisa());
        }

        /// <summary>
        /// Busy requests are dropped, not queued. Null, empty and "*" list all rows; other text is
        /// trimmed before it goes to the service. Exceptions are swallowed and IsBusy is reset on
        /// every exit.
        /// </summary>
        async Task Pesquisa()
        {
            try
            {
                if (IsBusy)
                    return;

                IsBusy = true;

                Municipios.Clear();
                if (_keyword == null) _keyword = "";
                string palavraChave = _keyword == "*" ? "" : _keyword.Trim();

                foreach (MUNICIPIO item in await serMunicipio.GetItemsAsync(palavraChave))
                    Municipios.Add(item);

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
            if (Municipios.Count == 0)
                QtdTotalItens = "Nenhum registro encontrado!";
            else
                QtdTotalItens = $"{Municipios.Count} municípios encontrados!";
        }
    }
}
