/*
 * Declares the data types, most tied to dallefen_ tables through Table attributes, plus Login and
 * EventSettingsDetails, which have none. Each type except Login has an Id key, an int everywhere
 * but ErrorLog's long, and links between types are mostly bare int ids such as EventId, CustomerId
 * and DepartmentId. NotMapped properties are not stored; they hold names, places and date strings
 * alongside the stored columns. Most types carry an int Flag status column.
 */
using System;
using System.Collections.Generic;
using Microsoft.Owin;
using System.Security.Claims;
using System.ComponentModel.DataAnnotations.Schema;
using System.Resources;
using Newtonsoft.Json;
using System.Web;

namespace DrareBex.Models
{
    /// <summary>
    /// CreatedAt is non-nullable, so a row saved without setting it carries DateTime.MinValue.
    /// </summary>
    [Table("dallefen_errorlogs")]
    public class ErrorLog
    {
        public long Id { get; set; }
        public string ErrorMessage { get; set; }
        public string Location { get; set; }

        public DateTime CreatedAt { get; set; }
    }
    /// <summary>
    /// Credential pair with no Table attribute and no set on ApplicationDbContext.
    /// </summary>
    public class Login
    {
        public string UserName { get; set; }
        public string Password { get; set; }
    }
    #region "Customer"
  
    /// <summary>
    /// One row per applicant record, combining contact, organisation and many free-text event
    /// answers. Its Id is what ApiUserController matches against a user's CustomerId, and what
    /// SearchUser compares as text.
    /// </summary>
    [Table("dallefen_customers")]
    public class Customer
    {
        public int Id { get; set; }        
        public int EventId { get; set; }
        public int ReferenceId { get; set; }
        public string Name { get; set; }
        public string Address { get; set; }
        public string Organization { get; set; }
        public string GSTNo { get; set; }
        public string OrganizationUrl { get; set; }
        public string OrganizationMobileNo { get; set; }
        public string EmailId { get; set; }
        public string MobileNo { get; set; }
        public string GovernmentId { get; set; }
        public string IdProof { get; set; }
        public string EventDetails { get; set; }
        public int NoPeople { get; set; }
        public string EventTicket { get; set; }
        public string EventCharity { get; set; }
        public string TicketDetails { get; set; }
        public string EnteranceFee { get; set; }
        public string LiquorLicence { get; set; }
        public string LiquorDetails { get; set; }
        public string Entertainment { get; set; }
        public string Food { get; set; }
        public string FoodDetails { get; set; }
        public string Bins { get; set; }
        public string Barriers { get; set; }
        public string BarrierDetails { get; set; }
        public string Risk { get; set; }
        public string Toilets { get; set; }
        public string ToiletDetails { get; set; }
        public string LiveBands { get; set; }
        public string Rides { get; set; }
        public string Stalls { get; set; }
        public string Staging { get; set; }
        public string HealthSafety { get; set; }
        public string Route { get; set; }
        public string Guidelines { get; set; }
        public string OrganizationPosition { get; set; }
        public string ParkingArea { get; set; }
        public string AuthorisedSignature { get; set; }
        public string CoverLetter { get; set; }
        public string EventPlan { get; set; }
        public DateTime? CreatedAt { get; set; }
        public DateTime? UpdatedAt { get; set; }
        public int Flag { get; set; }
        public int LetterFlag { get; set; }        
        public DateTime? LetterGeneratedDate { get; set; }
        public string TransactionNo { get; set; }
        /// <summary>
        /// Not virtual, so EF6 never lazy-loads it; it is filled only by eager loading or by fix-up
        /// against DepartmentList rows already in the context.
        /// </summary>
        public List<DepartmentList> DeptDetails { get; set; }

        /// <summary>
        /// The NotMapped block holds display values absent from dallefen_customers; dates appear
        /// twice, as DateTime? FromDate and ToDate and as string StartDate and EndDate.
        /// </summary>
        [NotMapped]
        public string EventName { get; set; }
        [NotMapped]
        public string DepartmentName { get; set; }
        [NotMapped]
        public string Place { get; set; }
        [NotMapped]
        public DateTime? FromDate { get; set; }
        [NotMapped]
        public DateTime? ToDate { get; set; }
        [NotMapped]
        public int DepartmentId { get; set; }
        [NotMapped]
        public string StartDate { get; set; }
        [NotMapped]
        public string EndDate { get; set; }
        [NotMapped]
        public string AdditionalDetails { get; set; }
    }

   
    #endregion

    #region "LoginDetails"

    /// <summary>
    /// Has a Table attribute but no set on ApplicationDbContext; ApiUserController uses it only to
    /// hand UserName, Password and MobileNo to SendDetailsSMS.
    /// </summary>
    [Table("dallefen_login_details")]
    public class LoginDetails
    {
        public int Id { get; set; }
        public int DepartmentId { get; set; }
        public string Name { get; set; }
        public int CustomerId { get; set; }
        public string MobileNo { get; set; }
        public string Address { get; set; }
        public string Role { get; set; }
        public string EmailId { get; set; }
        public string UserName { get; set; }
        public string Password { get; set; }
        public DateTime? CreatedAt { get; set; }
        public DateTime? UpdatedAt { get; set; }
        public int Flag { get; set; }
        [NotMapped]
        public string CustomerName { get; set; }
    }
    #endregion

    #region "Verify Customer"

    /// <summary>
    /// Refers to an event, department and customer by bare int ids; VerifiedAt is nullable, so a
    /// row may lack a verification time.
    /// </summary>
    [Table("dallefen_verify_customers")]
    public class VerifyCustomer
    {
        public int Id { get; set; }
        public int EventId { get; set; }
        public int DepartmentId { get; set; }
        public int CustomerId { get; set; }
        public int Flag { get; set; }
        public string CustomerEmail { get; set; }
        public string Reason { get; set; }
        public string Comments { get; set; }
        public string VerifiedBy { get; set; }
        public DateTime? VerifiedAt { get; set; }
        public string NocCopy { get; set; }
      
        /// <summary>
        /// Values named after fields of Customer and the event, not stored in this table.
        /// </summary>
        [NotMapped]
        public string DepartmentName { get; set; }
        [NotMapped]
        public string CustomerName { get; set; }
        [NotMapped]
        public string EventName { get; set; }
        [NotMapped]
        public int ReferenceId { get; set; }
        [NotMapped]
        public string Place { get; set; }
        [NotMapped]
        public string StartDate { get; set; }
        [NotMapped]
        public string EndDate { get; set; }
    }

    /// <summary>
    /// Pairs a customer with a department by int ids, with DepartmentFlag as the pair's status;
    /// unlike most types it has no Flag.
    /// </summary>
    [Table("dallefen_customer_details")]
    public class CustomerDetail
    {
        public int Id { get; set; }
        public int CustomerId { get; set; }
        public int DepartmentId { get; set; }
        public int DepartmentFlag { get; set; }
        public DateTime? CreatedAt { get; set; }
        public DateTime? UpdatedAt { get; set; }
    }
    #endregion

    #region "Event"
    
    /// <summary>
    /// Booking window stored as separate nullable date and TimeSpan columns, so the day and the
    /// time of day can each be missing on their own.
    /// </summary>
    [Table("dallefen_events")]
        public class Event
        {
            public int Id { get; set; }
            public string EventCategory { get; set; }
            public string AdditionalDetails { get; set; }
            public string EventPlaceDetails { get; set; }
            public DateTime? StartBookingDate { get; set; }
            public DateTime? EndBookingDate { get; set; }
            public TimeSpan? StartBookingTime { get; set; }
            public TimeSpan? EndBookingTime { get; set; }
            public DateTime? CreatedAt { get; set; }
            public int Flag { get; set; }
        }


        /// <summary>
        /// Catalogue entry for an event; CreatedBy and UpdatedBy are free strings, not keys into
        /// another table.
        /// </summary>
        [Table("dallefen_event_lists")]
        public class EventList
        {
            public int Id { get; set; }
            public string EventName { get; set; }
            public string EventImage { get; set; }
            public string EventDescription { get; set; }
            public DateTime? CreatedAt { get; set; }
            public DateTime? UpdatedAt { get; set; }
            public int Flag { get; set; }
            public string CreatedBy { get; set; }
            public string UpdatedBy { get; set; }
         }

        /// <summary>
        /// Stores the place as text next to EventId rather than as a key into dallefen_place;
        /// Description, Capacity and PlaceImage share names with EventPlace fields but are not
        /// stored.
        /// </summary>
        [Table("dallefen_event_lists_details")]
        public class EventListDetails
        {
            public int Id { get; set; }
            public int EventId { get; set; }
            public string Place { get; set; }
            public DateTime? CreatedAt { get; set; }
            public int Flag { get; set; }
            /// <summary>
            /// Because this list reaches EventSettingsDetails, EF maps that type too, despite its
            /// missing Table attribute and set, and adds a column linking it back to this row.
            /// </summary>
            public List<EventSettingsDetails> PlaceDetails { get; set; }
            [NotMapped]
            public string Description { get; set; }
            [NotMapped]
            public int Capacity { get; set; }
            [NotMapped]
            public string PlaceImage { get; set; }
    }
    public class EventSettingsDetails
    {
        public int Id { get; set; }
        public int EventId { get; set; }
        public string Place { get; set; }

    }


        /// <summary>
        /// Venue with a stored int Capacity; EventId is NotMapped, so any link to an event held
        /// here exists only in memory.
        /// </summary>
        [Table("dallefen_place")]
        public class EventPlace
        {
            public int Id { get; set; }
            public string Place { get; set; }
            public string Image { get; set; }
            public string Description { get; set; }
            public DateTime? CreatedAt { get; set; }
            public DateTime? UpdatedAt { get; set; }
            public int Flag { get; set; }
            public string CreatedBy { get; set; }
            public string UpdatedBy { get; set; }
            public int Capacity { get; set; }
            [NotMapped]
            public int EventId { get; set; }
        }
        /// <summary>
        /// Department contact record holding authority name, email and mobile number; CreatedBy and
        /// UpdatedBy are free strings.
        /// </summary>
        [Table("dallefen_department_details")]
        public class DepartmentDetail
        {
           public int Id { get; set; }
           public string DepartmentName { get; set; }
           public string AuthorityName { get; set; }
           public string EmailId { get; set; }
           public string MobileNo { get; set; }
           public DateTime? CreatedAt { get; set; }
           public DateTime? UpdatedAt { get; set; }
           public int Flag { get; set; }
           public string CreatedBy { get; set; }
           public string UpdatedBy { get; set; }
        }

        /// <summary>
        /// Links an event to a department by ids and also keeps the department name as text in
        /// Department; AuthorityMail is not stored.
        /// </summary>
        [Table("dallefen_settings")]
        public class Settings
        {
            public int Id { get; set; }
            public int EventId { get; set; }
            public int DepartmentId { get; set; }
            public string Department { get; set; }
            public DateTime? CreatedAt { get; set; }
            public DateTime? UpdatedAt { get; set; }
            public int Flag { get; set; }
            public string CreatedBy { get; set; }
            public string UpdatedBy { get; set; }
            public List<DepartmentList> DeptDetails { get; set; }
            [NotMapped]
            public string AuthorityMail { get; set; }


        }

        /// <summary>
        /// Child row of the DeptDetails lists on Customer, Settings and Meeting. It declares no
        /// parent key, so EF6 adds one nullable foreign key column per owner to this table, named
        /// by convention such as Customer_Id.
        /// </summary>
        [Table("dallefen_department_lists_details")]
        public class DepartmentList
        {
            public int Id { get; set; }
            public string Department { get; set; }
            public int DepartmentId { get; set; }
            public DateTime? CreatedAt { get; set; }

        }

    #endregion

    #region "News"
    /// <summary>
    /// News entry kept as one text column with an author string and a Flag.
    /// </summary>
    [Table("dallefen_news")]
    public class LatestNews
    {
        public int Id { get; set; }
        public string News { get; set; }
        public string CreatedBy { get; set; }
        public DateTime? CreatedAt { get; set; }
        public int Flag { get; set; }
    }
    #endregion

    #region "Meeting"
    /// <summary>
    /// MeetingDate, StartTime and EndTime are non-nullable, so unset values hold DateTime.MinValue
    /// and TimeSpan.Zero; a 10:00 to 11:30 slot is StartTime 10:00:00 and EndTime 11:30:00 on
    /// MeetingDate. Departments relate to a meeting both through DeptDetails and through
    /// MeetingDetail rows keyed by MeetingId.
    /// </summary>
    [Table("dallefen_meeting")]
    public class Meeting
    {
        public int Id { get; set; }
        public int CustomerId { get; set; }
        public DateTime MeetingDate { get; set; }
        public TimeSpan StartTime { get; set; }
        public TimeSpan EndTime { get; set; }
        public string Place { get; set; }
        public string PurposeOfMeeting { get; set; }
        public DateTime? CreatedAt { get; set; }
        public int Flag { get; set; }
        public List<DepartmentList> DeptDetails { get; set; }
        [NotMapped]
        public string CustomerName { get; set; }
    }
    /// <summary>
    /// Per-department row of a meeting, joined only through the int MeetingId and DepartmentId; no
    /// navigation property points back to Meeting.
    /// </summary>
    [Table("dallefen_meeting_details")]
    public class MeetingDetail
    {
        public int Id { get; set; }
        public int MeetingId { get; set; }
        public int DepartmentId { get; set; }
        public int Flag { get; set; }
        public DateTime? CreatedAt { get; set; }
        public DateTime? UpdatedAt { get; set; }
    }
    #endregion
}
