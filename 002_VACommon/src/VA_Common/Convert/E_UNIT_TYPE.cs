/*
 * Lists measurement unit kinds and a serializable pairing of a diameter with its factor. After
 * TU_NONE the kinds count up implicitly, so TU_DEGC is 1, and inserting a member shifts every
 * later value.
 */
using System;

namespace VA_Common.Convert
{
        public enum E_UNIT_TYPE
    {
        TU_NONE = 0,
        // TU_TEMP
        TU_DEGC, TU_DEGF,
        // TU_PERS
        TU_PERS,
        // TU_VOLPT  기준체적유량 Standard 체적유량
        TU_VOLPT,
        // TU_VOLUM 체적유량 Volume Flow
        TU_VOLUM,
        // TU_PRESS
        TU_PRESS,
        // TU_VELO
        TU_VELO,
        // TU_VOLT
        TU_VOLT,
        // TU_AMP
        TU_AMP,
        // TU_MASPT -> TU_MAS        
        TU_MASPT, TU_MAS,
        // TU_LENG
        TU_LENG,        
        TU_NVOLPT,        
        TU_NVELO,
        TU_NVOLUM,
        TU_POWER,   // [kW], [W]
        TU_ENERGY,  // [Wh], [kWh]
        TU_TIME
    };

   /// <summary>
   /// XmlSerializer writes this struct under a PLF root element, with both public fields as child
   /// elements.
   /// </summary>
   [Serializable, System.Xml.Serialization.XmlRoot("PLF")]
    public struct PLF
    {
        public float fDiameter;
        public float fPlf;
    }
}
