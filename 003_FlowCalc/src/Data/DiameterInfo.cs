namespace FlowCalc.Data
{
    /// <summary>
    /// One entry of a diameter combo: size, label, diameter to calculate with and diameter to show, in mm.
    /// </summary>
    public class DiameterInfo
    {
        public DiameterInfo(E_DIA_TYP eIdx, string sDiameter, float fDiameter, float fDiaShow)
        {
            this.eIdx = eIdx;
            this.sDiameter = sDiameter;
            this.fDiameter = fDiameter;
            this.fDiaShow = fDiaShow;
        }

        public E_DIA_TYP eIdx { get; }
        public string sDiameter { get; }
        public float fDiameter { get; }
        public float fDiaShow { get; }
    }
}
