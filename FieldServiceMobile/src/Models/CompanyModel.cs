/*
 * Stores a company record in the local SQLite table, tied to the owning LoginCompanyUserModel row
 * through IdUsuario.
 */
using Newtonsoft.Json;
using SQLite.Net.Attributes;
using SQLiteNetExtensions.Attributes;

namespace FieldServiceMobile.Models
{
    public class CompanyModel
    {
        /// <summary>
        /// SQLite generates Id on insert; CompanyID is a separate string value.
        /// </summary>
        [PrimaryKey, AutoIncrement]
        public int Id { get; set; }
        public string CompanyID { get; set; }
        public string Name { get; set; }
        public string ApplicationName { get; set; }
        public string UserName { get; set; }
        [ForeignKey(typeof(LoginCompanyUserModel))]
        public string IdUsuario { get; set; }
    }
}
