using SYSALIX.Garsarel.ATeG.Mobile.Database.Interfaces;
using System;
using System.IO;

namespace SYSALIX.Garsarel.ATeG.Mobile.Droid.Banco
{
    /// <summary>
    /// Classe que obtém o caminho para abertura do arquivo importado ou exportado armazenado no dispositivo android
    /// </summary>
    public class Caminho : ICaminho
    {
        public void SalvarArquivo(string tempPathToUpload, string toExport)
        {
            // Creates the file or overwrites it completely; the parent folder must already exist,
            // otherwise DirectoryNotFoundException is thrown.
            File.WriteAllText(tempPathToUpload, toExport);
        }

        public void ZipArquivo(string toExport)
        {
            string caminho = Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments);
        }

        public void DeleteArquivo(string tempPathToUpload)
        {
            // Does nothing if the file is missing, but it throws if the containing folder does not
            // exist.
            File.Delete(tempPathToUpload);
        }

        /// <summary>
        /// Retorna o caminho da pasta que será criada
        /// </summary>
        /// <param name="NomePasta"></param>
        /// <returns></returns>
        public string GetCaminho(string NomePasta)
        {
            // If NomePasta is rooted, Path.Combine returns NomePasta alone and drops the documents
            // folder.
            string path = System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), NomePasta);

            // CreateDirectory also builds any missing parents and does nothing if the path exists,
            // so this check only skips a call.
            if (!Directory.Exists(path))
            {
                Directory.CreateDirectory(path);
            }

            return path;
        }

        /// <summary>
        /// Retorna o caminho do arquivo que será criado
        /// </summary>
        /// <param name="_Path"></param>
        /// <param name="NomeArquivo"></param>
        /// <returns></returns>
        public string GetCaminhoArquivo(string _Path, string NomeArquivo)
        {
            // If NomeArquivo is an absolute path, the result ignores _Path.
            return System.IO.Path.Combine(_Path, NomeArquivo);
        }

        /// <summary>
        /// Retorna o caminho do arquivo de leitura
        /// </summary>
        /// <param name="NomeArquivo"></param>
        /// <returns></returns>
        public string ObterCaminho(string NomeArquivo)
        {
            // The file is neither created nor checked here; only the path is built.
            return System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), NomeArquivo);
        }

        /// <summary>
        /// Método usado para verificar se a base de dados sqlite existe na pasta do android ou não
        /// </summary>
        /// <param name="Path"></param>
        /// <returns></returns>
        public bool VerifyDatabase(string Path)
        {
            // Returns false for a null or empty path and on access errors, without throwing.
            return File.Exists(Path);
        }
    }
}
