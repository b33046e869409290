/*
 * An abstraction for file storage that saves and deletes files, resolves database, folder and file
 * paths, and checks a database at a given path.
 */
using System.IO;

namespace SYSALIX.Garsarel.ATeG.Mobile.Database.Interfaces
{
    public interface ICaminho
    {
        void SalvarArquivo(string tempPathToUpload, string toExport);
        void DeleteArquivo(string tempPathToUpload);
        string ObterCaminho(string NomeArquivoBanco);
        bool VerifyDatabase(string Path);
        string GetCaminho(string NomePasta);
        string GetCaminhoArquivo(string _Path, string NomeArquivo);
    }
}
