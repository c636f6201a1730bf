/*
 * Requests each page with GET and no token. Every page must answer 200 with an h1 holding the
 * expected heading. The empty path is the site root, whose heading is Events.
 */
using System.Net;
using Xunit;

namespace Dallefen.Tests
{
    public class PageTests
    {
        /// <summary>
        /// Each InlineData row gives one path and the heading it must show. Several paths share a
        /// heading, such as "Availability" and "Event List", so the check tells nothing about which
        /// view served them.
        /// </summary>
        [Theory]
        [InlineData("", "Events")]
        [InlineData("Admin/Index", "Admin")]
        [InlineData("Admin/ScheduleMeeting", "Schedule Meeting")]
        [InlineData("Availability/Availability", "Availability")]
        [InlineData("Branch/Index", "Branches")]
        [InlineData("Customer/Index", "Customers")]
        [InlineData("Customer/Verify", "Verify Customer")]
        [InlineData("Department/Index", "Departments")]
        [InlineData("Department/Verify", "Verify Application")]
        [InlineData("Description/Event1", "Event 1")]
        [InlineData("Description/Event2", "Event 2")]
        [InlineData("Description/Event3", "Event 3")]
        [InlineData("Description/Event4", "Event 4")]
        [InlineData("Description/Event5", "Event 5")]
        [InlineData("Description/Event6", "Event 6")]
        [InlineData("AdminEvent/EventSettings", "Event Settings")]
        [InlineData("AdminEvent/EventPlace", "Event Places")]
        [InlineData("AdminEvent/EventListForm", "Event List")]
        [InlineData("Event/Index", "Events")]
        [InlineData("Event/EventList", "Event List")]
        [InlineData("Event/Fest1", "Fest 1")]
        [InlineData("Event/Fest2", "Fest 2")]
        [InlineData("Event/Fest3", "Fest 3")]
        [InlineData("Event/ChoosePlace", "Choose Place")]
        [InlineData("Event/Availability", "Availability")]
        public void PageRendersItsView(string path, string heading)
        {
            // A null form makes Send issue a GET with no body, and no Authorization header is
            // added, so each page must render without sign-in.
            var response = Site.Send(path, null);
            Assert.Equal(HttpStatusCode.OK, response.StatusCode);
            Assert.Contains($"<h1>{heading}</h1>", response.Content.ReadAsStringAsync().Result);
        }
    }
}
