/*
 * Entity Framework context that connects through the connection string named DefaultConnection and
 * uses MySqlEFConfiguration for MySQL. Each DbSet exposes one model type; ApplicationUser comes
 * from Dallefen.Models and the rest from DrareBex.Models, whose Table attributes name the tables.
 */
using DrareBex.Utility;
using System.Web;
using System.Data.Entity;
using MySql.Data.Entity;
using Dallefen.Models;

namespace DrareBex.Models
{
    [DbConfigurationType(typeof(MySqlEFConfiguration))]
    public class ApplicationDbContext : DbContext

    {

        public ApplicationDbContext() : base("DefaultConnection")

        {
        }

        public DbSet<Event> Events { get; set; }
        public DbSet<Customer> Customers { get; set; }
        public DbSet<ErrorLog> ErrorLogs { get; set; }
        public DbSet<ApplicationUser> Users { get; set; }
        public DbSet<EventList> EventLists { get; set; }
        public DbSet<EventPlace> Places { get; set; }
        public DbSet<EventListDetails> EventDetails { get; set; }
        public DbSet<DepartmentDetail> DepartmentDetails { get; set; }
        public DbSet<Settings> Settings { get; set; }
        /// <summary>
        /// Maps DepartmentList, the same type that Customer, Settings and Meeting hold in their own
        /// DeptDetails lists.
        /// </summary>
        public DbSet<DepartmentList> DeptDetails { get; set; }

        public DbSet<LatestNews> News { get; set; }
        public DbSet<VerifyCustomer> VerifyCustomers { get; set; }
        public DbSet<CustomerDetail> CustomerDetails { get; set; }
        public DbSet<Meeting> Meetings { get; set; }
        public DbSet<MeetingDetail> MeetingDetails { get; set; }

    }
}
