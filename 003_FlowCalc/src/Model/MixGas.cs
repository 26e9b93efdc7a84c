/*
 * Stores a saved gas mixture as a MixGas and its parts as MixSubGas objects. MixGasVM.CreateMix
 * fills both from the draft mix, then serializes the list of MixGas objects to MixGas.xml.
 */
using System.Collections.Generic;

namespace FlowCalc.Model
{
    public class MixSubGas
    {
        public string Name { get; set; }
        public float fFactor { get; set; }
        public float fRho { get; set; }
        public float fRs { get; set; }
        /// <summary>
        /// Share of this part, on a scale where the parts of one mix add up to 100; MixGasVM
        /// divides it by 100 when weighting.
        /// </summary>
        public float fPercent {get; set; }
        public MixSubGas()
        {

        }
        public MixSubGas(string name, float factor, float rho, float rs, float percent)
        {
            this.Name = name;
            this.fFactor = factor;
            this.fRho = rho;
            this.fRs = rs;
            this.fPercent = percent;
        }
    }
    public class MixGas
    {
        public string smName { get; set; }
        public string smDescription { get; set; }
        /// <summary>
        /// Mix values computed by MixGasVM: fmFactor is 1 over the share-weighted sum of 1/factor,
        /// while fmRho and fmRS are share-weighted means of the parts.
        /// </summary>
        public float fmFactor { get; set; }
        public float fmRho { get; set; }
        public float fmRS { get; set; }
        public List<MixSubGas> SubGasList { get; set; }

        public MixGas()
        {

        }
        public MixGas(string name, string description, float factor, float rho, float rs, List<MixSubGas> mix)
        {
            this.smName = name;
            this.smDescription = description;
            this.fmFactor = factor;
            this.fmRho = rho;
            this.fmRS = rs;
            this.SubGasList = mix;
        }

    }
}
