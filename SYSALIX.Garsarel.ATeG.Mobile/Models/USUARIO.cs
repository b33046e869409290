/*
 * User row of the USUARIO table, also used for producers built from QR codes. COD_USUARIO is a
 * nullable int kept apart from the inherited ROWID. The Column attributes repeat the property
 * names. MaxLength sets the column sizes sqlite-net declares for SIGLA_UF and NUM_CPF. TECNICO
 * carries JsonIgnore, so it never goes through JSON.
 */
using Newtonsoft.Json;
using SQLite;
using System;

namespace SYSALIX.Garsarel.ATeG.Mobile.Models
{
    [SQLite.Table("USUARIO")]
    public class USUARIO : Database.EntityBase
    {
        public string DSC_USUARIO { get; set; }
        public string DSC_SENHA { get; set; }

        /// <summary>
        /// Nullable; the QR technician check compares this with an int, and a null here never
        /// matches.
        /// </summary>
        [Column("COD_USUARIO")]
        public int? COD_USUARIO { get; set; }
        [Column("DSC_NOME")]
        public virtual string DSC_NOME { get; set; }
        [Column("DSC_TOKEN")]
        public string DSC_TOKEN { get; set; }
        [Column("DSC_LOGIN")]
        public string DSC_LOGIN { get; set; }
        [Column("SIGLA_UF"), MaxLength(2)]
        public string SIGLA_UF { get; set; }
        /// <summary>
        /// Declared virtual, as is DSC_NOME, so a subclass can override either.
        /// </summary>
        [Column("NUM_CPF"), MaxLength(14)]
        public virtual string NUM_CPF { get; set; }
        public Guid? COD_ESTADO_CIVIL { get; set; }
        public string NUM_RG { get; set; }
        public string DSC_ORGAO_EMISSOR { get; set; }
        public string FLG_SEXO { get; set; }
        public DateTime? DAT_NASCIMENTO { get; set; }
        public string DSC_NOME_MAE { get; set; }
        public string DSC_NOME_PAI { get; set; }
        public Guid? COD_UF_NASCIMENTO { get; set; }
        public Guid? COD_MUNICIPIO_NASCIMENTO { get; set; }
        public string NUM_TELEFONE { get; set; }
        public string NUM_CELULAR { get; set; }
        public string DSC_EMAIL { get; set; }
        // Campos SQLITE
        [JsonIgnore()]
        public bool TECNICO { get; set; }
    }
}
