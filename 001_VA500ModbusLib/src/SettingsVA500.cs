/*
 * Data holders for gas, calibration, current-output, relay, keypad and bus settings, made of
 * public fields or properties with no logic beyond setting starting values. Rs485Setting, mA4_20
 * and the two small structs set values in constructors or initializers. Classes without
 * initializers leave their reference members null until a caller assigns them.
 */
namespace VA500_ModbusLib
{
    /// <summary>
    /// GasParam, CalConditions and CalPoints are not created here, so each must be assigned before
    /// use. IsLocked is held as a string.
    /// </summary>
    public class SCalGas
    {
        public string Name;
        public float AmbCalVal;
        public float HeatCalVal;
        public string IsLocked;
        public System.DateTime CalDate;
        public SGasParameters GasParam;
        public SCALCONDITIONS CalConditions;
        public System.Collections.Generic.List<SCalPoint> CalPoints;
    }

    public class SGasParameters
    {
        public float RS;
        public float Rho;
        public float Nusselt;
        public float Faktor;
        public float Offset;
        public float HeatRating;
        public float FCA;
        public byte MediumType;
    }

    public class SCALCONDITIONS
    {
        public float RefPressure;
        public float RefTemp;
        public float Diameter;
        public float Pressure;
        public float Temperature;
        public uint NoCalPoints;
        public float PCBTemp;
        public float MaxSpeed;
        public uint CalType;
        public float MinSpeed;
        public uint CalMethodVersion;
    }

    /// <summary>
    /// Wraps one string, which its only constructor requires.
    /// </summary>
    public class SGasNames
    {
        public string Str;
        public SGasNames(string str)
        {
            Str = str;
        }
    }

    /// <summary>
    /// The constructor takes power first and velocity second, the reverse of the field order.
    /// </summary>
    public class SCalPoint
    {
        public float Vel;
        public float Pwr;

        public SCalPoint(float pwr, float vel)
        {
            Pwr = pwr;
            Vel = vel;
        }
    }

    public class CHECKPNTS
    {
        public float Ref;
        public float Flow;
    }

    public class SCtrSettings
    {
        public byte P;
        public byte I;
        public byte D;
        public byte dTH;
    }

    public class SSensorSettings
    {
        public uint GasIndex;
        public uint GasSubType;
        public uint UnitLength;
        public uint UnitFlow;
        public uint UnitVel;
        public uint UnitCons;
        public uint UnitTemp;
        public uint UnitPres;
        public float Diameter;
        public float RefTemp;
        public float RefPressure;
        public float SysPressure;
        public float ZeroPnt;
        public uint ZeroPointSet;
        public float LP_RC;
        public uint AVTime;
        public float HeatRating;
        public float TempOffset;
        public uint OptionBoard;
        public System.DateTime NextCalDate;
        public float PressureOffsetUser;
        public uint FilterType;
    }

    public class SRelaisSettings
    {
        public uint RelayMode;
        public uint UnitPuls;
        public float PulsValue;
        public uint PlsPol;
        public uint UnitAlarm;
        public float AlmValue;
        public float Hyst;
        public uint Lim;
    }

    /// <summary>
    /// CH1 and CH2 are created with the instance, so their fields can be set at once; nCh and
    /// IError start at 0.
    /// </summary>
    public class mA4_20
    {
        public uint IError = 0;
        public uint nCh = 0;
        public S4_20mA CH1 = new S4_20mA();
        public S4_20mA CH2 = new S4_20mA();
    }
    
    public class S4_20mA
    {
        public uint value = 0;
        public uint Unit = 0;
        public uint ManRange = 0;
        public float Scale_4mA = 0;
        public float Scale_20mA = 0;
    }

    public class S4_20mACal
    {
        public float Cal4mA = 0;
        public float Cal20mA = 0;
    }

    public class Rs485Setting
    {
        public byte ID { get; set; }
        public byte Baud { get; set; }
        public byte Stop { get; set; }
        public byte Par { get; set; }
        public byte Term { get; set; }
        public ushort ByteOrder { get; set; }

        /// <summary>
        /// The constructor calls Init, so a new instance and a reset one hold the same starting
        /// values; Init can be called again to restore them.
        /// </summary>
        public Rs485Setting()
        {
            Init();
        }
        public void Init()
        {
            ID = 1;
            Baud = 4;
            Stop = 0;
            Par = 1;
            Term = 1;
            ByteOrder = 0xABCD;
        }
    }

    /// <summary>
    /// All four values start at 0.
    /// </summary>
    public class KeyPadValues
    {
        public ushort LedRawLeft = 0x0000;
        public ushort LedRawRight = 0x0000;
        public ushort LedDifLeft = 0x0000;
        public ushort LedDifRight = 0x0000;
    }   

    public class cLockState
    {
        public bool DiameterLocked;
        public bool ConsumptionLocked;
        public bool GasLocked;
        public bool RefTempLocked;
        public bool RefPressureLocked;
    }
    public class MBusDat
    {
        public byte PrimAdr;
        public string Id;
        public byte Medium;
        public byte Baudrate;
        public string Mfc;
        public bool Units_as_String;
    }
    /// <summary>
    /// Pairs a value index with a unit index, both set by the constructor; ProfiVal below has the
    /// same layout.
    /// </summary>
    public struct MBusVal
    {
        public uint valueIdx;
        public uint unitIdx;
        public MBusVal(uint vidx, uint uidx)
        {
            valueIdx = vidx;
            unitIdx = uidx;
        }
    }
    public class ProfiDat
    {
        public byte StatAddr;
    }

    public struct ProfiVal
    {
        public uint valueIdx;
        public uint unitIdx;
        public ProfiVal(uint vidx, uint uidx)
        {
            valueIdx = vidx;
            unitIdx = uidx;
        }
    }
}
