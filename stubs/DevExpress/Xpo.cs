// Stand-in for DevExpress XPO with PostgreSQL in place of Microsoft SQL Server: the SQL Server connection string
// is turned into an Npgsql connection to the same server and database with the same login, and the statements run
// there. Only the members that the program calls. It is not DevExpress code.
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Reflection;
using DevExpress.Xpo.DB;
using DevExpress.Xpo.Metadata;
using Npgsql;

namespace DevExpress.Xpo.Metadata
{
    /// <summary>
    /// The persistent classes that a data layer knows.
    /// </summary>
    public class ReflectionDictionary
    {
        public List<Type> ClassInfos { get; } = new List<Type>();

        public void CollectClassInfos(params Type[] types) => ClassInfos.AddRange(types);
    }
}

namespace DevExpress.Xpo.DB
{
    public enum AutoCreateOption { DatabaseAndSchema, SchemaOnly, None, SchemaAlreadyExists }

    /// <summary>
    /// Runs SQL statements in a database.
    /// </summary>
    public interface IDataStore
    {
        int ExecuteNonQuery(string sql);

        object ExecuteScalar(string sql);
    }

    /// <summary>
    /// The data store of a SQL Server database, here a PostgreSQL database of the same name.
    /// </summary>
    public class MSSqlConnectionProvider : IDataStore
    {
        private readonly string _connectionString;

        public MSSqlConnectionProvider(string connectionString)
        {
            DbConnectionStringBuilder sqlServer = new DbConnectionStringBuilder { ConnectionString = connectionString };
            NpgsqlConnectionStringBuilder postgres = new NpgsqlConnectionStringBuilder
            {
                Host = (string)sqlServer["data source"],
                Database = (string)sqlServer["initial catalog"],
                IntegratedSecurity = sqlServer.ContainsKey("integrated security")
            };

            if (sqlServer.TryGetValue("user id", out object login))
            {
                postgres.Username = (string)login;
                postgres.Password = (string)sqlServer["password"];
            }

            _connectionString = postgres.ConnectionString;
        }

        public static string GetConnectionString(string server, string userId, string password, string database) =>
            $"XpoProvider=MSSqlServer;data source={server};user id={userId};password={password};initial catalog={database};Persist Security Info=true";

        public static string GetConnectionString(string server, string database) =>
            $"XpoProvider=MSSqlServer;data source={server};integrated security=SSPI;initial catalog={database}";

        public int ExecuteNonQuery(string sql) => Execute(sql, command => command.ExecuteNonQuery());

        public object ExecuteScalar(string sql) => Execute(sql, command => command.ExecuteScalar());

        private T Execute<T>(string sql, Func<NpgsqlCommand, T> execute)
        {
            using (NpgsqlConnection connection = new NpgsqlConnection(_connectionString))
            using (NpgsqlCommand command = new NpgsqlCommand(sql, connection))
            {
                connection.Open();
                return execute(command);
            }
        }
    }
}

namespace DevExpress.Xpo
{
    public static class XpoDefault
    {
        /// <summary>
        /// Ignores autoCreateOption and the XpoProvider key and always builds this provider. XPO
        /// picks the provider by XpoProvider and uses the option to decide whether it may create
        /// the database or schema.
        /// </summary>
        public static IDataStore GetConnectionProvider(string connectionString, AutoCreateOption autoCreateOption) =>
            new MSSqlConnectionProvider(connectionString);
    }

    public interface IDataLayer
    {
        IDataStore ConnectionProvider { get; }
    }

    public class SimpleDataLayer : IDataLayer
    {
        public SimpleDataLayer(ReflectionDictionary dictionary, IDataStore provider)
        {
            ConnectionProvider = provider;
        }

        public IDataStore ConnectionProvider { get; }
    }

    /// <summary>
    /// A data layer for several threads; each statement runs on a connection of its own.
    /// </summary>
    public class ThreadSafeDataLayer : SimpleDataLayer
    {
        public ThreadSafeDataLayer(ReflectionDictionary dictionary, IDataStore provider, params Assembly[] persistentObjectsAssemblies)
            : base(dictionary, provider)
        {
        }
    }

    public class Session : IDisposable
    {
        public Session(IDataLayer dataLayer)
        {
            DataLayer = dataLayer;
        }

        public IDataLayer DataLayer { get; }

        public int ExecuteNonQuery(string sql) => DataLayer.ConnectionProvider.ExecuteNonQuery(sql);

        public object ExecuteScalar(string sql) => DataLayer.ConnectionProvider.ExecuteScalar(sql);

        /// <summary>
        /// Does nothing here; XPO's Session.Dispose releases the session's resources.
        /// </summary>
        public void Dispose()
        {
        }
    }

    public class UnitOfWork : Session
    {
        public UnitOfWork(IDataLayer dataLayer) : base(dataLayer)
        {
        }
    }
}
