/*
 * Tests event settings against the running site. SaveSetting replaces an event's department rows.
 * SearchDepartment splits departments into those set for the event and the rest. SaveEventSetting
 * adds place rows that SearchPlaces finds again. Each test inserts its own event row, so every
 * check can filter by that EventId.
 */
using System.Linq;
using Xunit;
using static Dallefen.Tests.Site;

namespace Dallefen.Tests
{
    public class SettingTests
    {
        [Fact]
        public void SaveSettingReplacesTheDepartmentsOfAnEvent()
        {
            int eventId = Insert("dallefen_event_lists", "EventName='Fest', Flag=1");
            // An older row under the same event. After the save only the two new rows remain, so
            // the save replaces the event's rows rather than adding to them.
            Insert("dallefen_settings", $"EventId={eventId}, DepartmentId=1, Department='Old', Flag=1");
            // Department Ids 11 and 12 need no matching department. The rows store the Id and name
            // the form gives, with CreatedBy copied to each.
            var reply = Post("ApiSetting/SaveSetting", $"EventId={eventId}&CreatedBy=admin&DeptDetails[0].DepartmentId=11&DeptDetails[0].Department=Police&DeptDetails[1].DepartmentId=12&DeptDetails[1].Department=Fire");
            Assert.Equal(0, (int)reply["status"]);
            Assert.Equal("11\tPolice\tadmin\n12\tFire\tadmin", Sql($"SELECT DepartmentId, Department, CreatedBy FROM dallefen_settings WHERE EventId={eventId} ORDER BY Id"));
            var settings = Post("ApiSetting/GetSettings")["details"].AsArray().Where(s => (int)s["EventId"] == eventId);
            Assert.Equal(new[] { "Police", "Fire" }, settings.Select(s => (string)s["Department"]));
        }

        [Fact]
        public void SearchDepartmentFindsSettingsAndTheOtherDepartments()
        {
            int eventId = Insert("dallefen_event_lists", "EventName='Fest', Flag=1");
            int police = Department(Unique("police")), fire = Department(Unique("fire")), health = Department(Unique("health"));
            Insert("dallefen_settings", $"EventId={eventId}, DepartmentId={police}, Department='Police', Flag=1");
            Insert("dallefen_settings", $"EventId={eventId}, DepartmentId={health}, Department='Health', Flag=1");
            // A null token. sList holds the event's settings in insert order, and departDetails
            // holds the departments that have no setting for the event.
            var reply = Post("ApiSetting/SearchDepartment", $"EventId={eventId}&EventIds={eventId}", null);
            Assert.Contains(reply["details"].AsArray(), s => (int)s["EventId"] == eventId);
            Assert.Equal(new[] { police, health }, reply["sList"].AsArray().Select(s => (int)s["DepartmentId"]));
            var others = reply["departDetails"].AsArray().Select(d => (int)d["Id"]).ToList();
            Assert.Contains(fire, others);
            Assert.DoesNotContain(police, others);
            Assert.DoesNotContain(health, others);
        }

        [Fact]
        public void SaveEventSettingAddsAPlacePerRowAndSearchPlacesFindsThem()
        {
            int eventId = Insert("dallefen_event_lists", "EventName='Fest', Flag=1");
            string hall = Unique("hall"), park = Unique("park");
            // Each PlaceDetails entry becomes one row with Flag 1, in form order.
            Assert.Equal(0, (int)Post("ApiSetting/SaveEventSetting", $"EventId={eventId}&PlaceDetails[0].Place={hall}&PlaceDetails[1].Place={park}")["status"]);
            Assert.Equal($"{hall}\t1\n{park}\t1", Sql($"SELECT Place, Flag FROM dallefen_event_lists_details WHERE EventId={eventId} ORDER BY Id"));
            var found = Post("ApiSetting/SearchPlaces", $"EventId={eventId}")["details"].AsArray().Select(p => (string)p["Place"]).ToList();
            Assert.Contains(hall, found);
            Assert.Contains(park, found);
        }
    }
}
