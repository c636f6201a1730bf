/*
 * Runs one department through save, update, list and delete against the running site. Delete sets
 * Flag 0, which drops the department from GetDepartments, and unknown Ids answer status 3.
 */
using System.Linq;
using Xunit;
using static Dallefen.Tests.Site;

namespace Dallefen.Tests
{
    public class DepartmentTests
    {
        [Fact]
        public void DepartmentIsSavedUpdatedListedAndDeleted()
        {
            string name = Unique("police");
            // SaveDepartment answers the stored row under "details". Its Id drives every later
            // step.
            var saved = Post("ApiDepartment/SaveDepartment", $"DepartmentName={name}&AuthorityName=Chief&EmailId={name}@example.com&MobileNo=9876543210&CreatedBy=admin")["details"];
            int id = (int)saved["Id"];
            Assert.Equal("1\tChief\t9876543210", Sql($"SELECT Flag, AuthorityName, MobileNo FROM dallefen_department_details WHERE Id={id}"));
            // Update replaces the authority, email and mobile, and records UpdatedBy, which the
            // following query checks.
            var updated = Post("ApiDepartment/UpdateDepartment", $"Id={id}&DepartmentName={name}&AuthorityName=Deputy&EmailId=d@example.com&MobileNo=999&UpdatedBy=boss");
            Assert.Equal(0, (int)updated["status"]);
            Assert.Equal("Deputy\td@example.com\t999\tboss", Sql($"SELECT AuthorityName, EmailId, MobileNo, UpdatedBy FROM dallefen_department_details WHERE Id={id}"));
            Assert.Equal("Deputy", (string)Post("ApiDepartment/GetDepartments")["details"].AsArray().Single(d => (int)d["Id"] == id)["AuthorityName"]);
            // Deleting answers the row with Flag 0 instead of removing it.
            Assert.Equal(0, (int)Post("ApiDepartment/DeleteDepartment", $"Id={id}")["details"]["Flag"]);
            Assert.DoesNotContain(Post("ApiDepartment/GetDepartments")["details"].AsArray(), d => (int)d["Id"] == id);
            Assert.Equal(3, (int)Post("ApiDepartment/UpdateDepartment", "Id=999999")["status"]);
            Assert.Equal(3, (int)Post("ApiDepartment/DeleteDepartment", "Id=999999")["status"]);
        }
    }
}
