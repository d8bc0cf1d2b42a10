/*
 * Stores a signed-in user in SQLite keyed by UserID, with credentials, tokens, a session flag and
 * company fields. It owns its roles and one company record.
 */
using Newtonsoft.Json;
using SQLite.Net.Attributes;
using SQLiteNetExtensions.Attributes;
using System.Collections.Generic;

namespace FieldServiceMobile.Models
{
    public class LoginCompanyUserModel
    {
        /// <summary>
        /// GetRoleModel rows point here through UserID and CompanyModel rows through IdUsuario.
        /// </summary>
        [PrimaryKey, Unique]
        public string UserID { get; set; }
        public string Email { get; set; }
        public string Password { get; set; }
        public long CompanyID { get; set; }
        public string FullName { get; set; }
        public string AccessToken { get; set; }
        public string AccessTokenSSOApi { get; set; }        
        public bool EstadoSesion { get; set; }
        public string EmpresaIDField { get; set; }

        /// <summary>
        /// Deleting a user recursively also deletes its GetRoleModel rows.
        /// </summary>
        [OneToMany(CascadeOperations = CascadeOperation.CascadeDelete)]
        public List<GetRoleModel> Roles { get; set; }

        [OneToOne]
        public CompanyModel EmpresaUser { get; set; }
    }
}
