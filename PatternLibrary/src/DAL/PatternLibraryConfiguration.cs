/*
 * Registers SQLite with Entity Framework through a wrapper around SQLite's own provider services.
 * The wrapper forwards query, manifest and parameter work unchanged. It treats the database as
 * existing once the User table does, and creates the database by running the embedded schema
 * script. Both provider names map to the same factory and wrapped services. A resolver maps SQLite
 * connections back to their factory, and PatternLibraryInitializer is set as the context's
 * initializer.
 */
using System.Data.Common;
using System.Data.Entity;
using System.Data.Entity.Core.Common;
using System.Data.Entity.Core.Common.CommandTrees;
using System.Data.Entity.Core.Metadata.Edm;
using System.Data.Entity.Infrastructure;
using System.Data.SQLite;
using System.Data.SQLite.EF6;
using System.IO;
using System.Reflection;

namespace PatternLibrary.DAL
{
    /// <summary>
    /// Code-based Entity Framework configuration: the SQLite provider, and PatternLibraryInitializer
    /// for the PatternLibraryContext.
    /// </summary>
    public class PatternLibraryConfiguration : DbConfiguration
    {
        public PatternLibraryConfiguration()
        {
            // The EF6 provider's services become the inner object. Only existence, creation and
            // the creation script are answered by the wrapper itself.
            DbProviderServices services = new SchemaProviderServices((DbProviderServices)SQLiteProviderFactory.Instance.GetService(typeof(DbProviderServices)));
            SetProviderFactory("System.Data.SQLite", SQLiteFactory.Instance);
            SetProviderFactory("System.Data.SQLite.EF6", SQLiteProviderFactory.Instance);
            SetProviderServices("System.Data.SQLite", services);
            SetProviderServices("System.Data.SQLite.EF6", services);
            // A SQLiteConnection resolves to SQLiteFactory. Any other connection falls back to
            // DbProviderFactories.
            SetProviderFactoryResolver(new SQLiteProviderFactoryResolver());
            SetDatabaseInitializer(new PatternLibraryInitializer());
        }

        private class SQLiteProviderFactoryResolver : IDbProviderFactoryResolver
        {
            public DbProviderFactory ResolveProviderFactory(DbConnection connection)
            {
                return connection is SQLiteConnection ? SQLiteFactory.Instance : DbProviderFactories.GetFactory(connection);
            }
        }

        /// <summary>
        /// SQLite's provider services, except that the database exists once its tables do, and
        /// creating it runs the schema that ships with the application (App_Data\Schema.sql).
        /// </summary>
        private class SchemaProviderServices : DbProviderServices
        {
            private readonly DbProviderServices inner;

            public SchemaProviderServices(DbProviderServices inner)
            {
                this.inner = inner;
            }

            protected override DbCommandDefinition CreateDbCommandDefinition(DbProviderManifest providerManifest, DbCommandTree commandTree)
            {
                return inner.CreateCommandDefinition(providerManifest, commandTree);
            }

            protected override string GetDbProviderManifestToken(DbConnection connection)
            {
                return inner.GetProviderManifestToken(connection);
            }

            protected override DbProviderManifest GetDbProviderManifest(string manifestToken)
            {
                return inner.GetProviderManifest(manifestToken);
            }

            protected override void SetDbParameterValue(DbParameter parameter, TypeUsage parameterType, object value)
            {
                inner.SetParameterValue(parameter, parameterType, value);
            }

            public override object GetService(System.Type type, object key)
            {
                return inner.GetService(type, key);
            }

            protected override bool DbDatabaseExists(DbConnection connection, int? commandTimeout, StoreItemCollection storeItemCollection)
            {
                // SQLite returns COUNT(*) as a boxed long, so the unboxing cast must be to long.
                // An empty file, or one with tables but no User table, counts as missing, and
                // creation runs.
                return (long)Execute(connection, "SELECT COUNT(*) FROM sqlite_master WHERE type = 'table' AND name = 'User'", true) > 0;
            }

            protected override void DbCreateDatabase(DbConnection connection, int? commandTimeout, StoreItemCollection storeItemCollection)
            {
                // The resource name is the default namespace plus the file name. If no such
                // resource exists, the stream is null and the StreamReader constructor throws.
                using (Stream stream = Assembly.GetExecutingAssembly().GetManifestResourceStream("PatternLibrary.Schema.sql"))
                using (StreamReader reader = new StreamReader(stream))
                {
                    // The whole script is sent as one command, so it may hold several statements,
                    // which SQLite runs in turn.
                    Execute(connection, reader.ReadToEnd(), false);
                }
            }

            /// <summary>
            /// Entity Framework asks for this script only after creating the database, for the
            /// table where it keeps the model.
            /// </summary>
            protected override string DbCreateDatabaseScript(string providerManifestToken, StoreItemCollection storeItemCollection)
            {
                // The columns follow Entity Framework's migration history table, using SQLite
                // types. The composite key allows one row per migration and context.
                return "CREATE TABLE \"__MigrationHistory\" (\"MigrationId\" TEXT NOT NULL, \"ContextKey\" TEXT NOT NULL, \"Model\" BLOB NOT NULL, \"ProductVersion\" TEXT NOT NULL, PRIMARY KEY (\"MigrationId\", \"ContextKey\"))";
            }

            private static object Execute(DbConnection connection, string sql, bool scalar)
            {
                // Entity Framework may pass a connection that is already open. The helper opens
                // and closes only a connection it found closed, so an open one stays open even
                // when the command throws.
                bool wasClosed = connection.State != System.Data.ConnectionState.Open;
                if (wasClosed)
                    connection.Open();
                try
                {
                    using (DbCommand command = connection.CreateCommand())
                    {
                        command.CommandText = sql;
                        return scalar ? command.ExecuteScalar() : command.ExecuteNonQuery();
                    }
                }
                finally
                {
                    if (wasClosed)
                        connection.Close();
                }
            }
        }
    }
}
