/*
 * Turns a flow meter's Modbus holding registers into typed calls. Each getter reads one or a few
 * registers at a fixed address through the inherited getU32, getFloat, getU16 or
 * ReadHoldingRegisters helpers, and each setter writes them with setU32, setFloat or
 * WriteMultipleRegisters. Protected settings go through writeSecureRegister or setSecureFloat
 * instead, and several of those use the device serial from getSerial as their key. Block transfers
 * pack or unpack 32-bit and float fields in sequence with RdU32, RdFloat, WrU32 and WrFloat, so
 * field order and buffer size must match the register layout on both the read and the write side.
 */
using System;

using Modbus;
using Modbus.Data;
using Modbus.IO;
using System.Text;
using System.Threading;
using System.Collections.Generic;
using System.Net.NetworkInformation;
using Modbus.Device;
using System.IO.Ports;
using System.Net.Sockets;
using CS_ModBusLib;
using static VA500_ModbusLib.VA500_ModBusDefs;

namespace VA500_ModbusLib
{
    /// <summary>
    /// Every method relies on the inherited master (_mMaster) and the register helpers of
    /// CS_Modbus; this class adds no fields of its own besides the constants below.
    /// </summary>
    public class VA500_Modbus : CS_Modbus
    {
        /// <summary>
        /// Lock words written to the lock registers 60508, 60516, 60520 and 60524 and compared by
        /// IsGasLocked, which treats only LOCKED as locked; any other value, these two included,
        /// never throws there.
        /// </summary>
        private const UInt32 LOCKED     = 0x4C4F434B;
        private const UInt32 UNLOCKED   = 0x4F50454E;

        /// <summary>
        /// One bit per option, so options combine with | and are tested with &amp;. End is the
        /// first bit above the defined options. For example Ethernet | OptRelais is 2 | 128 = 130.
        /// </summary>
        public enum eOption : int
        {
            None                = 0,
            Analog4_20          = (1 << 0),
            Ethernet            = (1 << 1),
            OptMBus             = (1 << 2),
            OptProfi            = (1 << 3),
            OptSDI              = (1 << 4),
            OptPressure         = (1 << 5),
            OptDirection        = (1 << 6),
            OptRelais           = (1 << 7),
            Opt_HART            = (1 << 8),
            OptProfiNet         = (1 << 9),
            Opt_2nd_Cal_Curve   = (1 << 10),
            Opt_CondensHeater   = (1 << 11),
            Opt_Bluetooth       = (1 << 12),
            Opt_Temperature     = (1 << 13),
            Opt_IOLink          = (1 << 14),
            End                 = (1 << 15),
        }


        public VA500_Modbus()  {}


        /**
         * @brief:  Sets the remote connection serial interface into asynchronous mode: It toggles between
         *          Request-Response() and a command mode (based on timeing!).
         * */
        public void setConnectionMode(byte address)
        {
            // The eight ASCII bytes are wrapped in a RegisterCollection and passed to
            // ModbusCustomMes together with 100, the slave address and 65532, then sent once; no
            // reply is read back.
            byte[] send = Encoding.ASCII.GetBytes("QualaNo\0");
            ModbusCustomMes request = new ModbusCustomMes(100, address, 65532, new RegisterCollection(send));

            // Only NotImplementedException is caught here, so the switch does not abort the caller
            // in that case; every other exception from the master reaches the caller.
            try
            {
                _mMaster.ExecuteCustomMessage<ModbusCustomMes>(request);
            }
            catch(NotImplementedException)
            {
                // Kunvo Modbus-RTU Converter seems to fail the sending custom messsage.
            }
        }

        /// <summary>
        /// The 32-bit value at register 65000 is the number getTypeName maps to a type name.
        /// </summary>
        public UInt32 GetCodeSignature()
        {
            return getU32(MOD_ADR_CODESIGNATURE);
        }

        /// <summary>
        /// A second signature, read from register 16 in the low register area rather than at 65000.
        /// </summary>
        public UInt32 GetCodeSigApp()
        {
            return getU32(MOD_ADR_CODESIG_APP);
        }   
        
        /// <summary>
        /// Maps a signature to a fixed name string. Several types accept two signatures; for
        /// example 11111114 falls through to the same name as 11111111. Any value not listed, zero
        /// included, returns "unknown" rather than throwing.
        /// </summary>
        public string getTypeName(UInt32 codeSignature)
        {
            string name = "unknown";

            switch (codeSignature)
            {
                    
                case 11111111:
                case 11111114:
                    name = "VA500/VA520"; break;
                case 22222222:
                case 22222225:
                    name = "IST_2.0"; break;
                case 44444444:
                case 44444447:
                    name = "VA550/VA570"; break;
                case 55555555:
                    name = "free1"; break;
                case 66666666:
                    name = "free2"; break;
                case 11112222:
                case 11112225:
                    name = "MUN_IST"; break;
                case 33333333:
                case 33333337:
                    name = "MUN_1.8"; break;
                case 11101111:
                case 11101114:
                    name = "VA500L/VA520L"; break;
                case 44404444:
                case 44404447:
                    name = "VA550L/VA570L"; break;

                case 51000130:
                case 122664419:
                    name = "VD500/VD520"; break;

                case 50000000:
                    name = "VU500"; break;

                case 51000123:
                    name = "VX570"; break;

                case 51000124:
                    name = "VD550/VD570/CMM500"; break;

                case 44443343:
                    name = "KM FA/T(I)"; break;

                case 51000136:
                    name = "KM FA/P(I)"; break;

                case 78219975:
                    name = "VA500/VA520_DIR"; break;

                case 145328839:
                    name = "VA525"; break;

                case 145328849:
                    name = "VA525P"; break;

                case 145318849:
                    name = "VA525PL"; break;
            }

            return name;
        }

        /**
         * @brief:  Enables or disables remote connection through the 4th Modbus. It switches to the Cable
         *          to Master/Slave or Cable1 to Master/Slave, running an "own" protocol. It will reset to
         *          Modbus again, after 3 minutes of no communication !
         * */
        public void setRemoteConnectionMode(bool state)
        {
            // Only 1 or 0 is ever written to register 2122, whatever the caller's intent beyond
            // true or false.
            if(state) setU32(MOD_ADR_REMOTE_CONNECTION_MODE, 1);
            else setU32(MOD_ADR_REMOTE_CONNECTION_MODE, 0);
        }


        /**
         * @brief:  Gets the current flow temperature compensated.
         * */
        public float getTemp()
        {
            // Each getFloat address holds one float across two registers, which is why related
            // values sit two apart (1028, 1030, 1032).
            return getFloat(MOD_ADR_TEMP);
        }

        /**
         * @brief:  Gets the minimum temperature.
         * */
        public float getTempMin()
        {
            return getFloat(MOD_ADR_TEMPMin);
        }

        /**
         * @brief:  Gets the maximum temperature.
         * */
        public float getTempMax()
        {
            return getFloat(MOD_ADR_TEMPMax);
        }

        /**
         * @brief:  Gets the average temperature.
         * */
        public float getTempAV()
        {
            return getFloat(MOD_ADR_TEMPAV);
        }

        /// <summary>
        /// Read from the 62000 block, where this class also finds heater power (62002), CTR (62004)
        /// and the other heater and sensor values.
        /// </summary>
        public float getTempRaw()
        {
            return getFloat(MOD_ADR_TEMP_RAW);
        }

        /**
         * @brief:  Gets the K-Factor for next heater operation
         * */
        public float getKFactor()
        {
            return getFloat(60540);
        }

        /**
         * @brief:  Gets the normal flow (normal velocity * area).
         * */
        public float getNFlow()
        {
            return getFloat(MOD_ADR_NFlow);
        }

        /**
         * @brief:  Gets the measured flow for the current diameter.
         * */
        public float getFlow()
        {
            return getFloat(MOD_ADR_Flow);
        }

        /**
         * @brief:  Gets the minimum flow.
         * */
        public float getFlowMin()
        {
            return getFloat(MOD_ADR_FlowMin);
        }

        /**
         * @brief:  Gets the maxmum flow.
         * */
        public float getFlowMax()
        {
            return getFloat(MOD_ADR_FlowMax);
        }

        /**
         * @brief:  Gets the average flow.
         * */
        public float getFlowAV()
        {
            return getFloat(MOD_ADR_FlowAV);
        }

        /**
         * @brief:  Gets the current consumption. getConsumptionL() provides the consumption in litres !
         * */
        public double getConsumption()
        {
            // The counter is split into a whole-number part at 1002 and a fractional float at
            // 1004. The sum is formed in double so a large whole part keeps its precision; for
            // example 123456 and 0.75 give 123456.75.
            return ((double)getU32(MOD_ADR_ConsumptionUP) + (double)getFloat(MOD_ADR_ConsumptionLO));
        }

        /**
         * @brief:  Gets the 4-20mA output value in the configured range. This command might cause a stop
         *          of the Modbus operation while awaiting the response. The best you could do is a request
         *          based time basis, i.e. every 1000ms to avoid delays in the Modbus handling.
         * */
        public float getI4_20mA()
        {
            // Addresses slave 0xF7 at register 0 directly on _mMaster with a two-register read,
            // bypassing the inherited helpers, and decodes the pair as one float from offset 0.
            int    offset  = 0;
            return RdFloat(_mMaster.ReadHoldingRegisters(0xf7, 0x00, 2), ref offset);

        }

        public UInt32 getTouch()
        {
            return getU32(MOD_ADR_Touch);
        }

        /// <summary>
        /// Only a register value of exactly 1 counts as on; 0 and every other value give false.
        /// </summary>
        public bool getDisplay()
        {
            bool on = false;

            if (getU32(MOD_ADR_Display) == 1) on = true;

            return on;
        }

        /// <summary>
        /// Float at 1026, between the flow min/max/average (1020 to 1024) and the temperature ones
        /// (1028 to 1032).
        /// </summary>
        public float getConsumptionAV()
        {
            return getFloat(MOD_ADR_ConsumptionAV);
        }

        /**
         * @brief:  Gets the consumption in liters. 
         * */
        public double getConsumptionL()
        {
            // Same whole-plus-fraction split as getConsumption, taken from the 10002/10004 pair.
            return ((double)getU32(MOD_ADR_ConsumptionLUP) + (double)getFloat(MOD_ADR_ConsumptionLLO));
        }

        /**
         * @brief:  Gets the normalized velocity in reference to the actual pressure and temperature 
         *          see corresponding commands to overwrite these two values.
         * */
        public float getNVelocity()
        {
            return getFloat(MOD_ADR_NVELOCITY);
        }

        /**
         * @brief:  Gets the measured velocity
         * */
        public float getVelocity()
        {
            return getFloat(MOD_ADR_VELOCITY);
        }

        /**
         * @brief:  Gets the minimum velocity since last maxMinAV command.
         * */
        public float getVelocityMin()
        {
            return getFloat(MOD_ADR_VELOCITYMin);
        }

        /**
         * @brief:  Gets the maximum velocity since last maxMinAV command.
         * */
        public float getVelocityMax()
        {
            return getFloat(MOD_ADR_VELOCITYMax);
        }

        /**
         * @brief:  Gets the averaged velocity since last maxMinAV command.
         * */
        public float getVelocityAV()
        {
            return getFloat(MOD_ADR_VELOCITYAV);
        }

        /**
         * @brief:  Gets the 12V supply voltage of the sensing HA element.
         * */
        public float getSupplyVoltage()
        {
            return getFloat(MOD_ADR_SupplyVoltage);
        }

        /**
         * @brief:  Gets the PCB temperature (electronics) during measurement. For the abs. temperature
         *          other temperature sensors are dedicated.
         * */
        public float getPCBTemp()
        {
            return getFloat(MOD_ADR_PCBTEMP);
        }

        /**
         * @brief:  Gets the actual heater power.
         * */
        public float getHeatPwr()
        {
            return getFloat(MOD_ADR_HEATPWR);
        }

        /**
         * @brief:  Gets the IHeat value from the sensors periphery.
         * */
        public float getIHeat()
        {
            return getFloat(MOD_ADR_IHEAT);
        }

        /**
         * @brief:  Gets the PCB ambinetn temperature measurement interference value.
         * */
        public float getPCB()
        {
            return getFloat(MOD_ADR_PCB);
        }

        /**
         * @brief:  Gets the heating element temperture in degree celcius.
         * */
        public float getTHeat()
        {
            return getFloat(MOD_ADR_THEAT);
        }

        /**
         * @brief:  Gets the CTR value which is the relative heater voltage drop in regards to Theat and Tamb.
         * */
        public float getCTR()
        {
            return getFloat(MOD_ADR_CTROUT);
        }

        /**
         * @brief:  Gets the maximum applicable velocity. This might change as densitity of gras or dimension
         *          changes.
         * */
        public float getMaxSpeed()
        {
            return getFloat(MOD_ADR_MAXSPEED);
        }

        /**
         * @brief:  Gets the maximum applicable flow.
         * */
        public float getMaxFlow()
        {
            return getFloat(MOD_ADR_MAXFLOW);
        }


        /**
         * @brief:  Gets a descriptive errno of the device. This 0x0000_0002 equals 'Low Voltage'.
         * */
        public string getErrorcode()
        {
            // Returns a single message: the first set bit in the order tested. Bit 0 is tested
            // only after bits 1 to 9, so a word with bits 0 and 1 set gives the low-voltage text.
            // Value 0 gives "OK". A word with only bits above 13 set returns its number; for
            // example 16384 gives "16384".
            int value = (int)getU32(MOD_ADR_ERRORCODE);

            if( value == 0) return("OK");

            if (((value >> 1) & 1) == 1) return("Low Voltage");
            if (((value >> 2) & 1) == 1) return("Temp Sens Error");
            if (((value >> 3) & 1) == 1) return("Heat Sens Error");
            if (((value >> 4) & 1) == 1) return("Internal Error");
            if (((value >> 5) & 1) == 1) return("Heater not Calibrated");
            if (((value >> 6) & 1) == 1) return("Temp Sensor not Calibrated");
            if (((value >> 7) & 1) == 1) return("Temp out of Range");
            if (((value >> 8) & 1) == 1) return("Direction!");
            if (((value >> 9) & 1) == 1) return("Low Voltage 4-20mA");
            if (((value >> 0) & 1) == 1) return("Device not calibrated");
            if (((value >> 10) & 1) == 1) return("Next CalDate elapsed");
            if (((value >> 11) & 1) == 1) return("Direction not Calibrated");
            if (((value >> 12) & 1) == 1) return("Sensor Conditioning");
            if (((value >> 13) & 1) == 1) return("Zero Point not Calibrated");

            return(value.ToString());
        }

        /// <summary>
        /// Same register 1018 as getErrorcode, raw, for callers that need every set bit rather than
        /// the one message getErrorcode picks.
        /// </summary>
        public UInt32 getErrorcodeU32()
        {
            return getU32(MOD_ADR_ERRORCODE);
        }

        /// <summary>
        /// Runtime in seconds from register 14, widened to UInt64; setNextCalDate adds to this
        /// value.
        /// </summary>
        public UInt64 getRTCountRaw()
        {
            return getU32(MOD_ADR_RTCOUNT);
        }

        /**
         * @brief:  Gets the runtimecounter in days, hours, minutes and seconds.
         * */
        public string getRTCount()
        {
            // Splits the seconds into days, hour of day, minute and second. For example 90061
            // gives 1d 1h 1m 1s: 90061/86400 = 1; 90061/3600 = 25 and 25 % 24 = 1; 90061/60 = 1501
            // and 1501 % 60 = 1; 90061 % 60 = 1.
            UInt64 seconds;

            seconds = getU32(MOD_ADR_RTCOUNT);
            return ((int)(seconds / 86400)).ToString() + "d "
                + ((int)((seconds / 3600) % 24)).ToString() + "h "
                + ((int)((seconds / 60) % 60)).ToString() + "m "
                + ((int)((seconds % 60))).ToString() + "s";
        }


        /// <summary>
        /// Pressure and its min/max come from the 1042 block. Absolute and relative pressure below
        /// come from the 62000 block, and the delta pressure comes from 1056.
        /// </summary>
        public float getPressure()
        {
            return getFloat(MOD_ADR_PRESSURE);
        }

        public float getPressureAbsolut()
        {
            return getFloat(62048);
        }

        public float getPressureRelative()
        {
            return getFloat(62050);
        }

        public float getPressureMin()
        {
            return getFloat(MOD_ADR_PRESSUREMIN);
        }

        public float getPressureMax()
        {
            return getFloat(MOD_ADR_PRESSUREMAX);
        }

        public float getDeltaPressure()
        {
            return getFloat(MOD_ADR_DELTAPRESSURE);
        }


        /// <summary>
        /// The four test values occupy consecutive float slots 1092, 1094, 1096 and 1098.
        /// </summary>
        public float getSpecialTest1()
        {
            return getFloat(MOD_ADR_SPECIAL_TEST);
        }

        public float getSpecialTest2()
        {
            return getFloat(1094);
        }

        public float getSpecialTest3()
        {
            return getFloat(1096);
        }

        public float getSpecialTest4()
        {
            return getFloat(1098);
        }

        /// <summary>
        /// Any exception from the read becomes 0.0f, so a failed read and a stored zero look the
        /// same to the caller.
        /// </summary>
        public float getMaxLifeTimeTemp()
        {
            try
            {
                return getFloat(MOD_ADR_MAXLIFETIMETEMP);
            }
            catch
            {
                return 0.0f;
            }
        }

        /**
         * @brief:  Gets the part number of the device.
         * */
        public string getPartNum()
        {
            // Pads to at least eight digits with leading zeros, so 1234 becomes 00001234; longer
            // numbers are not cut.
            UInt64 partNum;

            partNum = getU32(MOD_ADR_PARTNUM);
            return partNum.ToString("D8");

        }

        /**
         * @brief:  Set the part number of the device.
         * */
        public void setPartNum(string pnum)
        {
            // Convert.ToInt32 throws FormatException or OverflowException for text that is not a
            // 32-bit integer, so nothing is written in that case. The write goes to 60024 through
            // the protected path, while getPartNum reads register 12.
            writeSecureRegister(MOD_ADR_PARTNUM_WR, (UInt64)Convert.ToInt32(pnum));
        }

        /// <summary>
        /// Returned by GetPressureSensorTyp: 0 in register 5006 means Relative, and any other value
        /// means Absolute.
        /// </summary>
        public enum PressureSensorType : int
        {
            Relative,
            Absolute
        }

        /// <summary>
        /// Same eight-digit zero padding as getPartNum, read from register 30; setVariant writes
        /// through the protected register 60044.
        /// </summary>
        public string getVariant()
        {
            UInt64 variant;

            variant = getU32(MOD_ADR_VARIANT);
            return variant.ToString("D8");

        }

        /**
         * @brief:  Sets the device variant of the device.
         * */
        public void setVariant(string pnum)
        {
            writeSecureRegister(MOD_ADR_VARIANT_WR, (UInt64)Convert.ToInt32(pnum));
        }

        /// <summary>
        /// ToUnixtime converts the date before the protected write to 60020; getCalDate reads the
        /// value back from register 10 and converts it with ToCSharpTime.
        /// </summary>
        public void setCalDate(System.DateTime date)
        {
            UInt64 unixTime;

            unixTime = ToUnixtime(date);
            writeSecureRegister(MOD_ADR_CAL_DATE_WR, unixTime);
        }

        public DateTime getCalDate()
        {
            return ToCSharpTime(getU32(MOD_ADR_CAL_DATE));
        }

        /// <summary>
        /// Register 2062 is also the last field of the block getSensorSettings reads, where it
        /// appears as NextCalDate.
        /// </summary>
        public DateTime getNextCalDate()
        {
            return ToCSharpTime(getU32(MOD_ADR_NextCalDate));
        }

        /// <summary>
        /// Writes two values: the date at 2062 and, at 2064, the runtime count at which that date
        /// falls due. The due count is the current runtime plus the seconds from now until the
        /// date; runtime 1000 s and a date 3600 s ahead give 4600. A date in the past gives 0.
        /// </summary>
        public void setNextCalDate(DateTime date)
        {
            UInt64  dueCount;
            TimeSpan span;

            // DateTime.Now is local PC time, so the span depends on the PC clock and time zone,
            // not on the device.
            span = date - DateTime.Now;

            dueCount = getRTCountRaw();
            if(span.TotalSeconds < 0)
            {
                dueCount = 0;
            }
            else
            {
                dueCount += Convert.ToUInt64(span.TotalSeconds);
            }

            // Both values are truncated to 32 bits for their registers; the runtime sum is cast
            // down from UInt64.
            setU32(MOD_ADR_NextCalDate, (UInt32)ToUnixtime(date));
            setU32(MOD_ADR_NextCalRunCnt, (UInt32)dueCount);
        }

        /**
         * @brief:  Gets the brandname of the device like "VA570-T-R-P". This class might not change and might
         *          not be available in all devices you encounter.
         * */
        public string getBrandName()
        {
            // Four registers starting at 22 are converted to text by MBDataToString.
            ushort[] reg = ReadHoldingRegisters(MOD_ADR_BRANDNAME, 4);
            return MBDataToString(reg);
        }

        /// <summary>
        /// Takes a 32-bit number, not text, and writes it through the protected path to 60528.
        /// </summary>
        public void setPartName(UInt32 value)
        {
            writeSecureRegister(MOD_ADR_BRANDNAME_WR, value);
        }

        /// <summary>
        /// Same four-register text read as getBrandName but at 32; any failure returns the string
        /// "0" instead of throwing.
        /// </summary>
        public string getCompanyName()
        {
            try
            {
                ushort[] reg = ReadHoldingRegisters(MOD_ADR_COMPANYNAME, 4);
                return MBDataToString(reg);
            }catch(Exception)
            {
                return "0";
            }
        }

        /// <summary>
        /// Keyed by the device serial: getSerial's text is parsed as a 32-bit integer and written
        /// to 64444. quitFactoryMode writes the complement of the same number to the same register,
        /// so the serial must be readable and numeric for either call to send anything.
        /// </summary>
        public void setFactoryMode()
        {
            UInt64 serial;

            serial = (UInt64)Convert.ToInt32(getSerial());
            writeSecureRegister(MOD_ADR_FACTORYMODE, serial);
        }

        /**
         * @brief:  Gets the serial number of the external sensor.
         * */
        public UInt32 GetExternalSensorSerial()
        {
            // Any exception gives 0, so a missing reading and serial 0 cannot be told apart.
            try
            {
                return getU32(42);
            }
            catch
            {
                return 0;
            }
        }

        /**
         * @brief:  Gets the software version of the external sensor.
         * */
        public string GetExternalSensorSwV()
        {
            // ToVersionString formats the two registers at 44; any failure yields "----".
            try
            {
                return ToVersionString(ReadHoldingRegisters(44, 2));
            }
            catch
            {
                return "----";
            }
        }

        /**
         * @brief:  Gets the hardware version of the external sensor.
         * */
        public string GetExternalSensorHwV()
        {
            // Same as the software version but at registers 46 and 47.
            try
            {
                return ToVersionString(ReadHoldingRegisters(46, 2));
            }
            catch
            {
                return "----";
            }
        }

        /**
         * @brief:  Sets the serial number of the external sensor (usually comm FLOW )
         * */
        public void setExternalSensorSerialNumber(uint Serial)
        {
            // Written through the protected path to 60088, while GetExternalSensorSerial reads
            // plain register 42.
            writeSecureRegister(60088, Serial);
        }

        /// <summary>
        /// The caller sizes the request: Data.Length registers are read from 61102 and the array is
        /// replaced by the result. A failed read reaches the caller, and the array keeps its
        /// previous contents.
        /// </summary>
        public void GetSpecificData(ref ushort[] Data)
        {
            Data = ReadHoldingRegisters(61102, (ushort)Data.Length);
        }

        /// <summary>
        /// The whole array goes to 61102 in one write; every exception is swallowed, so a failed
        /// write is silent.
        /// </summary>
        public void StoreSpecificData(ref ushort[] Data)
        {
            try
            {
                WriteMultipleRegisters(61102, Data);
            }
            catch
            {

            }
        }

        /// <summary>
        /// Builds a 120-register block for 59000. Index 0 stays 0, the vendor and device ids take
        /// two registers each from index 1, and three text fields start at 5, 37 and 69 with 32
        /// registers each. Both ids must be decimal text that fits UInt32, or Convert.ToUInt32
        /// throws before anything is written. Each text must fit 32 registers, since a longer one
        /// runs into the following field.
        /// </summary>
        public void SetIOLVendorIDAll(string V_ID, string D_ID, string ProdtName, string ProdtID, string ProdText)
        {
            UInt32 id, did;

            id = Convert.ToUInt32(V_ID, 10);
            did = Convert.ToUInt32(D_ID, 10);

            ushort[] str = new ushort[120];
            int k = 1;

            WrU32(ref str, ref k, id);
            WrU32(ref str, ref k, did);
            ushort[] str2 = StringToRegister(ProdtName);
            Array.Copy(str2, 0, str, k, str2.Length);
            k += 32;
            str2 = StringToRegister(ProdtID);
            Array.Copy(str2, 0, str, k, str2.Length);
            k += 32;
            str2 = StringToRegister(ProdText);
            Array.Copy(str2, 0, str, k, str2.Length);
            k += 32;

            WriteMultipleRegisters(59000, str);
        }

        /// <summary>
        /// Block for 59002: index 0 stays 0, the name starts at 1, the text at 33 and the URI at 65
        /// with 50 registers, so indexes up to 114 of the 120 are used.
        /// </summary>
        public void SetIOLVendorInfoAll(string VendName, string VendText, string VendUri)
        {
            ushort[] str = new ushort[120];
            int k = 1;

            ushort[] str2 = StringToRegister(VendName);
            Array.Copy(str2, 0, str, k, str2.Length);
            k += 32;
            str2 = StringToRegister(VendText);
            Array.Copy(str2, 0, str, k, str2.Length);
            k += 32;
            str2 = StringToRegister(VendUri);
            Array.Copy(str2, 0, str, k, str2.Length);
            k += 50;

            WriteMultipleRegisters(59002, str);

        }

        /// <summary>
        /// Reads the 59000 block and splits it at the offsets SetIOLVendorIDAll writes: ids from
        /// index 1, then 32-register text slices at 5, 37 and 69. The one str2 buffer is
        /// overwritten by each slice before RegisterToString converts it.
        /// </summary>
        public void GetIOLVendorIDAll(ref UInt32 V_ID, ref UInt32 D_ID, ref string ProdtName, ref string ProdtID, ref string ProdText)
        {
            ushort[] str2 = new ushort[32];
            int k = 1;

            ushort[] str = ReadHoldingRegisters(59000, 120);

            V_ID = RdU32(str, ref k);
            D_ID = RdU32(str, ref k);
            Array.Copy(str, k, str2, 0, 32);k+=32;
            ProdtName = RegisterToString(str2);
            Array.Copy(str, k, str2, 0, 32); k += 32;
            ProdtID = RegisterToString(str2);
            Array.Copy(str, k, str2, 0, 32); k += 32;
            ProdText = RegisterToString(str2);


        }

        /// <summary>
        /// Mirror of SetIOLVendorInfoAll: slices of 32, 32 and 50 registers from indexes 1, 33 and
        /// 65. Buffer positions 32 to 49 stay zero for the first two fields and are filled only by
        /// the URI copy.
        /// </summary>
        public void GetIOLVendorInfoAll(ref string VendName, ref string VendText, ref string VendUri)
        {
            ushort[] str2 = new ushort[50];
            int k = 1;

            ushort[] str = ReadHoldingRegisters(59002, 120);

            Array.Copy(str, k, str2, 0, 32);k+=32;
            VendName = RegisterToString(str2);
            Array.Copy(str, k, str2, 0, 32); k += 32;
            VendText = RegisterToString(str2);
            Array.Copy(str, k, str2, 0, 50); k += 50;
            VendUri = RegisterToString(str2);

        }

        /// <summary>
        /// Sends the fixed word 0xFF00FF00 to 59004; no argument is needed.
        /// </summary>
        public void RestoreIOLDefaults()
        {
            setU32(59004, 0xff00ff00);
        }



        /**
         * @brief:  Quits the factory mode and returns into normal operation mode.
         *          The operation starts with a router mode again and will restart with
         *          fresh readings.
         * */
        public void quitFactoryMode()
        {
            UInt64 serial;

            serial = (UInt64)Convert.ToInt32(getSerial());

            // The 64-bit complement of the serial, not the serial itself, marks leaving rather
            // than entering factory mode at the shared register 64444.
            writeSecureRegister(MOD_ADR_FACTORYMODE, ~serial);
        }

        /**
         * @brief:  Clears the master flash device ;-)
         * */
        public  void ClearEEProm()
        {
            UInt64 serial;

            serial = (UInt64)Convert.ToInt32(getSerial());

            // Also keyed by the numeric serial, here at 64476; a serial that does not parse as
            // Int32 throws before anything is sent.
            writeSecureRegister(MOD_ADR_CLEAR_EEPROM, serial);
        }

        /**
         * @brief:  Set the passwort. So far removing passwort is not implemented.
         * */
        public void SetPassword(string Password)
        {
            UInt64 pw;

            // Only the first four ASCII bytes count, read little-endian into 32 bits, so "abcd"
            // gives 0x64636261. Characters after the fourth are ignored, and a password shorter
            // than four bytes makes BitConverter.ToUInt32 throw ArgumentException before the
            // write.
            pw = (UInt64)BitConverter.ToUInt32(Encoding.ASCII.GetBytes(Password), 0);
            writeSecureRegister(MOD_ADR_PASSWORD, pw);
        }

        /**
         * @brief:  Not tested!
         * */
        public void SetSWOptions(UInt32 Options)
        {
            // Protected write to 60064; getSWOptions reads the option word from the plain register
            // 40.
            writeSecureRegister(MOD_ADR_SetSWOptions, Options);
        }

        /**
         * @brief:  Not tested!
         * */
        public UInt32 getSWOptions()
        {
            return getU32(MOD_ADR_SWOPTIONS);
        }

        /**
         * @brief:  Not tested!
         * */
        public void ActivateSWOption(UInt32 OptionCode)
        {
            // The option code goes to its own register 60068, separate from the option word at
            // 60064.
            writeSecureRegister(MOD_ADR_ActivateSWOption, OptionCode);
        }

        /**
         * @brief:  Sets the sensor conditioning time in seconds.
         * */
        public void SetConditioningTime(UInt32 Seconds)
        {
            // Protected write of the seconds value to 64480.
            writeSecureRegister(MOD_ADR_CONDITIONINGTIME, Seconds);
        }

        /// <summary>
        /// Written with setSecureFloat but read back with plain getFloat at the same address 60532;
        /// SetRHeatPt and GetRHeatPt pair the same way at 60536.
        /// </summary>
        public void SetRAmbientPt(float Ptx)
        {
            setSecureFloat(MOD_ADR_RAMBPT, Ptx);
        }

        public float GetRAmbientPt()
        {
            return getFloat(MOD_ADR_RAMBPT);
        }
        
        public void SetRHeatPt(float Ptx)
        {
            setSecureFloat(MOD_ADR_RHEATPT, Ptx);
        } 

        public float GetRHeatPt()
        {
            return getFloat(MOD_ADR_RHEATPT);
        }

        /// <summary>
        /// Writing 0 to 61080 is the whole command; GetDirectionCalVal reads the same address back
        /// as a float.
        /// </summary>
        public void CalibrateDirection()
        {
            setU32(MOD_ADR_CAL_DIRECTION, 0);
        }

        public float GetDirectionCalVal()
        {
            return getFloat(MOD_ADR_CAL_DIRECTION);
        }

        /// <summary>
        /// Any nonzero value at 61078 reads as true, while SetDirectionLR only ever writes 0 or 1.
        /// </summary>
        public bool GetDirectionLR()
        {
            return (getU32(MOD_ADR_DIRECTION_LR) != 0);
        }

        public void SetDirectionLR(bool L_R)
        {
            setU32(MOD_ADR_DIRECTION_LR, (UInt32)(L_R == false ? 0 : 1));
        }

        public float GetDirection()
        {
            return getFloat(MOD_ADR_DIRECTION);
        }

        public float GetDirectionValue()
        {
            return getFloat(MOD_ADR_DIRECTIONVALUE);
        }


        /// <summary>
        /// Writes 1 to 61082. VD5xxGetCaptureState reads the same register, with nonzero meaning
        /// true, and the sample count comes from 61084.
        /// </summary>
        public void VD5xxStartCapture()
        {
            setU32(MOD_ADR_VD5xxCaptureRawON, 1);  
        }

        public bool VD5xxGetCaptureState()
        {
            return (getU32(MOD_ADR_VD5xxCaptureRawON) != 0);
        }

        public UInt32 VD5xxGetNumberOfSamples()
        {
            return getU32(MOD_ADR_VD5xxSampleCnt);
        }

        /// <summary>
        /// Reads n registers starting at 61086 in one request. A Modbus read carries at most 125
        /// registers, so n has to stay within that.
        /// </summary>
        public ushort[]  VD5xxGetRawData(ushort n)
        {
            return ReadHoldingRegisters(MOD_ADR_VD5xxGetRawData, n);
        }



        /// <summary>
        /// Any nonzero value at 3200 means DHCP on; SetEthernetDHCP writes only 1 or 0.
        /// </summary>
        public bool GetEthernetDHCP()
        {
            bool dhcp = false;

            if (getU32(MOD_ADR_ETH_DHCP) != 0) dhcp = true;

            return dhcp;
        }

        public void SetEthernetDHCP(bool dhcp)
        {
            UInt32 tmp = 0;


            if (dhcp) tmp = 1;
            
            setU32(MOD_ADR_ETH_DHCP, tmp);
        }

        /// <summary>
        /// The MAC comes back as two 32-bit words, from 3202 into mac[0] and from 3204 into mac[1].
        /// </summary>
        public UInt32[] GetMac()
        {
            UInt32[] mac = new UInt32[2];

            mac[0] = getU32(MOD_ADR_ETH_Mac_0);
            mac[1] = getU32(MOD_ADR_ETH_Mac_1);

            return mac;
        }

        /// <summary>
        /// mac[0] is written to 60052, then mac[1] to 60056, both through the protected path,
        /// while GetMac reads them back from plain registers 3202 and 3204.
        /// </summary>
        public void SetMac(UInt32[] mac)
        {
            writeSecureRegister(MOD_ADR_ETH_Mac_0_wr, mac[0]);
            writeSecureRegister(MOD_ADR_ETH_Mac_1_wr, mac[1]);
        }

        /// <summary>
        /// The address is one packed 32-bit value and no byte reordering is done here; mask,
        /// gateway and DNS below are handled the same way.
        /// </summary>
        public UInt32 GetIpAddress()
        {
            return getU32(MOD_ADR_ETH_IP);
        }

        public void SetIpAddress(UInt32 ipAddress)
        {
            setU32(MOD_ADR_ETH_IP, ipAddress);
        }

        public UInt32 GetMask()
        {
            return getU32(MOD_ADR_ETH_Mask);
        }

        public void SetMask(UInt32  mask)
        {
            setU32(MOD_ADR_ETH_Mask, mask);
        }

        public UInt32 GetGateway()
        {
            return getU32(MOD_ADR_ETH_Gateway);
        }

        public void SetGateway(UInt32 gateway)
        {
            setU32(MOD_ADR_ETH_Gateway, gateway);
        }

        /**
         * @brief:  This function sets the connection mode using ID.
         * @retval: 0 EthernetStd
         *          >0 EthernetRTU_ID (ID = 1 ... 255)
         *          -1 ControlRTU_ID
         */
        public void SetGatewayMode(UInt32 u32Id)
        {
            // The id is written unchanged to 65500; the -1 case arrives as 0xFFFFFFFF because the
            // parameter is unsigned.
            setU32(65500, u32Id);
        }

        public UInt32 GetDns()
        {
            return getU32(MOD_ADR_ETH_Dns);
        }

        public void SetDns(UInt32 dns)
        {
            setU32(MOD_ADR_ETH_Dns, dns);
        }

        /// <summary>
        /// Eight registers from 3214 are converted by MBDataToString.
        /// </summary>
        public string GetHostName()
        {
            ushort[] hostNameData = ReadHoldingRegisters(MOD_ADR_ETH_HostName, 8);
            return MBDataToString(hostNameData);
        }

        public void SetHostName(string hostName)
        {
            // StringToMBData sets the length of the write. Keep it within eight registers, because
            // the next setting starts at 3222.
            ushort[] data = StringToMBData(hostName);
            WriteMultipleRegisters(MOD_ADR_ETH_HostName, data);
        }

        public UInt32 GetMBTCPUI()
        {
            return getU32(MOD_ADR_ETH_MBTCPUI);
        }

        public void SetMBTCPUI(UInt32 UI)
        {
            setU32(MOD_ADR_ETH_MBTCPUI, UI);
        }

        public UInt32 GetMBTCPPort()
        {
            return getU32(MOD_ADR_ETH_MBTCPPort);
        }

        public void SetMBTCPPort(UInt32 port)
        {
            setU32(MOD_ADR_ETH_MBTCPPort, port);
        }

        public UInt16 GetMBTCWordOrder()
        {
            return getU16(MOD_ADR_ETH_MBTCORDER);
        }

        /// <summary>
        /// Word order is a single 16-bit register, so it goes out as a one-element array rather
        /// than through setU32.
        /// </summary>
        public void SetMBTWordOrder(UInt16 WordOrder)
        {
            ushort[]    wo = new ushort[1];

            wo[0]   = WordOrder;
            WriteMultipleRegisters(MOD_ADR_ETH_MBTCORDER, wo);
        }


        /// <summary>
        /// Reads the 12-register block at 3000 as six 32-bit values in fixed order: primary
        /// address, id, medium, baud rate, manufacturer code and units flag. The id is shown as
        /// eight hex digits and the code as three letters. The byte fields keep only the low eight
        /// bits, and the flag is true only for exactly 1.
        /// </summary>
        public MBusDat GetMBusSet()
        {
            int offset = 0;
            MBusDat tmp = new MBusDat();

            ushort[] data = ReadHoldingRegisters(MOD_ADR_MBUS_DAT, 12);

            tmp.PrimAdr = (byte)RdU32(data, ref offset);
            tmp.Id = HexToHexString(RdU32(data, ref offset));
            tmp.Medium = (byte)RdU32(data, ref offset);
            tmp.Baudrate = (byte)RdU32(data, ref offset);
            tmp.Mfc = MfcToString((ushort)RdU32(data, ref offset));
            tmp.Units_as_String = RdU32(data, ref offset) == 1;

            return tmp;
        }

        /// <summary>
        /// Inverse of GetMBusSet, in the same order and written as one 12-register request to 3000.
        /// dat.Id must be hex text, or UInt32.Parse throws before sending, and dat.Mfc needs at
        /// least three characters.
        /// </summary>
        public void SetMBusSet(MBusDat dat)
        {
            int offset = 0;

            ushort[] data = new ushort[12];

            WrU32(ref data, ref offset, dat.PrimAdr);
            WrU32(ref data, ref offset, HexStringToHex(dat.Id));
            WrU32(ref data, ref offset, dat.Medium);
            WrU32(ref data, ref offset, dat.Baudrate);
            WrU32(ref data, ref offset, StringToMfc(dat.Mfc));
            WrU32(ref data, ref offset, dat.Units_as_String == true ? (uint)1 : (uint)0);

            WriteMultipleRegisters(MOD_ADR_MBUS_DAT, data);
        }

        /// <summary>
        /// Hex digits without a prefix: "1A2B" gives 6699, while a "0x" prefix is rejected with
        /// FormatException.
        /// </summary>
        private UInt32 HexStringToHex(string str)
        {
            return UInt32.Parse(str, System.Globalization.NumberStyles.HexNumber);
        }

        /// <summary>
        /// Always eight upper-case digits, zero padded: 6699 gives 00001A2B.
        /// </summary>
        private string HexToHexString(UInt32 h)
        {
            return h.ToString("X8");
        }

        /// <summary>
        /// Packs three characters into five bits each by subtracting 64, first character highest:
        /// "ABC" gives 1*1024 + 2*32 + 3 = 1091. Only codes 64 to 95, which include A to Z, stay
        /// within their five bits. A string shorter than three characters throws
        /// IndexOutOfRangeException.
        /// </summary>
        private UInt16 StringToMfc(string mfc)
        {
            UInt16 temp;
            char[] adjusted = mfc.ToCharArray();
            
            temp = (UInt16)((adjusted[0]-64) * (32*32));
            temp += (UInt16)((adjusted[1] - 64) * (32));
            temp += (UInt16)(adjusted[2] - 64);

            return temp;
        }

        /// <summary>
        /// Undoes StringToMfc: 1091/1024 = 1, then (1091-1024)/32 = 2, then 1091-1024-64 = 3, each
        /// plus 64, giving "ABC". A value of 0 yields "Unknown" rather than three '@' characters.
        /// </summary>
        private string MfcToString(UInt16 mfc)
        {
            string temp;
            char[] adjusted = new char[3];

            if (mfc != 0)
            {
                adjusted[0] = (char)((mfc / (32 * 32)) + 64);
                adjusted[1] = (char)(((mfc - ((adjusted[0] - 64) * (32 * 32))) / 32) + 64);
                adjusted[2] = (char)(mfc - (((adjusted[0] - 64) * (32 * 32))) - ((adjusted[1] - 64) * 32) + 64);

                temp = string.Format("{0}{1}{2}", adjusted[0], adjusted[1], adjusted[2]);
            }
            else
            {
                temp = "Unknown";
            }

            return temp;
        }

        /// <summary>
        /// The 82-register block at 3012 holds a 32-bit count followed by pairs of 32-bit value and
        /// unit indexes, four registers per pair, so 20 pairs fit (2 + 20*4 = 82). The stored count
        /// must not exceed 20, since later pairs lie outside the registers read.
        /// </summary>
        public List<MBusVal> GetMBusValSet()
        {
            int offset = 0;

            ushort[] data = ReadHoldingRegisters(MOD_ADR_MBUS_VAL, 82);

            List<MBusVal> temp = new List<MBusVal>();
            int i;

            i = (ushort)RdU32(data, ref offset);

            for (int k = 0; k < i; k++)
            {
                // C# evaluates arguments left to right, so the first RdU32 supplies the value
                // index and the second the unit index.
                temp.Add(new MBusVal(RdU32(data, ref offset), RdU32(data, ref offset)));
            }

            return temp;
        }

        /// <summary>
        /// The buffer is sized exactly to 2 + 4*count registers (three pairs give 14) and written
        /// from 3012. Registers past that length are not touched by this call. More than 20 pairs
        /// exceed the block GetMBusValSet reads back.
        /// </summary>
        public void SetMBusValSet(List<MBusVal> dat)
        {
            int offset = 0;

            ushort[] data = new ushort[2+(dat.Count*4)];

            WrU32(ref data, ref offset, (uint)dat.Count);

            foreach (MBusVal val in dat)
            {
                WrU32(ref data, ref offset, val.valueIdx);
                WrU32(ref data, ref offset, val.unitIdx);
            }

            WriteMultipleRegisters(MOD_ADR_MBUS_VAL, data);

        }

        /// <summary>
        /// Writes the 32-bit slot at 3000 as two registers, with the address in the second register
        /// and the first cleared; GetMBusPrimaryAddress reads the same second register. Only the
        /// low 16 bits of addr are kept.
        /// </summary>
        public void SetMBusPrimaryAddress(int addr)
        {
            ushort[] data = new ushort[2];

            data[1] = (ushort)addr;
            WriteMultipleRegisters(MOD_ADR_MBUS_ADDR, data);
        }

        public byte GetMBusPrimaryAddress()
        {
            ushort[] data = ReadHoldingRegisters(MOD_ADR_MBUS_ADDR, 2);

            return (byte)data[1];
        }

        /// <summary>
        /// Parses the id as hex and splits it into a high word at 3002 and a low word at 3003, so
        /// "12345678" gives 0x1234 and 0x5678. Ids from 80000000 up parse as negative ints, but the
        /// shift and casts still give the right two words.
        /// </summary>
        public void SetMBusID(string ID)
        {
            ushort[] data = new ushort[2];
            int tempVal = int.Parse(ID, System.Globalization.NumberStyles.HexNumber);

            data[0] = (ushort)(tempVal >> 16);
            data[1] = (ushort)(tempVal);

            WriteMultipleRegisters(MOD_ADR_MBUS_ID1, data);
        }

        /// <summary>
        /// Joins the high word data[0] and the low word data[1] into an int and prints eight hex
        /// digits. Negative results still print their two's-complement digits; 0x8000 and 0x0001
        /// give 80000001.
        /// </summary>
        public string GetMBusID()
        {
            ushort[] tempData = ReadHoldingRegisters(MOD_ADR_MBUS_ID1, 2);
            int result;

            result = tempData[1] + (tempData[0] << 16);

            return (result.ToString("X8"));
        }

        /// <summary>
        /// Like the other single-field M-Bus setters, clears the first register of the 32-bit slot
        /// and puts the value in the second.
        /// </summary>
        public void SetMBusMedium(byte medium)
        {
            ushort[] data = new ushort[2];

            data[1] = (ushort)medium;
            WriteMultipleRegisters(MOD_ADR_MBUS_MEDIUM, data);
        }

        public byte GetMBusMedium()
        {
            ushort[] data = ReadHoldingRegisters(MOD_ADR_MBUS_MEDIUM, 2);

            return (byte)data[1];
        }

        public void SetMBusBaudrate(byte br)
        {
            ushort[] data = new ushort[2];

            data[1] = (ushort)br;
            WriteMultipleRegisters(MOD_ADR_MBUS_BR, data);
        }

        public byte GetMBusBaudrate()
        {
            ushort[] data = ReadHoldingRegisters(MOD_ADR_MBUS_BR, 2);

            return (byte)(data[1]);
        }

        /// <summary>
        /// Same five-bits-per-character packing as StringToMfc, written into the second register of
        /// the slot at 3008 with the first cleared.
        /// </summary>
        public void SetMBusMFC(string mfc_string)
        {
            ushort[] data = new ushort[2];
            char[] adjusted = mfc_string.ToCharArray();
            ushort temp;

            temp = (ushort)((adjusted[0] - 64) * (32 * 32));
            temp += (ushort)((adjusted[1] - 64) * (32));
            temp += (ushort)(adjusted[2] - 64);

            data[1] = temp;

            WriteMultipleRegisters(MOD_ADR_MBUS_MFC, data);
        }

        /// <summary>
        /// Same decoding as MfcToString, applied to the second register of the slot at 3008; 0
        /// gives "Unknown".
        /// </summary>
        public string GetMBusMFC()
        {
            string temp;
            char[] adjusted = new char[3];

            ushort[] data = ReadHoldingRegisters(MOD_ADR_MBUS_MFC, 2);

            if (data[1] != 0)
            {
                adjusted[0] = (char)((data[1] / (32 * 32)) + 64);
                adjusted[1] = (char)(((data[1] - ((adjusted[0] - 64) * (32 * 32))) / 32) + 64);
                adjusted[2] = (char)(data[1] - (((adjusted[0] - 64) * (32 * 32))) - ((adjusted[1] - 64) * 32) + 64);

                temp = string.Format("{0}{1}{2}", adjusted[0], adjusted[1], adjusted[2]);
            }
            else
            {
                temp = "Unknown";
            }

            return temp;
        }

        /**
         * @brief: Sets the number of elements to be transmitted in the MBus telegram
         * 
         */
        public void setNumOfMBusValues(int Num)
        {
            // Rewrites only the count at the head of the 3012 block, with the number in the second
            // register; the value/unit pairs after it stay as they are.
            ushort[] data = new ushort[2];

            data[1] = (ushort)Num;
            WriteMultipleRegisters(MOD_ADR_MBUS_N_VALUES, data);

        }

        /**
         * @brief: Gets the number of elements in the mbus structure
         *          I.E. The number of MBUS Values transmitted.
         */
        public int getNumOfMBusValues()
        {
            // Returns only the second register of the count, so counts of 65536 and above are not
            // seen.
            ushort[] data = ReadHoldingRegisters(MOD_ADR_MBUS_N_VALUES, 2);
            return data[1];
        }

        /**
         * @brief: Sets one of the 20 MBus Values
         * CAUTION: We have not prepared valueidx and unitidx 
         * for in/out transmission
         * Please make sure that these index parameters are valid.
         */
        public void setMBusValues(ushort valueIndex, ushort unitIndex, int reg)
        {
            // reg is the register address of one pair; by GetMBusValSet's layout, pair n starts at
            // 3014 + 4*n. Only the second register of each 32-bit value is set, so value 5 and
            // unit 2 go out as {0,5,0,2}.
            ushort[] data = new ushort[4];

            data[1] = valueIndex;
            data[3] = unitIndex;
            WriteMultipleRegisters((ushort)reg, data);
        }

        /**
         * @brief: Get the ValueIndex and UnitIndex of one of the 20 MBus Values
         * 
         */
        public ushort[] getMBusValueSetting(int reg)
        {
            // Reads four registers at reg and returns the second register of each 32-bit value:
            // res[0] is the value index and res[1] the unit index.
            ushort[] data = ReadHoldingRegisters((ushort)reg, 4);
            ushort[] res = new ushort[2];

            res[0] = data[1];
            res[1] = data[3];
            return res;
        }

        /// <summary>
        /// Only the station address, the first 32-bit value at 3400, is read, and only its low byte
        /// is kept.
        /// </summary>
        public ProfiDat GetProfiSet()
        {
            int offset = 0;
            ProfiDat tmp = new ProfiDat();

            ushort[] data = ReadHoldingRegisters(MOD_ADR_PROFI_DAT, 2);

            tmp.StatAddr = (byte)RdU32(data, ref offset);

            return tmp;
        }

        /// <summary>
        /// Writes just the station address as one 32-bit value (two registers) to 3400.
        /// </summary>
        public void SetProfiSet(ProfiDat dat)
        {
            int offset = 0;

            ushort[] data = new ushort[2];

            WrU32(ref data, ref offset, (uint)dat.StatAddr);

            WriteMultipleRegisters(MOD_ADR_PROFI_DAT, data);
        }


        /// <summary>
        /// Same count-plus-pairs layout as GetMBusValSet, in the 82-register block at 3402; the
        /// stored count must not exceed 20.
        /// </summary>
        public List<ProfiVal> GetProfiValSet()
        {
            int offset = 0;

            ushort[]    data = ReadHoldingRegisters(MOD_ADR_PROFI_VAL, 82);

            List<ProfiVal> temp = new List<ProfiVal>();
            int i;

            i = (ushort)RdU32(data, ref offset);

            for(int k=0; k<i; k++)
            {
                temp.Add(new ProfiVal(RdU32(data, ref offset), RdU32(data, ref offset)));
            }

            return temp;
        }

        /// <summary>
        /// Mirror of SetMBusValSet for 3402: count first, then each pair, in 2 + 4*count registers.
        /// </summary>
        public void SetProfiValSet(List<ProfiVal> dat)
        {
            int offset = 0;

            ushort[] data = new ushort[2+(dat.Count*4)];

            WrU32(ref data, ref offset, (uint)dat.Count);

            foreach (ProfiVal val in dat)
            {
                WrU32(ref data, ref offset, val.valueIdx);
                WrU32(ref data, ref offset, val.unitIdx);
            }

            WriteMultipleRegisters(MOD_ADR_PROFI_VAL, data);

        }

        /**
         * @brief:  Sets the LCD backlight to a value from 0 to 100.
         * */
        public void setBlBrightness(UInt32 value)
        {
            // One 16-bit register at 2007; values above 65535 are cut to their low 16 bits before
            // sending.
            ushort[] blb = new ushort[1];

            blb[0] = (ushort)value;
            WriteMultipleRegisters(MOD_ADR_BackLight_SET, blb);
        }

        public UInt32 getBlBrightness()
        {
            return getU16(MOD_ADR_BackLight_SET);
        }

        /// <summary>
        /// Packs four settings into register 2006: timeout in the high byte, rotate in bit 0, dim
        /// in bit 1 and key lock in bit 2, each flag set by any value of 1 or more. A timeout
        /// outside 1..240 is replaced by 60. Rotate 1, dim 0, lock 1 and tout 30 give (30 &lt;&lt;
        /// 8) | 1 | 4 = 7685.
        /// </summary>
        public void setLCD_Rot_Dim_Tout(UInt32 rotate, UInt32 dim, UInt32 KeyLock, byte tout)
        {
            ushort[]    blb = new ushort[1];

            if( (tout <1 ) || (tout >240)) tout = 60;
            blb[0] = (ushort)(tout << 8);
            if (rotate >= 1) blb[0] |= (1 << 0);
            if (dim >= 1) blb[0] |= (1 << 1);
            if (KeyLock >= 1) blb[0] |= (1 << 2);

            WriteMultipleRegisters(MOD_ADR_ROTATELCD, blb);
        }

        /// <summary>
        /// Each of these getters rereads 2006 and extracts one field, so reading all four settings
        /// costs four requests.
        /// </summary>
        public UInt32 getRotateLCD()
        {
            ushort  num;

            num = getU16(MOD_ADR_ROTATELCD);

            if( ((num>>0)&(0x1)) == 1) return 1;
            return 0;
        }

        public UInt32 getDimLCD()
        {
            ushort num;

            num = getU16(MOD_ADR_ROTATELCD);

            if (((num >> 1) & (0x1)) == 1) return 1;
            return 0;
        }

        public byte getToutLCD()
        {
            ushort num;

            num = getU16(MOD_ADR_ROTATELCD);
            // The high byte of 2006 is the timeout setLCD_Rot_Dim_Tout stores.
            return (byte)(num>>8);
        }

        public UInt32 getKeyLock()
        {
            ushort num;
            num = getU16(MOD_ADR_ROTATELCD);

            if (((num >> 2) & (0x1)) == 1) return 1;
            return 0;   
        }

        /// <summary>
        /// 2028 and 2030 are the first two fields of the block getSensorSettings reads as GasIndex
        /// and GasSubType.
        /// </summary>
        public void setGasIndex(UInt32 index)
        {
            setU32(MOD_ADR_GASINDEX, index);
        }

        public UInt32 getGasIndex()
        {
            return getU32(MOD_ADR_GASINDEX);
        }

        public void setGasSubType(UInt32 SubType)
        {
            setU32(MOD_ADR_GASSUBTYPE, SubType);
        }

        public UInt32 getGasSubType()
        {
            return getU32(MOD_ADR_GASSUBTYPE);
        }

        /// <summary>
        /// Packs both curve numbers into one value, to from bit 16 up and from in the low 16 bits:
        /// from 2 and to 5 give 5*65536 + 2 = 327682. The shift is done in 32 bits, so to must stay
        /// below 65536, and a from above 65535 spills into the to field.
        /// </summary>
        public void CopyCalCurve(UInt32 from, UInt32 to)
        {
            UInt64  tmp;
            tmp         = to << 16;
            tmp         += from;
            writeSecureRegister(MOD_ADR_COPYCURVE, tmp); 
        }

        public void DeleteCalCurve(UInt32 Curve)
        {
            writeSecureRegister(MOD_ADR_DELETECURVE, Curve);
        }

        /// <summary>
        /// Sends the gas number in the first register followed by the name registers from
        /// StringToMBData, all in one write to 61026. Buffer.BlockCopy counts bytes, so offset 2
        /// skips one register and tmp.Length*2 copies every name register.
        /// </summary>
        public void setGasName(byte No, string Name)
        {
            ushort[]    tmp = StringToMBData(Name);
            ushort[]    regs = new ushort[tmp.Length + 1];

            regs[0] = (ushort)No;
            Buffer.BlockCopy(tmp, 0, regs, 2, tmp.Length * 2);

            WriteMultipleRegisters(MOD_ADR_SETGASNAME, regs);
        }

        /// <summary>
        /// Each name occupies eight registers at 2500 + 8*No, so No 3 gives 2524. If that read
        /// throws, the same slot at 14000 + 8*No (14024) is read, and a failure there reaches the
        /// caller.
        /// </summary>
        public string getGasName(UInt32 No)
        {
            string  ret = "";
            UInt32  adr;
            int k = 16;
            ushort[]    reg;

            adr = (No * 8);

            byte[] data = new byte[16];

            try
            {
                reg = ReadHoldingRegisters((ushort)(MOD_ADR_GASNAMES + adr), 8);
            }
            catch
            {
                reg = ReadHoldingRegisters((ushort)(14000 + adr), 8);
            }

            // Takes the high byte, then the low byte, of each register and stops at the first zero
            // byte, so k becomes the text length. Registers 0x4142 and 0x4300 give k = 3, and a
            // name without a zero keeps k = 16.
            for (int i = 0; i < 8; i++)
            {
                data[i * 2] = (byte)(reg[i] >> 8);

                if (data[i * 2] == 0)
                {
                    k = i * 2;
                    break;
                }

                data[(i * 2) + 1] = (byte)(reg[i] >> 0);

                if (data[(i * 2) + 1] == 0)
                {
                    k = (i * 2) + 1;
                    break;
                }
            }

            ret = Encoding.ASCII.GetString(data, 0, k);
            if (ret == "\0") ret = "";
            return ret;
        }

        /// <summary>
        /// The command is the value 1 written through the protected path to 64456.
        /// </summary>
        public void startCal()
        {
            writeSecureRegister(MOD_ADR_STARTCAL, 1);
        }

        /// <summary>
        /// One point is six registers to 61022: gas type and point number in one register each,
        /// then the raw and velocity floats from offset 2.
        /// </summary>
        public void setCalPnt(byte GasType, byte No, float raw, float velocity)
        {
            int         offset = 2;
            ushort[]    data = new ushort[6];

            data[0] = GasType;
            data[1] = No;
            WrFloat(ref data, ref offset, raw);
            WrFloat(ref data, ref offset, velocity);

            WriteMultipleRegisters(MOD_ADR_SETCALPNT, data);
        }

        /// <summary>
        /// Reads up to 40 points in two pages: up to 20 float pairs (80 registers) from 61022, and
        /// any points beyond 20 from 61024. For 25 points, 20 come from the first page and 5 from
        /// the second. More than 40 returns an empty list without any read, and 0 still performs
        /// the first read but adds nothing.
        /// </summary>
        public List<SCalPoint> GetCalPnts(UInt32 Pnts)
        {
            List<SCalPoint>     ret = new List<SCalPoint>();
            
            if (Pnts <= 40)
            {
                int         offset = 0;
                UInt32      dsp = 20;
                ushort[]    data;

                data = ReadHoldingRegisters(MOD_ADR_GETSTDCALPNT, 80);

                if (Pnts <= 20) dsp = Pnts;

                for (int i = 0; i < dsp; i++)
                {
                    ret.Add(new SCalPoint(RdFloat(data, ref offset), RdFloat(data, ref offset)));
                }

                if (Pnts > 20)
                {
                    offset = 0;

                    data = ReadHoldingRegisters(MOD_ADR_GETEXTCALPNT, 80);

                    for (int i = 0; i < (Pnts - 20); i++)
                    {
                        ret.Add(new SCalPoint(RdFloat(data, ref offset), RdFloat(data, ref offset)));
                    }

                }

            }

            return ret;
        }


        /// <summary>
        /// Decodes the 22-register block at 61000 as eleven 32-bit fields in fixed order, floats
        /// and integers mixed; LoadGas passes NoCalPoints on to GetCalPnts.
        /// </summary>
        public SCALCONDITIONS GetCalConditions()
        {
            SCALCONDITIONS      o = new SCALCONDITIONS();
            int                 offset = 0;
            ushort[]            data = ReadHoldingRegisters(MOD_ADR_CALCON, 22);

            o.RefPressure       = RdFloat(data, ref offset);
            o.RefTemp           = RdFloat(data, ref offset);
            o.Diameter          = RdFloat(data, ref offset);
            o.Pressure          = RdFloat(data, ref offset);
            o.Temperature       = RdFloat(data, ref offset);
            o.NoCalPoints       = RdU32(data, ref offset);
            o.PCBTemp           = RdFloat(data, ref offset);
            o.MaxSpeed          = RdFloat(data, ref offset);
            o.CalType           = RdU32(data, ref offset);
            o.MinSpeed          = RdFloat(data, ref offset);
            o.CalMethodVersion   = RdU32(data, ref offset);

            return o;
        }

        public void setCalCon(ushort GasIndex, SCALCONDITIONS data)
        {
            // Same eleven fields in the same order, after the gas index in register 0, so 1 + 22 =
            // 23 registers go to 61000. Any change of field order must be mirrored in
            // GetCalConditions.
            ushort[]    f = new ushort[23];
            int         o = 1;

            f[0] = GasIndex;
            WrFloat(ref f, ref o, data.RefPressure);
            WrFloat(ref f, ref o, data.RefTemp);
            WrFloat(ref f, ref o, data.Diameter);
            WrFloat(ref f, ref o, data.Pressure);
            WrFloat(ref f, ref o, data.Temperature);
            WrU32(ref f, ref o, data.NoCalPoints);
            WrFloat(ref f, ref o, data.PCBTemp);
            WrFloat(ref f, ref o, data.MaxSpeed);
            WrU32(ref f, ref o, data.CalType);
            WrFloat(ref f, ref o, data.MinSpeed);
            WrU32(ref f, ref o, data.CalMethodVersion);

            WriteMultipleRegisters(MOD_ADR_CALCON, f);
        }

        /// <summary>
        /// Writes the UNLOCKED word to 60508 through the protected path. InvalidOperationException
        /// is swallowed, so the caller is not told when the write was refused. The gas lock and the
        /// diameter, counter and reference pairs below work the same way at 60508, 60516, 60520 and
        /// 60524.
        /// </summary>
        public void UnLockGas()
        {
            try
            {
                writeSecureRegister(MOD_ADR_GASLOCKSTATE, UNLOCKED);
            }
            catch(InvalidOperationException)
            {
                //Ignore when issued with a locked device!
            }
        }

        public void LockGas()
        {
            try
            {
                writeSecureRegister(MOD_ADR_GASLOCKSTATE, LOCKED);
            }
            catch(InvalidOperationException)
            {
                // Ignore!
            }
        }

        /// <summary>
        /// Reads register 60508 as a float only to get its four bytes, reverses them and decodes
        /// them as ASCII, so the lock word comes back as text. BitConverter is little-endian on the
        /// usual PC platforms, so the reversal puts the most significant byte first.
        /// </summary>
        public string GetGasLockState()
        {
            byte[]  flo = BitConverter.GetBytes(getFloat(MOD_ADR_GASLOCKSTATE));
            byte[]  cou = new byte[4];
            string  Ret;

            for(int i=0; i<4; i++)
            {
                cou[3-i] = flo[i];
            }

            // UNLOCKED or LOCKED in ASCII
            Ret = Encoding.ASCII.GetString(cou, 0, 4);

            return Ret;
        }

        /// <summary>
        /// Compares the raw word with the two constants; any value other than LOCKED gives false.
        /// </summary>
        public bool IsGasLocked()
        {
            bool    ret = false;

            switch(getU32(MOD_ADR_GASLOCKSTATE))
            {
                case LOCKED:    ret = true; break;
                case UNLOCKED:  ret = false; break;
            }

            return ret;
        }

        /// <summary>
        /// A failed read returns 0, the same as a word with no bits set.
        /// </summary>
        public UInt32 getAllGasLockStates()
        {
            try
            {
                return(getU32(MOD_ADR_GASLOCKSTATES));
            }
            catch
            {
                return 0;
            }
        }

        /// <summary>
        /// Every exception from the write is swallowed; getPwrZP below returns 0.0f when its read
        /// fails.
        /// </summary>
        public void setPwrZP(float PwrZP)
        {
            try
            {
                setFloat(MOD_ADR_PWRZP, PwrZP);
            }
            catch
            {

            }
        }

        public float getPwrZP()
        {
            try
            {
                return(getFloat(MOD_ADR_PWRZP));
            }
            catch
            {
                return 0.0f;
            }
        }

        /// <summary>
        /// Six consecutive 16-bit registers from 2000, one per field: id, baud, parity, stop, byte
        /// order, termination.
        /// </summary>
        public void setRs485(Rs485Setting set)
        {
            ushort[]    wo = new ushort[6];

            wo[0] = set.ID;
            wo[1] = set.Baud;
            wo[2] = set.Par;
            wo[3] = set.Stop;
            wo[4] = set.ByteOrder;
            wo[5] = set.Term;

            WriteMultipleRegisters(MOD_ADR_MODBUS_SETTING, wo);
        }

        /// <summary>
        /// Masks each field to its width: baud to 3 bits, parity to 2, stop and termination to 1.
        /// Byte order stays whole and the id keeps its low byte, so a raw baud register of 0x000B
        /// reads as 3.
        /// </summary>
        public Rs485Setting getRs485()
        {
            Rs485Setting    ret = new Rs485Setting();
            ushort[]        res = ReadHoldingRegisters(MOD_ADR_MODBUS_SETTING, 6);

            ret.ID = (byte)res[0];
            ret.Baud = (byte)(res[1] & 0x07);
            ret.Par = (byte)(res[2] & 0x03);
            ret.Stop = (byte)(res[3] & 0x01);
            ret.ByteOrder = res[4];
            ret.Term = (byte)(res[5] & 0x01);

            return ret;
        }

        /// <summary>
        /// 2052 and 2054 are the ZeroPnt and ZeroPointSet fields of the getSensorSettings block.
        /// </summary>
        public void setZeroPointSet(UInt32 dat)
        {
            setU32(MOD_ADR_ZEROPNTSET, dat);
        }   
        
        public void setSetZeroPnt(float ZeroPnt)
        {
            setFloat(MOD_ADR_ZerPnt, ZeroPnt);
        }

        /**
         * @brief:  Gets the serial number of the connected external sensor (pressure sensor).
         *          Make sure that this device is detected by one of the two following functions.
         * */
        public string GetMediumPresSerial()
        {
            // Eight-digit zero-padded serial from 5000, or "0" on any failure.
            try
            {
                UInt32  ret;

                ret = getU32(5000);

                return ret.ToString("D8");
            }
            catch
            {
                return "0";
            }
        }

        public float GetMediumPresMin()
        {
            return getFloat(5002);
        }

        public float GetMediumPresMax()
        {
            return getFloat(5004);
        }

        public PressureSensorType GetPressureSensorTyp()
        {
            if (getU32(5006) == 0) return PressureSensorType.Relative;

            return PressureSensorType.Absolute;        
        }

        /// <summary>
        /// Returns 0.0f on any failure, while setVenturiDiameter lets exceptions reach the caller.
        /// </summary>
        public float getVenturiDiameter()
        {
            try
            {
                return getFloat(61088);
            }
            catch
            {
                return 0.0f;
            }
        }

        public void setVenturiDiameter(float VenturiDiameter)
        {
            setFloat(61088, VenturiDiameter);
        }

        /// <summary>
        /// The command is the value 0 written through the protected path to 64468.
        /// </summary>
        public void SaveDefSettings()
        {
            writeSecureRegister(MOD_ADR_SAVEDEFSET, 0);
        }

        public void UnLockDiameter()
        {
            try
            {
                writeSecureRegister(MOD_ADR_DIALOCK, UNLOCKED);
            }
            catch (InvalidOperationException)
            {
                //Ignore when issued with a locked device!
            }
        }

        public void LockDiameter()
        {
            try
            {
                
                writeSecureRegister(MOD_ADR_DIALOCK, LOCKED);
            }
            catch (InvalidOperationException)
            {
                // Ignore!
            }
        }

        public void UnLockCounter()
        {
            try
            {
                writeSecureRegister(MOD_ADR_CNTLOCK, UNLOCKED);
            }
            catch (InvalidOperationException)
            {
                //Ignore when issued with a locked device!
            }
        }

        public void LockCounter()
        {
            try
            {
                writeSecureRegister(MOD_ADR_CNTLOCK, LOCKED);
            }
            catch (InvalidOperationException)
            {
                // Ignore!
            }
        }

        public void UnLockRef()
        {
            try
            {
                writeSecureRegister(MOD_ADR_REFLOCK, UNLOCKED);
            }
            catch (InvalidOperationException)
            {
                //Ignore when issued with a locked device!
            }
        }

        public void LockRef()
        {
            try
            {
                writeSecureRegister(MOD_ADR_REFLOCK, LOCKED);
            }
            catch (InvalidOperationException)
            {
                // Ignore!
            }
        }


        /// <summary>
        /// Register 26 holds one lock flag per bit: bit 0 diameter, 1 consumption, 2 gas, 3
        /// reference temperature, 4 reference pressure. A value of 5 marks diameter and gas locked.
        /// Higher bits are ignored, and flags that are not set keep the defaults of a new
        /// cLockState.
        /// </summary>
        public cLockState GetLockState()
        {
            cLockState ret      = new cLockState();
            UInt32 tmp;

            tmp = getU32(MOD_ADR_GET_LockState);
            if ((tmp & (1 << 0)) != 0) ret.DiameterLocked = true;
            if ((tmp & (1 << 1)) != 0) ret.ConsumptionLocked = true;
            if ((tmp & (1 << 2)) != 0) ret.GasLocked = true;
            if ((tmp & (1 << 3)) != 0) ret.RefTempLocked = true;
            if ((tmp & (1 << 4)) != 0) ret.RefPressureLocked = true;

            return ret;
        }

        public void setAmbCalVal(float CalVal)
        {
            setSecureFloat(MOD_ADR_CALAMBIENT, CalVal);
        }

        public float getAmbCalVal()
        {
            return getFloat(MOD_ADR_CALAMBIENT);
        }

        /// <summary>
        /// Writes the fixed command value 0x5A5A to 60504; StartHeaterCalibration sends the same
        /// value from a UInt64. SetHeaterCalibration writes a float to this address, and
        /// getHeatCalVal reads it back.
        /// </summary>
        public void startHeatCalibration()
        {
            writeSecureRegister(MOD_ADR_CALHEATER, 0x0000_5a5a);

        }

        public void StartHeaterCalibration()
        {
            UInt64  val = 0x0000_5a5a;

            writeSecureRegister(MOD_ADR_CALHEATER, val);
        }

        public void SetHeaterCalibration(float x)
        {
            setSecureFloat(MOD_ADR_CALHEATER, x);
        }

        public float getHeatCalVal()
        {
            return getFloat(MOD_ADR_CALHEATER);
        }
        
        /// <summary>
        /// Eight separate reads, one request each, from 61028 to 61042 in steps of two; MediumType
        /// keeps only the low byte.
        /// </summary>
        public SGasParameters getGasParameters()
        {
            SGasParameters      GP = new SGasParameters();

            GP.RS           = getFloat(MOD_ADR_GAS_RS);
            GP.Rho          = getFloat(MOD_ADR_GAS_ROH);
            GP.Nusselt      = getFloat(MOD_ADR_GAS_NUSSELT);
            GP.Faktor       = getFloat(MOD_ADR_GAS_FAKTOR);
            GP.Offset       = getFloat(MOD_ADR_GAS_OFFSET);
            GP.HeatRating   = getFloat(MOD_ADR_GAS_HeatRate);
            GP.FCA          = getFloat(MOD_ADR_GAS_FCA);
            GP.MediumType   = (byte)getU32(61042);


            return GP;
        }

        /// <summary>
        /// Eight separate writes in the same order. If one throws, the earlier ones have already
        /// reached the device.
        /// </summary>
        public void setGasParameters(SGasParameters Type)
        {
            setFloat(MOD_ADR_GAS_RS, Type.RS);
            setFloat(MOD_ADR_GAS_ROH, Type.Rho);
            setFloat(MOD_ADR_GAS_NUSSELT, Type.Nusselt);
            setFloat(MOD_ADR_GAS_FAKTOR, Type.Faktor);
            setFloat(MOD_ADR_GAS_OFFSET, Type.Offset);
            setFloat(MOD_ADR_GAS_HeatRate, Type.HeatRating);
            setFloat(MOD_ADR_GAS_FCA, Type.FCA);
            setU32(61042, Type.MediumType);
        }

        public void setGasFaktor(float dat)
        {
            setFloat(MOD_ADR_GAS_FAKTOR, dat);
        }

        public void setGasOffset(float dat)
        {
            setFloat(MOD_ADR_GAS_OFFSET, dat);
        }

        public float getGasFCA()
        {
            return getFloat(MOD_ADR_GAS_FCA);
        }

        public void setGasFCA(float FCA)
        {
            setFloat(MOD_ADR_GAS_FCA, FCA);
        }

        /// <summary>
        /// Gathers the calibration record from seven read groups. GetCalPnts runs last because it
        /// needs NoCalPoints from GetCalConditions, and a count above 40 gives an empty point list.
        /// </summary>
        public SCalGas LoadGas(UInt32 index)
        {
            SCalGas     CalGas = new SCalGas();

            CalGas.AmbCalVal        = getAmbCalVal();
            CalGas.HeatCalVal       = getHeatCalVal();
            CalGas.IsLocked         = GetGasLockState();
            CalGas.CalDate          = getCalDate();
            CalGas.GasParam         = getGasParameters();
            CalGas.CalConditions    = GetCalConditions();
            CalGas.CalPoints        = GetCalPnts(CalGas.CalConditions.NoCalPoints);

            return CalGas;
        }

        /// <summary>
        /// One 16-bit register at 2008; getLanguage returns its low byte.
        /// </summary>
        public void setLanguage(UInt32 value)
        {
            ushort[]    wo = new ushort[1];

            wo[0] = (ushort)value;
            WriteMultipleRegisters(MOD_ADR_LANGUAGE, wo);
        }

        public byte getLanguage()
        {
            ushort[]    res = ReadHoldingRegisters(MOD_ADR_LANGUAGE, 1);
            return (byte)res[0];
        }

        /// <summary>
        /// Reads 30 registers at 20000 as five records of six registers. Only the first four
        /// registers of each record are decoded, as two floats. off restarts at i*6, so record 2
        /// starts at index 12 whatever the previous reads consumed.
        /// </summary>
        public List<CHECKPNTS> GetCheckPnts()
        {
            List<CHECKPNTS>     ret = new List<CHECKPNTS>();
            ushort[]            res;
            int                 off;

            res = ReadHoldingRegisters(20000, 30);

            for(int i=0; i<5; i++)
            {
                CHECKPNTS       tmp = new CHECKPNTS();

                off = i * 6;

                tmp.Ref     = RdFloat(res, ref off);
                tmp.Flow    = RdFloat(res, ref off);

                ret.Add(tmp);
            }

            return ret;
        }   
        
        public SCtrSettings getCtrSettings()
        {
            SCtrSettings    ret = new SCtrSettings();
            ushort[]        res = ReadHoldingRegisters(MOD_ADR_CTRSETTINGS, 2);

            ret.D       = (byte)(res[0]);
            ret.dTH     = (byte)(res[0] >> 8);
            ret.P       = (byte)(res[1]);
            ret.I       = (byte)(res[1] >> 8);

            return ret;
        }

        public void setCtrSettings(SCtrSettings PID)
        {
            UInt64    tmp;

            tmp     = PID.P;
            tmp     |= (UInt32)(PID.I << 8);
            tmp     |= (UInt32)(PID.D << 16);
            tmp     |= (UInt32)(PID.dTH << 24);


            writeSecureRegister(MOD_ADR_CTRSETTINGS, tmp);
        }

        /// <summary>
        /// StringToMBData sets the length of the write, while getLocation reads back eight
        /// registers from 2020.
        /// </summary>
        public void setLocation(string Name)
        {
            ushort[]    tmp = StringToMBData(Name);

            WriteMultipleRegisters(MOD_ADR_LOCATION, tmp);
        }

        public string getLocation()
        {
            string      ret = "";
            ushort[]    reg = ReadHoldingRegisters(MOD_ADR_LOCATION, 8);

            ret = MBDataToString(reg);

            // A text that is a single NUL character is returned as an empty string.
            if (ret == "\0") ret = "";

            return ret;
        }

        /// <summary>
        /// Offsets at 2120 and 2124 are read back by getSensorSettings as TempOffset and
        /// PressureOffsetUser.
        /// </summary>
        public void setTempOffset(float Temp)
        {
            setFloat(MOD_ADR_TEMPOFFSET, Temp);
        }

        public void setUserPressureOffset(float Pressure)
        {
            setFloat(MOD_ADR_PRESSUREOFFSET_USER, Pressure);
        }

        /// <summary>
        /// Writes 1 for true and 0 for false to 2068.
        /// </summary>
        public void setPressTypeRelAbs(bool PressTypeRelAbs)
        {
            setU32(2068, (UInt32)(PressTypeRelAbs == false ? 0 : 1));
        }

        public float getFactoryPressureOffset()
        {
            return getFloat(MOD_ADR_PRESSUREOFFSET);
        }

        public void setFactoryPressureOffset(float Pressure)
        {
            setFloat(MOD_ADR_PRESSUREOFFSET, Pressure);
        }

        /// <summary>
        /// Protected write to 60028, while getRTCountRaw reads the counter from register 14.
        /// </summary>
        public void setRunTime(ulong RT)
        {
            writeSecureRegister(MOD_ADR_RUNTIME, RT);
        }

        /// <summary>
        /// The unit codes go to 2032 through 2042, which getSensorSettings reads back as
        /// UnitLength, UnitFlow, UnitVel, UnitCons, UnitTemp and UnitPres.
        /// </summary>
        public void setFlowUnit(UInt32 Unit)
        {
            setU32(MOD_ADR_UnitFlow, Unit);
        }

        public void setVelocityUnit(UInt32 Unit)
        {
            setU32(MOD_ADR_UnitVelocity, Unit);
        }

        public void setDiameterUnit(UInt32 Unit)
        {
            setU32(MOD_ADR_UnitLength, Unit);
        }

        public void setDiameter(float Diameter)
        {
            setFloat(MOD_ADR_Diameter, Diameter);
            
            // After the 1.5 s pause, getFlow is polled every 0.5 s while it reads NaN. It gives up
            // after 31 waits, about 17 s in all, and returns silently either way, blocking the
            // calling thread meanwhile.
            Thread.Sleep(1500);

            int     i = 0;
            while (Single.IsNaN(getFlow()) == true)
            {
                if (i > 30) break;
                Thread.Sleep(500);
                i++;
            }
            
        }

        /// <summary>
        /// Protected write to 64472, a different address from the 2044 diameter that getDiameter
        /// reads.
        /// </summary>
        public void setDiameterInternal(float Diameter)
        {
            setSecureFloat(MOD_ADR_DIAMETER_INTERNAL, Diameter);
        }

        public float getDiameter()
        {
            return getFloat(MOD_ADR_Diameter);
        }

        public void setConsumptionUnit(UInt32 Unit)
        {
            setU32(MOD_ADR_UnitConsump, Unit);
        }

        /// <summary>
        /// A whole-number value goes to 2114, and setConsumptionL writes to 2126; neither is one of
        /// the counter addresses read at 1002 or 10002.
        /// </summary>
        public void setConsumption(UInt32 Consumption)
        {
            setU32(MOD_ADR_CONSUMPTIONSet, Consumption);
        }   
        
        public void setConsumptionL(UInt32 Consumption)
        {
            setU32(MOD_ADR_CONSUMPTIONSetL, Consumption);
        }

        public void setTemperatureUnit(UInt32 Unit)
        {
            setU32(MOD_ADR_UnitTemp, Unit);
        }

        public void setRefTemp(float RefTemp)
        {
            setFloat(MOD_ADR_RefTemp, RefTemp);
        }

        public void setPressureUnit(UInt32 Unit)
        {
            setU32(MOD_ADR_UnitPres, Unit);
        }

        public void setRefPressure(float RefPressure)
        {
            setFloat(MOD_ADR_RefPres, RefPressure);
        }

        public void setSysPressure(float SysPressure)
        {
            setFloat(MOD_ADR_SYSPRES, SysPressure);
        }

        /// <summary>
        /// 2056 appears in getSensorSettings as LP_RC, and 2066 as FilterType.
        /// </summary>
        public void setSetFltTime(float FltTime)
        {
            setFloat(MOD_ADR_LP_RC, FltTime);
        }

        public void setSetFltType(UInt32 FltType)
        {
            setU32(MOD_ADR_FilterType, FltType);
        }  
        
        public void setSetAVTime(UInt32 AVTime)
        {
            setU32(MOD_ADR_AVTime, AVTime);
        }

        public void setHeatRating(float HeatRating)
        {
            setFloat(2060, HeatRating);
        }

        /// <summary>
        /// The command is a single register holding 0 written to 2116; ClearAV does the same at
        /// 2118.
        /// </summary>
        public void ClearMinMax()
        {
            ushort[]    Value = new ushort[1];

            Value[0] = 0;
            WriteMultipleRegisters(MOD_ADR_RESET_MIN_MAX, Value);
        }

        public void ClearAV()
        {
            ushort[]    Value = new ushort[1];

            Value[0] = 0;
            WriteMultipleRegisters(MOD_ADR_RESET_AV, Value);
        }

        /// <summary>
        /// The serial is parsed as UInt32 and written to 2112. Parse and transfer errors both reach
        /// the caller.
        /// </summary>
        public void SetFactoryDefaults(string serial)
        {
            setU32(MOD_ADR_FACTORYDEFAULT, Convert.ToUInt32(serial));
        }

        /// <summary>
        /// Reads 18 consecutive 32-bit fields (36 registers) from 2028 in one request. The field
        /// order must match the register order that the individual setters above write, from gas
        /// index at 2028 through diameter at 2044 to next calibration date at 2062.
        /// </summary>
        public SSensorSettings getSensorSettings()
        {
            SSensorSettings res = new SSensorSettings();
            int offset = 0;

            ushort[] data = ReadHoldingRegisters(MOD_ADR_GASINDEX, 36);

            res.GasIndex = RdU32(data, ref offset);
            res.GasSubType = RdU32(data, ref offset);
            res.UnitLength = RdU32(data, ref offset);
            res.UnitFlow = RdU32(data, ref offset);
            res.UnitVel = RdU32(data, ref offset);
            res.UnitCons = RdU32(data, ref offset);
            res.UnitTemp = RdU32(data, ref offset);
            res.UnitPres = RdU32(data, ref offset);
            res.Diameter = RdFloat(data, ref offset);
            res.RefTemp = RdFloat(data, ref offset);
            res.RefPressure = RdFloat(data, ref offset);
            res.SysPressure = RdFloat(data, ref offset);
            res.ZeroPnt = RdFloat(data, ref offset);
            res.ZeroPointSet = RdU32(data, ref offset);
            res.LP_RC = RdFloat(data, ref offset);
            res.AVTime = RdU32(data, ref offset);
            res.HeatRating = RdFloat(data, ref offset);
            res.NextCalDate = ToCSharpTime(RdU32(data, ref offset));
            // These four values lie outside the 2028 block and cost one extra request each.
            res.OptionBoard = getU32(MOD_ADR_OPTIONBOARD);
            res.TempOffset = getFloat(MOD_ADR_TEMPOFFSET);
            res.PressureOffsetUser = getFloat(MOD_ADR_PRESSUREOFFSET_USER);
            res.FilterType = getU32(MOD_ADR_FilterType);

            return res;
        }

        /// <summary>
        /// Reads 24 registers from 2200: two channel records of five 32-bit fields (10 registers
        /// each), then IError at 2220 and nCh at 2222.
        /// </summary>
        public mA4_20 get4_20mASettings()
        {
            mA4_20 res = new mA4_20();
            int offset = 0;

            ushort[] data = ReadHoldingRegisters(MOD_ADR_AnalogValInd0, 24);

            res.CH1.value       = RdU32(data, ref offset);
            res.CH1.Unit        = RdU32(data, ref offset);
            res.CH1.ManRange    = RdU32(data, ref offset);
            res.CH1.Scale_4mA   = RdFloat(data, ref offset);
            res.CH1.Scale_20mA  = RdFloat(data, ref offset);

            res.CH2.value       = RdU32(data, ref offset);
            res.CH2.Unit        = RdU32(data, ref offset);
            res.CH2.ManRange    = RdU32(data, ref offset);
            res.CH2.Scale_4mA   = RdFloat(data, ref offset);
            res.CH2.Scale_20mA  = RdFloat(data, ref offset);

            res.IError          = RdU32(data, ref offset);
            res.nCh             = RdU32(data, ref offset);

            return res;
        }

        /// <summary>
        /// Writes only 22 registers, ending with IError, so nCh at 2222 is left untouched by this
        /// call.
        /// </summary>
        public void set4_20mASettings(mA4_20 Data)
        {
            int offset = 0;

            ushort[] dat = new ushort[22];

            WrU32(ref dat, ref offset, Data.CH1.value);
            WrU32(ref dat, ref offset, Data.CH1.Unit);
            WrU32(ref dat, ref offset, Data.CH1.ManRange);
            WrFloat(ref dat, ref offset, Data.CH1.Scale_4mA);
            WrFloat(ref dat, ref offset, Data.CH1.Scale_20mA);

            WrU32(ref dat, ref offset, Data.CH2.value);
            WrU32(ref dat, ref offset, Data.CH2.Unit);
            WrU32(ref dat, ref offset, Data.CH2.ManRange);
            WrFloat(ref dat, ref offset, Data.CH2.Scale_4mA);
            WrFloat(ref dat, ref offset, Data.CH2.Scale_20mA);

            WrU32(ref dat, ref offset, Data.IError);

            WriteMultipleRegisters(MOD_ADR_AnalogValInd0, dat);
        }

        public void Set4_20mA_I(float Value)
        {
            setFloat(MOD_ADR_SET4_20_I, Value);
        }

        /// <summary>
        /// The integer is converted to float before it is written to 61052, so values above 2^24
        /// lose precision.
        /// </summary>
        public void Set4_20mA_PWM(UInt32 Value)
        {
            setFloat(MOD_ADR_SET4_20_PWM, Value);
        }

        /// <summary>
        /// Five registers to 61054: the channel number in register 0, then the lower and upper
        /// floats.
        /// </summary>
        public void Set4_20mA_CalValue(UInt32 Ch, float lower, float upper)
        {
            ushort[]    dat = new ushort[5];
            int         offset = 1;

            dat[0] = (ushort)Ch;
            WrFloat(ref dat, ref offset, lower);
            WrFloat(ref dat, ref offset, upper);

            WriteMultipleRegisters(MOD_ADR_SET4_20CalVal, dat);
        }

        /// <summary>
        /// Channels 0 and 1 read four registers from 61054, and any higher channel from 61058.
        /// </summary>
        public S4_20mACal Get4_20mA_CalValue(UInt32 Ch)
        {
            int         offset = 0;
            S4_20mACal  ret = new S4_20mACal();
            ushort      reg = MOD_ADR_SET4_20CalVal;

            if (Ch > 1) reg += 4;

            ushort[]    res = ReadHoldingRegisters(reg, 4);
            ret.Cal4mA      = RdFloat(res, ref offset);
            ret.Cal20mA     = RdFloat(res, ref offset);

            return ret;
        }

        /// <summary>
        /// The command is the value 0 written to 61062.
        /// </summary>
        public void ToggleRelais()
        {
            setU32(MOD_ADR_TOGGLERELAIS, 0);
        }

        /// <summary>
        /// Eight fields, 16 registers from 2080, in the same order setRelaisSettings writes them.
        /// </summary>
        public SRelaisSettings getRelaisSettings()
        {
            SRelaisSettings res = new SRelaisSettings();
            int offset = 0;

            ushort[] data = ReadHoldingRegisters(MOD_ADR_RelaisSetting, 16);

            res.RelayMode = RdU32(data, ref offset);
            res.UnitPuls = RdU32(data, ref offset);
            res.PulsValue = RdFloat(data, ref offset);
            res.PlsPol = RdU32(data, ref offset);
            res.UnitAlarm = RdU32(data, ref offset);
            res.AlmValue = RdFloat(data, ref offset);
            res.Hyst = RdFloat(data, ref offset);
            res.Lim = RdU32(data, ref offset);

            return res;
        }

        public void setRelaisSettings(SRelaisSettings Data)
        {
            int offset = 0;

            ushort[] dat = new ushort[16];

            WrU32(ref dat, ref offset, Data.RelayMode);
            WrU32(ref dat, ref offset, Data.UnitPuls);
            WrFloat(ref dat, ref offset, Data.PulsValue);
            WrU32(ref dat, ref offset, Data.PlsPol);
            WrU32(ref dat, ref offset, Data.UnitAlarm);
            WrFloat(ref dat, ref offset, Data.AlmValue);
            WrFloat(ref dat, ref offset, Data.Hyst);
            WrU32(ref dat, ref offset, Data.Lim);

            WriteMultipleRegisters(MOD_ADR_RelaisSetting, dat);
        }

        /// <summary>
        /// Start address and count go as two 32-bit values in one four-register write to 61066;
        /// EraseExtFlash uses the same layout at 3498.
        /// </summary>
        public void EraseFlash(UInt32 StartAdr, UInt32 n)
        {
            int offset = 0;
            ushort[] dat = new ushort[4];

            WrU32(ref dat, ref offset, StartAdr);
            WrU32(ref dat, ref offset, n);

            WriteMultipleRegisters(MOD_ADR_ERASE_FLASH, dat);
        }

        public void EraseExtFlash(UInt32 StartAdr, UInt32 SectorBlock)
        {
            int offset = 0;
            ushort[] dat = new ushort[4];

            WrU32(ref dat, ref offset, StartAdr);
            WrU32(ref dat, ref offset, SectorBlock);

            WriteMultipleRegisters(MOD_ADR_ERASEExtFLASH, dat);
        }

        /// <summary>
        /// Puts the 32-bit target address before the data, so the request carries data.Length + 2
        /// registers to 3500. A Modbus multiple-register write carries at most 123 registers, which
        /// limits data to 121 per call.
        /// </summary>
        public void WriteExtFlash(UInt32 Adr, ushort[] data)
        {
            int offset = 0;
            ushort[] Rawdata = new ushort[data.Length + 2];

            WrU32(ref Rawdata, ref offset, Adr);

            data.CopyTo(Rawdata, offset);

            WriteMultipleRegisters(MOD_ADR_WriteExtFLASH, Rawdata);
        }

        /// <summary>
        /// Four 32-bit values from 62022, each cut to 16 bits.
        /// </summary>
        public KeyPadValues getKeyPadValues()
        {
            int offset = 0;
            KeyPadValues res = new KeyPadValues();

            ushort[] data = ReadHoldingRegisters(MOD_ADR_KEYPAD, 8);

            res.LedRawLeft = (ushort)RdU32(data, ref offset);
            res.LedRawRight = (ushort)RdU32(data, ref offset);
            res.LedDifLeft = (ushort)RdU32(data, ref offset);
            res.LedDifRight = (ushort)RdU32(data, ref offset);

            return res;
        }

        public void setKeyPadCalValues(UInt32 Keys)
        {
            setU32(MOD_ADR_KEYPADSET, Keys);
        }

        public uint getKeyPadCalValues()
        {
            return getU32(MOD_ADR_KEYPADSET);
        }

        /// <summary>
        /// 120 registers from 64004 in one request, within the 125-register read limit, converted
        /// to text by MBDataToString.
        /// </summary>
        public string getDebug()
        {
            return MBDataToString(ReadHoldingRegisters(MOD_ADR_DEBUG, 120));
        }

    }





}
