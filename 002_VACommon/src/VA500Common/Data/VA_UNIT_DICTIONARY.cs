using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace VA500Common.Data
{
    /// <summary>
    /// 
    /// Unit Indexierung:
    ///   
    ///  Temperature:
    ///  [1] °C
    ///  [2] °F
    ///  
    ///  Humidity:
    ///  [3] %RH
    ///  [4] °Ctd
    ///  [5] °Ftd
    /// 
    ///  Pressure:
    ///  [33] pa
    ///  [34] hpa
    ///  [35] kpa
    ///  [36] Mpa
    ///  [37] mbar
    ///  [38] bar
    ///  [39] psi
    /// 
    ///  Velocity:
    ///  [10] m/s
    ///  [11] fpm
    ///  [12] Nm/s
    ///  [13] SFPM
    /// 
    ///  Flow:
    ///  [14] m³/h
    ///  [15] m³/min
    ///  [16] ltr/min
    ///  [17] ltr/s
    ///  [18] cfm
    ///  [19] Nm³/h
    ///  [20] Nm³/min
    ///  [21] Nltr/min
    ///  [22] Nltr/s
    ///  [23] SCFM
    ///  [71] ltr/h
    ///  [72] Nltr/h
    /// 
    /// </summary>
    public static class SSUnits
    {
        /// <summary>
        /// Array position is the unit index exchanged with the device, so entries must never be
        /// reordered or removed, only added at the end. Index 0 is a single space used as the empty
        /// unit.
        /// </summary>
        public static String[] units =
        {
	/*00*/	" ",	/**< Index 0*/
	/*01*/	"°C",
	/*02*/	"°F",
	/*03*/	"%RH",
	/*04*/	"°Ctd",
	/*05*/	"°Ftd",
	/*06*/	"mg/kg",
	/*07*/	"mg/m³",
	/*08*/	"g/kg",
	/*09*/	"g/m³",
	/*10*/	"m/s",
	/*11*/	"fpm",
	/*12*/	"Nm/s",
	/*13*/	"SFPM",
	/*14*/	"m³/h",
	/*15*/	"m³/min",
	/*16*/	"ltr/min",
	/*17*/	"ltr/s",
	/*18*/	"cfm",
	/*19*/	"Nm³/h",
	/*20*/	"Nm³/min",
	/*21*/	"Nltr/min",
	/*22*/	"Nltr/s",
	/*23*/	"SCFM",
	/*24*/	"m³",
	/*25*/	"ltr",
	/*26*/	"cf",
	/*27*/	"Nm³",
	/*28*/	"Nltr",
	/*29*/	"SCF",
	/*30*/	"ppm",
	/*31*/	"atm°C",
	/*32*/	"atm°F",
	/*33*/	"pa",
	/*34*/	"hpa",
	/*35*/	"kpa",
	/*36*/	"Mpa",
	/*37*/	"mbar",
	/*38*/	"bar",
	/*39*/	"psi",
	/*40*/	"mV",
	/*41*/	"V",
	/*42*/	"µV",
	/*43*/	"kV",
	/*44*/	"mA",
	/*45*/	"A",
	/*46*/	"kg/s",
	/*47*/	"kg",
	/*48*/	"AVm³/h",
	/*49*/	"AVl/h",
	/*50*/	"AVkg/h",
	/*51*/	"AVcf/h",
	/*52*/	"kg/h",
	/*53*/	"kg/min",
	/*54*/	"Ohm",
	/*55*/	"Hz",
	/*56*/	"%",
	/*57*/	"kW",
	/*58*/	"kWh",
	/*59*/	"PCS",
	/*60*/	"kVA",
	/*61*/	"kVAr",
	/*62*/	"-",
	/*63*/	"€",
	/*64*/	"cts/m³",
	/*65*/	"W",
	/*66*/	"Wh",
	/*67*/	"h",
	/*68*/	"dB",
	/*69*/	"mm",
	/*70*/	"inch",
	/*71*/	"ltr/h",
	/*72*/	"Nltr/h",
	/*73*/	"lb/h",
	/*74*/	"lb/min",
	/*75*/	"lb/s",
	/*76*/	"t/h",
	/*77*/	"t",
	/*78*/	"lb",
	/*79*/	"SCFH",
	/*80*/	"cfh",
	/*81*/	"g/s",
	/*82*/	"g/min"
        };


        /// <summary>
        /// 
        /// Gets the unit name of the passed unit index
        /// uses the array units
        /// 
        /// </summary>
        /// <param name="UnitIndex">
        /// Unit Index from 0 to (units.Length -1)
        /// </param>
        /// <returns>Name of unit</returns>
        public static String getUnitName(UInt32 UnitIndex)
        {
            // No bounds check; an index of units.Length or more throws IndexOutOfRangeException.
            return (units[UnitIndex]);
        }//public static String getUnitName(UInt32 UnitIndex)

        
        /// <summary>
        /// 
        /// Gets the index in the array units of the passed Unit name
        /// 
        /// </summary>
        /// <param name="name">
        /// Unitname, must match an entry in the array units
        /// </param>
        /// <returns>
        /// index in array units or 0xFF for not found
        /// </returns>
        public static UInt32 getUnitIndex(String name)
        {

            // 0xFF means not found; callers must check for it before using the result as an index,
            // because 255 is past the end of the table.
            UInt32 UnitIndex = (UInt32)(0xFF);

            for (UInt32 idx = 0; idx < units.LongLength; idx++)
            {
                // Comparison is exact and case-sensitive, so "Pa" does not match "pa"; a null name
                // returns 0xFF.
                if (name == units[idx])
                {
                    UnitIndex = idx;
                    // Stops at the first match, so if an entry ever appeared twice, the lower
                    // index would win.
                    break;
                }
            }

            return UnitIndex;
        } //public static UInt32 getUnitIndex(String name)


        /// <summary>
        /// 
        /// Returns true if unit = unit of type list
        /// Used for adjustment of view combo box
        /// 
        /// </summary>
        /// <param name="typeList"></param>
        /// <param name="unit"></param>
        /// <returns></returns>
        public static bool IsUnitOfType(List<String> typeList, String unit)
        {
            bool result = false;
            // Linear scan; a null typeList throws, while a null unit simply returns false.
            foreach (String item in typeList)
            {
                if (item == unit)
                {
                    result = true;
                    break;
                }
            } //foreach (String item in typeList)
            return result;
        } //public static bool IsUnitOfType(List<String> typeList, String unit)

        #region sunitlist

        /// <summary>
        /// These static lists are shared by every SUnits and mA_4_20 instance; changing one in
        /// place affects all users.
        /// </summary>
        public static List<String> SunitLength = new List<String>
        { 
            "mm", "inch" 
        }; //public List<String> SunitLength

        /// <summary>
        /// The first four entries use the "³" character; unit strings must match the units array
        /// exactly, character for character, or lookups fail.
        /// </summary>
        public static List<String> SunitFlow = new List<String>
        {
            "m³/h", "Nm³/h", "m³/min", "Nm³/min",
            "ltr/h", "Nltr/h", "ltr/min", "Nltr/min" , "ltr/s", "Nltr/s",
            "SCFH", "cfh", "cfm", "SCFM",
            "kg/h", "t/h", "kg/min", "kg/s", "g/min", "g/s", "lb/h", "lb/min", "lb/s",
            "kW" //not Flow (necessary only for Option card review)
        }; //public List<String> SunitFlow

        /// <summary>
        /// Same as SunitFlow but without the trailing "kW"; this is the list chosen when the gas is
        /// not flammable.
        /// </summary>
        public static List<String> SunitFlowNf = new List<String>
        {
            "m³/h", "Nm³/h", "m³/min", "Nm³/min",
            "ltr/h", "Nltr/h", "ltr/min", "Nltr/min" , "ltr/s", "Nltr/s",
            "SCFH", "cfh", "cfm", "SCFM",
            "kg/h", "t/h", "kg/min", "kg/s", "g/min", "g/s", "lb/h", "lb/min", "lb/s"
        }; //public List<String> SunitFlowNf

        /// <summary>
        /// Unlike the other flow lists, this one also includes the velocity unit "m/s".
        /// </summary>
        public static List<String> SunitFlowCal = new List<String>
        {
            "m³/h", "Nm³/h", "m³/min", "Nm³/min",
            "ltr/h", "Nltr/h", "ltr/min", "Nltr/min" ,"ltr/s", "Nltr/s",
            "cfm", "SCFM",
            "m/s"
        }; //public List<String> SunitFlowCal
   
        public static List<String> SunitConsumption = new List<String>
        {
            "m³", "Nm³", 
	        "ltr", "Nltr", 
            "cf", "SCF",
            "kg", "t", "lb",
            "kWh"  //not Consumption (necessary only for Option card review)
        }; //public List<String> SunitConsumption

        /// <summary>
        /// Same as SunitConsumption but without "kWh"; this is the list chosen when the gas is not
        /// flammable.
        /// </summary>
        public static List<string> SunitConsumptionNf = new List<string>
        {
            "m³", "Nm³", 
	        "ltr", "Nltr", 
            "cf", "SCF",
            "kg", "t", "lb"
        };

        public static List<String> SunitTemp = new List<String>()
        {
            "°C", "°F"
        }; //public List<String> SunitTemp

        public static List<String> SunitPres = new List<String>()
        {
            "mbar", "bar", "hpa",
            "psi"
        }; //public List<String> SunitPres

        public static List<String> SunitVel = new List<String>()
        {
            "m/s", "Nm/s", 
	        "fpm", "SFPM"
        }; //public List<String> SunitVel

        public static List<String> SunitPuls = new List<String>()
        {
            "m³", "ltr", "cf",
            "kg"
        }; //public List<String> SunitPuls

        public static List<String> SunitAlarm = new List<String>()
        {
            "°C", "°F",
            "m³/h", "Nm³/h", 
	        "m³/min", "Nm³/min", 
            "ltr/h", "Nltr/h", 
	        "ltr/min", "Nltr/min", 
	        "ltr/s", "Nltr/s", 
            "cfm", "SCFM",
            "t/h", 
	        "kg/h", "kg/min", "kg/s", 
	        "m/s", "Nm/s", 
	        "fpm", "SFPM",
            "lb/h", "lb/min", "lb/s",
            "kW"
        };

        #endregion
    }

    /// <summary>
    /// Per-view wrapper around SSUnits. The flow, calibration and consumption lists are copied into
    /// ObservableCollections so they can be swapped; the other lists return the shared static
    /// instances.
    /// </summary>
    public class SUnits : MvvmFoundation.Wpf.ObservableObject
    {
        /// <summary>
        /// This shares the static array, not a copy, so writing to an element here changes
        /// SSUnits.units.
        /// </summary>
        public String[] units = SSUnits.units;

        #region SUnitList

        public List<String> SunitLength
        { get { return SSUnits.SunitLength; } }

        private ObservableCollection<String> _SunitFlow =
            new ObservableCollection<String>(SSUnits.SunitFlow);

        public ObservableCollection<String> SunitFlow
        {
            get { return _SunitFlow; }
            set 
            { 
                _SunitFlow = value;
                RaisePropertyChanged("SunitFlow");
            }
        }

        private ObservableCollection<String> _SunitFlowCal =
            new ObservableCollection<String>(SSUnits.SunitFlowCal);

        public ObservableCollection<String> SunitFlowCal
        {
            get { return _SunitFlowCal; }
            set 
            { 
                _SunitFlowCal = value;
                RaisePropertyChanged("SunitFlowCal");
            }
        }

        private ObservableCollection<String> _SunitConsumption =
            new ObservableCollection<String>(SSUnits.SunitConsumption);

        public ObservableCollection<String> SunitConsumption
        {
            get { return _SunitConsumption; }
            set
            {
                _SunitConsumption = value;
                RaisePropertyChanged("SunitConsumption");
            }
        }

        public List<String> SunitTemp
        { get { return SSUnits.SunitTemp; } }

        public List<String> SunitPres
        { get { return SSUnits.SunitPres; } }

        public List<String> SunitVel
        { get { return SSUnits.SunitVel; } }

        public List<String> SunitPuls
        { get { return SSUnits.SunitPuls; } }

        public List<String> SunitAlarm
        { get { return SSUnits.SunitAlarm; } }

        #endregion

        /// <summary>
        /// Replaces whole collections rather than editing them, so the setters fire change
        /// notifications and the shared static lists stay untouched. Flammable gases get the lists
        /// that include kW and kWh.
        /// </summary>
        public void UpdateUnitFlamable(bool IsFlamable)
        {
            if (IsFlamable)
            {
                SunitFlow = new ObservableCollection<String>(SSUnits.SunitFlow);
                SunitConsumption = new ObservableCollection<String>(SSUnits.SunitConsumption);
            }
            else
            {
                SunitFlow = new ObservableCollection<String>(SSUnits.SunitFlowNf);
                SunitConsumption = new ObservableCollection<String>(SSUnits.SunitConsumptionNf);
            }
            
        } //public void UpdateUnitFlamable(bool IsFlamable)

    }

}
