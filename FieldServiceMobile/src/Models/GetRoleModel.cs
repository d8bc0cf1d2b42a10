/*
 * Stores one role name of a user in SQLite; UserID links it to LoginCompanyUserModel, whose Roles
 * list gathers these rows.
 */
using Newtonsoft.Json;
using SQLite.Net.Attributes;
using SQLiteNetExtensions.Attributes;

namespace FieldServiceMobile.Models
{
    public class GetRoleModel
    {
        [PrimaryKey, AutoIncrement]
        public int Id { get; set; }
        public string RoleName { get; set; }

        [ForeignKey(typeof(LoginCompanyUserModel))]
        public string UserID { get; set; }
    }
}
