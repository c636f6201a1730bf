// Stand-in for MySQL's Entity Framework 6 provider (MySql.Data.Entity): writes MySQL SQL for EF's command trees.
// Each relational node becomes a SELECT; a node used as a source becomes a derived table named by its binding.
using System;
using System.Data.Entity.Core.Common.CommandTrees;
using System.Data.Entity.Core.Metadata.Edm;
using System.Globalization;
using System.Linq;
using MySql.Data.MySqlClient;

namespace MySql.Data.Entity
{
    internal class MySqlSqlGenerator
    {
        private readonly MySqlCommand command;
        private string targetVariable;

        public MySqlSqlGenerator(MySqlCommand command)
        {
            this.command = command;
        }

        public string Generate(DbCommandTree tree)
        {
            if (tree is DbQueryCommandTree query)
            {
                return Sql(query.Query);
            }
            DbModificationCommandTree modification = (DbModificationCommandTree)tree;
            EntitySetBase target = ((DbScanExpression)modification.Target.Expression).Target;
            targetVariable = modification.Target.VariableName;
            string table = Table(target);
            if (tree is DbInsertCommandTree insert)
            {
                var clauses = insert.SetClauses.Cast<DbSetClause>().ToList();
                string sql = "INSERT INTO " + table + " (" + string.Join(", ", clauses.Select(c => Sql(c.Property)))
                    + ") VALUES (" + string.Join(", ", clauses.Select(c => Sql(c.Value))) + ")";
                if (insert.Returning != null)
                {
                    sql += "; SELECT " + Columns(insert.Returning) + " FROM " + table + " WHERE "
                        + Quote(target.ElementType.KeyMembers[0].Name) + " = LAST_INSERT_ID()";
                }
                return sql;
            }
            if (tree is DbUpdateCommandTree update)
            {
                return "UPDATE " + table + " SET "
                    + string.Join(", ", update.SetClauses.Cast<DbSetClause>().Select(c => Sql(c.Property) + " = " + Sql(c.Value)))
                    + " WHERE " + Sql(update.Predicate);
            }
            if (tree is DbDeleteCommandTree delete)
            {
                return "DELETE FROM " + table + " WHERE " + Sql(delete.Predicate);
            }
            throw new NotSupportedException("MySQL stand-in: " + tree.CommandTreeKind);
        }

        private string Sql(DbExpression e)
        {
            switch (e.ExpressionKind)
            {
                case DbExpressionKind.Filter:
                    DbFilterExpression filter = (DbFilterExpression)e;
                    return "SELECT * FROM " + Source(filter.Input) + " WHERE " + Sql(filter.Predicate);
                case DbExpressionKind.Project:
                    DbProjectExpression project = (DbProjectExpression)e;
                    return "SELECT " + Columns(project.Projection) + " FROM " + Source(project.Input);
                case DbExpressionKind.Sort:
                    DbSortExpression sort = (DbSortExpression)e;
                    return "SELECT * FROM " + Source(sort.Input) + " ORDER BY "
                        + string.Join(", ", sort.SortOrder.Select(k => Sql(k.Expression) + (k.Ascending ? " ASC" : " DESC")));
                case DbExpressionKind.Limit:
                    DbLimitExpression limit = (DbLimitExpression)e;
                    return Sql(limit.Argument) + " LIMIT " + Sql(limit.Limit);
                case DbExpressionKind.Property:
                    DbPropertyExpression property = (DbPropertyExpression)e;
                    DbVariableReferenceExpression variable = property.Instance as DbVariableReferenceExpression;
                    if (variable != null && variable.VariableName == targetVariable)
                    {
                        return Quote(property.Property.Name);
                    }
                    return Sql(property.Instance) + "." + Quote(property.Property.Name);
                case DbExpressionKind.VariableReference:
                    return Quote(((DbVariableReferenceExpression)e).VariableName);
                case DbExpressionKind.ParameterReference:
                    return "@" + ((DbParameterReferenceExpression)e).ParameterName;
                case DbExpressionKind.Constant:
                    return Constant(((DbConstantExpression)e).Value);
                case DbExpressionKind.Null:
                    return "NULL";
                case DbExpressionKind.Equals:
                    return Binary(e, "=");
                case DbExpressionKind.GreaterThan:
                    return Binary(e, ">");
                case DbExpressionKind.And:
                    return Binary(e, "AND");
                case DbExpressionKind.Or:
                    return Binary(e, "OR");
                case DbExpressionKind.Not:
                    return "(NOT " + Sql(((DbNotExpression)e).Argument) + ")";
                case DbExpressionKind.IsNull:
                    return "(" + Sql(((DbIsNullExpression)e).Argument) + " IS NULL)";
                case DbExpressionKind.Cast:
                    DbCastExpression cast = (DbCastExpression)e;
                    PrimitiveType castType = cast.ResultType.EdmType as PrimitiveType;
                    return castType != null && castType.PrimitiveTypeKind == PrimitiveTypeKind.String
                        ? "CAST(" + Sql(cast.Argument) + " AS CHAR)"
                        : Sql(cast.Argument);
                case DbExpressionKind.Function:
                    return Function((DbFunctionExpression)e);
            }
            // Kinds not listed here, such as LessThan, Like, joins, grouping and Skip, throw in
            // this stub, whereas the MySQL provider writes SQL for them.
            throw new NotSupportedException("MySQL stand-in: no SQL for " + e.ExpressionKind);
        }

        private string Function(DbFunctionExpression function)
        {
            var args = function.Arguments.Select(Sql).ToList();
            // Only IndexOf and Trim are translated; other canonical functions, such as Length,
            // Substring and ToUpper, throw here, whereas the MySQL provider maps them.
            switch (function.Function.Name)
            {
                case "IndexOf":
                    return "LOCATE(" + args[0] + ", " + args[1] + ")";
                case "Trim":
                    return "TRIM(" + args[0] + ")";
            }
            throw new NotSupportedException("MySQL stand-in: no SQL for function " + function.Function.FullName);
        }

        private string Binary(DbExpression e, string op)
        {
            DbBinaryExpression binary = (DbBinaryExpression)e;
            return "(" + Sql(binary.Left) + " " + op + " " + Sql(binary.Right) + ")";
        }

        private string Columns(DbExpression projection)
        {
            DbNewInstanceExpression row = (DbNewInstanceExpression)projection;
            RowType type = (RowType)row.ResultType.EdmType;
            return string.Join(", ", row.Arguments.Select((a, i) => Sql(a) + " AS " + Quote(type.Properties[i].Name)));
        }

        private string Source(DbExpressionBinding binding)
        {
            DbScanExpression scan = binding.Expression as DbScanExpression;
            string source = scan != null ? Table(scan.Target) : "(" + Sql(binding.Expression) + ")";
            return source + " AS " + Quote(binding.VariableName);
        }

        private string Constant(object value)
        {
            if (value is int || value is long || value is short || value is byte || value is decimal)
            {
                return Convert.ToString(value, CultureInfo.InvariantCulture);
            }
            if (value is bool)
            {
                return (bool)value ? "1" : "0";
            }
            string name = "p" + command.Parameters.Count;
            command.Parameters.Add(new MySqlParameter(name, value));
            return "@" + name;
        }

        private static string Table(EntitySetBase set)
        {
            return Quote(set.Table ?? set.Name);
        }

        private static string Quote(string name)
        {
            return "`" + name.Replace("`", "``") + "`";
        }
    }
}
