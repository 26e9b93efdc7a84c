namespace FlowCalc.Data
{
    /// <summary>
    /// One row of an output table: name, minimum, rounded minimum, maximum, rounded maximum and unit.
    /// </summary>
    public class SensorData
    {
        public SensorData(string VarName, float VarMinVal, float VarMinValChange, float VarMaxVal, float VarMaxValChange, string VarUnit)
        {
            this.VarName = VarName;
            this.VarMinVal = VarMinVal;
            this.VarMinValChange = VarMinValChange;
            this.VarMaxVal = VarMaxVal;
            this.VarMaxValChange = VarMaxValChange;
            this.VarUnit = VarUnit;
        }

        public string VarName { get; }
        public float VarMinVal { get; }
        public float VarMinValChange { get; }
        public float VarMaxVal { get; }
        public float VarMaxValChange { get; }
        public string VarUnit { get; }
    }

    /// <summary>
    /// An entry of the measuring location list.
    /// </summary>
    public class MesuringLocation
    {
    }
}
