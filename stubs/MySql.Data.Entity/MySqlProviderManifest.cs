// Stand-in for MySQL's Entity Framework 6 provider (MySql.Data.Entity): the store types that the models use.
using System.Collections.Generic;
using System.Data.Entity.Core;
using System.Data.Entity.Core.Common;
using System.Data.Entity.Core.Metadata.Edm;
using System.IO;
using System.Xml;

namespace MySql.Data.Entity
{
    public class MySqlProviderManifest : DbXmlEnabledProviderManifest
    {
        public const string Token = "5.7";

        /// <summary>
        /// Lists only five store types, whereas the MySQL provider describes many more, such as
        /// varchar, tinyint, decimal and double.
        /// </summary>
        const string Manifest = @"<ProviderManifest Namespace=""MySql"" xmlns=""http://schemas.microsoft.com/ado/2006/04/edm/providermanifest"">
  <Types>
    <Type Name=""int"" PrimitiveTypeKind=""Int32"" />
    <Type Name=""bigint"" PrimitiveTypeKind=""Int64"" />
    <Type Name=""longtext"" PrimitiveTypeKind=""String"">
      <FacetDescriptions>
        <MaxLength DefaultValue=""2147483647"" Constant=""true"" />
        <Unicode DefaultValue=""true"" Constant=""true"" />
        <FixedLength DefaultValue=""false"" Constant=""true"" />
      </FacetDescriptions>
    </Type>
    <Type Name=""datetime"" PrimitiveTypeKind=""DateTime"">
      <FacetDescriptions>
        <Precision DefaultValue=""0"" Constant=""true"" />
      </FacetDescriptions>
    </Type>
    <Type Name=""time"" PrimitiveTypeKind=""Time"">
      <FacetDescriptions>
        <Precision DefaultValue=""0"" Constant=""true"" />
      </FacetDescriptions>
    </Type>
  </Types>
</ProviderManifest>";

        static readonly Dictionary<PrimitiveTypeKind, string> StoreTypeNames = new Dictionary<PrimitiveTypeKind, string>
        {
            { PrimitiveTypeKind.Int32, "int" },
            { PrimitiveTypeKind.Int64, "bigint" },
            { PrimitiveTypeKind.String, "longtext" },
            { PrimitiveTypeKind.DateTime, "datetime" },
            { PrimitiveTypeKind.Time, "time" },
        };

        public MySqlProviderManifest() : base(XmlReader.Create(new StringReader(Manifest)))
        {
        }

        public override TypeUsage GetEdmType(TypeUsage storeType)
        {
            PrimitiveType edmType = PrimitiveType.GetEdmPrimitiveType(((PrimitiveType)storeType.EdmType).PrimitiveTypeKind);
            if (edmType.PrimitiveTypeKind == PrimitiveTypeKind.String)
            {
                return TypeUsage.CreateStringTypeUsage(edmType, true, false);
            }
            return TypeUsage.CreateDefaultTypeUsage(edmType);
        }

        public override TypeUsage GetStoreType(TypeUsage edmType)
        {
            PrimitiveType primitive = edmType.EdmType as PrimitiveType;
            string name;
            // Booleans, decimals, doubles and other unlisted kinds throw here, whereas the MySQL
            // provider maps them to store types.
            if (primitive == null || !StoreTypeNames.TryGetValue(primitive.PrimitiveTypeKind, out name))
            {
                throw new ProviderIncompatibleException("MySQL stand-in: no store type for " + edmType.EdmType.Name);
            }
            if (primitive.PrimitiveTypeKind == PrimitiveTypeKind.String)
            {
                return TypeUsage.CreateStringTypeUsage(StoreTypeNameToStorePrimitiveType[name], true, false);
            }
            return TypeUsage.CreateDefaultTypeUsage(StoreTypeNameToStorePrimitiveType[name]);
        }

        protected override XmlReader GetDbInformation(string informationType)
        {
            // Throws for every information type, whereas the MySQL provider returns its store
            // schema definition and mapping XML.
            throw new ProviderIncompatibleException("MySQL stand-in: no " + informationType);
        }
    }
}
