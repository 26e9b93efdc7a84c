/*
 * Describes one user-defined gas: an id, names, physical values and a description. CustomGasVM
 * edits a collection of these and serializes it to CustomGas.xml, and MixGasVM copies
 * sFlowCalcName, fFactor, fRho and fRs from them into new mix entries.
 */
namespace FlowCalc.Model
{
    public class CustomGasData
    {
        public int i32Id { get; set; }
        public string sName { get; set; }
        public float fRs { get; set; }
        public float fRho { get; set; }
        public float fNusselt { get; set; }
        public float fFactor { get; set; }
        public float fOffset { get; set; }
        public float fHeatRating { get; set; }
        public string sFlowCalcName { get; set; }
        public string sDescription { get; set; }

        /// <summary>
        /// Left empty so that XmlSerializer, which needs a parameterless constructor, can create
        /// instances and then set each property.
        /// </summary>
        public CustomGasData()
        {

        }

        /// <summary>
        /// flowCalcName is stored as sFlowCalcName, the name the mixture view shows and saves.
        /// </summary>
        public CustomGasData(int id, string name, float rs, float rho, float nusselt, float factor, float offset, float heat, string flowCalcName, string description)
        {
            this.i32Id = id;
            this.sName = name;
            this.fRs = rs;
            this.fRho = rho;
            this.fNusselt = nusselt;
            this.fFactor = factor;
            this.fOffset = offset;
            this.fHeatRating = heat;
            this.sFlowCalcName = flowCalcName;
            this.sDescription = description;
        }
    }
}
