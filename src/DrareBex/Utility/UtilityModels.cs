/*
 * Plain data classes with settable properties and no behaviour; BearerToken has the same three
 * fields as the JSON that ApiTokenController.Token returns on success.
 */
namespace Dallefen.UtilityModels
{
    public class UserSearchRecord
    {
        public string CustomerId { get; set; }
    }

    public class DepartmentSearchRecord
    {
        public string EventId { get; set; }
        public int EventIds { get; set; }
    }

    public class PlaceSearchRecord
    {
        public string EventId { get; set; }
    }
}

namespace Dallefen.Utils
{
    public class BearerToken
    {
        public string access_token { get; set; }
        public string token_type { get; set; }
        public int expires_in { get; set; }
    }
}
