// Stand-in for the EF6 PostgreSQL provider, which no registry serves here: only the inserts that
// SoloServerRespositry.UploadConstant makes, over Npgsql's ADO.NET classes and the SQL Server manifest.
using System;
using System.Data.Common;
using System.Data.Entity.Core.Common;
using System.Data.Entity.Core.Common.CommandTrees;
using System.Data.Entity.Core.Metadata.Edm;
using System.Data.Entity.SqlServer;
using System.Linq;
using Npgsql;

namespace Jalredex.PlusLoader.Service.Stubs
{
    public class NpgsqlServices : DbProviderServices
    {
        public static readonly NpgsqlServices Instance = new NpgsqlServices();

        protected override string GetDbProviderManifestToken(DbConnection connection)
        {
            // This stub always returns the fixed token "2008", whereas the real Npgsql provider
            // derives the token from the connection.
            return "2008";
        }

        protected override DbProviderManifest GetDbProviderManifest(string manifestToken)
        {
            // This stub hands back the SQL Server manifest, whereas the real Npgsql provider
            // supplies its own PostgreSQL manifest.
            return SqlProviderServices.Instance.GetProviderManifest(manifestToken);
        }

        protected override DbCommandDefinition CreateDbCommandDefinition(DbProviderManifest providerManifest, DbCommandTree commandTree)
        {
            // In this stub any tree other than an insert fails this cast, unlike the real
            // provider, which also builds queries, updates and deletes.
            DbInsertCommandTree insert = (DbInsertCommandTree)commandTree;
            NpgsqlCommand command = new NpgsqlCommand();
            string[] columns = new string[insert.SetClauses.Count];
            string[] values = new string[columns.Length];
            for (int i = 0; i < columns.Length; i++)
            {
                DbSetClause clause = (DbSetClause)insert.SetClauses[i];
                DbConstantExpression constant = clause.Value as DbConstantExpression;
                columns[i] = Quote(((DbPropertyExpression)clause.Property).Property.Name);
                values[i] = "@p" + i;
                command.Parameters.AddWithValue(values[i], constant?.Value ?? DBNull.Value);
            }
            EntitySetBase table = ((DbScanExpression)insert.Target.Expression).Target;
            command.CommandText = "INSERT INTO " + Quote(table.Table ?? table.Name)
                + " (" + string.Join(", ", columns) + ") VALUES (" + string.Join(", ", values) + ")";
            DbNewInstanceExpression returning = insert.Returning as DbNewInstanceExpression;
            if (returning != null)
            {
                command.CommandText += " RETURNING " + string.Join(", ", returning.Arguments.Select(argument => Quote(((DbPropertyExpression)argument).Property.Name)));
            }
            return CreateCommandDefinition(command);
        }

        private static string Quote(string name)
        {
            return "\"" + name + "\"";
        }
    }
}
