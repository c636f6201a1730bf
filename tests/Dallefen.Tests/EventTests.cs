using System.Linq;
using Xunit;

namespace Dallefen.Tests
{
    public class EventTests
    {
        [Fact]
        public void GetEventListsAnswersActiveEventsFromTheDatabase()
        {
            string active = Site.Unique("fest"), inactive = Site.Unique("old");
            Site.Sql($"INSERT INTO dallefen_event_lists (EventName, Flag) VALUES ('{active}', 1), ('{inactive}', 0)");
            var names = Site.Post("ApiEvent/GetEventLists", token: null)["details"].AsArray().Select(e => (string)e["EventName"]).ToList();
            Assert.Contains(active, names);
            Assert.DoesNotContain(inactive, names);
        }
    }
}
