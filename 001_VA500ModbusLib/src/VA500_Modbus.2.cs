/*
 * Exposes a flow sensor's Modbus register map as typed getters and setters on top of the inherited
 * CS_Modbus helpers. Single values go through getU32/getFloat/getU16 and setU32/setFloat, and
 * protected values through writeSecureRegister/setSecureFloat. Blocks are read or written in one
 * ReadHoldingRegisters/WriteMultipleRegisters call and then walked with
 * RdU32/RdFloat/WrU32/WrFloat. Those helpers share a running index, so every 32-bit value takes
 * two registers. The class adds no connection state of its own: each method is an independent
 * transaction, and a few methods (LoadGas, setNextCalDate, the factory-mode calls) chain other
 * methods of the class.
 */
using System;
using System.Collections.Generic;
using System.IO.Ports;
using System.Text;
using System.Threading;
using CS_ModBusLib;
using Modbus.Data;

namespace VA500_ModbusLib {
    /// <summary>
    /// Register addresses are hard-coded per method. Several methods share an address, so a write
    /// in one is what a read in another returns, for example 0xEC5C for the gas lock or 0x07D6 for
    /// the display flags.
    /// </summary>
    public class VA500_Modbus : CS_Modbus {

        /// <summary>
        /// Single-bit option flags that can be OR-ed, e.g. Analog4_20 | Ethernet = 0x0003; End sits
        /// one bit above the highest option.
        /// </summary>
        public enum eOption {
            None             = 0x0000,
            Analog4_20       = 0x0001,
            Ethernet         = 0x0002,
            OptMBus          = 0x0004,
            OptProfi         = 0x0008,
            OptSDI           = 0x0010,
            OptPressure      = 0x0020,
            OptDirection     = 0x0040,
            OptRelais        = 0x0080,
            End              = 0x0100
        };
        const UInt32 LOCKED = 0x4C4F434B;
        const UInt32 UNLOCKED = 0x4F50454E;

        public VA500_Modbus()
            :base(){}

        /// <summary>
        /// Sends a custom function-code-100 message to the given unit address, starting at register
        /// 65532. The payload is the ASCII bytes of the fixed eight-character string, including its
        /// trailing NUL, wrapped in a RegisterCollection.
        /// </summary>
        public void setConnectionMode(byte address)
        {
            byte funcCode = 100;
            Byte[] ArrayToSend = System.Text.Encoding.ASCII.GetBytes("QualaNo\0");
            ushort StartAdr = 65532;

            CS_ModBusLib.ModbusCustomMes cm = new ModbusCustomMes(funcCode, address, StartAdr, new RegisterCollection(ArrayToSend));
            ModbusCustomMes CustomRes = new CS_ModBusLib.ModbusCustomMes();
            // Only NotImplementedException is swallowed; any other transport or protocol exception
            // reaches the caller.
            try
            {
                _mMaster.ExecuteCustomMessage<ModbusCustomMes>(cm);
            }
            catch (System.NotImplementedException)
            {
            }
        }

        /// <summary>
        /// Reads the 32-bit signature at register 65000; the uint result fits straight into
        /// getTypeName.
        /// </summary>
        public UInt32 GetCodeSignature()
        {
            return getU32(65000);
        }

        /// <summary>
        /// Same kind of 32-bit read as GetCodeSignature, but from register 16.
        /// </summary>
        public UInt32 GetCodeSigApp()
        {
            return getU32(16);
        }

        /// <summary>
        /// Maps a code signature to a display name with a plain switch. Several names accept two
        /// signatures, and any value not listed leaves the initial "unknown".
        /// </summary>
        public string getTypeName(uint codeSignature)
        {
            string sType = "unknown";

            switch(codeSignature)
            {
                case 78219975: { sType = "VA500/VA520_DIR"; break; }
                case 11111111:
                case 11111114:
                    { sType = "VA500/VA520"; break; }
                case 11101111:
                case 11101114:
                    { sType = "VA500L/VA520L"; break; }
                case 145328839: { sType = "VA525"; break; }
                case 145328849: { sType = "VA525P"; break; }
                case 145318849: { sType = "VA525PL"; break; }
                case 22222222:
                case 22222225:
                    { sType = "IST_2.0"; break; }
                case 33333333:
                case 33333337:
                    { sType = "MUN_1.8"; break; }
                case 44444444:
                case 44444447:
                    { sType = "VA550/VA570"; break; }
                case 44404444:
                case 44404447:
                    { sType = "VA550L/VA570L"; break; }
                case 55555555: { sType = "free1"; break; }
                case 66666666: { sType = "free2"; break; }
                case 11112222:
                case 11112225:
                    { sType = "MUN_IST"; break; }
                case (122664419): { sType = "VD500"; break; }
                default: { break; }
            }           
            return sType;

        }

        /// <summary>
        /// Writes 1 or 0 as a full 32-bit value to 0x84A, so a reader sees exactly those two values
        /// from this method.
        /// </summary>
        public void setRemoteConnectionMode(bool state)
        {
            if (state)
                setU32(0x84A, 1);
            else
                setU32(0x84A, 0);
        }

        /// <summary>
        /// The live-value floats sit two registers apart because each float spans two registers:
        /// flow 0x3E8, velocity 0x3EE, temperature 0x3F0, then min/max/average copies from 0x3FC
        /// upward.
        /// </summary>
        public float getTemp()
        {
            return getFloat(0x3F0);
        }

        public float getTempMin()
        {
            return getFloat(0x404);
        }

        public float getTempMax()
        {
            return getFloat(0x406);
        }

        public float getTempAV()
        {
            return getFloat(0x408);
        }

        /// <summary>
        /// Values in the 0xF230-0xF252 block use the same two-register float read as the live
        /// values above.
        /// </summary>
        public float getTempRaw()
        {
            return getFloat(0xF230);
        }

        public float getNFlow()
        {
            return getFloat(0xF240);
        }

        public float getFlow()
        {
            return getFloat(0x3E8);
        }

        public float getFlowMin()
        {
            return getFloat(0x3FC);
        }

        public float getFlowMax()
        {
            return getFloat(0x3FE);
        }

        public float getFlowAV()
        {
            return getFloat(0x400);
        }

        /// <summary>
        /// Bypasses the inherited wrappers and calls the master directly: unit address 0xF7, start
        /// register 0, two registers, decoded by RdFloat from index 0.
        /// </summary>
        public float getI4_20mA()
        {
            int Idx = 0;
            ushort[] Adr = _mMaster.ReadHoldingRegisters(0xF7, 0x00, 0x02);
            return RdFloat(Adr, ref Idx);
        }

        public UInt32 getTouch()
        {
            return getU32(0xF244);
        }

        /// <summary>
        /// True only when the register holds exactly 1; 0, 2 or any other value gives false.
        /// </summary>
        public bool getDisplay()
        {
            bool Display = false;
            UInt32 mState = getU32(0xF242);
            if (mState == 0x01)
                Display = true;

            return Display;
        }

        /// <summary>
        /// Adds the 32-bit counter at 0x3EA and the float at 0x3EC in double precision, e.g. 1234
        /// and 0.5 give 1234.5. The two reads are separate transactions.
        /// </summary>
        public double getConsumption()
        {
            return (double)getU32(0x3EA) + (double)getFloat(0x3EC);
        }

        public float getConsumptionAV()
        {
            return getFloat(0x402);
        }

        /// <summary>
        /// Same two-part sum as getConsumption, taken from 0x2712 (counter) and 0x2714 (float).
        /// </summary>
        public double getConsumptionL()
        {
            return (double)getU32(0x2712) + (double)getFloat(0x2714);
        }

        public float getNVelocity()
        {
            return getFloat(0xF23E);
        }

        public float getVelocity()
        {
            return getFloat(0x3EE);
        }

        public float getVelocityMin()
        {
            return getFloat(0x40A);
        }

        public float getVelocityMax()
        {
            return getFloat(0x40C);
        }

        public float getVelocityAV()
        {
            return getFloat(0x40E);
        }

        public float getSupplyVoltage()
        {
            return getFloat(0x3F4);
        }

        public float getPCBTemp()
        {
            return getFloat(0x3F2);
        }

        public float getHeatPwr()
        {
            return getFloat(0xF232);
        }

        public float getIHeat()
        {
            return getFloat(0xF236);
        }

        public float getPCB()
        {
            return getFloat(0xF238);
        }

        public float getTHeat()
        {
            return getFloat(0xF23C);
        }

        public float getCTR()
        {
            return getFloat(0xF234);
        }


        public float getMaxSpeed()
        {
            return getFloat(0x3F6);
        }

        public float getMaxFlow()
        {
            return getFloat(0x3F8);
        }
        
        /// <summary>
        /// Converts the 32-bit error word into a single message. Bits are tested in a fixed order
        /// and the first set bit wins, so 0x03 yields "Low Voltage" rather than "Device not
        /// calibrated". A value with no listed bit, such as 0x4000, falls through to its decimal
        /// form "16384".
        /// </summary>
        public string getErrorcode()
        {
            // The cast to Int32 makes a word with the top bit set print as a negative number in
            // the fallback branch.
            Int32 Err = (Int32)getU32(0x3FA);
            string sError = "OK";

            if (Err == 0x00)
                sError = "OK";
            else if ((Err & 0x00000002) == 0x00000002)
                sError = "Low Voltage";
            else if ((Err & 0x00000004) == 0x00000004)
                sError = "Temp Sens Error";
            else if ((Err & 0x00000008) == 0x00000008)
                sError = "Heat Sens Error";
            else if ((Err & 0x00000010) == 0x00000010)
                sError = "Internal Error";
            else if ((Err & 0x00000020) == 0x00000020)
                sError = "Heater not Calibrated";
            else if ((Err & 0x00000040) == 0x00000040)
                sError = "Temp Sensor not Calibrated";
            else if ((Err & 0x00000080) == 0x00000080)
                sError = "Temp out of Range";
            else if ((Err & 0x00000100) == 0x00000100)
                sError = "Direction!";
            else if ((Err & 0x00000200) == 0x00000200)
                sError = "Low Voltage 4-20mA";
            else if ((Err & 0x00000001) == 0x00000001)
                sError = "Device not calibrated";
            else if ((Err & 0x00000400) == 0x00000400)
                sError = "Next CalDate elapsed";
            else if ((Err & 0x00000800) == 0x00000800)
                sError = "Direction not Calibrated";
            else if ((Err & 0x00001000) == 0x00001000)
                sError = "Sensor Conditioning";
            else if ((Err & 0x00002000) == 0x00002000)
                sError = "Zero Point not Calibrated";
            else
                sError = Convert.ToString(Err);
            
            return sError;
        }

        /// <summary>
        /// Raw form of the same register as getErrorcode, for callers that test bits themselves.
        /// </summary>
        public UInt32 getErrorcodeU32()
        {
            return getU32(0x3FA);
        }

        /// <summary>
        /// The 32-bit seconds counter is widened to UInt64; the upper half is always zero.
        /// </summary>
        public UInt64 getRTCountRaw()
        {
            return getU32(0x000E);
        }

        /// <summary>
        /// Splits the seconds counter into days, hours, minutes and seconds with division and
        /// modulo, e.g. 90061 s gives "1d 1h 1m 1s".
        /// </summary>
        public string getRTCount()
        {
            UInt64 seconds = getU32(0x000E);

            return (int)(seconds / (24 * 60 * 60)) + "d " + (int)(seconds / (60 * 60) % 24) + "h " + (int)(seconds / 60 % 60) + "m " + (int)(seconds % 60) + "s";
        }

        public float getPressure()
        {
            return getFloat(0x412);
        }

        public float getPressureMin()
        {
            return getFloat(0x414);
        }

        public float getPressureMax()
        {
            return getFloat(0x416);
        }

        public float getDeltaPressure()
        {
            return getFloat(0x420);
        }

        public float getSpecialTest()
        {
            return getFloat(0x444);
        }

        /// <summary>
        /// Any exception yields 0, so a failed read and a real 0 reading look the same to the
        /// caller.
        /// </summary>
        public float getMaxLifeTimeTemp()
        {
            try
            {
                return getFloat(0xF252);
            }
            catch
            {
                return 0;
            }
        }

        /// <summary>
        /// Zero-pads the 32-bit number to at least eight digits, e.g. 1234 becomes "00001234".
        /// </summary>
        public string getPartNum()
        {
            return getU32(0x000C).ToString("D8");
        }

        /// <summary>
        /// Parses the string as a decimal Int32; non-numeric text throws FormatException before
        /// anything is written.
        /// </summary>
        public void setPartNum(string pnum)
        {
            writeSecureRegister(0xEA78, (UInt64)Convert.ToInt32(pnum));
        }

        public string getVariant()
        {
            return getU32(0x001E).ToString("D8");
        }
        /// <summary>
        /// Counterpart of getVariant, parsed the same way as setPartNum but written to 0xEA8C.
        /// </summary>
        public void setVariant(string pnum)
        {
            writeSecureRegister(0xEA8C, (UInt64)Convert.ToInt32(pnum));
        }

        /// <summary>
        /// Written as Unix time to the protected address 0xEA74, while getCalDate reads the date
        /// back from register 0x000A.
        /// </summary>
        public void setCalDate(DateTime date)
        {
            writeSecureRegister(0xEA74, (UInt64)ToUnixtime(date));
        }

        public DateTime getCalDate()
        {
            return ToCSharpTime(getU32(0x000A));
        }

        public DateTime getNextCalDate()
        {
            return ToCSharpTime(getU32(0x080E));

        }
        /// <summary>
        /// Stores the target date and a matching run-time counter value. It first reads the current
        /// counter, then adds the seconds between now and the date, e.g. counter 1000 and a date
        /// one hour ahead give 4600. The date goes to 0x080E as Unix time and the counter target to
        /// 0x0810.
        /// </summary>
        public void setNextCalDate(DateTime date)
        {

            TimeSpan diff = (date - DateTime.Now);
            UInt64 tc = getRTCountRaw();
            // A date in the past sets the counter target to 0 instead of subtracting.
            if (diff.TotalSeconds < 0)
                tc = 0;
            else
                tc += Convert.ToUInt64(diff.TotalSeconds);
            
            setU32(0x080E, (UInt32)ToUnixtime(date));
            // The counter is truncated to 32 bits for the register write.
            setU32(0x0810, (uint)tc);
        }

        /// <summary>
        /// Reads four registers from 22 and turns them into text with MBDataToString.
        /// </summary>
        public string getBrandName()
        {
            ushort[] Regs = new ushort[4];
            byte[] data = new byte[8];
            Regs = ReadHoldingRegisters(22, 4);
            
            return MBDataToString(Regs);
        }

        /// <summary>
        /// Writes the 32-bit value through the protected write at 60528.
        /// </summary>
        public void setPartName(UInt32 value)
        {
            writeSecureRegister(60528, value);
        }

        /// <summary>
        /// Same four-register text read as getBrandName but at 32; any exception returns the string
        /// "0".
        /// </summary>
        public string getCompanyName()
        {
            try
            {
                ushort[] Regs = new ushort[4];
                byte[] data = new byte[8];
                Regs = ReadHoldingRegisters(32, 4);

                return MBDataToString(Regs);
            }
            catch (Exception)
            {
                return "0";
            }
        }


        #region Factory fuctions
        /// <summary>
        /// Factory mode is keyed to the device serial: the serial from getSerial is parsed as Int32
        /// and written to 0xFBBC.
        /// </summary>
        public void setFactoryMode()
        {
            ushort[] data = new ushort[1];
            UInt64 serial = (UInt64)Convert.ToInt32(getSerial());
            writeSecureRegister(0xFBBC, serial);
        }
        /// <summary>
        /// Writes the 64-bit bitwise complement of the serial to the same register that
        /// setFactoryMode uses, e.g. serial 5 becomes 0xFFFFFFFFFFFFFFFA.
        /// </summary>
        public void quitFactoryMode()
        {
            UInt64 serial = (UInt64)Convert.ToInt32(getSerial());
            serial = ~serial;
            writeSecureRegister(0xFBBC, serial);
        }
        /// <summary>
        /// Uses the same serial key as the factory-mode calls, but writes it to 0xFBDC.
        /// </summary>
        public void ClearEEProm()
        {
            UInt64 serial = (UInt64)Convert.ToInt32(getSerial());
            writeSecureRegister(0xFBDC, serial);
        }
        /// <summary>
        /// Only the first four ASCII bytes are used, combined by BitConverter in the machine's byte
        /// order; a password shorter than four characters makes ToUInt32 throw ArgumentException.
        /// </summary>
        public void SetPassword(string Password)
        {
            UInt64 Data = BitConverter.ToUInt32(Encoding.ASCII.GetBytes(Password), 0);
            writeSecureRegister(60060, Data);
        }
        /// <summary>
        /// SetSWOptions writes at 60064 and ActivateSWOption at 60068, both protected writes, while
        /// getSWOptions reads register 40.
        /// </summary>
        public void SetSWOptions(UInt32 Options)
        {
            writeSecureRegister(60064, Options);
        }

        public UInt32 getSWOptions()
        {
            return getU32(40);
        }
        public void ActivateSWOption(UInt32 OptionCode)
        {
            writeSecureRegister(60068, OptionCode);
        }
        public void SetConditioningTime(UInt32 Seconds)
        {
            writeSecureRegister(0xFBE0, Seconds);
        }

        /// <summary>
        /// Written with the protected float write but read back with a plain getFloat at the same
        /// address; SetRHeatPt/GetRHeatPt do the same at 0xEC78.
        /// </summary>
        public void SetRAmbientPt(float Ptx)
        {
            setSecureFloat(0xEC74, Ptx);
        }

        public float GetRAmbientPt()
        {
           return getFloat(0xEC74);
        }

        public void SetRHeatPt(float Ptx)
        {
            setSecureFloat(0xEC78, Ptx);
        }

        public float GetRHeatPt()
        {
            return getFloat(0xEC78); 
        }


        /// <summary>
        /// Writing 0 to 0xEE98 is the trigger; GetDirectionCalVal reads the same address as a float
        /// afterwards.
        /// </summary>
        public void CalibrateDirection()
        {
            setU32(0xEE98, 0);
        }
        public float GetDirectionCalVal()
        {
            return getFloat(0xEE98);
        }

        /// <summary>
        /// Any nonzero value counts as true; SetDirectionLR only ever writes 0 or 1.
        /// </summary>
        public bool GetDirectionLR()
        {
            UInt32 LR = getU32(0xEE96);
            if (LR == 0)
                return false;
            else
                return true;
        }

        public void SetDirectionLR(bool L_R)
        {
            setU32(0xEE96, (L_R == true) ? (uint)1 : (uint)0);
        }

        public float GetDirection()
        {
            return getFloat(0xF24E);
        }

        public float GetDirectionValue()
        {
            return getFloat(0xF250);
        }

        /// <summary>
        /// The capture methods share 0xEE9A: StartCapture writes 1 there, and GetCaptureState
        /// reports true while it holds any nonzero value.
        /// </summary>
        public void VD5xxStartCapture()
        {
            setU32(0xEE9A, 0x01);
        }

        public bool VD5xxGetCaptureState()
        {
            UInt32 state = getU32(0xEE9A);

            if (state == 0)
                return false;
            else
                return true;
        }

        public UInt32 VD5xxGetNumberOfSamples()
        {
            return getU32(0xEE9C);
        }

        /// <summary>
        /// Reads n raw registers starting at 0xEE9E in one request; n is not checked against
        /// VD5xxGetNumberOfSamples.
        /// </summary>
        public UInt16[] VD5xxGetRawData(UInt16 n)
        {
            return ReadHoldingRegisters(0xEE9E, n);
        }

        /// <summary>
        /// Any nonzero value means DHCP is on.
        /// </summary>
        public bool GetEthernetDHCP()
        {
            bool bDHCP = false;
            UInt32 dhcp = getU32(0xC80);
            if (dhcp != 0)
                bDHCP = true;

            return bDHCP;
        }

        public void SetEthernetDHCP(bool dhcp)
        {
            UInt32 d = 0;
            if (dhcp)
                d = 1;
            setU32(0xC80, d);
        }

        /// <summary>
        /// The MAC comes back as two 32-bit words read separately from 0xC82 and 0xC84.
        /// </summary>
        public UInt32[] GetMac()
        {
            UInt32[] dat = new uint[2];
            dat[0] = getU32(0xC82); dat[1] = getU32(0xC84);
            return dat;
        }

        /// <summary>
        /// The array needs at least two elements. Its words are written in reverse order, element 1
        /// to 0xEA94 and element 0 to 0xEA98.
        /// </summary>
        public void SetMac(UInt32 [] mac)
        {
            writeSecureRegister(0xEA94, mac[1]);
            writeSecureRegister(0xEA98, mac[0]);
        }

        public UInt32 GetIpAddress()
        {
            return getU32(0xC86);
        }

        public void SetIpAddress(UInt32 ipAddress)
        {
            setU32(0xC86, ipAddress);
        }

        public UInt32 GetMask()
        {
            return getU32(0xC88);
        }

        public void SetMask(UInt32 mask)
        {
            setU32(0xC88, mask);
        }

        public UInt32 GetGateway()
        {
            return getU32(0xC8A);
        }

        public void SetGateway(UInt32 gateway)
        {
            setU32(0xC8A, gateway);
        }

        public UInt32 GetDns()
        {
            return getU32(0xC8C);
        }

        public void SetDns(UInt32 dns)
        {
            setU32(0xC8C, dns);
        }
        /// <summary>
        /// The host name occupies eight registers from 0xC8E; SetHostName writes whatever length
        /// StringToMBData produces at the same address.
        /// </summary>
        public string GetHostName()
        {
            ushort[] Regs = ReadHoldingRegisters(0xC8E, 8);

            return MBDataToString(Regs);
        }

        public void SetHostName(string hostName)
        {
            ushort[] Regs = StringToMBData(hostName);
            WriteMultipleRegisters(0xC8E, Regs);
        }

        public UInt32 GetMBTCPUI()
        {
            return getU32(0xC96);
        }

        public void SetMBTCPUI(UInt32 UI)
        {
            setU32(0xC96, UI);
        }

        public UInt32 GetMBTCPPort()
        {
            return getU32(0xC98);
        }

        public void SetMBTCPPort(UInt32 port)
        {
            setU32(0xC98, port);
        }

        /// <summary>
        /// The word-order setting is a single 16-bit register, so both accessors move one register.
        /// </summary>
        public ushort GetMBTCWordOrder()
        {
            return getU16(0xC9A);
        }

        public void SetMBTWordOrder(ushort WordOrder)
        {
            ushort[] value = new ushort[1];
            value[0] = WordOrder;
            WriteMultipleRegisters(0xC9A, value);
        }


        /// <summary>
        /// Reads the twelve-register M-Bus block (six 32-bit values) and decodes it in layout
        /// order: primary address, ID, medium, baud rate, manufacturer code and the units-as-string
        /// flag. Byte fields keep only the low eight bits of their 32-bit slot.
        /// </summary>
        public MBusDat GetMBusSet()
        {
            int Idx = 0;
            MBusDat mBusData = new MBusDat();
            ushort[] Adr = ReadHoldingRegisters(0xbb8, 0x0C);
            mBusData.PrimAdr = (Byte)RdU32(Adr, ref Idx);
            mBusData.Id = HexToHexString(RdU32(Adr, ref Idx));
            mBusData.Medium = (Byte)RdU32(Adr, ref Idx);
            mBusData.Baudrate = (Byte)RdU32(Adr, ref Idx);
            mBusData.Mfc = MfcToString((ushort)RdU32(Adr, ref Idx));
            mBusData.Units_as_String = (RdU32(Adr, ref Idx) == 1);

            return mBusData;
        }

        /// <summary>
        /// Builds the same six-value, twelve-register layout that GetMBusSet reads, with the ID
        /// parsed from hex and the manufacturer code packed from three letters, then writes it in
        /// one request.
        /// </summary>
        public void SetMBusSet(MBusDat dat)
        {
            int Idx = 0;
            ushort[] Adr = new ushort[12];
            WrU32(ref Adr, ref Idx, dat.PrimAdr);
            WrU32(ref Adr, ref Idx, HexStringToHex(dat.Id));
            WrU32(ref Adr, ref Idx, (UInt32)dat.Medium);
            WrU32(ref Adr, ref Idx, (UInt32)dat.Baudrate);
            WrU32(ref Adr, ref Idx, (UInt32)StringToMfc(dat.Mfc));
            WrU32(ref Adr, ref Idx, (UInt32)((dat.Units_as_String == true) ? 1 : 0));
            

            WriteMultipleRegisters(0xbb8, Adr);
            
        }


        /// <summary>
        /// Parses hex digits with no prefix, e.g. "0000ABCD" gives 43981; non-hex text throws
        /// FormatException.
        /// </summary>
        UInt32 HexStringToHex(string str)
        {
            return (UInt32.Parse(str, System.Globalization.NumberStyles.HexNumber));
        }

        /// <summary>
        /// Always eight uppercase hex digits, so the ID round-trips with HexStringToHex.
        /// </summary>
        string HexToHexString(UInt32 h)
        {
            return h.ToString("X8");
        }

        /// <summary>
        /// Packs three letters into 15 bits, five bits each, with 'A' as 1: "ABC" gives 1*1024 +
        /// 2*32 + 3 = 1091. The string needs at least three characters, and only the first three
        /// are used.
        /// </summary>
        ushort StringToMfc(string mfc)
        {
            char[] conv = mfc.ToCharArray();
            ushort iMfc = (ushort)(((conv[0] - 64) * 32 * 32) + ((conv[1] - 64) * 32) + (conv[2] - 64));
            return iMfc;
        }

        /// <summary>
        /// Reverses StringToMfc: 1091 / 1024 = 1 gives 'A', (1091 - 1024) / 32 = 2 gives 'B', and
        /// the remainder 3 gives 'C'. 0 is reported as "Unknown".
        /// </summary>
        string MfcToString(ushort mfc)
        {
            string sMfc;
            char[] conv = new char[3];
            if (mfc != 0)
            {
                conv[0] = (char)((mfc / 1024) + 64);
                conv[1] = (char)(((mfc - ((conv[0] - 64) * 1024)) / 32) + 64);
                conv[2] = (char)(((mfc - ((conv[0] - 64) * 1024)) - ((conv[1] - 64) * 32)) + 64);
                sMfc = string.Format("{0}{1}{2}", conv[0], conv[1], conv[2]);
            }
            else
            {
                sMfc = "Unknown";
            }

            return sMfc;
        }

        /// <summary>
        /// The 82-register read holds a 32-bit count followed by value/unit index pairs of four
        /// registers each. That is room for 20 pairs, and the count decides how many are decoded.
        /// </summary>
        public List<MBusVal> GetMBusValSet()
        {
            int Idx = 0;
            ushort[] Adr = ReadHoldingRegisters(0xBC4, 0x52);
            List<MBusVal> Vals = new List<MBusVal>();

            int NumVals = (UInt16)RdU32(Adr, ref Idx);
            for (int i = 0; i < NumVals; i++)
            {
                Vals.Add(new MBusVal(RdU32(Adr, ref Idx), RdU32(Adr, ref Idx)));
            }
            return Vals;
        }

        /// <summary>
        /// Sizes the buffer as two registers for the count plus four per entry, e.g. three entries
        /// give 14 registers, and writes it at the same address GetMBusValSet reads.
        /// </summary>
        public void SetMBusValSet(List<MBusVal> dat)
        {
            int Idx = 0;
            int nIdx = 0;
            ushort[] Adr = new ushort[2 + (dat.Count * 4)];
            WrU32(ref Adr, ref Idx, (UInt32)dat.Count);
            foreach (var d in dat)
            {
                WrU32(ref Adr, ref Idx, dat[nIdx].valueIdx);
                WrU32(ref Adr, ref Idx, dat[nIdx].unitIdx);
                nIdx++;
            }
            WriteMultipleRegisters(0xBC4, Adr);
        }


        /// <summary>
        /// The single-field M-Bus accessors treat each field as two registers, the first holding
        /// the high word. Setters leave that first register zero and write only the low word.
        /// </summary>
        public void SetMBusPrimaryAddress(int addr)
        {
            ushort[] value = new ushort[2];
            value[1] = (ushort)addr;
            WriteMultipleRegisters(0xbb8, value);
        }

        public Byte GetMBusPrimaryAddress()
        {
            ushort[] data = ReadHoldingRegisters(0xBB8, 2);
            return (byte)data[1];
        }

        /// <summary>
        /// Splits the hex ID across both registers, e.g. "12345678" writes 0x1234 then 0x5678.
        /// </summary>
        public void SetMBusID(string ID)
        {
            ushort[] value = new ushort[2];
            int tmp = int.Parse(ID, System.Globalization.NumberStyles.HexNumber);
            value[0] = (ushort)(tmp >> 16);
            value[1] = (ushort)tmp;
            WriteMultipleRegisters(0xBBA, value);

        }

        /// <summary>
        /// Rebuilds the ID from the high word in the first register and the low word in the second,
        /// formatted as eight hex digits.
        /// </summary>
        public string GetMBusID()
        {
            ushort[] data = ReadHoldingRegisters(0xBBA, 2);
            int tmp = (data[1]) + (data[0] << 16);
            return tmp.ToString("X8");
        }

        public void SetMBusMedium(Byte medium)
        {
            ushort[] value = new ushort[2];
            value[1] = medium;
            WriteMultipleRegisters(0xBBC, value);
        }

        public Byte GetMBusMedium()
        {
            ushort[] data = ReadHoldingRegisters(0xBBC, 2);
            return (Byte)data[1];
        }

        public void SetMBusBaudrate(Byte br)
        {
            ushort[] value = new ushort[2];
            value[1] = br;
            WriteMultipleRegisters(0xBBE, value);
        }

        public Byte GetMBusBaudrate()
        {
            ushort[] data = ReadHoldingRegisters(0xBBE, 2);
            return (Byte)data[1];
        }

        /// <summary>
        /// Same three-letter packing as StringToMfc, stored in the low word at 0xBC0.
        /// </summary>
        public void SetMBusMFC(string mfc_string)
        {
            ushort[] value = new ushort[2];
            char[] mfc = new char[3];
            mfc = mfc_string.ToCharArray();
            ushort temp;
            temp = (ushort)((mfc[0] - 64) * 32 * 32);
            temp += (ushort)((mfc[1] - 64) * 32);
            temp += (ushort)((mfc[2] - 64));
            value[1] = temp;
            WriteMultipleRegisters(0xBC0, value);

        }
        /// <summary>
        /// Same decoding as MfcToString, applied to the low word at 0xBC0.
        /// </summary>
        public string GetMBusMFC()
        {
            ushort[] data = ReadHoldingRegisters(0xBC0, 2);
            string ret;
            char[] mfc = new char[3];
            if (data[1] != 0)
            {
                mfc[0] = (char)((data[1] / 1024) + 64);
                mfc[1] = (char)(((data[1] - ((mfc[0] - 64) * 1024)) / 32) + 64);
                mfc[2] = (char)(((data[1] - ((mfc[0] - 64) * 1024)) - ((mfc[1] - 64) * 32)) + 64);
                ret = string.Format("{0}{1}{2}", mfc[0], mfc[1], mfc[2]);
            }
            else
                ret = "Unknown";
            return ret;
        }

        /// <summary>
        /// Touches only the count at the head of the block that GetMBusValSet and SetMBusValSet
        /// handle.
        /// </summary>
        public void setNumOfMBusValues(int Num)
        {
            ushort[] value = new ushort[2];
            value[1] = (ushort)Num;
            WriteMultipleRegisters(0xBC4, value);
        }

        public int getNumOfMBusValues()
        {
            ushort[] data = ReadHoldingRegisters(0xBC4, 2);
            return (int)data[1];
        }

        /// <summary>
        /// The caller supplies the start register. The four registers written put the value index
        /// in the second and the unit index in the fourth, and zero the high words.
        /// </summary>
        public void setMBusValues(ushort valueIndex, ushort unitIndex, int reg)
        {
            ushort[] value = new ushort[4];
            value[1] = valueIndex;
            value[3] = unitIndex;
            WriteMultipleRegisters((UInt16)reg, value);
        }

        /// <summary>
        /// Returns just the two low words, value index first and unit index second, from the four
        /// registers at reg.
        /// </summary>
        public ushort[] getMBusValueSetting(int reg)
        {
            ushort[] data1 = new ushort[2];
            ushort[] data = ReadHoldingRegisters((UInt16)reg, 4);
            data1[0] = data[1];
            data1[1] = data[3];
            return data1;

        }

        /// <summary>
        /// The Profibus station address is a single 32-bit value at 0xD48, of which only the low
        /// byte is kept.
        /// </summary>
        public ProfiDat GetProfiSet()
        {
            int Idx = 0;
            ProfiDat data = new ProfiDat();
            ushort[] Adr = ReadHoldingRegisters(0xD48, 0x02);
            data.StatAddr = (Byte)RdU32(Adr, ref Idx);
            return data;
        }

        public void SetProfiSet(ProfiDat dat)
        {
            int Idx = 0;
            ushort[] Adr = new ushort[2];
            WrU32(ref Adr, ref Idx, dat.StatAddr);
            WriteMultipleRegisters(0xD48, Adr);
        }

        /// <summary>
        /// Same count-plus-pairs layout as the M-Bus value list, 82 registers at 0xD4A.
        /// </summary>
        public List<ProfiVal> GetProfiValSet()
        {
            int Idx = 0;
            ushort[] Adr = ReadHoldingRegisters(0xD4a, 0x52);
            List<ProfiVal> Vals = new List<ProfiVal>();

            int NumVals = (UInt16)RdU32(Adr, ref Idx);
            for (int i = 0; i < NumVals; i++)
            {
                Vals.Add(new ProfiVal(RdU32(Adr, ref Idx), RdU32(Adr, ref Idx)));
            }
            return Vals;
        }

        /// <summary>
        /// Buffer layout matches SetMBusValSet: a two-register count and four registers per entry.
        /// </summary>
        public void SetProfiValSet(List<ProfiVal> dat)
        {
            int Idx = 0;
            int nIdx = 0;
            ushort[] Adr = new ushort[2 + (dat.Count * 4)];
            WrU32(ref Adr, ref Idx, (UInt32)dat.Count);
            foreach (var d in dat)
            {
                WrU32(ref Adr, ref Idx, dat[nIdx].valueIdx);
                WrU32(ref Adr, ref Idx, dat[nIdx].unitIdx);
                nIdx++;
            }
            WriteMultipleRegisters(0xD4a, Adr);
        }


        /// <summary>
        /// Only the low 16 bits of the value are written, to the single register 0x7D7.
        /// </summary>
        public void setBlBrightness(UInt32 value)
        {
            ushort[] data = new ushort[1];
            data[0] = (ushort)value;
            WriteMultipleRegisters(0x7D7, data);
        }

        public UInt32 getBlBrightness()
        {
            return getU16(2007);
        }

        /// <summary>
        /// Packs the display settings into one register: timeout in the high byte, and rotate, dim
        /// and key lock in bits 0-2. A timeout outside 1-240 becomes 60. For example, timeout 30
        /// with rotate and key lock gives 30 &lt;&lt; 8 | 1 | 4 = 7685.
        /// </summary>
        public void setLCD_Rot_Dim_Tout(UInt32 rotate, UInt32 dim, UInt32 KeyLock, Byte tout)
        {
            ushort[] data = new ushort[1];

            if ((tout < 1) || (tout > 240))
                tout = 60;

            data[0] = (UInt16)(tout << 8);

            if (rotate >= 1)
                data[0] |= 0x01;
            if (dim >= 1)
                data[0] |= 0x02;
            if (KeyLock >= 1)
                data[0] |= 0x04;

            WriteMultipleRegisters(0x7D6, data);
        }

        /// <summary>
        /// The getters below each read 0x07D6 again and extract one field from the layout that
        /// setLCD_Rot_Dim_Tout writes.
        /// </summary>
        public UInt32 getRotateLCD()
        {
            if ((getU16(0x07D6) & 0x0001) == 0x0001)
                return 1;
            else
                return 0;
        }

        public UInt32 getDimLCD()
        {
            if ((getU16(0x07D6) & 0x0002) == 0x0002)
                return 1;
            else
                return 0;
        }
        /// <summary>
        /// The high byte of the register is the timeout.
        /// </summary>
        public Byte getToutLCD()
        {
            return (Byte)((UInt16)(getU16(0x07D6)) >> 8);
        }

        public UInt32 getKeyLock()
        {
            if ((getU16(0x07D6) & 0x0004) == 0x0004)
                return 1;
            else
                return 0;
        }

        /// <summary>
        /// 0x07EC is the first value that getSensorSettings reads (2026 + 2); the gas sub type
        /// follows at 0x07EE.
        /// </summary>
        public void setGasIndex(UInt32 index)
        {
            setU32(0x07EC, index);
        }

        public UInt32 getGasIndex()
        {
            return getU32(0x07EC);
        }

        public void setGasSubType(UInt32 SubType)
        {
            setU32(0x07EE, SubType);
        }

        public UInt32 getGasSubType()
        {
            return getU32(0x07EE);
        }


        /// <summary>
        /// Packs the target curve into bits 16 and up and the source into the low 16 bits, e.g.
        /// from 2 to 5 gives 0x00050002.
        /// </summary>
        public void CopyCalCurve(UInt32 from, UInt32 to)
        {

            UInt64 tmp = (to << 16);
            tmp += from;

            writeSecureRegister(0xFBCC, tmp);
        }

        public void DeleteCalCurve(UInt32 Curve)
        {
            writeSecureRegister(0xFBD0, Curve);
        }
        /// <summary>
        /// The first register carries the gas number and the encoded name follows. BlockCopy counts
        /// in bytes, so offset 2 is register index 1.
        /// </summary>
        public void setGasName(Byte No, string Name)
        {
            ushort[] Data;
            ushort[] NamArr = StringToMBData(Name);
            Data = new ushort[NamArr.Length + 1];
            Data[0] = No;
            Buffer.BlockCopy(NamArr, 0, Data, 2, NamArr.Length * 2);
            WriteMultipleRegisters(0xEE62, Data);
        }
        /// <summary>
        /// Each gas name takes eight registers, so gas No starts at 2500 + No * 8, e.g. gas 3 at
        /// 2524.
        /// </summary>
        public string getGasName(UInt32 No)
        {
            string GasName = "";
            UInt32 offset = No * 0x08;
            byte[] rawstring = new byte[16];
            int end = rawstring.Length;
            ushort[] data;
            try
            {
                data = ReadHoldingRegisters((ushort)(2500 + offset), 8);
            }
            catch
            {
                data = ReadHoldingRegisters((ushort)(14000 + offset), 8);
            }


            // Each register holds two characters, high byte first, and the loop stops at the first
            // zero byte. For example, registers 0x4142 and 0x4300 give end = 3 and the text "ABC".
            for (int i = 0; i < 8; i++)
            {
                rawstring[i * 2] = (byte)(data[i] >> 8);
                if (rawstring[i * 2] == 0x00)
                {
                    end = i * 2;
                    break;
                }
                rawstring[i * 2 + 1] = (byte)(data[i]);
                if (rawstring[i * 2 + 1] == 0x00)
                {
                    end = i * 2 + 1;
                    break;
                }
            }
            GasName = Encoding.ASCII.GetString(rawstring, 0, end);
            if (GasName == "\0")
                GasName = "";

            return GasName;
        }

        public void startCal()
        {
            writeSecureRegister(0xFBC8, 0x01);
        }

        /// <summary>
        /// Layout: gas type in register 0, point number in register 1, then the raw and velocity
        /// floats in registers 2-5, which is why Idx starts at 2.
        /// </summary>
        public void setCalPnt(Byte GasType, Byte No, float raw, float velocity)
        {
            int Idx = 2;
            ushort[] data = new ushort[6];
            data[0] = GasType;
            data[1] = No;
            WrFloat(ref data, ref Idx, raw);
            WrFloat(ref data, ref Idx, velocity);
            WriteMultipleRegisters(0xEE5E, data);
        }

        /// <summary>
        /// Returns an empty list for more than 40 points. The first read yields up to 20 points,
        /// since each point is two floats or four registers and 80 registers hold 20 points. A
        /// second read supplies points 21 and up, e.g. 25 points give 20 plus 5.
        /// </summary>
        public List<SCalPoint> GetCalPnts(UInt32 Pnts)
        {
            List<SCalPoint> Dat = new List<SCalPoint>();
            if (Pnts <= 40)
            {
                int Idx = 0;
                UInt32 nPnt = 20;
                ushort[] adr = ReadHoldingRegisters((ushort)(61022), 80);
                if (Pnts <= 20)
                    nPnt = Pnts;
                for (int i = 0; i < nPnt; i++)
                {
                    Dat.Add(new SCalPoint(RdFloat(adr, ref Idx), RdFloat(adr, ref Idx)));
                }
                if (Pnts > 20)
                {
                    Idx = 0;
                    adr = ReadHoldingRegisters((ushort)(61024), 80);
                    for (int i = 0; i < (Pnts - 20); i++)
                    {
                        Dat.Add(new SCalPoint(RdFloat(adr, ref Idx), RdFloat(adr, ref Idx)));
                    }
                }

            }
            return Dat;
        }

        /// <summary>
        /// Twenty registers hold ten 32-bit values, eight floats and two integers, in the order
        /// decoded below.
        /// </summary>
        public SCALCONDITIONS GetCalConditions()
        {
            SCALCONDITIONS c = new SCALCONDITIONS();
            ushort[] adr = ReadHoldingRegisters(0xEE48, 20);
            int Idx = 0;
            c.RefPressure = RdFloat(adr, ref Idx);
            c.RefTemp = RdFloat(adr, ref Idx);
            c.Diameter = RdFloat(adr, ref Idx);
            c.Pressure = RdFloat(adr, ref Idx);
            c.Temperature = RdFloat(adr, ref Idx);
            c.NoCalPoints = RdU32(adr, ref Idx);
            c.PCBTemp = RdFloat(adr, ref Idx);
            c.MaxSpeed = RdFloat(adr, ref Idx);
            c.CalType = RdU32(adr, ref Idx);
            c.MinSpeed = RdFloat(adr, ref Idx);
            return c;
        }

        /// <summary>
        /// The write carries the gas index in the first register and shifts the same ten values by
        /// one, giving 21 registers, so its layout differs from what GetCalConditions reads.
        /// </summary>
        public void setCalCon(ushort GasIndex, SCALCONDITIONS data)
        {
            ushort[] adr = new ushort[21];
            adr[0] = GasIndex;
            int Idx = 1;
            WrFloat(ref adr, ref Idx, data.RefPressure);
            WrFloat(ref adr, ref Idx, data.RefTemp);
            WrFloat(ref adr, ref Idx, data.Diameter);
            WrFloat(ref adr, ref Idx, data.Pressure);
            WrFloat(ref adr, ref Idx, data.Temperature);
            WrU32(ref adr, ref Idx, data.NoCalPoints);
            WrFloat(ref adr, ref Idx, data.PCBTemp);
            WrFloat(ref adr, ref Idx, data.MaxSpeed);
            WrU32(ref adr, ref Idx, data.CalType);
            WrFloat(ref adr, ref Idx, data.MinSpeed);

            WriteMultipleRegisters(0xEE48, adr);
        }

        /// <summary>
        /// The lock and unlock methods write one of the two markers through the protected write.
        /// Only InvalidOperationException is swallowed, so other failures still throw.
        /// </summary>
        public void UnLockGas()
        {
            UInt32 unlock = (UInt32)UNLOCKED;
            try
            {
                writeSecureRegister(0xEC5C, unlock);
            }
            catch (InvalidOperationException)
            {
            }
        }

        public void LockGas()
        {
            UInt32 autolock = (UInt32)LOCKED;
            try
            {
                writeSecureRegister(0xEC5C, autolock);                
            }
            catch (InvalidOperationException)
            {
            }
        }

        /// <summary>
        /// Reads the lock register as a float, reverses its four bytes and decodes them as four
        /// ASCII characters for display.
        /// </summary>
        public string GetGasLockState()
        {
            byte[] state = new byte[4];
            byte[] tmp = new byte[4];
            state = BitConverter.GetBytes(getFloat(0xEC5C));
            for (int i = 0; i < 4; i++)
            {
                tmp[3 - i] = state[i];
            }
                
            string str = Encoding.ASCII.GetString(tmp, 0, 4);
            return str;
        }

        /// <summary>
        /// Compares the raw register against the LOCKED/UNLOCKED markers; any other value also
        /// returns false.
        /// </summary>
        public bool IsGasLocked()
        {
            bool islocked = false;

            switch(getU32(0xEC5C))
            {
                case LOCKED:
                    {
                        islocked = true;
                        break;
                    }
                case UNLOCKED:
                    {
                        islocked = false;
                        break;
                    }
            }

            return islocked;
        }

        /// <summary>
        /// Any exception returns 0, so a failed read looks like all-zero lock states.
        /// </summary>
        public UInt32 getAllGasLockStates()
        {
            try
            {
                return getU32(0xEE90);
            }
            catch
            {
                return 0;
            }
        }

        /// <summary>
        /// Every exception is swallowed, so a failed write gives no sign to the caller.
        /// </summary>
        public void setPwrZP(float PwrZP)
        {
            try
            {
                setFloat(0xEE92, PwrZP);
            }
            catch
            {

            }
        }

        /// <summary>
        /// Returns 0 on any exception, like getAllGasLockStates.
        /// </summary>
        public float getPwrZP()
        {
            try
            {
                return getFloat(0xEE92);
            }
            catch
            {
                return 0;
            }
        }
        /// <summary>
        /// Six consecutive registers from 0x07D0, one setting each, written unmasked.
        /// </summary>
        public void setRs485(Rs485Setting set)
        {
            ushort[] data = new ushort[6];
            data[0] = set.ID;
            data[1] = set.Baud;
            data[2] = set.Par;
            data[3] = set.Stop;
            data[4] = set.ByteOrder;
            data[5] = set.Term;
            WriteMultipleRegisters(0x07D0, data);
        }

        /// <summary>
        /// The reads mask each field to its range: baud to three bits, parity to two, and stop bits
        /// and termination to one. The ID keeps only its low byte.
        /// </summary>
        public Rs485Setting getRs485()
        {
            Rs485Setting set = new Rs485Setting();
            ushort[] data = ReadHoldingRegisters(0x07D0, 6);
            set.ID = (Byte)data[0];
            set.Baud = (Byte)(data[1] & 0x07);
            set.Par = (Byte)(data[2] & 0x03);
            set.Stop = (Byte)(data[3] & 0x01);
            set.ByteOrder = data[4];
            set.Term = (Byte)(data[5] & 0x01);
            return set;
        }

        /// <summary>
        /// Offsets from 2026 address the sensor settings block that getSensorSettings reads in
        /// full: +26 is the zero point and +28 the zero-point flag.
        /// </summary>
        public void setZeroPointSet(UInt32 dat)
        {
            setU32(2026 + 28, dat);
        }

        public void setSetZeroPnt(float ZeroPnt)
        {
            setFloat(2026 + 26, ZeroPnt);
        }

        /// <summary>
        /// Writes 0 through the protected write to 0xFBD4.
        /// </summary>
        public void SaveDefSettings()
        {
            writeSecureRegister(0xFBD4, 0);
        }

        public void UnLockDiameter()
        {
            UInt32 unlock = (UInt32)UNLOCKED;

            try
            {
                writeSecureRegister(0xEC64, unlock);                
            }
            catch (InvalidOperationException)
            {
            }
        }

        public void LockDiameter()
        {
            UInt32 autolock = (UInt32)LOCKED;

            try
            {
                writeSecureRegister(0xEC64, autolock);
            }
            catch (InvalidOperationException)
            {
            }
        }

        public void UnLockCounter()
        {
            UInt32 unlock = (UInt32)UNLOCKED;

            try
            {
                writeSecureRegister(0xEC68, unlock);                
            }
            catch (InvalidOperationException)
            {
            }
        }

        public void LockCounter()
        {
            UInt32 autolock = (UInt32)LOCKED;

            try
            {
                writeSecureRegister(0xEC68, autolock);
            }
            catch (InvalidOperationException)
            {
            }
        }

        public void UnLockRef()
        {
            UInt32 unlock = (UInt32)UNLOCKED;

            try
            {
                writeSecureRegister(0xEC6C, unlock);                
            }
            catch (InvalidOperationException)
            {
            }
        }

        public void LockRef()
        {
            UInt32 autolock = (UInt32)LOCKED;

            try
            {
                writeSecureRegister(0xEC6C, autolock);
            }
            catch (InvalidOperationException)
            {
            }
        }

        /// <summary>
        /// Decodes five independent lock bits from register 0x1a, bit 0 for diameter through bit 4
        /// for reference pressure; flags for unset bits stay at their default.
        /// </summary>
        public cLockState GetLockState()
        {
            cLockState locks = new cLockState();
            UInt32 sLock = getU32(0x1a);
            if ((sLock & 0x01) != 0)
                locks.DiameterLocked = true;
            if ((sLock & 0x02) != 0)
                locks.ConsumptionLocked = true;
            if ((sLock & 0x04) != 0)
                locks.GasLocked = true;
            if ((sLock & 0x08) != 0)
                locks.RefTempLocked = true;
            if ((sLock & 0x10) != 0)
                locks.RefPressureLocked = true;

            return locks;
        }

        /// <summary>
        /// Protected float write, read back by getAmbCalVal with a plain getFloat at the same
        /// address.
        /// </summary>
        public void setAmbCalVal(float CalVal)
        {
            setSecureFloat(0xEC54, CalVal);
        }
        
        public float getAmbCalVal()
        {
            return getFloat(0xEC54);
        }

        /// <summary>
        /// Both start methods write the same value 0x5A5A to 0xEC58. That is the register
        /// SetHeaterCalibration writes as a float and getHeatCalVal reads.
        /// </summary>
        public void startHeatCalibration()
        {
            writeSecureRegister(0xEC58, 0x5A5A);
        }

        public void StartHeaterCalibration()
        {
            ulong value = 0x5A5A;
            writeSecureRegister(0xEC58, value);
        }

        public void SetHeaterCalibration(float x)
        {
            setSecureFloat(0xEC58, x);
        }

        public float getHeatCalVal()
        {
            return getFloat(0xEC58);
        }

        /// <summary>
        /// Seven floats at consecutive even addresses 0xEE64-0xEE70, each fetched in its own
        /// request.
        /// </summary>
        public SGasParameters getGasParameters()
        {
            return new SGasParameters()
            {
                RS = getFloat(0xEE64),
                Rho = getFloat(0xEE66),
                Nusselt = getFloat(0xEE68),
                Faktor = getFloat(0xEE6a),
                Offset = getFloat(0xEE6c),
                HeatRating = getFloat(0xEE6e),
                FCA = getFloat(0xEE70)
            };
        }

        /// <summary>
        /// Writes the seven floats one request at a time, so a failure part-way leaves the earlier
        /// ones already written.
        /// </summary>
        public void setGasParameters(SGasParameters Type)
        {
            setFloat(0xEE64, Type.RS);
            setFloat(0xEE66, Type.Rho);
            setFloat(0xEE68, Type.Nusselt);
            setFloat(0xEE6A, Type.Faktor);
            setFloat(0xEE6C, Type.Offset);
            setFloat(0xEE6E, Type.HeatRating);
            setFloat(0xEE70, Type.FCA);
        }

        /// <summary>
        /// setGasFaktor and setGasOffset write single fields at the same addresses that
        /// setGasParameters uses.
        /// </summary>
        public void setGasFaktor(float dat)
        {
            setFloat(0xEE6A, dat);
        }

        public void setGasOffset(float dat)
        {
            setFloat(0xEE6C, dat);
        }

        public float getGasFCA()
        {
            return getFloat(0xEE70);

        }
        public void setGasFCA(float FCA)
        {
            setFloat(0xEE70, FCA);

        }

        /// <summary>
        /// Builds a gas record from several separate reads of the currently active registers.
        /// </summary>
        public SCalGas LoadGas(UInt32 index)
        {
            SCalGas Gas = new SCalGas();

            Gas.AmbCalVal = getAmbCalVal();
            Gas.HeatCalVal = getHeatCalVal();
            Gas.IsLocked = GetGasLockState();
            Gas.CalDate = getCalDate();

            Gas.GasParam = getGasParameters();
            // Must run before GetCalPnts, because the number of points to fetch comes from the
            // conditions.
            Gas.CalConditions = GetCalConditions();
            Gas.CalPoints = GetCalPnts(Gas.CalConditions.NoCalPoints);

            return Gas;

        }

        /// <summary>
        /// Only the low 16 bits are written, and getLanguage returns only the low byte.
        /// </summary>
        public void setLanguage(UInt32 value)
        {
            ushort[] data = new ushort[1];
            data[0] = (ushort)value;
            WriteMultipleRegisters(0x7D8, data);
        }

        public byte getLanguage()
        {
            ushort[] data = ReadHoldingRegisters(0x7D8, 1);
            return (byte)data[0];
        }

        public SCtrSettings getCtrSettings()
        {
            ushort[] data = new ushort[2];
            SCtrSettings s = new SCtrSettings();
            data = ReadHoldingRegisters(0xEC60, 2);
            s.D = (Byte)(data[0]);
            s.dTH = (byte)(data[0] >> 8);
            s.P = (Byte)(data[1]);
            s.I = (Byte)(data[1] >> 8);

            return s;
        }

        public void setCtrSettings(SCtrSettings PID)
        {
            UInt64 data;
            data = (PID.P);
            data |= (UInt32)(PID.I) << 8;
            data |= (UInt32)(PID.D) << 16;
            data |= (UInt32)(PID.dTH) << 24;

            writeSecureRegister(0xEC60, data);
        }

        /// <summary>
        /// getLocation reads eight registers from 0x7E4, while this writes however many registers
        /// StringToMBData returns.
        /// </summary>
        public void setLocation(string Name)
        {
            ushort[] NamArr = StringToMBData(Name);
            WriteMultipleRegisters(0x7E4, NamArr);
        }

        public string getLocation()
        {
            string Location = "";
            ushort[] data;
            data = ReadHoldingRegisters(0x7E4, 8);

            Location = MBDataToString(data);

            if (Location == "\0")
                Location = "";

            return Location;
        }

        /// <summary>
        /// 2026 + 94 and 2026 + 98 are also read back in getSensorSettings as TempOffset and
        /// PressureOffsetUser.
        /// </summary>
        public void setTempOffset(float Temp)
        {
            setFloat(2026 + 94, Temp);

        }

        public void setUserPressureOffset(float Pressure)
        {
            setFloat(2026 + 98, Pressure);

        }
        public float getFactoryPressureOffset()
        {
            return getFloat(0xEE94);

        }
        public void setFactoryPressureOffset(float Pressure)
        {
            setFloat(0xEE94, Pressure);

        }
        /// <summary>
        /// Protected write to 0xEA7C; the counter itself is read from 0x000E by getRTCountRaw.
        /// </summary>
        public void setRunTime(UInt64 RT)
        {
            writeSecureRegister(0xEA7C, RT);

        }


        /// <summary>
        /// The unit setters write single fields of the block that getSensorSettings decodes: +6
        /// length, +8 flow, +10 velocity, +12 consumption, +14 temperature, +16 pressure.
        /// </summary>
        public void setFlowUnit(UInt32 Unit)
        {
            setU32(2026 + 8, Unit);
        }

        public void setVelocityUnit(UInt32 Unit)
        {
            setU32(2026 + 10, Unit);
        }


        public void setDiameterUnit(UInt32 Unit)
        {
            setU32(2026 + 6, Unit);
        }


        /// <summary>
        /// Blocks the calling thread after the write: 1.5 s, then polls getFlow every 0.5 s while
        /// it returns NaN. At most 31 extra waits happen (about 17 s in total), and the method
        /// returns whether or not a number appeared.
        /// </summary>
        public void setDiameter(float Diameter)
        {
            setFloat(2026 + 18, Diameter);
            Thread.Sleep(1500);
            int n = 0;
            while (float.IsNaN(getFlow()))
            {
                if (n > 30)
                    break;
                Thread.Sleep(500);
                n++;
            }


        }


        /// <summary>
        /// Protected float write to 0xFBD8, separate from the user diameter at 2026 + 18.
        /// </summary>
        public void setDiameterInternal(float Diameter)
        {
            setSecureFloat(0xFBD8, Diameter);
        }

        public float getDiameter()
        {
            return getFloat(2026 + 18);
        }

        public void setConsumptionUnit(UInt32 Unit)
        {
            setU32(2026 + 12, Unit);
        }

        /// <summary>
        /// Writes the 32-bit counter field at 2026 + 88; setConsumptionL writes the one at 2026 +
        /// 100.
        /// </summary>
        public void setConsumption(UInt32 Consumpion)
        {
            setU32(2026 + 88, Consumpion);
        }

        public void setConsumptionL(UInt32 Consumpion)
        {
            setU32(2026 + 100, Consumpion);
        }


        public void setTemperatureUnit(UInt32 Unit)
        {
            setU32(2026 + 14, Unit);
        }

        public void setRefTemp(float RefTemp)
        {
            setFloat(2026 + 20, RefTemp);
        }

        public void setPressureUnit(UInt32 Unit)
        {
            setU32(2026 + 16, Unit);
        }

        public void setRefPressure(float RefPressure)
        {
            setFloat(2026 + 22, RefPressure);
        }

        public void setSysPressure(float SysPressure)
        {
            setFloat(2026 + 24, SysPressure);
        }

        public void setSetFltTime(float FltTime)
        {
            setFloat(2026 + 30, FltTime);
        }

        public void setSetFltType(UInt32 FltType)
        {
            setU32(2026 + 40, FltType);
        }

        public void setSetAVTime(UInt32 AVTime)
        {
            setU32(2026 + 32, AVTime);
        }

        public void setHeatRating(float HeatRating)
        {
            setFloat(2026 + 34, HeatRating);
        }

        /// <summary>
        /// A single zero register written to 0x844 (min/max) or 0x846 (averages) is the whole
        /// command.
        /// </summary>
        public void ClearMinMax()
        {
            ushort[] data = new ushort[1];
            data[0] = 0;
            WriteMultipleRegisters(0x844, data);
        }

        public void ClearAV()
        {
            ushort[] data = new ushort[1];
            data[0] = 0;
            WriteMultipleRegisters(0x846, data);
        }

        /// <summary>
        /// The serial is parsed as UInt32 and written to 0x840; non-numeric text throws before the
        /// write.
        /// </summary>
        public void SetFactoryDefaults(string serial)
        {


            setU32(0x840, (UInt32)(Convert.ToUInt32(serial)));
        }

        /// <summary>
        /// Reads 36 registers from 2028, eighteen 32-bit values, so each field sits at the offset
        /// its setter uses, e.g. Diameter at 2026 + 18.
        /// </summary>
        public SSensorSettings getSensorSettings()
        {
            SSensorSettings sSens = new SSensorSettings();

            ushort[] adr = ReadHoldingRegisters(2026 + 2, 36);
            int Idx = 0;
            sSens.GasIndex = RdU32(adr, ref Idx);
            sSens.GasSubType = RdU32(adr, ref Idx);
            sSens.UnitLength = RdU32(adr, ref Idx);
            sSens.UnitFlow = RdU32(adr, ref Idx);
            sSens.UnitVel = RdU32(adr, ref Idx);
            sSens.UnitCons = RdU32(adr, ref Idx);
            sSens.UnitTemp = RdU32(adr, ref Idx);
            sSens.UnitPres = RdU32(adr, ref Idx);
            sSens.Diameter = RdFloat(adr, ref Idx);
            sSens.RefTemp = RdFloat(adr, ref Idx);
            sSens.RefPressure = RdFloat(adr, ref Idx);
            sSens.SysPressure = RdFloat(adr, ref Idx);
            sSens.ZeroPnt = RdFloat(adr, ref Idx);
            sSens.ZeroPointSet = RdU32(adr, ref Idx);
            sSens.LP_RC = RdFloat(adr, ref Idx);
            sSens.AVTime = RdU32(adr, ref Idx);
            sSens.HeatRating = RdFloat(adr, ref Idx);
            // The last value of the block is 2026 + 36 = 0x080E, the same date that setNextCalDate
            // writes.
            sSens.NextCalDate = ToCSharpTime((UInt64)RdU32(adr, ref Idx));

            // These fields lie outside the block and are fetched with four separate reads.
            sSens.OptionBoard = getU32(28);

            sSens.TempOffset = getFloat(2026 + 94);
            sSens.PressureOffsetUser = getFloat(2026 + 98);
            sSens.FilterType = getU32(2026 + 40);

            return sSens;
        }

        /// <summary>
        /// 24 registers: five values per channel for two channels, then the error setting and the
        /// channel count.
        /// </summary>
        public mA4_20 get4_20mASettings()
        {
            mA4_20 mA = new mA4_20();
            ushort[] adr = ReadHoldingRegisters(0x898, 24);
            int Idx = 0;
            mA.CH1.value = RdU32(adr, ref Idx);
            mA.CH1.Unit = RdU32(adr, ref Idx);
            mA.CH1.ManRange = RdU32(adr, ref Idx);
            mA.CH1.Scale_4mA = RdFloat(adr, ref Idx);
            mA.CH1.Scale_20mA = RdFloat(adr, ref Idx);
            mA.CH2.value = RdU32(adr, ref Idx);
            mA.CH2.Unit = RdU32(adr, ref Idx);
            mA.CH2.ManRange = RdU32(adr, ref Idx);
            mA.CH2.Scale_4mA = RdFloat(adr, ref Idx);
            mA.CH2.Scale_20mA = RdFloat(adr, ref Idx);
            mA.IError = RdU32(adr, ref Idx);
            mA.nCh = RdU32(adr, ref Idx);
            return mA;
        }

        /// <summary>
        /// Writes 22 registers, the same layout minus the trailing channel count, so nCh is never
        /// sent.
        /// </summary>
        public void set4_20mASettings(mA4_20 Data)
        {
            int Idx = 0;
            ushort[] adr = new ushort[22];
            WrU32(ref adr, ref Idx, Data.CH1.value);
            WrU32(ref adr, ref Idx, Data.CH1.Unit);
            WrU32(ref adr, ref Idx, Data.CH1.ManRange);
            WrFloat(ref adr, ref Idx, Data.CH1.Scale_4mA);
            WrFloat(ref adr, ref Idx, Data.CH1.Scale_20mA);
            WrU32(ref adr, ref Idx, Data.CH2.value);
            WrU32(ref adr, ref Idx, Data.CH2.Unit);
            WrU32(ref adr, ref Idx, Data.CH2.ManRange);
            WrFloat(ref adr, ref Idx, Data.CH2.Scale_4mA);
            WrFloat(ref adr, ref Idx, Data.CH2.Scale_20mA);
            WrU32(ref adr, ref Idx, Data.IError);

            WriteMultipleRegisters(0x898, adr);
        }
        /// <summary>
        /// Set4_20mA_I and Set4_20mA_PWM both write through setFloat, the PWM value converted from
        /// its integer.
        /// </summary>
        public void Set4_20mA_I(float Value)
        {
            setFloat(0xEE7A, Value);
        }

        public void Set4_20mA_PWM(UInt32 Value)
        {
            setFloat(0xEE7C, Value);
        }



        /// <summary>
        /// Writes the channel number in the first register, then the lower and upper floats, to
        /// 0xEE7E.
        /// </summary>
        public void Set4_20mA_CalValue(UInt32 Ch, float lower, float upper)
        {
            ushort[] adr = new ushort[5];
            adr[0] = (UInt16)Ch;
            int Idx = 1;
            WrFloat(ref adr, ref Idx, lower);
            WrFloat(ref adr, ref Idx, upper);

            WriteMultipleRegisters(0xEE7E, adr);
        }

        /// <summary>
        /// Channels 0 and 1 read 0xEE7E, and any channel above 1 reads four registers further, e.g.
        /// channel 2 reads 0xEE82.
        /// </summary>
        public S4_20mACal Get4_20mA_CalValue(UInt32 Ch)
        {
            S4_20mACal sCal = new S4_20mACal();
            ushort adr = 0xEE7E;
            if (Ch > 1)
                adr += 4;

            int Idx = 0;
            ushort[] Data = ReadHoldingRegisters(adr, 4);

            sCal.Cal4mA = RdFloat(Data, ref Idx);
            sCal.Cal20mA = RdFloat(Data, ref Idx);

            return sCal;
        }

        /// <summary>
        /// Writing 0 to 0xEE86 is the whole command.
        /// </summary>
        public void ToggleRelais()
        {
            setU32(0xEE86, 0);
        }

        /// <summary>
        /// Sixteen registers, eight 32-bit values; setRelaisSettings writes the same order back.
        /// </summary>
        public SRelaisSettings getRelaisSettings()
        {
            SRelaisSettings ret = new SRelaisSettings();
            ushort[] adr = ReadHoldingRegisters(0x820, 16);
            int Idx = 0;
            ret.RelayMode = RdU32(adr, ref Idx);
            ret.UnitPuls = RdU32(adr, ref Idx);
            ret.PulsValue = RdFloat(adr, ref Idx);
            ret.PlsPol = RdU32(adr, ref Idx);
            ret.UnitAlarm = RdU32(adr, ref Idx);
            ret.AlmValue = RdFloat(adr, ref Idx);
            ret.Hyst = RdFloat(adr, ref Idx);
            ret.Lim = RdU32(adr, ref Idx);
            return ret;
        }

        public void setRelaisSettings(SRelaisSettings Data)
        {
            int Idx = 0;
            ushort[] adr = new ushort[16];
            WrU32(ref adr, ref Idx, Data.RelayMode);
            WrU32(ref adr, ref Idx, Data.UnitPuls);
            WrFloat(ref adr, ref Idx, Data.PulsValue);
            WrU32(ref adr, ref Idx, Data.PlsPol);
            WrU32(ref adr, ref Idx, Data.UnitAlarm);
            WrFloat(ref adr, ref Idx, Data.AlmValue);
            WrFloat(ref adr, ref Idx, Data.Hyst);
            WrU32(ref adr, ref Idx, Data.Lim);
            WriteMultipleRegisters(0x820, adr);

        }

        /// <summary>
        /// Start address and count as two 32-bit values in four registers at 0xEE8A.
        /// </summary>
        public void EraseFlash(UInt32 StartAdr, UInt32 n)
        {
            int Idx = 0;
            ushort[] adr = new ushort[4];
            WrU32(ref adr, ref Idx, StartAdr);
            WrU32(ref adr, ref Idx, n);
            WriteMultipleRegisters(0xEE8A, adr);
        }


        /// <summary>
        /// Same two-value layout as EraseFlash, written to 0x0DAA.
        /// </summary>
        public void EraseExtFlash(UInt32 StartAdr, UInt32 SectorBlock)
        {
            int Idx = 0;
            ushort[] adr = new ushort[4];
            WrU32(ref adr, ref Idx, StartAdr);
            WrU32(ref adr, ref Idx, SectorBlock);
            WriteMultipleRegisters(0x0DAA, adr);
        }

        /// <summary>
        /// The first two registers carry the address; after one WrU32 the index is 2, and the data
        /// is copied in from there.
        /// </summary>
        public void WriteExtFlash(UInt32 Adr, ushort[] data)
        {
            int Idx = 0;
            ushort[] adr = new ushort[data.Length + 2];
            WrU32(ref adr, ref Idx, Adr);
            data.CopyTo(adr, Idx);
            WriteMultipleRegisters(0x0DAC, adr);
        }

        /// <summary>
        /// Four 32-bit values in eight registers, each cut to its low 16 bits.
        /// </summary>
        public KeyPadValues getKeyPadValues()
        {
            int Idx = 0;
            KeyPadValues kPad = new KeyPadValues();
            ushort[] Data = ReadHoldingRegisters(0xF246, 8);
            kPad.LedRawLeft = (ushort)RdU32(Data, ref Idx);
            kPad.LedRawRight = (ushort)RdU32(Data, ref Idx);
            kPad.LedDifLeft = (ushort)RdU32(Data, ref Idx);
            kPad.LedDifRight = (ushort)RdU32(Data, ref Idx);

            return kPad;
        }

        public void setKeyPadCalValues(UInt32 Keys)
        {
            setU32(0xEE88, (UInt32)Keys);
        }

        public UInt32 getKeyPadCalValues()
        {
            return getU32(0xEE88);
        }

        /// <summary>
        /// Reads 120 registers from 0xFA04 and returns them through the same text conversion as the
        /// name reads.
        /// </summary>
        public string getDebug()
        {
            UInt16[] Test = ReadHoldingRegisters(0xFA04, 120);
            return MBDataToString(Test);


        }

        #endregion

    }
}
