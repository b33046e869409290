/*
 * Turns the text of a scanned property QR code into a QR_PROPRIEDADE and then into local entities.
 * ReturnValueQrPropriedade removes byte-order marks and screens the text. It then deserializes it
 * with Json.NET and accepts it only when its COD_TECNICO equals the user known to this device.
 * Every rejection is an Exception with a user-facing message. The four Return...ByQR methods copy
 * fields from an accepted object and do no checks of their own, so a null argument throws.
 */
using SYSALIX.Garsarel.ATeG.Mobile.Database.Sistema;
using SYSALIX.Garsarel.ATeG.Mobile.Models;
using SYSALIX.Garsarel.ATeG.Mobile.Services;
using SYSALIX.Garsarel.ATeG.Mobile.ViewModel.Sistema;
using Newtonsoft.Json;
using System;

namespace SYSALIX.Garsarel.ATeG.Mobile.Helpers
{
    public class QRCodePropriedadeHelper
    {
        public static QR_PROPRIEDADE ReturnValueQrPropriedade(string qrcode)
        {
            // Every U+FEFF character is removed, not only a leading one, so the length test and
            // the JSON parser both see the bare payload.
            string qrFinal = System.Text.RegularExpressions.Regex.Replace(qrcode, "\uFEFF", string.Empty);

            // Text of exactly 96 characters gets the check-in/check-out message and never reaches
            // the key test below.
            if (qrFinal.Length == 96)
            {
                throw new Exception("QR-Code Incorreto.\n\nEste QR-Code é utilizado para a realização do check-in/check-out na visita.");
            }
            else if (!qrFinal.Contains("COD_PROPRIEDADE") || !qrFinal.Contains("COD_PRODUTOR") || !qrFinal.Contains("COD_TECNICO"))
            {
                // Only a substring test: the three key names must appear somewhere in the text.
                // Malformed JSON that passes it still throws from DeserializeObject.
                throw new Exception("QR-Code Inválido.\n\nEste QR-Code não é reconhecido pelo aplicativo SISATeG.");
            }

            QR_PROPRIEDADE qrPropriedade = JsonConvert.DeserializeObject<QR_PROPRIEDADE>(qrFinal);

            if (qrPropriedade != null)
            {
                // COD_TECNICO is an int, so a value of 0 is treated as no technician and rejected.
                if (qrPropriedade.COD_TECNICO != 0)
                {// Validar se o usuário do app é o mesmo do ATeG Computador

                    SistemaViewModel sistemaViewModel = new SistemaViewModel();
                    // Reads COD_USUARIO from the SISTEMA table. If there is no such row, the
                    // technician is looked up by the stored login below.
                    string codUsuario = sistemaViewModel.GetItem("COD_USUARIO")?.VALOR;
                    bool Valid = false;
                    if (codUsuario != null)
                    {
                        // Compared as text: a stored VALOR of "123" matches COD_TECNICO 123, but
                        // "0123" does not.
                        if (codUsuario == qrPropriedade.COD_TECNICO.ToString())
                        {
                            Valid = true;
                        }
                    }
                    else
                    {
                        // Fallback when COD_USUARIO is not stored: the login saved under DSC_LOGIN
                        // is passed to GetUsuario, and that user's code is compared instead.
                        DbContextSistema db = App.DatabaseSistema;
                        SistemaService sistemaService = new SistemaService();
                        string login = sistemaService.GetItem("DSC_LOGIN")?.VALOR;
                        USUARIO usuario = db.GetUsuario(login);
                        if (usuario != null)
                        {
                            // COD_USUARIO is int?, so a user whose code is null never matches.
                            if (usuario.COD_USUARIO == qrPropriedade.COD_TECNICO)
                            {
                                Valid = true;
                            }
                        }
                    }

                    if (Valid)
                        return qrPropriedade;
                    else
                        throw new Exception("Usuário do ATeG do Computador diferente do acessado pelo aplicativo do Celular.");
                }
                else
                    throw new Exception("Técnico não encontrado no QR-Code.");
            }
            else
                throw new Exception("QR-Code inválido.");
        }

        /// <summary>
        /// Uses the QR property code as ROWID and the producer name as DSC_NOME; coordinates, dates
        /// and the activity and project codes stay null.
        /// </summary>
        public static PROPRIEDADE ReturnPropriedadeByQR(QR_PROPRIEDADE qr_propriedade)
        {
            return new PROPRIEDADE()
            {
                ROWID = qr_propriedade.COD_PROPRIEDADE,
                COD_PRODUTOR = qr_propriedade.COD_PRODUTOR,
                NM_IMOVEL = qr_propriedade.NM_IMOVEL,
                DSC_NOME = qr_propriedade.DSC_PRODUTOR
            };
        }

        /// <summary>
        /// Builds the producer as a USUARIO keyed by COD_PRODUTOR; COD_USUARIO and the other
        /// personal fields stay unset.
        /// </summary>
        public static USUARIO ReturnUsuarioProdutorByQR(QR_PROPRIEDADE qr_propriedade)
        {
            return new USUARIO()
            {
                ROWID = qr_propriedade.COD_PRODUTOR,
                DSC_NOME = qr_propriedade.DSC_PRODUTOR,
                FLG_SEXO = qr_propriedade.FLG_SEXO
            };
        }

        /// <summary>
        /// Returns null when the QR carried no activity link, because a GUID that is absent from
        /// the JSON stays Guid.Empty.
        /// </summary>
        public static PROPRIEDADE_ATIVIDADE ReturnPropriedadeAtividadeByQR(QR_PROPRIEDADE qr_propriedade)
        {
            if (qr_propriedade.COD_PROPRIEDADE_ATIVIDADE == Guid.Empty)
                return null;

            return new PROPRIEDADE_ATIVIDADE()
            {
                ROWID = qr_propriedade.COD_PROPRIEDADE_ATIVIDADE,
                CD_ATIVIDADE = qr_propriedade.COD_ATIVIDADE,
                CD_PROPRIEDADE = qr_propriedade.COD_PROPRIEDADE
            };
        }

        /// <summary>
        /// Follows the same Guid.Empty rule. The link's COD_USUARIO is filled with the producer
        /// code, not the technician code.
        /// </summary>
        public static PROPRIEDADE_USUARIO ReturnPropriedadeUsuarioByQR(QR_PROPRIEDADE qr_propriedade)
        {
            if (qr_propriedade.COD_PROPRIEDADE_USUARIO == Guid.Empty)
                return null;

            return new PROPRIEDADE_USUARIO()
            {
                ROWID = qr_propriedade.COD_PROPRIEDADE_USUARIO,
                COD_CATEGORIA = qr_propriedade.COD_CATEGORIA,
                COD_PROPRIEDADE = qr_propriedade.COD_PROPRIEDADE,
                COD_USUARIO = qr_propriedade.COD_PRODUTOR
            };
        }
    }
}
