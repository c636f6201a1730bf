// Stand-in for MySQL's Entity Framework 6 provider (MySql.Data.Entity), which no package registry here serves.
// It registers MySql.Data's client factory and the provider services below under MySql.Data.MySqlClient.
using System.Data.Entity;
using MySql.Data.MySqlClient;

namespace MySql.Data.Entity
{
    public class MySqlEFConfiguration : DbConfiguration
    {
        public const string ProviderInvariantName = "MySql.Data.MySqlClient";

        public MySqlEFConfiguration()
        {
            SetProviderFactory(ProviderInvariantName, MySqlClientFactory.Instance);
            SetProviderServices(ProviderInvariantName, MySqlProviderServices.Instance);
        }
    }
}
