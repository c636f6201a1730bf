/*
 * Tests the event API: event lists, event places and bookings, the settings rows that SaveEvent
 * creates, and where GetEventById failures are logged. Most steps check the JSON reply and then
 * the table through Sql. Two tests compare dallefen_errorlogs or App_Data/error.log before and
 * after a failing call. One of them renames the log table for its run and restores it in finally,
 * so later tests find the table again.
 */
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using Xunit;
using static Dallefen.Tests.Site;

namespace Dallefen.Tests
{
    public class EventTests
    {
        /// <summary>
        /// True when any row of the JSON array has that Id.
        /// </summary>
        static bool Has(JsonNode list, int id) => list.AsArray().Any(e => (int)e["Id"] == id);

        [Fact]
        public void EventListIsSavedUpdatedListedAndDeleted()
        {
            string name = Unique("fest");
            // Send without a token: SaveEventList answers 401, so the saves that follow rely on
            // the admin token that Post adds.
            Assert.Equal(System.Net.HttpStatusCode.Unauthorized, Send("ApiEvent/SaveEventList", $"EventName={name}").StatusCode);
            int id = (int)Post("ApiEvent/SaveEventList", $"EventName={name}&EventDescription=Music&CreatedBy=admin")["details"]["Id"];
            Assert.Equal($"{name}\tMusic\t1", Sql($"SELECT EventName, EventDescription, Flag FROM dallefen_event_lists WHERE Id={id}"));
            Assert.Equal(0, (int)Post("ApiEvent/UpdateEventList", $"Id={id}&EventName=Renamed&EventDescription=Dance&UpdatedBy=boss")["status"]);
            Assert.Equal("Renamed\tDance\tboss", Sql($"SELECT EventName, EventDescription, UpdatedBy FROM dallefen_event_lists WHERE Id={id}"));
            // GetEventLists answers without a token. After DeleteEventList it no longer lists the
            // row, while ApiSetting/GetEventLists still does.
            Assert.True(Has(Post("ApiEvent/GetEventLists", "", null)["details"], id));
            Post("ApiEvent/DeleteEventList", $"Id={id}");
            Assert.False(Has(Post("ApiEvent/GetEventLists", "", null)["details"], id));
            Assert.True(Has(Post("ApiSetting/GetEventLists")["details"], id));
            Assert.Equal(3, (int)Post("ApiEvent/UpdateEventList", "Id=999999")["status"]);
            Assert.Equal(3, (int)Post("ApiEvent/DeleteEventList", "Id=999999")["status"]);
        }

        [Fact]
        public void SaveEventAddsASettingPerActiveDepartment()
        {
            string police = Unique("police");
            // The second department is inserted with Flag 0, so SaveEvent must skip it.
            int policeId = Department(police), deleted = Insert("dallefen_department_details", "DepartmentName='gone', Flag=0");
            int id = (int)Post("ApiEvent/SaveEvent", $"EventName={Unique("fest")}&CreatedBy=admin")["details"]["Id"];
            string settings = Sql($"SELECT DepartmentId, Department FROM dallefen_settings WHERE EventId={id}");
            Assert.Contains($"{policeId}\t{police}", settings);
            Assert.DoesNotContain($"{deleted}\t", settings);
            // One settings row per active department. The police department makes the count at
            // least one, since empty Sql output would still split into one element.
            Assert.Equal(int.Parse(Sql("SELECT COUNT(*) FROM dallefen_department_details WHERE Flag=1")), settings.Split('\n').Length);
        }

        [Fact]
        public void EventPlaceIsSavedUpdatedListedAndDeleted()
        {
            string place = Unique("hall");
            // SaveEventPlace stores the place with Flag 1 and answers the row under "details".
            int id = (int)Post("ApiEvent/SaveEventPlace", $"Place={place}&Capacity=250&Description=Big&CreatedBy=admin")["details"]["Id"];
            Assert.Equal("250\tBig\t1", Sql($"SELECT Capacity, Description, Flag FROM dallefen_place WHERE Id={id}"));
            Post("ApiEvent/UpdateEventPlace", $"Id={id}&Place={place}&Capacity=90&Description=Small&UpdatedBy=boss");
            Assert.Equal("90\tSmall\tboss", Sql($"SELECT Capacity, Description, UpdatedBy FROM dallefen_place WHERE Id={id}"));
            Assert.True(Has(Post("ApiEvent/GetEventPlaces")["details"], id));
            Post("ApiEvent/DeleteEventPlace", $"Id={id}");
            // After DeleteEventPlace the place is gone from GetEventPlaces. An unknown Id answers
            // status 3 for both update and delete.
            Assert.False(Has(Post("ApiEvent/GetEventPlaces")["details"], id));
            Assert.Equal(3, (int)Post("ApiEvent/UpdateEventPlace", "Id=999999")["status"]);
            Assert.Equal(3, (int)Post("ApiEvent/DeleteEventPlace", "Id=999999")["status"]);
        }

        [Fact]
        public void PlacesOfAnEventCarryThePlaceDetails()
        {
            string place = Unique("hall");
            int eventId = Insert("dallefen_event_lists", "EventName='Fest', Flag=1");
            Insert("dallefen_place", $"Place='{place}', Description='Riverside', Image='hall.png', Capacity=80, Flag=1");
            int detail = Insert("dallefen_event_lists_details", $"EventId={eventId}, Place='{place}', Flag=1");
            // Each event_lists_details row comes back joined to its dallefen_place row by place
            // name. This brings Description, Image as PlaceImage, and Capacity.
            var row = Post("ApiEvent/GetEVentPlaceById", $"Id={eventId}", null)["details"].AsArray().Single(r => (string)r["Place"] == place);
            Assert.Equal("Riverside\thall.png\t80", $"{row["Description"]}\t{row["PlaceImage"]}\t{row["Capacity"]}");
            // GetEventById takes both the event Id and the detail Id, and answers the place of
            // that detail.
            Assert.Equal(place, (string)Post("ApiEvent/GetEventById", $"Id={eventId}&EventPlaceId={detail}", null)["details"]["Place"]);
        }

        [Fact]
        public void GetEventByIdWithANonNumberIdLogsTheError()
        {
            // Counts logged errors that mention "format" before the call, so the check after it
            // can require exactly one new row.
            string before = Sql("SELECT COUNT(*) FROM dallefen_errorlogs WHERE ErrorMessage LIKE '%format%'");
            // "abc" does not parse as an Id: the reply is status 1 with the exception message in
            // resp_msg.
            var reply = Post("ApiEvent/GetEventById", "Id=abc&EventPlaceId=1", null);
            Assert.Equal(1, (int)reply["status"]);
            Assert.Contains("format", (string)reply["resp_msg"]);
            Assert.Equal(int.Parse(before) + 1, int.Parse(Sql("SELECT COUNT(*) FROM dallefen_errorlogs WHERE ErrorMessage LIKE '%format%'")));
        }

        [Fact]
        public void ErrorGoesToTheLogFileWhenTheDatabaseCannotTakeIt()
        {
            string path = Path.Combine(Root(), "src", "App_Data", "error.log");
            // Keeps the file's earlier content so that only text appended by this call is
            // searched.
            string before = File.Exists(path) ? File.ReadAllText(path) : "";
            // With the table renamed, writing the error to the database fails, and the message
            // must reach the file instead.
            Sql("RENAME TABLE dallefen_errorlogs TO dallefen_errorlogs_away");
            try
            {
                var reply = Post("ApiEvent/GetEventById", "Id=abc&EventPlaceId=1", null);
                Assert.Equal(1, (int)reply["status"]);
                Assert.Contains((string)reply["resp_msg"], File.ReadAllText(path).Substring(before.Length));
            }
            finally
            {
                Sql("RENAME TABLE dallefen_errorlogs_away TO dallefen_errorlogs");
            }
        }

        [Fact]
        public void BookingIsTheLatestReferId()
        {
            // A null token. Dates and times are stored in separate columns, and the start date is
            // read back with a midnight time part.
            var booked = Post("ApiEvent/SaveEventBooking", "EventCategory=Wedding&EventPlaceDetails=Hall&StartBookingDate=2027-06-01&EndBookingDate=2027-06-02&StartBookingTime=09:00:00&EndBookingTime=18:00:00", null)["details"];
            int id = (int)booked["Id"];
            Assert.Equal("Wedding\tHall\t2027-06-01 00:00:00\t09:00:00\t18:00:00", Sql($"SELECT EventCategory, EventPlaceDetails, StartBookingDate, StartBookingTime, EndBookingTime FROM dallefen_events WHERE Id={id}"));
            // GetReferId answers the newest booking, which holds only because the tests run one at
            // a time.
            Assert.Equal(id, (int)Post("ApiCustomer/GetReferId", "", null)["eventrecord"]["Id"]);
        }
    }
}
