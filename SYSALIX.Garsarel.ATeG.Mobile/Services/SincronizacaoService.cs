/*
 * Collects local rows that still have to be sent, counts them, reads the latest sync time per
 * table and clears sync stamps so rows go out again. Most lists treat a row as pending when
 * DAT_ALTERACAO or DAT_EXCLUSAO is later than DAT_SINCRONIZACAO, or DAT_SINCRONIZACAO is null; the
 * USUARIO, PROPRIEDADE_ATIVIDADE and PROPRIEDADE_USUARIO lists check only for null. The methods
 * taking a table name match exact upper-case names with Equals and ignore other names, or return
 * null in the case of UltimaSicronizacao. Every query goes through the synchronous connection of
 * the shared App.Database context.
 */
using SYSALIX.Garsarel.ATeG.Mobile.Database;
using SYSALIX.Garsarel.ATeG.Mobile.Database.Interfaces;
using SYSALIX.Garsarel.ATeG.Mobile.Models;
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using SYSALIX.Garsarel.ATeG.Mobile.Customs;
using Xamarin.Forms;

namespace SYSALIX.Garsarel.ATeG.Mobile.Services
{
    public class SincronizacaoService
    {
        DbContextUsuario database;

        public SincronizacaoService()
        {
            database = App.Database;
        }

        /// <summary>
        /// Pending visits are those edited or soft-deleted after their last sync, or never synced.
        /// In SQL a comparison against a null column is not true, so a row with a null
        /// DAT_SINCRONIZACAO comes back only through the IS NULL test.
        /// </summary>
        public List<VISITA> retornaVisitasNaoSincronizadas()
        {
            return database._conexao.Query<VISITA>(string.Format("SELECT " + 
                "* " +
                "FROM VISITA " +
                "WHERE " +
                    "DAT_ALTERACAO > DAT_SINCRONIZACAO " +
                    "OR DAT_EXCLUSAO > DAT_SINCRONIZACAO " +
                    "OR DAT_SINCRONIZACAO IS NULL" +
               ""
           ));
        }

        public List<PROPRIEDADE> retornaPropriedadesNaoSincronizadas()
        {
            return database._conexao.Query<PROPRIEDADE>(string.Format("SELECT " +
                "* " +
                "FROM PROPRIEDADE " +
                "WHERE " +
                    "DAT_ALTERACAO > DAT_SINCRONIZACAO " +
                    "OR DAT_EXCLUSAO > DAT_SINCRONIZACAO " +
                    "OR DAT_SINCRONIZACAO IS NULL" +
               ""
           ));
        }

        public List<ARQUIVO_VISITA> retornaArquivosNaoSincronizadas()
        {
            // Platform service resolved from the Xamarin.Forms DependencyService; it is used below
            // to check that a photo file exists before reading it.
            ICaminho _ICaminho = DependencyService.Get<ICaminho>();

            // Only the ten oldest pending files by DAT_INCLUSAO come back per call; any further
            // pending rows wait for a later call.
            var arquivos = database._conexao.Query<ARQUIVO_VISITA>(string.Format("SELECT " +
                "* " +
                "FROM ARQUIVO_VISITA " +
                "WHERE " +
                    "DAT_ALTERACAO > DAT_SINCRONIZACAO " +
                    "OR DAT_EXCLUSAO > DAT_SINCRONIZACAO " +
                    "OR DAT_SINCRONIZACAO IS NULL " +
                "ORDER BY DAT_INCLUSAO " +
                "LIMIT 10 " +
               ""
            ));

            foreach (var arquivo in arquivos)
            {
                // Rows without stored BASE64 are filled from the file at DSC_PATH and labelled
                // image/jpeg. The MIME type is set even when the file is missing, and in that case
                // BASE64 stays null.
                if(arquivo.BASE64 is null)
                {
                    arquivo.DSC_MIME_TYPE = "image/jpeg";
                    var exists = _ICaminho.VerifyDatabase(arquivo.DSC_PATH);
                    if (exists)
                    {
                        // The whole file is read into memory and encoded onto the returned objects
                        // only; nothing is written back to the table here.
                        arquivo.BASE64 = Convert.ToBase64String(File.ReadAllBytes(arquivo.DSC_PATH));
                    }
                }
            }
            return arquivos;
        }
        public List<REL_VISITA_RECOMENDACAO> retornaRelVisitaRecomendacaoNaoSincronizadas()
        {
            // Same pending rule as the visit list, applied to recommendation rows.
            return database._conexao.Query<REL_VISITA_RECOMENDACAO>(string.Format("SELECT " +
                "* " +
                "FROM REL_VISITA_RECOMENDACAO " +
                "WHERE " +
                    "DAT_ALTERACAO > DAT_SINCRONIZACAO " +
                    "OR DAT_EXCLUSAO > DAT_SINCRONIZACAO " +
                    "OR DAT_SINCRONIZACAO IS NULL" +
               ""
           ));
        }

        public List<USUARIO> retornaUsuariosSincronizadas()
        {
            // Returns only users never synced; edits made after a sync are not considered here.
            return database._conexao.Query<USUARIO>(string.Format("SELECT " +
                "* " +
                "FROM USUARIO " +
                "WHERE " +
                    "DAT_SINCRONIZACAO IS NULL" +
               ""
           ));
        }

        public List<PROPRIEDADE_ATIVIDADE> retornaPropriedadeAtividadeSincronizadas()
        {
            // Only never-synced property activity rows are returned.
            return database._conexao.Query<PROPRIEDADE_ATIVIDADE>(string.Format("SELECT " +
                "* " +
                "FROM PROPRIEDADE_ATIVIDADE " +
                "WHERE " +
                    "DAT_SINCRONIZACAO IS NULL" +
               ""
           ));
        }

        public List<PROPRIEDADE_USUARIO> retornaPropriedadeUsuarioSincronizadas()
        {
            // Only never-synced property-user rows are returned.
            return database._conexao.Query<PROPRIEDADE_USUARIO>(string.Format("SELECT " +
                "* " +
                "FROM PROPRIEDADE_USUARIO " +
                "WHERE " +
                    "DAT_SINCRONIZACAO IS NULL" +
               ""
           ));
        }
        public List<VISITA_ZERO> retornaVisitasZeroNaoSincronizadas()
        {
            // Pending VISITA_ZERO rows by the full three-way rule, unlike the total below, which
            // counts them only when the stamp is null.
            return database._conexao.Query<VISITA_ZERO>(string.Format("SELECT " +
                "* " +
                "FROM VISITA_ZERO " +
                "WHERE " +
                    "DAT_ALTERACAO > DAT_SINCRONIZACAO " +
                    "OR DAT_EXCLUSAO > DAT_SINCRONIZACAO " +
                    "OR DAT_SINCRONIZACAO IS NULL " +
               ""
           ));
        }

        public int RetornaTotalItensNaoSicronizacao()
        {
            // Sums the pending rows of seven tables, selecting only ROWID to keep each query
            // small. VISITA_ZERO, USUARIO and PROPRIEDADE_ATIVIDADE are counted only when
            // DAT_SINCRONIZACAO is null, ARQUIVO_VISITA has no ten-row limit here, and
            // PROPRIEDADE_USUARIO is not counted. For example, 3 visits edited since their sync
            // plus 2 never-synced users give 5.
            return
                database._conexao.Query<VISITA>(string.Format("SELECT " +
                    "ROWID " +
                    "FROM VISITA " +
                    "WHERE " +
                        "DAT_ALTERACAO > DAT_SINCRONIZACAO " +
                        "OR DAT_EXCLUSAO > DAT_SINCRONIZACAO " +
                        "OR DAT_SINCRONIZACAO IS NULL" +
                   ""
                   )).Count +
                database._conexao.Query<PROPRIEDADE>(string.Format("SELECT " +
                    "ROWID " +
                    "FROM PROPRIEDADE " +
                    "WHERE " +
                        "DAT_ALTERACAO > DAT_SINCRONIZACAO " +
                        "OR DAT_EXCLUSAO > DAT_SINCRONIZACAO " +
                        "OR DAT_SINCRONIZACAO IS NULL" +
                   ""
                   )).Count +
                database._conexao.Query<ARQUIVO_VISITA>(string.Format("SELECT " +
                    "ROWID " +
                    "FROM ARQUIVO_VISITA " +
                    "WHERE " +
                        "DAT_ALTERACAO > DAT_SINCRONIZACAO " +
                        "OR DAT_EXCLUSAO > DAT_SINCRONIZACAO " +
                        "OR DAT_SINCRONIZACAO IS NULL" +
                   ""
                   )).Count +
                database._conexao.Query<REL_VISITA_RECOMENDACAO>(string.Format("SELECT " +
                    "ROWID " +
                    "FROM REL_VISITA_RECOMENDACAO " +
                    "WHERE " +
                        "DAT_ALTERACAO > DAT_SINCRONIZACAO " +
                        "OR DAT_EXCLUSAO > DAT_SINCRONIZACAO " +
                        "OR DAT_SINCRONIZACAO IS NULL" +
                   ""
                   )).Count +
                database._conexao.Query<PROPRIEDADE_ATIVIDADE>(string.Format("SELECT " +
                    "ROWID " +
                    "FROM PROPRIEDADE_ATIVIDADE " +
                    "WHERE " +
                        "DAT_SINCRONIZACAO IS NULL" +
                   ""
                   )).Count +
                database._conexao.Query<USUARIO>(string.Format("SELECT " +
                    "ROWID " +
                    "FROM USUARIO " +
                    "WHERE " +
                        "DAT_SINCRONIZACAO IS NULL" +
                   ""
                   )).Count +
                database._conexao.Query<VISITA_ZERO>(string.Format("SELECT " +
                    "ROWID " +
                    "FROM VISITA_ZERO " +
                    "WHERE " +
                        "DAT_SINCRONIZACAO IS NULL" +
                   ""
                   )).Count;
        }

        /// <summary>
        /// Gives the newest DAT_SINCRONIZACAO of one of five tables. It returns null for any other
        /// name, for a table whose rows all lack a stamp, or when the lookup throws.
        /// </summary>
        public DateTimeOffset? UltimaSicronizacao(string tabela)
        {
            try
            {
                if ("VISITA".Equals(tabela))
                {
                    return database._conexao.Table<VISITA>().Max(m => m.DAT_SINCRONIZACAO);
                }
                else if ("PROPRIEDADE".Equals(tabela))
                {
                    return database._conexao.Table<PROPRIEDADE>().Max(m => m.DAT_SINCRONIZACAO);
                }
                else if ("ARQUIVO_VISITA".Equals(tabela))
                {
                    return database._conexao.Table<ARQUIVO_VISITA>().Max(m => m.DAT_SINCRONIZACAO);
                }
                else if ("REL_VISITA_RECOMENDACAO".Equals(tabela))
                {
                    return database._conexao.Table<REL_VISITA_RECOMENDACAO>().Max(m => m.DAT_SINCRONIZACAO);
                }
                else if ("VISITA_ZERO".Equals(tabela))
                {
                    return database._conexao.Table<VISITA_ZERO>().Max(m => m.DAT_SINCRONIZACAO);
                }
            }
            catch (Exception)
            {
                // Any exception from the lookup is turned into a null result for the caller.
                return null;
            }

            return null;
        }

        /// <summary>
        /// Clearing DAT_SINCRONIZACAO on every row of the named table makes all of them match the
        /// IS NULL test, so the pending lists return the whole table again.
        /// </summary>
        public void LimpaSincronizacao(string tabela)
        {
            if ("VISITA".Equals(tabela))
            {
                // The UPDATE runs through Query, and the list it returns is ignored.
                database._conexao.Query<VISITA>(string.Format("UPDATE VISITA SET DAT_SINCRONIZACAO = NULL"));
            }
           
            if ("VISITA_ZERO".Equals(tabela))
            {
                database._conexao.Query<VISITA_ZERO>(string.Format("UPDATE VISITA_ZERO SET DAT_SINCRONIZACAO = NULL"));
            }
            if ("PROPRIEDADE".Equals(tabela))
            {
                database._conexao.Query<PROPRIEDADE>(string.Format("UPDATE PROPRIEDADE SET DAT_SINCRONIZACAO = NULL"));
            }

            if ("ARQUIVO_VISITA".Equals(tabela))
            {
                database._conexao.Query<ARQUIVO_VISITA>(string.Format("UPDATE ARQUIVO_VISITA SET DAT_SINCRONIZACAO = NULL"));
            }

            if ("REL_VISITA_RECOMENDACAO".Equals(tabela))
            {
                database._conexao.Query<REL_VISITA_RECOMENDACAO>(string.Format("UPDATE REL_VISITA_RECOMENDACAO SET DAT_SINCRONIZACAO = NULL"));
            }
        }
        /// <summary>
        /// Clears sync stamps newer than dat_sync, so each row stamped after that moment gets a
        /// null DAT_SINCRONIZACAO and counts as pending again. For example, with dat_sync at 10:00
        /// a row stamped 10:05 is reset, while one stamped 09:55 keeps its stamp. Rows with a null
        /// stamp fail the comparison and are left alone.
        /// </summary>
        public void UpdateDatSincronizacao(string tabela, DateTime dat_sync)
        {
            if ("VISITA".Equals(tabela))
            {
                // ToList reads all matches before the loop, so each Update runs after the query
                // has finished rather than while its rows are still being read.
                foreach (var item in database._conexao.Table<VISITA>().Where(v => v.DAT_SINCRONIZACAO > dat_sync).ToList())
                {
                    item.DAT_SINCRONIZACAO = null;
                    // Each row is updated on its own, so a failure part way leaves the earlier
                    // rows already reset.
                    database._conexao.Update(item);
                }
            }

            if ("PROPRIEDADE".Equals(tabela))
            {
                foreach (var item in database._conexao.Table<PROPRIEDADE>().Where(v => v.DAT_SINCRONIZACAO > dat_sync).ToList())
                {
                    item.DAT_SINCRONIZACAO = null;
                    database._conexao.Update(item);
                }
            }

            if ("ARQUIVO_VISITA".Equals(tabela))
            {
                foreach (var item in database._conexao.Table<ARQUIVO_VISITA>().Where(v => v.DAT_SINCRONIZACAO > dat_sync).ToList())
                {
                    item.DAT_SINCRONIZACAO = null;
                    database._conexao.Update(item);
                }
            }

            if ("REL_VISITA_RECOMENDACAO".Equals(tabela))
            {
                foreach (var item in database._conexao.Table<REL_VISITA_RECOMENDACAO>().Where(v => v.DAT_SINCRONIZACAO > dat_sync).ToList())
                {
                    item.DAT_SINCRONIZACAO = null;
                    database._conexao.Update(item);
                }
            }

            if ("VISITA_ZERO".Equals(tabela))
            {
                foreach (var item in database._conexao.Table<VISITA_ZERO>().Where(v => v.DAT_SINCRONIZACAO > dat_sync).ToList())
                {
                    item.DAT_SINCRONIZACAO = null;
                    database._conexao.Update(item);
                }
            }
        }
    }
}
