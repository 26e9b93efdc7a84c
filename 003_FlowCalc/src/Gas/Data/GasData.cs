using System.Collections.Generic;
using System.Data;
using FlowCalc.Model;
using VA5xxDatabase;

namespace FlowCalc.Gas.Data
{
    /// <summary>
    /// A standard gas: one row of the gas table, with the fields of a custom gas.
    /// </summary>
    public class GasData : CustomGasData
    {
    }

    /// <summary>
    /// An entry of the gas combo: where the gas comes from (F: standard, C: custom, M: mixed) and its name.
    /// </summary>
    public class GasInfo1
    {
        public GasInfo1(string sPrefix, string sName)
        {
            this.sPrefix = sPrefix;
            this.sName = sName;
        }

        public string sPrefix { get; }
        public string sName { get; }
    }

    /// <summary>
    /// The description that goes with the gas combo entry of the same index.
    /// </summary>
    public class GasInfo2
    {
        public GasInfo2(string sDescription)
        {
            this.sDescription = sDescription;
        }

        public string sDescription { get; }
    }

    /// <summary>
    /// A gas in the mixture being built, with its share in percent.
    /// </summary>
    public class CreateMixGas
    {
        public CreateMixGas(string name, float percent, float factor, float rho, float rs)
        {
            smName = name;
            fmPercent = percent;
            fmFactor = factor;
            fmRho = rho;
            fmRs = rs;
        }

        public string smName { get; }
        public float fmPercent { get; set; }
        public float fmFactor { get; }
        public float fmRho { get; }
        public float fmRs { get; }
    }

    /// <summary>
    /// The standard gases, read from the gas database with the stored connection settings.
    /// </summary>
    public static class data
    {
        public static List<GasData> GasList { get; } = new List<GasData>();

        /// <summary>
        /// Fills GasList anew from the database.
        /// </summary>
        public static void LoadGasList()
        {
            DatabaseSettings settings = new DatabaseSettings
            {
                sqlServer = Properties.Settings.Default.Server,
                sqlDatabaseName = Properties.Settings.Default.DbName,
                sqlUsername = Properties.Settings.Default.User,
                sqlPassword = Properties.Settings.Default.Password
            };

            GasList.Clear();
            foreach (DataRow row in DatabaseController.ReadGasTable(settings).Rows)
            {
                GasList.Add(new GasData
                {
                    i32Id = (int)row["id"],
                    sName = (string)row["name"],
                    fRs = (float)row["rs"],
                    fRho = (float)row["rho"],
                    fNusselt = (float)row["nusselt"],
                    fFactor = (float)row["factor"],
                    fOffset = (float)row["gas_offset"],
                    fHeatRating = (float)row["heat_rating"],
                    sFlowCalcName = (string)row["flowcalc_name"],
                    sDescription = (string)row["description"]
                });
            }
        }
    }
}
