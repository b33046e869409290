using SYSALIX.Garsarel.ATeG.Mobile.Api;
using SYSALIX.Garsarel.ATeG.Mobile.CustomComponents;
using SYSALIX.Garsarel.ATeG.Mobile.Models;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace SYSALIX.Garsarel.ATeG.Mobile.ViewModel.Noticia
{
    /// <summary>
    /// News are read from the server on every load and kept nowhere on the device, so without a
    /// connection the list stays empty and the error panel (IsNotConected, TxtError) is shown.
    /// </summary>
    class NoticiaViewModel : BaseViewModel
    {
        private const string MSG_SEM_CONEXAO = "Não foi possível carregar as notícias.\nVerifique sua conexão.";

        public ObservableCollection<NOTICIA> Noticias { get; }
        public Command SearchCommand { get; set; }

        private bool _isNotConected;
        public bool IsNotConected
        {
            get
            {
                return _isNotConected;
            }
            set
            {
                SetProperty(ref _isNotConected, value);
            }
        }

        private string _txtError;
        public string TxtError
        {
            get
            {
                return _txtError;
            }
            set
            {
                SetProperty(ref _txtError, value);
            }
        }

        public NoticiaViewModel()
        {
            Noticias = new ObservableCollection<NOTICIA>();
            SearchCommand = new Command(async () => await Pesquisa());
        }

        /// <summary>
        /// Busy requests are dropped, not queued. A refusal shows the server's messages when it
        /// sends any; no network or a failed call shows the plain connection message. IsBusy is
        /// reset on every exit.
        /// </summary>
        async Task Pesquisa()
        {
            try
            {
                if (IsBusy)
                    return;

                IsBusy = true;

                Noticias.Clear();

                if (!Connectivity.IsConnected())
                {
                    SetErro(MSG_SEM_CONEXAO);
                    return;
                }

                var result = await AtegWebClient.GetNoticias();

                if (result == null || !result.Success || result.Data == null)
                {
                    var mensagens = result?.Messages?.App?.Select(m => m.Text).Where(t => !string.IsNullOrEmpty(t)).ToList();
                    SetErro(mensagens != null && mensagens.Count > 0 ? string.Join("\n", mensagens) : MSG_SEM_CONEXAO);
                    return;
                }

                foreach (NOTICIA item in result.Data)
                    Noticias.Add(item);

                IsNotConected = false;
                TxtError = "";
            }
            catch (Exception)
            {
                SetErro(MSG_SEM_CONEXAO);
            }
            finally
            {
                IsBusy = false;
            }
        }

        private void SetErro(string mensagem)
        {
            TxtError = mensagem;
            IsNotConected = true;
        }

        /// <summary>
        /// Reads the whole news item from the server. A refusal or an empty answer throws with a
        /// message for the user; network errors reach the caller as they are.
        /// </summary>
        public async Task<NOTICIA> getNoticia(int COD_NOTICIA)
        {
            var result = await AtegWebClient.GetNoticia(COD_NOTICIA);

            if (result == null || !result.Success || result.Data == null)
            {
                var mensagens = result?.Messages?.App?.Select(m => m.Text).Where(t => !string.IsNullOrEmpty(t)).ToList();
                throw new Exception(mensagens != null && mensagens.Count > 0 ? string.Join("\n", mensagens) : "Não foi possível carregar a notícia.");
            }

            return result.Data;
        }
    }
}
