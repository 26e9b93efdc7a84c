/*
 * Backs a flow calculator with several calculations that share one object. One turns a measured
 * differential pressure into normal flow and velocity, and another runs the reverse from a normal
 * flow back to a differential pressure. Others convert between volume flow and pipe velocity,
 * normalize a value from process to reference conditions, and convert between units. Each input
 * setter stores its value and immediately reruns the calculation that reads it, which writes
 * result properties whose setters only notify the view. All arithmetic is delegated to
 * VA_Common.Convert.Conv; this class only picks the inputs, the units and the order of the steps.
 */
using MvvmFoundation.Wpf;
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Windows;
using System.Windows.Media.Media3D;

namespace FlowCalc.ViewModel
{
    /// <summary>
    /// Every setter raises PropertyChanged with a hard-coded property name, so renaming a property
    /// needs the matching string changed too, or the bound view stops refreshing it.
    /// </summary>
    public class CalcVM : ObservableObject
    {
        /// <summary>
        /// Backing fields are assigned directly instead of through the properties, so no
        /// recalculation runs while only some inputs are set; CalcDiffPress is then called once by
        /// hand.
        /// </summary>
        public CalcVM()
        {
            // Volumen
            _fPress = 1000;
            // These four fields feed Normalize: process pressure and temperature first, then the
            // reference pressure and temperature on the next two lines.
            _fTemp = 20;
            _fPressRef = 1013.25f;
            _fTempRef = 0f;

            // _fDiameter is read by GetPLF, FlowToVelocity and VelocityToFlow, so it must hold its
            // value before the unit properties below trigger those methods through their setters.
            _fDiameter = 53.1f;

            // Flow
            _dfDiffPress = 500d;
            _dfDiameter = 53.1d;
            _dfProcessTemp = 20d;
            _dfProcessPress = 5d;
            _dfRS = 287.1d;

            // Only the differential-pressure calculation runs here; CalcDiffPressFromFlow is not
            // called and its DP inputs are never assigned, so they stay 0 until the user edits
            // them.
            CalcDiffPress();

            // Each entry is passed as text to Conv.GetUnitIndex by the conversions, so the strings
            // here must match what that lookup expects.
            UnitsFlow = new List<string>();
            UnitsFlow.Add("m³/h");
            UnitsFlow.Add("m³/min");
            UnitsFlow.Add("ltr/h");
            UnitsFlow.Add("ltr/min");
            UnitsFlow.Add("ltr/s");
            UnitsFlow.Add("cfh");
            UnitsFlow.Add("cfm");
            UnitsFlow.Add("kg/h");
            UnitsFlow.Add("kg/min");
            UnitsFlow.Add("kg/s");
            UnitsFlow.Add("g/min");
            UnitsFlow.Add("g/s");
            UnitsFlow.Add("t/h");
            UnitsFlow.Add("lb/h");
            UnitsFlow.Add("lb/min");
            UnitsFlow.Add("lb/s");

            // Assigning UnitFlow and UnitFlowIn through their setters already runs VelocityToFlow
            // and FlowToVelocity once, with fVelocityIn and fFlowIn still 0.
            UnitFlow = UnitsFlow[0];
            UnitFlowIn = UnitsFlow[0];
            // UnitIn is assigned while UnitOut is still null, so its setter skips UnitConverter;
            // the UnitOut assignment on the next line performs the first conversion.
            UnitIn = UnitsFlow[0];
            UnitOut = UnitsFlow[0];

            // Holds the same sixteen entries in the same order as UnitsFlow, plus "m/s" and "fpm"
            // at the end, eighteen in all. UnitIn and UnitOut start from UnitsFlow[0], which is
            // also this list's first entry.
            UnitsConverter = new List<string>();
            UnitsConverter.Add("m³/h");
            UnitsConverter.Add("m³/min");
            UnitsConverter.Add("ltr/h");
            UnitsConverter.Add("ltr/min");
            UnitsConverter.Add("ltr/s");
            UnitsConverter.Add("cfh");
            UnitsConverter.Add("cfm");
            UnitsConverter.Add("kg/h");
            UnitsConverter.Add("kg/min");
            UnitsConverter.Add("kg/s");
            UnitsConverter.Add("g/min");
            UnitsConverter.Add("g/s");
            UnitsConverter.Add("t/h");
            UnitsConverter.Add("lb/h");
            UnitsConverter.Add("lb/min");
            UnitsConverter.Add("lb/s");
            UnitsConverter.Add("m/s");
            UnitsConverter.Add("fpm");

            // None of these four calls reads another's result, so their order does not matter.
            // GetPLF fills fPLF, the two flow calls refresh both directions, and Normalize fills
            // fOutput.
            GetPLF();
            Normalize();
            VelocityToFlow();
            FlowToVelocity();
        }

        #region Normdurchfluss/Normgeschwindigkeit

        /// <summary>
        /// First input of CalcDiffPress; the velocity and every flow value of this region are
        /// derived from it.
        /// </summary>
        private double _dfDiffPress;

        public double dfDiffPress
        {
            get
            {
                return _dfDiffPress;
            }

            // Like the other four inputs of this region, the setter reruns all of CalcDiffPress
            // before raising its own change. The result properties therefore already hold new
            // values when this notification arrives.
            set
            {
                _dfDiffPress = value;
                CalcDiffPress();
                RaisePropertyChanged("dfDiffPress");
            }
        }

        private double _dfDiameter;

        public double dfDiameter
        {
            get
            {
                return _dfDiameter;

            }

            set
            {
                
                // The diameter drives both the cross-section area and, cast to float, the PLF
                // lookup inside CalcDiffPress.
                _dfDiameter= value;
                CalcDiffPress();
                RaisePropertyChanged("dfDiameter");
            }
        }

        private double _dfProcessTemp;

        public double dfProcessTemp
        {
            get
            {
                return _dfProcessTemp;
            }

            set
            {
                _dfProcessTemp = value;
                CalcDiffPress();
                RaisePropertyChanged("dfProcessTemp");
            }
        }

        private double _dfProcessPress;

        public double dfProcessPress
        {
            get
            {
                return _dfProcessPress;
            }

            set
            {

                _dfProcessPress = value;
                CalcDiffPress();
                RaisePropertyChanged("dfProcessPress");
                
            }
        }

        private double _dfRS;

        public double dfRS
        {
            get
            {
                return _dfRS;
            }

            set
            {

                // Passed to both dfGetNormdichte and dfGetDichte, so changing it shifts the normal
                // density and the process density together.
                _dfRS= value;
                CalcDiffPress();
                RaisePropertyChanged("dfRS"); 
                
            }
        }

        /// <summary>
        /// From here to the end of the region the properties are outputs written by CalcDiffPress.
        /// Their setters only notify, so a value set on one is overwritten by the next
        /// recalculation and affects nothing else.
        /// </summary>
        private double _dfRohrquerschnittsflaeche;

        public double dfRohrquerschnittsflaeche
        {
            get
            {
                return _dfRohrquerschnittsflaeche;
            }

            set
            {

                _dfRohrquerschnittsflaeche = value;
                RaisePropertyChanged("dfRohrquerschnittsflaeche");
            }
        }

        private double _dfNormdichte;

        public double dfNormdichte
        {
            get
            {
                return _dfNormdichte;
            }

            set
            {
                _dfNormdichte = value;
                RaisePropertyChanged("dfNormdichte");
            }
        }

        private double _dfDichte;

        public double dfDichte
        {
            get
            {
                return _dfDichte;
            }

            set
            {

                _dfDichte = value;
                RaisePropertyChanged("dfDichte");
            }
        }

        private double _dfFließgeschw;

        public double dfFließgeschw
        {
            get
            {
                return _dfFließgeschw;
            }

            set
            {

                _dfFließgeschw = value;
                RaisePropertyChanged("dfFließgeschw");
            }
        }

        private double _dfDurchfluss;

        public double dfDurchfluss
        {
            get
            {
                return _dfDurchfluss;
            }

            set
            {

                _dfDurchfluss = value;
                RaisePropertyChanged("dfDurchfluss");
            }
        }

        private double _dfNormdurchfluss;

        public double dfNormdurchfluss
        {
            get
            {
                return _dfNormdurchfluss;
            }

            set
            {

                _dfNormdurchfluss = value;
                RaisePropertyChanged("dfNormdurchfluss");
            }
        }

        private double _dfNormgeschw;

        public double dfNormgeschw
        {
            get
            {
                return _dfNormgeschw;
            }

            set
            { 

                _dfNormgeschw = value;
                RaisePropertyChanged("dfNormgeschw");
            }
        }

        private double _dfPLF;

        /// <summary>
        /// Looked up from dfDiameter in CalcDiffPress; the two WithPLF properties below are the
        /// normal flow and the normal velocity multiplied by it.
        /// </summary>
        public double dfPLF
        {
            get
            {
                return _dfPLF;
            }

            set
            {

                _dfPLF = value;
                RaisePropertyChanged("dfPLF");
            }
        }

        private double _dfQnWithPLF;

        public double dfQnWithPLF
        {
            get
            {
                return _dfQnWithPLF;
            }

            set
            {

                _dfQnWithPLF = value;
                RaisePropertyChanged("dfQnWithPLF");
            }
        }

        private double _dfvAWithPLF;

        public double dfvAWithPLF
        {
            get
            {
                return _dfvAWithPLF;
            }

            set
            {

                _dfvAWithPLF = value;
                RaisePropertyChanged("dfvAWithPLF");
            }
        }

        #endregion

        #region Normal
        private float _fValue;
        /// <summary>
        /// Value to normalize; each change reruns Normalize, which writes the result into fOutput.
        /// </summary>
        public float fValue
        {
            get
            {
                return _fValue;
            }

            set
            {

                _fValue = value;
                Normalize();
                RaisePropertyChanged("fValue");
            }
        }


        private float _fDiameter;
        public float fDiameter
        {
            get
            {
                return _fDiameter;
            }

            set
            {

                // The diameter is the one input both flow directions share, so it refreshes fPLF
                // and reruns VelocityToFlow and FlowToVelocity instead of just one of them.
                _fDiameter = value;
                GetPLF();
                VelocityToFlow();
                FlowToVelocity();
                RaisePropertyChanged("fDiameter");
            }
        }

        private float _fPLF;
        /// <summary>
        /// Shown to the user only: VelocityToFlow and FlowToVelocity choose the with- or
        /// without-PLF result through a bool flag and never read this value.
        /// </summary>
        public float fPLF 
        {
            get
            {
                return _fPLF;
            }

            set
            {

                _fPLF = value;
                RaisePropertyChanged("fPLF");
            }
        }

        private float _fOutput;
        /// <summary>
        /// Written only by Normalize and not read by any calculation.
        /// </summary>
        public float fOutput
        {
            get
            {
                return _fOutput;
            }

            set
            {

                _fOutput = value;
                RaisePropertyChanged("fOutput");
            }
        }

        private List<string> _UnitsFlow;

        public List<string> UnitsFlow
        {
            get
            {
                return _UnitsFlow;
            }

            set
            {
                _UnitsFlow = value;
                RaisePropertyChanged("UnitsFlow");
            }
        }

        private List<string> _UnitsConverter;

        public List<string> UnitsConverter
        {
            get
            {
                return _UnitsConverter;
            }

            set
            {
                _UnitsConverter = value;
                RaisePropertyChanged("UnitsConverter");
            }
        }

        private string _UnitFlow;

        /// <summary>
        /// Target unit for fFlow and fFlowWithoutPLF; a change reruns only VelocityToFlow, because
        /// FlowToVelocity reads UnitFlowIn instead.
        /// </summary>
        public string UnitFlow
        {
            get
            {
                return _UnitFlow;
            }

            set
            {

                _UnitFlow = value;
                VelocityToFlow();
                RaisePropertyChanged("UnitFlow");
            }
        }

        private string _UnitFlowIn;
        /// <summary>
        /// Unit in which fFlowIn is entered; FlowToVelocity converts from it into m³/h before
        /// computing the velocity.
        /// </summary>
        public string UnitFlowIn
        {
            get
            {
                return _UnitFlowIn;
            }

            set
            {

                _UnitFlowIn = value;
                FlowToVelocity();
                RaisePropertyChanged("UnitFlowIn");
            }

        }

        private float _fPress;

        /// <summary>
        /// Each of the four condition setters from here to fTempRef reruns Normalize, so fOutput
        /// follows any change of process or reference conditions.
        /// </summary>
        public float fPress
        {
            get
            {
                return _fPress;
            }

            set
            {

                _fPress = value;
                Normalize();
                RaisePropertyChanged("fPress");
            }
        }

        private float _fTemp;

        public float fTemp
        {
            get
            {
                return _fTemp;
            }

            set
            {

                _fTemp = value;
                Normalize();
                RaisePropertyChanged("fTemp");
            }

        }

        private float _fPressRef;

        public float fPressRef
        {
            get
            {
                return _fPressRef;
            }

            set
            {

                _fPressRef = value;
                Normalize();
                RaisePropertyChanged("fPressRef");
            }
        }

        private float _fTempRef;

        public float fTempRef
        {
            get
            {
                return _fTempRef;
            }

            set
            {

                _fTempRef = value;
                Normalize();
                RaisePropertyChanged("fTempRef");
            }
        }

        private float _fVelocityIn;

        /// <summary>
        /// Velocity input of VelocityToFlow, whose results land in fFlow and fFlowWithoutPLF
        /// expressed in UnitFlow.
        /// </summary>
        public float fVelocityIn
        {
            get
            {
                return _fVelocityIn;
            }

            set
            {
                _fVelocityIn = value;
                VelocityToFlow();
                RaisePropertyChanged("fVelocityIn");
            }
        }

        private float _fVelocity;

        /// <summary>
        /// This and fVelocityWithoutPLF are outputs of FlowToVelocity; their setters only notify.
        /// </summary>
        public float fVelocity
        {
            get
            {
                return _fVelocity;
            }

            set
            {

                _fVelocity = value;
                RaisePropertyChanged("fVelocity");
            }
        }

        private float _fVelocityWithoutPLF;

        public float fVelocityWithoutPLF
        {
            get
            {
                return _fVelocityWithoutPLF;
            }

            set
            {

                _fVelocityWithoutPLF = value;
                RaisePropertyChanged("fVelocityWithoutPLF");
            }
        }

        private float _fFlowIn;

        /// <summary>
        /// Flow input of FlowToVelocity, read in the unit chosen by UnitFlowIn.
        /// </summary>
        public float fFlowIn
        {
            get
            {
                return _fFlowIn;
            }

            set
            {

                _fFlowIn = value;
                FlowToVelocity();
                RaisePropertyChanged("fFlowIn");
            }
        }

        private float _fFlow;

        /// <summary>
        /// This and fFlowWithoutPLF are outputs of VelocityToFlow; their setters only notify.
        /// </summary>
        public float fFlow
        {
            get
            {
                return _fFlow;
            }

            set
            {

                _fFlow = value;
                RaisePropertyChanged("fFlow");
            }
        }

        private float _fFlowWithoutPLF;

        public float fFlowWithoutPLF
        {
            get
            {
                return _fFlowWithoutPLF;
            }

            set
            {

                _fFlowWithoutPLF = value;
                RaisePropertyChanged("fFlowWithoutPLF");
            }
        }

        private float _fValueIn;
        /// <summary>
        /// Each of the four converter inputs, the value and the temperature, pressure and density,
        /// reruns UnitConverter. The constructor sets none of the three conditions, so the first
        /// conversion passes 0 for all of them.
        /// </summary>
        public float fValueIn
        {
            get
            {
                return _fValueIn;
            }
            set
            {
                _fValueIn = value;
                UnitConverter();
                RaisePropertyChanged("fValueIn");
            }

        }

        private float _fPressUC;
        public float fPressUC
        {
            get
            {
                return _fPressUC;
            }
            set
            {
                _fPressUC = value;
                UnitConverter();
                RaisePropertyChanged("fPressUC");
            }
        }

        private float _fTempUC;
        public float fTempUC
        {
            get
            {
                return _fTempUC;
            }
            set
            {
                _fTempUC = value;
                UnitConverter();
                RaisePropertyChanged("fTempUC");
            }
        }

        private float _fRho;
        public float fRho
        {
            get
            {
                return _fRho;
            }
            set
            {
                _fRho = value;
                UnitConverter();
                RaisePropertyChanged("fRho");
            }
        }

        private float _fValueOut;

        public float fValueOut
        {
            get
            {
                return _fValueOut;
            }

            set
            {

                _fValueOut = value;
                RaisePropertyChanged("fValueOut");
            }
        }

        private string _UnitIn;

        public string UnitIn
        {
            get
            {
                return _UnitIn;
            }

            set
            {
                _UnitIn = value;
                // UnitConverter looks up both unit indices; this check keeps it from running while
                // the constructor has assigned UnitIn but not yet UnitOut.
                if (UnitOut != null)
                {
                    UnitConverter();
                }
                RaisePropertyChanged("UnitIn");
            }
        }

        private string _UnitOut;

        public string UnitOut
        {
            get
            {
                return _UnitOut;
            }

            set
            {
                _UnitOut = value;
                if (UnitIn != null)
                {
                    UnitConverter();
                }
                RaisePropertyChanged("UnitOut");
            }
        }

        #endregion

        #region Flow
        private double _dfQnWithPLF_DP;

        /// <summary>
        /// The Flow region runs CalcDiffPress in reverse, from a normal flow that includes PLF back
        /// to a differential pressure. Each of the five input setters down to dfRSDP reruns
        /// CalcDiffPressFromFlow.
        /// </summary>
        public double dfQnWithPLF_DP
        {
            get
            {
                return _dfQnWithPLF_DP;
            }

            set
            {
                _dfQnWithPLF_DP = value;
                CalcDiffPressFromFlow();
                RaisePropertyChanged("dfQnWithPLF_DP");
            }
        }

        private double _dfDiameterDP;

        public double dfDiameterDP
        {
            get
            {
                return _dfDiameterDP;

            }

            set
            {
                _dfDiameterDP = value;
                CalcDiffPressFromFlow();
                RaisePropertyChanged("dfDiameterDP");
            }
        }

        private double _dfProcessTempDP;

        public double dfProcessTempDP
        {
            get
            {
                return _dfProcessTempDP;
            }

            set
            {
                _dfProcessTempDP = value;
                CalcDiffPressFromFlow();
                RaisePropertyChanged("dfProcessTempDP");
            }
        }

        private double _dfProcessPressDP;

        public double dfProcessPressDP
        {
            get
            {
                return _dfProcessPressDP;
            }

            set
            {

                _dfProcessPressDP = value;
                CalcDiffPressFromFlow();
                RaisePropertyChanged("dfProcessPressDP");

            }
        }

        private double _dfRSDP;

        public double dfRSDP
        {
            get
            {
                return _dfRSDP;
            }

            set
            {

                _dfRSDP = value;
                CalcDiffPressFromFlow();
                RaisePropertyChanged("dfRSDP");

            }
        }

        private double _dfDichteDP;

        /// <summary>
        /// From here to the end of the region the properties are outputs of CalcDiffPressFromFlow;
        /// their setters only notify.
        /// </summary>
        public double dfDichteDP
        {
            get
            {
                return _dfDichteDP;
            }

            set
            {

                _dfDichteDP = value;
                RaisePropertyChanged("dfDichteDP");
            }
        }

        private double _dfNormdichteDP;

        public double dfNormdichteDP
        {
            get
            {
                return _dfNormdichteDP;
            }

            set
            {
                _dfNormdichteDP = value;
                RaisePropertyChanged("dfNormdichteDP");
            }
        }

        private double _dfPLFDP;

        public double dfPLFDP
        {
            get
            {
                return _dfPLFDP;
            }

            set
            {

                _dfPLFDP = value;
                RaisePropertyChanged("dfPLFDP");
            }
        }

        private double _dfQnDP;

        public double dfQnDP
        {
            get
            {
                return _dfQnDP;
            }

            set
            {

                _dfQnDP = value;
                RaisePropertyChanged("dfQnDP");
            }
        }

        private double _dfQbDP;

        public double dfQbDP
        {
            get
            {
                return _dfQbDP;
            }

            set
            {

                _dfQbDP = value;
                RaisePropertyChanged("dfQbDP");
            }
        }

        private double _dfRohrquerschnittsflaecheDP;

        public double dfRohrquerschnittsflaecheDP
        {
            get
            {
                return _dfRohrquerschnittsflaecheDP;
            }

            set
            {

                _dfRohrquerschnittsflaecheDP = value;
                RaisePropertyChanged("dfRohrquerschnittsflaecheDP");
            }
        }

        private double _dfFließgeschwDP;

        public double dfFließgeschwDP
        {
            get
            {
                return _dfFließgeschwDP;
            }

            set
            {

                _dfFließgeschwDP = value;
                RaisePropertyChanged("dfFließgeschwDP");
            }
        }

        private double _dfDiffPressDP;

        public double dfDiffPressDP
        {
            get
            {
                return _dfDiffPressDP;
            }

            set
            {
                _dfDiffPressDP = value;
                RaisePropertyChanged("dfDiffPressDP");
            }
        }

        #endregion

        #region Normdurchfluss/Normgeschwindigkeit
        public void CalcDiffPress()
        {
            // Each line reads what the one above wrote, so the order cannot change without
            // computing from the previous run's values. The chain goes area, normal and process
            // density, then velocity from differential pressure and density, actual flow from
            // velocity and area, normal flow from flow and both densities, and normal velocity
            // from normal flow over the same area.
            dfRohrquerschnittsflaeche = VA_Common.Convert.Conv.dfGetRohrquerschnittsflaeche(dfDiameter);                             // m²
            dfNormdichte = VA_Common.Convert.Conv.dfGetNormdichte(dfRS);                                                             // kg/m³
            dfDichte = VA_Common.Convert.Conv.dfGetDichte(dfProcessPress, dfRS, dfProcessTemp);                                      // kg/m³
            dfFließgeschw = VA_Common.Convert.Conv.dfGetFliessgeschw(dfDiffPress,dfDichte);                                 // m/s
            dfDurchfluss = VA_Common.Convert.Conv.dfGetDurchfluss(dfFließgeschw, dfRohrquerschnittsflaeche);                          // m³/s
            dfNormdurchfluss = VA_Common.Convert.Conv.dfGetNormdurchfluss(dfDurchfluss, dfDichte, dfNormdichte);                      // m³_i.N./s
            dfNormgeschw = VA_Common.Convert.Conv.dfGetNormgeschw(dfNormdurchfluss, dfRohrquerschnittsflaeche);

            // Calls the float overload, which returns the factor without touching the normal tab's
            // fPLF. For example, a factor of 0.9 turns a normal flow of 100 into 90.
            dfPLF = GetPLF((float)dfDiameter);
            dfQnWithPLF = dfPLF * dfNormdurchfluss;
            dfvAWithPLF = dfPLF * dfNormgeschw;
        }

        public void CalcDiffPressFromFlow()
        {

            // Runs CalcDiffPress backwards: densities first, then the PLF is divided out, the
            // normal flow is turned into operating flow with both densities, divided by the area
            // to a velocity, and that velocity with the process density gives the pressure.
            dfDichteDP = VA_Common.Convert.Conv.dfGetDichte(dfProcessPressDP, dfRSDP, dfProcessTempDP);                  // kg/m³
            dfNormdichteDP = VA_Common.Convert.Conv.dfGetNormdichte(dfRSDP);                                 // kg/m³

            dfPLFDP = GetPLF((float)dfDiameterDP);
            // Undoes the multiplication in CalcDiffPress: entering 90 with a factor of 0.9 gives
            // 100. If dfPLFDP is 0, the double division yields Infinity, or NaN when the flow is
            // also 0, instead of throwing.
            dfQnDP = dfQnWithPLF_DP / dfPLFDP;                                                                      // m³_i.N./h
            // dfGetDurchfluss gets three arguments here, a normal flow and both densities, where
            // CalcDiffPress passes two, a velocity and an area.
            dfQbDP = VA_Common.Convert.Conv.dfGetDurchfluss(dfQnDP, dfDichteDP, dfNormdichteDP);                   // m³/h

            dfRohrquerschnittsflaecheDP = VA_Common.Convert.Conv.dfGetRohrquerschnittsflaeche(dfDiameterDP);          // m²
            dfFließgeschwDP = VA_Common.Convert.Conv.dfGetFliessgeschwAusDurchfluss(dfQbDP, dfRohrquerschnittsflaecheDP);        // m/s

            dfDiffPressDP = VA_Common.Convert.Conv.dfGetDiffPress_mbar(dfFließgeschwDP, dfDichteDP);  // mbar


        }

        #endregion

        #region Normal

        public void Normalize()
        {
            // Argument order matters: the value, then the process pressure and temperature, then
            // the reference pair.
            fOutput = VA_Common.Convert.Conv.Norm(fValue, fPress, fTemp, fPressRef, fTempRef);
           
        }
        public void FlowToVelocity()
        {
            // The flow is converted into m³/h as the common unit. The fixed 0, 1013.25 and 1 sit
            // where UnitConverter passes temperature, pressure and density, so these conversions
            // use those fixed values, not the converter tab's.
            float fFlow_m3h = VA_Common.Convert.Conv.Unit(fFlowIn, (byte)VA_Common.Convert.Conv.GetUnitIndex(UnitFlowIn), (byte)VA_Common.Convert.Conv.GetUnitIndex("m³/h"), 0, 1013.25f, 1, 0);
           
            // The same m³/h flow and fDiameter give both results; true selects the with-PLF
            // velocity and false the plain one.
            fVelocity = VA_Common.Convert.Conv.FlowToVelocity(fFlow_m3h, fDiameter, true);
            fVelocityWithoutPLF = VA_Common.Convert.Conv.FlowToVelocity(fFlow_m3h, fDiameter, false);
        }

        public void VelocityToFlow()
        {
            // The velocity is turned into an m³/h flow twice, with and without PLF, and each
            // result is converted into UnitFlow; outFlow is reused for the second pass.
            float outFlow = VA_Common.Convert.Conv.VelocityToFlow(fVelocityIn, fDiameter, true);
            fFlow = VA_Common.Convert.Conv.Unit(outFlow, (byte)VA_Common.Convert.Conv.GetUnitIndex("m³/h"), (byte)VA_Common.Convert.Conv.GetUnitIndex(UnitFlow), 0, 1013.25f, 1, 0);
            outFlow = VA_Common.Convert.Conv.VelocityToFlow(fVelocityIn, fDiameter, false);
            fFlowWithoutPLF = VA_Common.Convert.Conv.Unit(outFlow, (byte)VA_Common.Convert.Conv.GetUnitIndex("m³/h"), (byte)VA_Common.Convert.Conv.GetUnitIndex(UnitFlow), 0, 1013.25f, 1, 0);
        }


        public void GetPLF()
        {
            // Writes the normal tab's fPLF from fDiameter, unlike the overload below, which only
            // returns the value.
            fPLF = VA_Common.Convert.Conv.GetPLF(fDiameter);
        }

        /// <summary>
        /// Returns the factor for the given diameter and leaves the normal tab's fPLF alone.
        /// </summary>
        public float GetPLF(float fDiameter)
        {
            return VA_Common.Convert.Conv.GetPLF(fDiameter);
        }

        public void UnitConverter()
        {

            // Uses the converter tab's own temperature, pressure and density. Both unit strings
            // are passed to GetUnitIndex, which the UnitIn and UnitOut setters only reach once
            // both are set.
            fValueOut = VA_Common.Convert.Conv.Unit(fValueIn, (byte)VA_Common.Convert.Conv.GetUnitIndex(UnitIn), (byte)VA_Common.Convert.Conv.GetUnitIndex(UnitOut), fTempUC, fPressUC, fRho, 0);

        }
        #endregion
    }
}
