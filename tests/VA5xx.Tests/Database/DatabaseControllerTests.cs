/*
 * Checks the database layer against a running local server that holds the gas table. TestSettings
 * must succeed only with the right password and a reachable host, and ReadGasTable must list
 * twelve standard gases with known constants for air and argon.
 */
using System.Data;
using System.Linq;
using VA5xxDatabase;
using Xunit;

namespace VA5xx.Tests.Database
{
    /// <summary>
    /// Against the local gas database that 003_FlowCalc/Database/setup.sh creates.
    /// </summary>
    public class DatabaseControllerTests
    {
        /// <summary>
        /// Each test builds its settings here and varies only the password or the server, so a
        /// failing assertion points at that one field.
        /// </summary>
        private static DatabaseSettings Local(string password = "flowcalc", string server = "localhost") => new DatabaseSettings
        {
            sqlServer = server, sqlDatabaseName = "va5xx", sqlUsername = "flowcalc", sqlPassword = password
        };

        [Fact]
        public void TestSettings_ConnectsOnlyWithRightSettingsToARunningServer()
        {
            Assert.True(DatabaseController.TestSettings(Local()));
            Assert.False(DatabaseController.TestSettings(Local(password: "wrong")));
            Assert.False(DatabaseController.TestSettings(Local(server: "127.0.0.2"))); // nothing listens there
        }

        [Fact]
        public void ReadGasTable_ReturnsTheStandardGases()
        {
            DataTable gases = DatabaseController.ReadGasTable(Local());
            var names = gases.Rows.Cast<DataRow>().Select(r => (string)r["flowcalc_name"]).ToList();
            foreach (string name in new[] { "Air", "Argon", "Biogas1", "Carbon dioxide", "Helium", "Hydrogen",
                "Methane", "Natural gas", "Nitrogen", "Nitrous oxide", "Oxygen", "Propane" })
                Assert.Contains(name, names);

            // Air must be the first row, with id 1; rs and rho are compared to 2 and 4 decimal
            // places, and factor exactly.
            DataRow air = gases.Rows[0];
            Assert.Equal(1, air["id"]);
            Assert.Equal(287.06f, (float)air["rs"], 2);
            Assert.Equal(1.2929f, (float)air["rho"], 4);
            Assert.Equal(1.0f, (float)air["factor"]);
            DataRow argon = gases.Rows.Cast<DataRow>().Single(r => (string)r["name"] == "Ar");
            Assert.Equal(1.39f, (float)argon["factor"], 3);
        }
    }
}
