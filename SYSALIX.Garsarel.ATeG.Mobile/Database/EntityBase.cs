/*
 * Serves as the base for SQLite entities, giving each a Guid ROWID primary key and nullable audit
 * columns for the dates and users of inclusion, change, sync and exclusion. The helper methods
 * locate a key property by reflection and then read, set or clear it.
 */
using System;
using System.Linq;
using System.Reflection;
using SQLite;

namespace SYSALIX.Garsarel.ATeG.Mobile.Database
{
    public abstract class EntityBase
    {
        [PrimaryKey]
        [Column("ROWID")]
        public virtual Guid ROWID { get; set; }


        [Column("DAT_INCLUSAO")]
        public DateTime? DAT_INCLUSAO { get; set; }

        [Column("DAT_ALTERACAO")]
        public DateTime? DAT_ALTERACAO { get; set; }

        [Column("DAT_SINCRONIZACAO")]
        public DateTime? DAT_SINCRONIZACAO { get; set; }

        [Column("COD_USUARIO_INCLUSAO")]
        public Guid? COD_USUARIO_INCLUSAO { get; set; }

        [Column("COD_USUARIO_ALTERACAO")]
        public Guid? COD_USUARIO_ALTERACAO { get; set; }

        [Column("COD_USUARIO_EXCLUSAO")]
        public Guid? COD_USUARIO_EXCLUSAO { get; set; }

        [Column("DAT_EXCLUSAO")]
        public DateTime? DAT_EXCLUSAO { get; set; }


        #region Métodos Auxiliares GenericRepository
        public void ClearPK()
        {
            SetPK(null);
        }

        public object GetPK()
        {
            // When no key property is found, this returns a new object instead of null.
            return GetPKProperty()?.GetValue(this) ?? new object();
        }


        /// <summary>
        /// Retorna a propriedade que representa a Chave Primaria da tabela
        /// </summary>
        public System.Reflection.PropertyInfo GetPKProperty()
        {
            // Matches on the attribute's simple type name, so any attribute class named
            // KeyAttribute counts. The first such property in reflection order wins, or null if
            // there is none.
            return this.GetType().GetProperties().FirstOrDefault(w => w.GetCustomAttributes().Any(w1 => w1.GetType().Name == "KeyAttribute"));
        }

        public void SetPK(object value)
        {
            // If no key property is found, the null-conditional call makes SetPK and ClearPK do
            // nothing.
            GetPKProperty()?.SetValue(this, value);
        }
        #endregion
    }
}
