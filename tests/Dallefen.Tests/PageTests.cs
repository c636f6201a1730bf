using System.Net;
using Xunit;

namespace Dallefen.Tests
{
    public class PageTests
    {
        [Fact]
        public void RootOpensEventIndex()
        {
            var response = Site.Send("", null, method: "GET");
            Assert.Equal(HttpStatusCode.OK, response.StatusCode);
            Assert.Contains("<h1>Events</h1>", response.Content.ReadAsStringAsync().Result);
        }
    }
}
