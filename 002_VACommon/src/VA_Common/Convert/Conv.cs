/*
 * Converts measured values between units and derives flow, velocity, density and differential
 * pressure for round pipes. The Units table gives each unit a type and a Base, which is the number
 * of that unit in one reference unit of its type. Unit looks up two rows by index, scales within a
 * type, and bridges related types with a density or a norm-volume factor. GetUnitIndex and
 * GetUnitType map display names to rows, and VF names common row positions. GetPLF interpolates a
 * diameter-to-factor table read from PLF.xml on every call, and the flow, velocity and venturi
 * methods multiply or divide by its result.
 */
using System;
using System.IO;
using System.Xml.Serialization;
using System.Reflection;

namespace VA_Common.Convert
{
    #region Struct

    /// <summary>
    /// One row of the Units table. Base is how many of this unit make one reference unit of Type
    /// (bar is 1, mbar 1000), so Unit converts 2 bar to mbar as 2 / 1 * 1000 = 2000.
    /// </summary>
    public struct SUNITS
    {
        public float Base;
        public E_UNIT_TYPE Type;
        public byte dewpoint;
        /// <summary>
        /// Matched by exact, case-sensitive equality in GetUnitIndex and GetUnitType. Nm/s, Nltr
        /// and m³/h each appear twice in Units, and both lookups stop at the first row, so m³/h
        /// resolves to 14, not 19.
        /// </summary>
        public string Name;

        public SUNITS(float Base, E_UNIT_TYPE Type, byte dewpoint, string Name)
        {
            this.Base = Base;
            this.Type = Type;
            this.dewpoint = dewpoint;
            this.Name = Name;
        }
    };

    #endregion

    #region Converter

    public static class Conv
    {
        /// <summary>
        /// Indices of frequently used units in the Units table, cast to byte for Unit().
        /// </summary>
        public enum VF : byte
        {
            /// <summary>
            /// Each value equals the row position in Units (hPa 34 is "hpa", mbar 37 is "mbar"), so
            /// adding or removing a row before a unit shifts it and every stored index.
            /// </summary>
            C = 1, F = 2, Nm_s = 3, Nm3_h = 5, m_s = 10, m3_h = 14, m3_min = 15, ltr_min = 16, ltr_s = 17,
            cfm = 18, hPa = 34, mbar = 37, psi = 39, kg_s = 46, kgh = 52, kg_m = 53, mm = 69, Inch = 70,
            lb_h = 73, lb_m = 74, lb_s = 75, t_h = 76, cfh = 80, g_s = 81, g_m = 82
        }

        /// <summary>
        /// Row order is the index that Unit, VF and GetUnitIndex use. Reference units with Base 1
        /// include m/s, m³/h, kg/h, kg, m³, bar, mm, V and A. For example, 60 m³/h to m³/min is 60
        /// / 1 * 0.0166666685 = 1.0, and 1 kg/s becomes 3600 kg/h because its Base is 1/3600.
        /// </summary>
        private static SUNITS[] Units = new SUNITS[]
        {
            new SUNITS(	1.0F,   E_UNIT_TYPE.TU_NONE,    2,      " " ),      
            new SUNITS(	1.0F,   E_UNIT_TYPE.TU_DEGC,    2,      "°C" ),    
            new SUNITS(	1.0F,   E_UNIT_TYPE.TU_DEGF,    2,      "°F" ),    
            new SUNITS(	1.0F,   E_UNIT_TYPE.TU_NVELO,   2,      "Nm/s" ),  
            new SUNITS(	1000.0F,E_UNIT_TYPE.TU_NVOLUM,  2,      "Nltr" ),  
            new SUNITS(	1.0F,   E_UNIT_TYPE.TU_NVOLPT,  2,      "Nm³/h" ), 
            new SUNITS(	1.0F,   E_UNIT_TYPE.TU_NONE,    3,      "mg/kg" ),          
            new SUNITS(	1.0F,   E_UNIT_TYPE.TU_NONE,    3,      "mg/m³" ),          
            new SUNITS(	1.0F,   E_UNIT_TYPE.TU_NONE,    3,      "g/kg" ),          
            new SUNITS(	1.0F,   E_UNIT_TYPE.TU_NONE,    3,      "g/m³" ),          
            new SUNITS(	1.0F,   E_UNIT_TYPE.TU_VELO,    3,      "m/s"),     
            new SUNITS(	196.8504F,   E_UNIT_TYPE.TU_VELO,    3,      "fpm" ), 
            new SUNITS(	1.0F,   E_UNIT_TYPE.TU_VELO,    3,      "Nm/s"),    
            new SUNITS(	196.8504F,   E_UNIT_TYPE.TU_VELO,    3,      "SFPM" ),          

            new SUNITS(	1.0F,   E_UNIT_TYPE.TU_VOLPT,   3,      "m³/h" ),    
            new SUNITS(	0.0166666685F,   E_UNIT_TYPE.TU_VOLPT,   3,      "m³/min" ), 
            new SUNITS(	16.6666660F,   E_UNIT_TYPE.TU_VOLPT,   3,      "ltr/min" ),
            new SUNITS(	0.2777778F,   E_UNIT_TYPE.TU_VOLPT,   3,      "ltr/s" ),  
            new SUNITS(	0.5885F,   E_UNIT_TYPE.TU_VOLPT,   3,      "cfm" ),  
            new SUNITS(	1.0F,   E_UNIT_TYPE.TU_VOLPT,   3,      "m³/h" ),   
            new SUNITS(	0.0166666685F,   E_UNIT_TYPE.TU_VOLPT,   3,      "Nm³/min" ),
            new SUNITS(	16.6666660F,   E_UNIT_TYPE.TU_VOLPT,   3,      "Nl/min" ), 
            new SUNITS(	0.2777778F,   E_UNIT_TYPE.TU_VOLPT,   3,      "Nl/s" ), 
            new SUNITS(	0.5885F,   E_UNIT_TYPE.TU_VOLPT,   3,      "SCFM" ), 

            new SUNITS(	1.0F,   E_UNIT_TYPE.TU_VOLUM,   0,      "m³" ),   
            new SUNITS(	1000.0F,   E_UNIT_TYPE.TU_VOLUM,   0,      "ltr" ),   
            new SUNITS(	35.313377F,   E_UNIT_TYPE.TU_VOLUM,   0,     "cf" ),    
            new SUNITS(	1.0F,   E_UNIT_TYPE.TU_VOLUM,   0,     "Nm³" ),  
            new SUNITS(	1000.0F,   E_UNIT_TYPE.TU_VOLUM,   0,     "Nltr" ),  
            new SUNITS(	35.313377F,   E_UNIT_TYPE.TU_VOLUM,   0,     "SCF" ),
            
            new SUNITS(	10000.0F,   E_UNIT_TYPE.TU_PERS,   1,     "ppm" ),           
            new SUNITS(	1.0F,   E_UNIT_TYPE.TU_DEGC,   3,     "atm°C" ),
            new SUNITS(	1.0F,   E_UNIT_TYPE.TU_DEGF,   3,     "atm°F" ),
          
            new SUNITS(	100000.0F,   E_UNIT_TYPE.TU_PRESS,   3,     "pa" ),        
            new SUNITS(	1000.0F,   E_UNIT_TYPE.TU_PRESS,   3,     "hpa" ), 
            new SUNITS(	100.0F,   E_UNIT_TYPE.TU_PRESS,   3,     "kpa" ),  
            new SUNITS(	0.1F,   E_UNIT_TYPE.TU_PRESS,   3,     "Mpa" ),
            new SUNITS(	1000.0F,   E_UNIT_TYPE.TU_PRESS,   3,     "mbar" ),      
            new SUNITS(	1.0F,   E_UNIT_TYPE.TU_PRESS,   3,     "bar" ),
            new SUNITS(	14.503775F,   E_UNIT_TYPE.TU_PRESS,   3,     "psi" ),
                                          
            new SUNITS(	1000.0F,   E_UNIT_TYPE.TU_VOLT,   2,     "mV" ),       
            new SUNITS(	1.0F,   E_UNIT_TYPE.TU_VOLT,   3,     "V" ),       
            new SUNITS(	1000000.0F,   E_UNIT_TYPE.TU_VOLT,   3,     "µV" ),       
            new SUNITS(	0.001F,   E_UNIT_TYPE.TU_VOLT,   3,     "kV" ),       

            new SUNITS(	1000.0F,   E_UNIT_TYPE.TU_AMP,   2,     "mA" ),       
            new SUNITS(	1.0F,   E_UNIT_TYPE.TU_AMP,   3,     "A" ),       
            
            new SUNITS(	0.000277777785F,   E_UNIT_TYPE.TU_MASPT,   3,     "kg/s" ),       
            new SUNITS(	1.0F,   E_UNIT_TYPE.TU_MAS,   3,     "kg" ),       
            new SUNITS(	0.0166666685F,   E_UNIT_TYPE.TU_VOLPT,   3,      "AVm³/h" ),    
            new SUNITS(	1000.0F,   E_UNIT_TYPE.TU_VOLPT,   3,      "AVl/h" ),   
            new SUNITS(	60.0F,   E_UNIT_TYPE.TU_MASPT,   3,      "AVkg/h" ),   
            new SUNITS(	35.31F,   E_UNIT_TYPE.TU_VOLPT,   3,     "AVcf/h" ),    
            new SUNITS(	1.0F,   E_UNIT_TYPE.TU_MASPT,   3,      "kg/h" ),        
            new SUNITS(	0.0166666685F,   E_UNIT_TYPE.TU_MASPT,   3,      "kg/min" ),  
            
            new SUNITS(	1.0F,   E_UNIT_TYPE.TU_NONE,   2,     "Ohm" ),       
            new SUNITS(	1.0F,   E_UNIT_TYPE.TU_NONE,   3,     "Hz" ),       
            new SUNITS(	1.0F,   E_UNIT_TYPE.TU_PERS,   2,     "%" ),       
            new SUNITS(	1.0F,   E_UNIT_TYPE.TU_POWER,   3,     "kW" ),       
            new SUNITS(	1.0F,   E_UNIT_TYPE.TU_ENERGY,   3,     "kWh" ),       
            new SUNITS(	1.0F,   E_UNIT_TYPE.TU_NONE,   0,     "PCS" ),
            new SUNITS(	1.0F,   E_UNIT_TYPE.TU_NONE,   2,     "kVA" ),
            new SUNITS(	1.0F,   E_UNIT_TYPE.TU_NONE,   2,     "kVAr" ),
            new SUNITS(	1.0F,   E_UNIT_TYPE.TU_NONE,   2,     "-" ),
            new SUNITS(	1.0F,   E_UNIT_TYPE.TU_NONE,   2,     "€" ),
            new SUNITS(	1.0F,   E_UNIT_TYPE.TU_NONE,   0,     "cts/m³" ),
            new SUNITS(	1.0F,   E_UNIT_TYPE.TU_POWER,   0,     "W" ),
            new SUNITS(	1.0F,   E_UNIT_TYPE.TU_ENERGY,   0,     "Wh" ),
            new SUNITS(	1.0F,   E_UNIT_TYPE.TU_NONE,   0,     "h" ),
            new SUNITS(	1.0F,   E_UNIT_TYPE.TU_NONE,   2,     "dB" ),       

            new SUNITS(	1.0F,     E_UNIT_TYPE.TU_LENG,     1,  "mm" ),         
            new SUNITS(	0.0393700823F,     E_UNIT_TYPE.TU_LENG,     1,  "inch" ),         

            new SUNITS(	1000.00F,     E_UNIT_TYPE.TU_VOLPT,     3,  "ltr/h" ),   
            new SUNITS(	1000.00F,     E_UNIT_TYPE.TU_VOLPT,     3,  "Nltr/h" ), 
            new SUNITS(	2.20462112F,     E_UNIT_TYPE.TU_MASPT,     3,  "lb/h" ), 
            new SUNITS(	0.0367436856F,     E_UNIT_TYPE.TU_MASPT,     3,  "lb/min" ), 
            new SUNITS(	0.000612394765F,     E_UNIT_TYPE.TU_MASPT,     3,  "lb/s" ), 
            new SUNITS(	0.001F,     E_UNIT_TYPE.TU_MASPT,     3,  "t/h" ),             
            new SUNITS(	0.001F,     E_UNIT_TYPE.TU_MAS,     3,  "t" ),             
            new SUNITS(	2.20462112F,     E_UNIT_TYPE.TU_MAS,     3,  "lb" ),    
            new SUNITS(	35.3100014F,     E_UNIT_TYPE.TU_VOLPT,     3,  "SCFH" ),    
            new SUNITS(	35.3100014F,     E_UNIT_TYPE.TU_VOLPT,     3,  "cfh" ),    
            new SUNITS(	0.277777791F,     E_UNIT_TYPE.TU_MASPT,     3,  "g/s" ),    
            new SUNITS(	16.6666660F,     E_UNIT_TYPE.TU_MASPT,     3,  "g/min" ),    
            new SUNITS(	0.001F,     E_UNIT_TYPE.TU_LENG,     1,  "m" ),    
            new SUNITS(	0.00328083988F,     E_UNIT_TYPE.TU_LENG,     1,  "ft" ),    

        };

        /// <summary>
        /// Reads the PLF table on each call and returns the factor for a diameter by linear
        /// interpolation between neighbouring rows, which holds only if rows are sorted by
        /// ascending fDiameter. At or below the first diameter it returns the first fPlf, and above
        /// the last it extrapolates along the last segment. A one-row table gives its only fPlf,
        /// while an empty one throws. A missing or malformed file surfaces as an exception to the
        /// caller.
        /// </summary>
        public static float GetPLF(float fDiameter)
        {
            PLF[] stPlf;

            try
            {
                XmlSerializer oSerializer = new XmlSerializer(typeof(PLF[]));
                // PLF.xml is looked up in the folder of the running executable, independent of the
                // current working directory.
                System.IO.FileInfo oInfo = new System.IO.FileInfo(Assembly.GetEntryAssembly().Location);
                using (System.IO.StreamReader oFile = new System.IO.StreamReader(Path.Combine(oInfo.DirectoryName, "PLF.xml")))
                {
                    stPlf = (PLF[])oSerializer.Deserialize(oFile);
                }

                float fPlfSlope = 0;
                byte u8LowCalIdx = 1;
                float fDiameterDiff;

                // Walks upward while the diameter lies beyond the lower row, keeping the slope of
                // the segment just passed. With rows (10, 0.9) and (20, 0.95) and a diameter of
                // 15, the first pass stores slope 0.005 and the second stops because 15 <= 20.
                while (u8LowCalIdx < stPlf.Length)
                {
                    if (fDiameter <= stPlf[u8LowCalIdx - 1].fDiameter)
                    {
                        break;
                    }
                    else
                    {
                        float fPlfDiff = stPlf[u8LowCalIdx].fPlf - stPlf[u8LowCalIdx - 1].fPlf;
                        fDiameterDiff = stPlf[u8LowCalIdx].fDiameter - stPlf[u8LowCalIdx - 1].fDiameter;
                        fPlfSlope = fPlfDiff / fDiameterDiff;
                    }

                    u8LowCalIdx++;
                }


                // Anchors the line at the row where the walk ended: (15 - 20) * 0.005 + 0.95 =
                // 0.925. When the loop never advanced, the slope is still 0, so that row's fPlf
                // comes back unchanged.
                return (fDiameter - stPlf[u8LowCalIdx - 1].fDiameter) * fPlfSlope + stPlf[u8LowCalIdx - 1].fPlf;
            }
            catch (Exception oException)
            {
                throw oException;
            }
        }

        /// <summary>
        /// Turns a volume flow per hour into a velocity through a round pipe with the diameter in
        /// mm, optionally dividing by the profile factor from GetPLF. For 100 mm and 100 m³/h
        /// without the factor, the area is 0.007854 m² and the velocity is 100 / (0.007854 * 3600)
        /// = 3.54 m/s. A diameter of 0 returns NaN without reading PLF.xml.
        /// </summary>
        public static float FlowToVelocity(float fFlow, float fDiameter, bool xWithPLF = true)
        {
            float fVelocity;

            // π·(d/2)² with d in mm, divided by 10⁶ to give m².
            double dfArea = (Math.PI * fDiameter / 2.0F) * (fDiameter / 2.0F) / 1000000;
            if (fDiameter != 0)
            {
                if (xWithPLF == true)
                {
                    fVelocity = (float)(fFlow / (dfArea * 3600 * GetPLF(fDiameter)));
                }
                else
                {
                    fVelocity = (float)(fFlow / (dfArea * 3600));
                }
            }
            else
            {
                fVelocity = float.NaN;
            }


            return fVelocity;
        }

        /// <summary>
        /// Inverse of FlowToVelocity: velocity times area in m² times 3600 times the profile
        /// factor, so a velocity in m/s yields a flow per hour. A diameter of 0 gives a flow of 0,
        /// and GetPLF is still called.
        /// </summary>
        public static float VelocityToFlow(float fVelocity, float fDiameter, bool xWithPLF = true)
        {
            float fFlow = float.NaN;

            double dfArea = (Math.PI * fDiameter / 2.0F) * (fDiameter / 2.0F) / 1000000;
            if (xWithPLF == true)
            {
                fFlow = (float)(fVelocity * dfArea * 3600 * GetPLF(fDiameter));
            }
            else
            {
                fFlow = (float)(fVelocity * dfArea * 3600);
            }

            return fFlow;
        }

        /// <summary>
        /// Scales a normal density to the operating state by the gas law, ρb = ρn * pb * Tn / (pn *
        /// Tb), with temperatures in °C turned into K. pb must use the unit of dfPn, which is bar
        /// with the default of 1.01325; ρn 1.293 at 2.0265 bar and 0 °C gives 2.586.
        /// </summary>
        public static double Density(double dfTb, double dfPb, double dfRho,
            double dfTn = 0.0, double dfPn = 1013.25 / 1000.0)
        {
            double dfTnT0 = dfTn + 273.15;
            double dfTbT0 = dfTb + 273.15;

            return (dfRho * dfPb * dfTnT0) / (dfPn * dfTbT0);
        }

        /// <summary>
        /// Returns 10·d divided by π·d²/4, which reduces to 40 / (π·d). A diameter of 50 gives
        /// 0.2546, and a diameter of 0 gives NaN from 0/0.
        /// </summary>
        public static double BlockageFactor(double dfDiameter)
        {
            double dfArea = Math.PI * dfDiameter * dfDiameter / 4;
            return (dfDiameter * 10) / dfArea;
        }

        /// <summary>
        /// Mass flow through a restriction: the diameter in mm and the pressure difference in mbar
        /// become m and Pa, then qm = √(1/ζ)·ε·A·√(2·Δp·ρ), which is kg/s for a density in kg/m³.
        /// </summary>
        public static double CalcMassflowDeltaflow(double dfDiameter, double dfZetta, double dfEpsilon, double dfDiffPress, double dfRhoB)
        {

            double dfDiameterM = dfDiameter / 1000;
            double dfDiffPressPa = dfDiffPress * 100;

            double dfA = (Math.PI * dfDiameterM * dfDiameterM / 4);
            return Math.Sqrt(1 / dfZetta) * dfEpsilon * dfA * Math.Sqrt(2 * dfDiffPressPa * dfRhoB);
        }

        /// <summary>
        /// Same relation as CalcMassflowDeltaflow with ρ moved under the root as a divisor, giving
        /// volume flow in m³/s; the two results differ exactly by the factor ρ.
        /// </summary>
        public static double CalcFlowDeltaflow(double dfDiameter, double dfZetta, double dfEpsilon, double dfDiffPress, double dfRhoB)
        {

            double dfDiameterM = dfDiameter / 1000;
            double dfDiffPressPa = dfDiffPress * 100;

            double dfA = (Math.PI * dfDiameterM * dfDiameterM / 4);
            return Math.Sqrt(1 / dfZetta) * dfEpsilon * dfA * Math.Sqrt((2 * dfDiffPressPa) / dfRhoB);
        }

        /// <summary>
        /// Divides a mass flow by a density; the result is a volume flow for whatever state the
        /// density belongs to.
        /// </summary>
        public static double QmToQn(double dfQm, double dfRho)
        {
            return dfQm / dfRho;
        }

        /// <summary>
        /// Velocity from a mass flow. dfA here is π·d² without the /4, which appears instead as the
        /// 4 in the numerator, so the result is qm / (ρ·πd²/4), in m/s for kg/s, kg/m³ and a
        /// diameter in mm.
        /// </summary>
        public static double CalcRateOfFlow(double dfQm, double dfRhoB, double dfDiameter)
        {
            double dfDiameterM = dfDiameter / 1000;
            double dfA = (Math.PI * dfDiameterM * dfDiameterM);
            return ((dfQm * 4) / (dfRhoB * dfA));
        }

        /// <summary>
        /// Scales a maximum velocity so the flow stays equal between the substitute diameter from
        /// GetDiameterForCalcMaxSpeed_VA525 and the given one, since flow grows with v·d²·PLF.
        /// Reads PLF.xml twice. For a diameter with no listed substitute, both the substitute and
        /// the result are NaN.
        /// </summary>
        public static float CalcMaxVelocity_VA525(float fMaxSpeed_VA500, float fDiameter_VA525)
        {
            float fCalcDiameter = GetDiameterForCalcMaxSpeed_VA525(fDiameter_VA525);

            return (fMaxSpeed_VA500 * fCalcDiameter * fCalcDiameter * GetPLF(fCalcDiameter)) / (fDiameter_VA525 * fDiameter_VA525 * GetPLF(fDiameter_VA525));
        }

        /// <summary>
        /// Maps a diameter within ±0.1 of one of seven listed values to its paired value, for
        /// example 19.0 to 16.1. The ranges do not overlap, so at most one branch applies. Bounds
        /// are exclusive, so 5.1 and any unlisted diameter return NaN.
        /// </summary>
        public static float GetDiameterForCalcMaxSpeed_VA525(float fDiameter)
        {
            float ret = float.NaN;

            if ((4.9f < fDiameter) && (fDiameter < 5.1f))
            {
                ret = 5.0f;
            }

            if ((18.9f < fDiameter) && (fDiameter < 19.1f))
            {
                ret = 16.1f;
            }

            if ((24.4f < fDiameter) && (fDiameter < 24.6f))
            {
                ret = 21.7f;
            }

            if ((30.4f < fDiameter) && (fDiameter < 30.6f))
            {
                ret = 27.3f;
            }

            if ((38.9f < fDiameter) && (fDiameter < 39.1f))
            {
                ret = 36.0f;
            }

            if ((44.9 < fDiameter) && (fDiameter < 45.1))
            {
                ret = 41.9f;
            }

            if ((56.9 < fDiameter) && (fDiameter < 57.1))
            {
                ret = 53.1f;
            }

            return ret;
        }

        /// <summary>
        /// Normal to operating volume flow: Qb = Qn · pNorm · T / (p · TNorm), with temperatures in
        /// °C turned into K and both pressures in one unit. Qn 100 with pNorm 1.01325, p 2.0265 and
        /// both temperatures at 0 gives 50. A pressure of 0 returns NaN.
        /// </summary>
        public static float QnToQb(float fQn, float fP, float fT, float fPNorm, float fTNorm)
        {
            double dT = fT + 273.15;
            double dTNorm = fTNorm + 273.15;


            if (fP == 0)
                return float.NaN;

            return (float)((double)fQn * fPNorm * dT / fP / dTNorm);
        }

        /* Converts the length value from units <sUnitSrc(Source unit)> to <sUnitDst(Destination unit)> and returns converted length */
        public static float ConvLength(float fLength, string sUnitSrc, string sUnitDst)
        {
            // Only the exact strings "mm" and "inch" are recognised. An unknown source returns
            // NaN, while an unknown destination, or one equal to the source, returns the length
            // unchanged.
            if (sUnitSrc == "mm")
            {
                if (sUnitDst == "inch")
                {
                    return fLength / 25.4F;
                }
                else
                {
                    return fLength;
                }
            }
            else if (sUnitSrc == "inch")
            {
                if (sUnitDst == "mm")
                {
                    return fLength * 25.4F;
                }
                else
                {
                    return fLength;
                }
            }
            else
                return float.NaN;
        }

        /// <summary>
        /// Inverse of QnToQb: Qn = Qb · p · TNorm / (pNorm · T), so 50 at 2.0265 and 0 °C with
        /// pNorm 1.01325 gives 100 back. It also returns NaN for a pressure of 0.
        /// </summary>
        public static float QbToQn(float fQb, float fP, float fT, float fPNorm, float fTNorm)
        {
            double dT = fT + 273.15;
            double dTNorm = fTNorm + 273.15;


            if (fP == 0)
                return float.NaN;

            return (float)((double)fQb / fPNorm / dT * fP * dTNorm);
        }

        /// <summary>
        /// Moves a value between two reference states as value · P1 · T2 / (P2 · T1), with
        /// temperatures in °C turned into K. 100 from 1013.25 at 0 °C to 1013.25 at 20 °C gives 100
        /// · 293.15 / 273.15 = 107.3.
        /// </summary>
        public static float Norm(float fValue, float fPn1, float fTn1, float fPn2, float fTn2)
        {
            float fT1 = fTn1 + 273.15f;
            float fT2 = fTn2 + 273.15f;

            return fValue * fPn1 * fT2 / fPn2 / fT1;
        }

        /// <summary>
        /// Returns the type of the first row whose name matches exactly; an unknown name yields
        /// TU_AMP rather than an error.
        /// </summary>
        public static E_UNIT_TYPE GetUnitType(string name)
        {
            E_UNIT_TYPE eType = E_UNIT_TYPE.TU_AMP;

            for (uint u32Cnt = 0; u32Cnt < Units.Length; u32Cnt++)
            {
                if (name == Units[u32Cnt].Name)
                {
                    eType = Units[u32Cnt].Type;
                    break;
                }
            }

            return eType;
        }

        /// <summary>
        /// Returns the first matching row position, or 255 when no name matches. The table has 85
        /// rows, so passing 255 on to Unit as a byte index throws IndexOutOfRangeException.
        /// </summary>
        public static uint GetUnitIndex(string name)
        {
            uint u32Idx = 255;

            for (uint u32Cnt = 0; u32Cnt < Units.Length; u32Cnt++)
            {
                if (name == Units[u32Cnt].Name)
                {
                    u32Idx = u32Cnt;
                    break;
                }
            }

            return u32Idx;
        }

        /// <summary>
        /// Converts between two rows of Units by index. Within one type, the value is divided by
        /// the source Base and multiplied by the target Base. Between actual and normal volume,
        /// volume flow or velocity it also applies fVnNorm, and between volume and mass it uses
        /// fRho. Temperatures use fixed °C/°F formulas and ignore Base. Any pair without a case,
        /// such as pressure to volts, returns NaN, and an index past the table throws before any
        /// check.
        /// </summary>
        public static float Unit(float fValue, byte u8UnitIdxFrom, byte u8UnitIdxTo, float fUserRefTemp = 0, float fUserRefPres = 1013.25F, float fRho = 1.0F, float fFlamable = 0)
        {
            E_UNIT_TYPE tUFrom = Units[u8UnitIdxFrom].Type;
            double dfBaseFrom = Units[u8UnitIdxFrom].Base;
            E_UNIT_TYPE tUTo = Units[u8UnitIdxTo].Type;
            double dfBaseTo = Units[u8UnitIdxTo].Base;
            double dfRetVal = double.NaN;
            // Ratio of actual to normal volume at the user reference state. With the defaults of 0
            // °C and 1013.25 it is 1, so normal and actual units convert one to one. At 20 °C and
            // 1013.25 it is 293.15 / 273.15 = 1.0732, and 100 m³/h (row 14) becomes 100 / 1.0732 =
            // 93.18 Nm³/h (row 5).
            float fVnNorm = 1013.25f * (273.15F + fUserRefTemp) / fUserRefPres / 273.15F;

            if (float.IsInfinity(fValue) || float.IsNaN(fValue))
            {
                // NaN and infinite readings are passed through unchanged instead of being
                // converted.
                return fValue;
            }

            switch (tUFrom)
            {
                case E_UNIT_TYPE.TU_DEGC:

                    switch (tUTo)
                    {
                        case E_UNIT_TYPE.TU_DEGC: dfRetVal = fValue; break;
                        case E_UNIT_TYPE.TU_DEGF: dfRetVal = fValue * 1.8F + 32.0F; break;
                    }
                    break;
                case E_UNIT_TYPE.TU_DEGF:

                    switch (tUTo)
                    {
                        case E_UNIT_TYPE.TU_DEGC: dfRetVal = (fValue - 32.0F) * 5.0F / 9.0F; break;
                        case E_UNIT_TYPE.TU_DEGF: dfRetVal = fValue; break;
                    }
                    break;
                case E_UNIT_TYPE.TU_LENG:

                    switch (tUTo)
                    {
                        case E_UNIT_TYPE.TU_LENG: dfRetVal = fValue / dfBaseFrom * dfBaseTo; break;

                    }
                    break;
                case E_UNIT_TYPE.TU_VELO:

                    switch (tUTo)
                    {
                        case E_UNIT_TYPE.TU_VELO: dfRetVal = fValue / dfBaseFrom * dfBaseTo; break;
                        case E_UNIT_TYPE.TU_NVELO: dfRetVal = fValue / dfBaseFrom * dfBaseTo * (1.0F / fVnNorm); break;

                    }
                    break;
                case E_UNIT_TYPE.TU_NVELO:
                    switch (tUTo)
                    {
                        case E_UNIT_TYPE.TU_VELO: dfRetVal = fValue * fVnNorm / dfBaseFrom * dfBaseTo; break;
                        case E_UNIT_TYPE.TU_NVELO: dfRetVal = fValue; break;
                    }
                    break;
                case E_UNIT_TYPE.TU_VOLPT:

                    switch (tUTo)
                    {
                        case E_UNIT_TYPE.TU_VOLPT: dfRetVal = fValue / dfBaseFrom * dfBaseTo; break;
                        case E_UNIT_TYPE.TU_NVOLPT: dfRetVal = fValue / dfBaseFrom * dfBaseTo * (1.0F / fVnNorm); break;
                        // Volume flow to mass flow multiplies by fRho, which defaults to 1.0, so
                        // without a density the number is only rescaled. 100 m³/h to kg/h with
                        // fRho 1.2 gives 120.
                        case E_UNIT_TYPE.TU_MASPT: dfRetVal = fValue * fRho / dfBaseFrom * dfBaseTo; break;
                    }
                    break;
                case E_UNIT_TYPE.TU_NVOLPT:

                    switch (tUTo)
                    {
                        case E_UNIT_TYPE.TU_VOLPT: dfRetVal = fValue * fVnNorm / dfBaseFrom * dfBaseTo; break;
                        case E_UNIT_TYPE.TU_NVOLPT: dfRetVal = fValue / dfBaseFrom * dfBaseTo; break;
                        case E_UNIT_TYPE.TU_MASPT: dfRetVal = fValue * fRho / dfBaseFrom * dfBaseTo; break;
                    }
                    break;
                case E_UNIT_TYPE.TU_VOLUM:

                    switch (tUTo)
                    {
                        case E_UNIT_TYPE.TU_VOLUM: dfRetVal = fValue / dfBaseFrom * dfBaseTo; break;
                        case E_UNIT_TYPE.TU_NVOLUM: dfRetVal = fValue / dfBaseFrom * dfBaseTo * (1.0F / fVnNorm); break;
                        case E_UNIT_TYPE.TU_MAS: dfRetVal = fValue / dfBaseFrom * dfBaseTo * fRho; break;
                    }
                    break;
                case E_UNIT_TYPE.TU_NVOLUM:

                    switch (tUTo)
                    {
                        case E_UNIT_TYPE.TU_VOLUM: dfRetVal = fValue / dfBaseFrom * dfBaseTo * fVnNorm; break;
                        case E_UNIT_TYPE.TU_MAS: dfRetVal = fValue * fRho / dfBaseFrom * dfBaseTo; break;
                    }
                    break;
                case E_UNIT_TYPE.TU_MAS:
                    switch (tUTo)
                    {
                        case E_UNIT_TYPE.TU_VOLUM: dfRetVal = fValue / fRho / dfBaseFrom * dfBaseTo; break;
                        case E_UNIT_TYPE.TU_MAS: dfRetVal = fValue / dfBaseFrom * dfBaseTo; break;
                        case E_UNIT_TYPE.TU_NVOLUM: dfRetVal = fValue / fRho / dfBaseFrom * dfBaseTo; break;
                    }
                    break;
                case E_UNIT_TYPE.TU_MASPT:
                    switch (tUTo)
                    {
                        case E_UNIT_TYPE.TU_VOLPT: dfRetVal = fValue / dfBaseFrom / fRho * dfBaseTo; break;
                        case E_UNIT_TYPE.TU_MASPT: dfRetVal = fValue / dfBaseFrom * dfBaseTo; break;
                        case E_UNIT_TYPE.TU_NVOLPT: dfRetVal = fValue / dfBaseFrom / fRho * dfBaseTo; break;
                    }
                    break;
                case E_UNIT_TYPE.TU_PRESS:

                    switch (tUTo)
                    {
                        case E_UNIT_TYPE.TU_PRESS: dfRetVal = fValue / dfBaseFrom * dfBaseTo; break;

                    }
                    break;
                case E_UNIT_TYPE.TU_VOLT:

                    switch (tUTo)
                    {
                        case E_UNIT_TYPE.TU_VOLT: dfRetVal = fValue / dfBaseFrom * dfBaseTo; break;

                    }
                    break;
                case E_UNIT_TYPE.TU_AMP:

                    switch (tUTo)
                    {
                        case E_UNIT_TYPE.TU_AMP: dfRetVal = fValue / dfBaseFrom * dfBaseTo; break;

                    }
                    break;
                case E_UNIT_TYPE.TU_ENERGY:
                    switch (tUTo)
                    {
                        // Energy to normal volume ignores both Base values: value / fFlamable ·
                        // 1000. With the default fFlamable of 0 the result is infinite, or NaN for
                        // a value of 0.
                        case E_UNIT_TYPE.TU_NVOLUM: dfRetVal = fValue / fFlamable * 1000.0F; break;
                    }
                    break;

                default: break;
            }

            return (float)dfRetVal;
        }

        #region Differential pressure

        // Normal state: 0 °C and 1013.25 mbar.
        private const double dfNormPressPa = 101325.0;
        private const double dfNormTempK = 273.15;

        /// <summary>
        /// Pipe cross-section in m² from the inner diameter in mm.
        /// </summary>
        public static double dfGetRohrquerschnittsflaeche(double dfDiameter)
        {
            double dfDiameterM = dfDiameter / 1000;
            return Math.PI * dfDiameterM * dfDiameterM / 4;
        }

        /// <summary>
        /// Gas density in kg/m³ at the normal state from the gas constant Rs in J/(kg·K).
        /// </summary>
        public static double dfGetNormdichte(double dfRS)
        {
            // Ideal gas law at the normal state; for Rs 287 this is 101325 / (287 · 273.15) =
            // 1.2925 kg/m³.
            return dfNormPressPa / (dfRS * dfNormTempK);
        }

        /// <summary>
        /// Gas density in kg/m³ from the absolute pressure in bar, Rs in J/(kg·K) and the temperature in °C.
        /// </summary>
        public static double dfGetDichte(double dfPress, double dfRS, double dfTemp)
        {
            // The factor 100000 turns bar into Pa, so the density comes out in kg/m³.
            return dfPress * 100000.0 / (dfRS * (dfTemp + 273.15));
        }

        /// <summary>
        /// Flow velocity in m/s from a differential pressure in mbar and the density in kg/m³.
        /// </summary>
        public static double dfGetFliessgeschw(double dfDiffPress, double dfDichte)
        {
            // Bernoulli's v = √(2·Δp/ρ) with Δp turned from mbar into Pa; 1 mbar at 1.2 kg/m³
            // gives √(200/1.2) = 12.9 m/s.
            return Math.Sqrt(2 * dfDiffPress * 100 / dfDichte);
        }

        /// <summary>
        /// Volume flow in m³/s from the velocity in m/s and the cross-section in m².
        /// </summary>
        public static double dfGetDurchfluss(double dfFliessgeschw, double dfFlaeche)
        {
            return dfFliessgeschw * dfFlaeche;
        }

        /// <summary>
        /// Operating volume flow from a normal volume flow (same time unit) and both densities.
        /// </summary>
        public static double dfGetDurchfluss(double dfNormdurchfluss, double dfDichte, double dfNormdichte)
        {
            return dfNormdurchfluss * dfNormdichte / dfDichte;
        }

        /// <summary>
        /// Normal volume flow from an operating volume flow (same time unit) and both densities.
        /// </summary>
        public static double dfGetNormdurchfluss(double dfDurchfluss, double dfDichte, double dfNormdichte)
        {
            return dfDurchfluss * dfDichte / dfNormdichte;
        }

        /// <summary>
        /// Normal velocity in m/s from a normal volume flow in m³/s and the cross-section in m².
        /// </summary>
        public static double dfGetNormgeschw(double dfNormdurchfluss, double dfFlaeche)
        {
            return dfNormdurchfluss / dfFlaeche;
        }

        /// <summary>
        /// Flow velocity in m/s from a volume flow in m³/h and the cross-section in m².
        /// </summary>
        public static double dfGetFliessgeschwAusDurchfluss(double dfDurchfluss, double dfFlaeche)
        {
            // The division by 3600 turns a per-hour flow into per-second before dividing by the
            // area.
            return dfDurchfluss / 3600 / dfFlaeche;
        }

        /// <summary>
        /// Differential pressure in mbar from the velocity in m/s and the density in kg/m³; inverse of dfGetFliessgeschw.
        /// </summary>
        public static double dfGetDiffPress_mbar(double dfFliessgeschw, double dfDichte)
        {
            // ρ·v²/2 in Pa, divided by 100 for mbar; 12.9 m/s at 1.2 kg/m³ returns about 1 mbar.
            return dfDichte * dfFliessgeschw * dfFliessgeschw / 2 / 100;
        }

        /// <summary>
        /// Velocity from a differential pressure in mbar at the process state (absolute pressure in
        /// bar, temperature in °C, gas constant rs): pAbs in Pa, tAbs in K, speedV in m/s at the
        /// process state and speedVm the same flow as a velocity at the normal state (Nm/s).
        /// VelocityToFlow of speedVm with the profile factor gives the flow that
        /// GetDiffPressOfVenturi takes back to diffPress.
        /// </summary>
        public static void GetVenturi(double diffPress, double diameter, double pressure_bar, double temperature_C,
            double rs, ref double pAbs, ref double tAbs, ref double speedVm, ref double speedV)
        {
            double dfDichte = dfGetDichte(pressure_bar, rs, temperature_C);

            pAbs = pressure_bar * 100000.0;
            tAbs = temperature_C + 273.15;
            speedV = dfGetFliessgeschw(diffPress, dfDichte);
            // dfGetNormdurchfluss is applied to a velocity here. With the same cross-section on
            // both sides, scaling by ρ/ρn turns the operating velocity into a normal one.
            speedVm = dfGetNormdurchfluss(speedV, dfDichte, dfGetNormdichte(rs));
        }

        /// <summary>
        /// Differential pressure in mbar that a normal volume flow in Nm³/h gives in a pipe of the
        /// inner diameter in mm at the process state (absolute pressure in bar, temperature in °C,
        /// gas constant rs in J/(kg·K)). The flow includes the profile factor, as VelocityToFlow
        /// gives it, and is divided by GetPLF of the diameter first.
        /// Inverse of GetVenturi followed by VelocityToFlow with the profile factor.
        /// </summary>
        public static void GetDiffPressOfVenturi(double normFlow, double diameter,
            double pressure_bar, double temperature_C,
            double rs, ref double diffPress)
        {
            double dfDichte = dfGetDichte(pressure_bar, rs, temperature_C);
            // Dividing by GetPLF strips the profile factor that VelocityToFlow put into the flow,
            // then the densities turn the normal flow into an operating flow in m³/h. GetPLF reads
            // PLF.xml, so its errors surface here.
            double dfDurchfluss = dfGetDurchfluss(normFlow / GetPLF((float)diameter), dfDichte, dfGetNormdichte(rs));
            double dfGeschw = dfGetFliessgeschwAusDurchfluss(dfDurchfluss, dfGetRohrquerschnittsflaeche(diameter));

            diffPress = dfGetDiffPress_mbar(dfGeschw, dfDichte);
        }

        #endregion
    }

    #endregion
}
