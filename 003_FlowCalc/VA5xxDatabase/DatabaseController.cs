/*
 * Access to the gas database (MariaDB or MySQL): connection test and the standard gas table.
 */
using System.Data;
using MySqlConnector;

namespace VA5xxDatabase
{
    /// <summary>
    /// Where the database is and who logs in.
    /// </summary>
    public class DatabaseSettings
    {
        public string sqlServer;
        public string sqlDatabaseName;
        public string sqlUsername;
        public string sqlPassword;
    }

    public static class DatabaseController
    {
        /// <summary>
        /// Seconds to wait for the server before a connection attempt fails.
        /// </summary>
        private const uint ConnectTimeout = 5;

        /// <summary>
        /// True when a connection with these settings can be opened.
        /// </summary>
        public static bool TestSettings(DatabaseSettings settings)
        {
            try
            {
                using (MySqlConnection connection = Open(settings))
                    return true;
            }
            catch (MySqlException)
            {
                return false;
            }
        }

        /// <summary>
        /// The standard gases, one row each, ordered by id: id, name, rs, rho, nusselt, factor,
        /// gas_offset, heat_rating, flowcalc_name, description.
        /// </summary>
        public static DataTable ReadGasTable(DatabaseSettings settings)
        {
            using (MySqlConnection connection = Open(settings))
            using (MySqlCommand command = new MySqlCommand(
                "SELECT id, name, rs, rho, nusselt, factor, gas_offset, heat_rating, flowcalc_name, description FROM gas ORDER BY id",
                connection))
            using (MySqlDataReader reader = command.ExecuteReader())
            {
                DataTable table = new DataTable("gas");
                table.Load(reader);
                return table;
            }
        }

        private static MySqlConnection Open(DatabaseSettings settings)
        {
            MySqlConnectionStringBuilder builder = new MySqlConnectionStringBuilder
            {
                Server = settings.sqlServer,
                Database = settings.sqlDatabaseName,
                UserID = settings.sqlUsername,
                Password = settings.sqlPassword,
                ConnectionTimeout = ConnectTimeout
            };
            MySqlConnection connection = new MySqlConnection(builder.ConnectionString);
            try
            {
                connection.Open();
            }
            catch
            {
                connection.Dispose();
                throw;
            }
            return connection;
        }
    }
}
