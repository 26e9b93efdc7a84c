/*
 * Names the two XML table files and the per-user folder, built from the LocalAppData environment
 * variable, where both files are read and written.
 */
using System;

namespace FlowCalc.Model
{
    class ProjectDef
    {
        public const string CUSTOMGAS_TABLE_FILE = "CustomGas.xml";
        public const string MIXGAS_TABLE_FILE = "MixGas.xml";

        public static string ENVIRONEMENT_PATH = Environment.GetEnvironmentVariable("LocalAppData") + "\\CS Pelbezo GmbH\\VA5xx\\FlowCalcVA5xx\\Sales";
    }
}
