/*
 * Maps one row of dallefen_users for Entity Framework. PasswordHash carries ScriptIgnore, so
 * JavaScriptSerializer leaves it out of JSON replies.
 */
using System;
using System.ComponentModel.DataAnnotations.Schema;
using System.Web.Script.Serialization;

namespace Dallefen.Models
{
    [Table("dallefen_users")]
    public class ApplicationUser
    {
        public int Id { get; set; }
        public string FirstName { get; set; }
        public string Role { get; set; }
        public int CustomerId { get; set; }
        public int DepartmentId { get; set; }
        public string MobileNumber { get; set; }
        public string EmailID { get; set; }
        public string UserName { get; set; }
        public string Address { get; set; }
        /// <summary>
        /// NotMapped keeps Entity Framework from reading or writing this property, so a plain
        /// password set here reaches no column through this model.
        /// </summary>
        [NotMapped]
        public string Password { get; set; }
        [ScriptIgnore]
        public string PasswordHash { get; set; }
        public int Flag { get; set; }
        public DateTime? CreatedAt { get; set; }
        public DateTime? UpdatedAt { get; set; }
    }
}
