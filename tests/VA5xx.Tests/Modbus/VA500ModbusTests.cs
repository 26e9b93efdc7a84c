/*
 * Tests VA500_Modbus against the Sensor class, whose registers persist, so a check either presets
 * registers on the device and reads them through the library, or calls a setter and inspects what
 * the device logged. ConnectionTests build their own Sensor objects to cover Modbus TCP, RTU
 * framing over TCP and failed connections. VA500ModbusTests inherit SensorTestBase; xUnit makes a
 * new instance for every test, so each gets a fresh device with its preset registers and a
 * connected library. Protected settings arrive as four-register Secure slots, and Written returns
 * the latest write at an address.
 */
using System;
using System.Collections.Generic;
using System.IO.Ports;
using System.Linq;
using System.Net.Sockets;
using Modbus;
using VA500_ModbusLib;
using VA500Sensor;
using VA_Common.Data;
using Xunit;

namespace VA5xx.Tests.Modbus
{
    public class ConnectionTests
    {
        [Fact]
        public void ModbusTcp_ReadsAndWrites()
        {
            using var device = new Sensor();
            var sens = new VA500_Modbus();
            sens.ConnectTcp("127.0.0.1", device.Port, 1);
            // GetStatusConn gives 0 while connected and 1 after Disconnect; 12.5 is the flow the
            // Sensor presets at 1000.
            Assert.Equal(0, sens.GetStatusConn());
            Assert.Equal(12.5f, sens.getFlow());
            sens.setRefTemp(20f);
            // The reference temperature lands as a float, high word first, in registers 2046 and
            // 2047.
            Assert.Equal(20f, device.GetFloat(2046));
            sens.Disconnect();
            Assert.Equal(1, sens.GetStatusConn());
        }

        [Fact]
        public void RtuFraming_ReadsAndWrites()
        {
            using var device = new Sensor(rtu: true, slaveAddress: 7);
            var sens = new VA500_Modbus();
            // The Sensor on slave 7 only answers frames addressed to 7 with a valid CRC, so the
            // read and the write below prove both framing and addressing.
            sens.ConnectRtuOverTcp("127.0.0.1", device.Port, 7);
            Assert.Equal("VA500/VA520", sens.getTypeName(sens.GetCodeSignature()));
            Assert.Equal(3.25f, sens.getVelocity());
            sens.setRefPressure(1013.25f);
            Assert.Equal(1013.25f, device.GetFloat(2048));
            sens.Disconnect();
        }

        [Fact]
        public void NothingListening_FailsToConnect()
        {
            int port;
            // Disposing the probe stops its listener, leaving a port that was free a moment ago
            // normally with nothing accepting on it, so the connect fails.
            using (var probe = new Sensor()) port = probe.Port;
            Assert.ThrowsAny<SocketException>(() => new VA500_Modbus().ConnectTcp("127.0.0.1", port, 1));
        }

        [Fact]
        public void NoSerialPort_FailsToConnect()
        {
            // Opening a device path that does not exist fails; any exception type passes.
            Assert.ThrowsAny<Exception>(() => new VA500_Modbus().ConnectSerial(new SerialPort("/dev/no-such-port"), 1));
        }
    }

    public class VA500ModbusTests : SensorTestBase
    {
        [Fact]
        public void ExceptionReplies_SurfaceAsExceptions()
        {
            // Two registers from 65535 would end at 65537, past the 65536 the Sensor holds, so it
            // replies with exception code 2, raised as SlaveException; the secure write below
            // needs four registers from 65534, ending at 65538, and is refused the same way.
            Assert.Throws<SlaveException>(() => Sens.ReadHoldingRegisters(65535, 2));
            // a refused protected write is an InvalidOperationException, which the lock methods ignore
            Assert.Throws<InvalidOperationException>(() => Sens.writeSecureRegister(65534, 1));
        }

        [Fact]
        public void I4_20mA_IsReadFromTheAnalogBoard()
        {
            // The Sensor answers only its own slave address, so this value comes back only if
            // getI4_20mA addresses slave 0xF7 itself, though the library connected with slave 1;
            // the current is the float in registers 0 and 1.
            using var board = new Sensor(slaveAddress: 0xF7);
            board.SetFloat(0, 14.25f);
            Sens.ConnectTcp("127.0.0.1", board.Port, 1);
            Assert.Equal(14.25f, Sens.getI4_20mA());
        }

        [Fact]
        public void ConnectionMode_SendsTheCustomMessage()
        {
            // The Sensor treats function 100 like function 16, so the message is logged as four
            // registers from 65532.
            Sens.setConnectionMode(1);
            var w = Device.Writes.Single(x => x.FunctionCode == 100);
            Assert.Equal(65532, w.Address);
            Assert.Equal(new ushort[] { 0x5175, 0x616C, 0x614E, 0x6F00 }, w.Values); // "QualaNo\0"
        }

        [Fact]
        public void Identity()
        {
            Assert.Equal(Sensor.CodeSignature, Sens.GetCodeSignature());
            Assert.Equal(Sensor.CodeSignature, Sens.GetCodeSigApp());
            Assert.Equal("MUN_1.8", Sens.getTypeName(33333337));
            Assert.Equal("unknown", Sens.getTypeName(0));
            Device.SetU32(12, 1234);
            Device.SetU32(30, 7);
            // Part number and variant are the 32-bit values at 12 and 30, printed as eight decimal
            // digits with leading zeros; brand and company are the NUL-padded texts preset at 22
            // and 32.
            Assert.Equal("00001234", Sens.getPartNum());
            Assert.Equal("00000007", Sens.getVariant());
            Assert.Equal("VA500-T", Sens.getBrandName());
            Assert.Equal("VA", Sens.getCompanyName());
            Assert.Equal(Sensor.Serial.ToString(), Sens.getSerial());

            Sens.setPartNum("4321");
            // The setters take the number as text and write it as a Secure slot to 60024 and
            // 60044, not to the registers it is read from.
            Assert.Equal(Secure(4321), Written(60024));
            Sens.setVariant("9");
            Assert.Equal(Secure(9), Written(60044));

            var date = new DateTime(2024, 5, 17, 8, 30, 0);
            Sens.setCalDate(date);
            // The date is stored as seconds since 1970 with the DateTime's fields taken as UTC,
            // and getCalDate turns the value at register 10 back into an equal DateTime.
            Assert.Equal(Secure(1715934600), Written(60020));
            Device.SetU32(10, 1715934600);
            Assert.Equal(date, Sens.getCalDate());

            Device.SetU32(14, 90061);
            // 90061 seconds is 86400 + 3600 + 60 + 1, one day, hour, minute and second.
            Assert.Equal("1d 1h 1m 1s", Sens.getRTCount());
            Sens.setRunTime(5000);
            Assert.Equal(Secure(5000), Written(60028));
            Device.SetU32(40, 0x81);
            Assert.Equal(0x81u, Sens.getSWOptions());
        }

        [Fact]
        public void MeasuredValues()
        {
            Device.SetU32(1002, 123456);
            Device.SetFloat(1004, 0.75f);
            Device.SetFloat(1042, 4.5f);
            Assert.Equal(12.5f, Sens.getFlow());
            Assert.Equal(3.25f, Sens.getVelocity());
            Assert.Equal(21.5f, Sens.getTemp());
            Assert.Equal(24f, Sens.getSupplyVoltage());
            // Consumption adds the integer at 1002 and the float fraction at 1004: 123456 + 0.75 =
            // 123456.75.
            Assert.Equal(123456.75, Sens.getConsumption());
            Assert.Equal(4.5f, Sens.getPressure());
        }

        [Fact]
        public void Statistics_AndTheirReset()
        {
            Device.SetFloat(1020, 1f);
            Device.SetFloat(1022, 30f);
            Device.SetFloat(1024, 12f);
            Device.SetFloat(1036, 9f);
            Assert.Equal(1f, Sens.getFlowMin());
            Assert.Equal(30f, Sens.getFlowMax());
            Assert.Equal(12f, Sens.getFlowAV());
            Assert.Equal(9f, Sens.getVelocityMax());

            // Each clear is a single zero register: 2116 for min and max, 2118 for the averages.
            Sens.ClearMinMax();
            Sens.ClearAV();
            Assert.Equal(new ushort[] { 0 }, Written(2116));
            Assert.Equal(new ushort[] { 0 }, Written(2118));
        }

        [Fact]
        public void ErrorCode_IsDecoded()
        {
            Assert.Equal("OK", Sens.getErrorcode());
            Device.SetU32(1018, 3);
            // 3 has bits 0 and 1 set yet decodes as Low Voltage, not as the text for 1 alone, so
            // here the lowest set bit does not decide the text.
            Assert.Equal("Low Voltage", Sens.getErrorcode());
            Device.SetU32(1018, 1);
            Assert.Equal("Device not calibrated", Sens.getErrorcode());
            Device.SetU32(1018, 1 << 12);
            Assert.Equal("Sensor Conditioning", Sens.getErrorcode());
            Device.SetU32(1018, 16384);
            // Bit 14 (16384) has no text and comes back as its decimal number.
            Assert.Equal("16384", Sens.getErrorcode());
            Assert.Equal(16384u, Sens.getErrorcodeU32());
        }

        [Fact]
        public void RawAndDiagnosticValues()
        {
            Device.SetFloat(62000, 22.25f);
            Device.SetFloat(62002, 0.5f);
            Device.SetFloat(62016, 7f);
            Device.SetFloat(60540, 1.1f);
            Device.SetText(64004, "dbg");
            Assert.Equal(22.25f, Sens.getTempRaw());
            Assert.Equal(0.5f, Sens.getHeatPwr());
            Assert.Equal(7f, Sens.getNFlow());
            Assert.Equal(1.1f, Sens.getKFactor());
            Assert.Equal("dbg", Sens.getDebug());
        }

        [Fact]
        public void SensorSettings_SettersAndBlockRead()
        {
            Sens.setGasIndex(3);
            Sens.setGasSubType(1);
            Sens.setDiameterUnit(69);
            Sens.setFlowUnit(14);
            Sens.setTemperatureUnit(1);
            Sens.setDiameter(53.1f);
            Sens.setRefTemp(20f);
            Sens.setRefPressure(1000f);
            Sens.setSetAVTime(60);
            Sens.setHeatRating(2.5f);
            Sens.setTempOffset(0.5f);
            Sens.setSetFltType(2);
            // No setter writes the option board, so it is preset at 28 and the block read must
            // return it beside the values the twelve setters wrote.
            Device.SetU32(28, 5);

            SSensorSettings s = Sens.getSensorSettings();
            Assert.Equal(3u, s.GasIndex);
            Assert.Equal(1u, s.GasSubType);
            Assert.Equal(69u, s.UnitLength);
            Assert.Equal(14u, s.UnitFlow);
            Assert.Equal(1u, s.UnitTemp);
            Assert.Equal(53.1f, s.Diameter);
            Assert.Equal(20f, s.RefTemp);
            Assert.Equal(1000f, s.RefPressure);
            Assert.Equal(60u, s.AVTime);
            Assert.Equal(2.5f, s.HeatRating);
            Assert.Equal(0.5f, s.TempOffset);
            Assert.Equal(2u, s.FilterType);
            Assert.Equal(5u, s.OptionBoard);
            Assert.Equal(53.1f, Sens.getDiameter());
        }

        [Fact]
        public void DisplayAndKeypad()
        {
            Sens.setLCD_Rot_Dim_Tout(1, 0, 1, 30);
            Assert.Equal(1u, Sens.getRotateLCD());
            Assert.Equal(0u, Sens.getDimLCD());
            Assert.Equal(1u, Sens.getKeyLock());
            // The arguments are rotation, dimming, key lock and timeout, in that order.
            Assert.Equal(30, Sens.getToutLCD());
            Sens.setLCD_Rot_Dim_Tout(0, 1, 0, 0);
            Assert.Equal(60, Sens.getToutLCD());
            Assert.Equal(1u, Sens.getDimLCD());

            Sens.setBlBrightness(80);
            Assert.Equal(80u, Sens.getBlBrightness());
            Sens.setLanguage(2);
            Assert.Equal(2, Sens.getLanguage());
            Sens.setLocation("Hall 1");
            Assert.Equal("Hall 1", Sens.getLocation());

            Device.SetU32(62022, 100);
            Device.SetU32(62028, 7);
            var keys = Sens.getKeyPadValues();
            Assert.Equal(100, keys.LedRawLeft);
            Assert.Equal(7, keys.LedDifRight);
            Sens.setKeyPadCalValues(0x1234);
            Assert.Equal(0x1234u, Sens.getKeyPadCalValues());
        }

        [Fact]
        public void GasNameParametersAndLoadGas()
        {
            Sens.setGasName(3, "Air");
            // The gas index goes first, then the name packed as Sensor.SetText packs it: two
            // characters a register, high byte first, ending with a NUL.
            Assert.Equal(new ushort[] { 3, 0x4169, 0x7200 }, Written(61026));
            Device.SetText(2524, "Argon");
            // The name of gas 3 is read from the text at 2524, not from where setGasName wrote it.
            Assert.Equal("Argon", Sens.getGasName(3));

            var gp = new SGasParameters { RS = 287.1f, Rho = 1.293f, Nusselt = 1f, Faktor = 1.1f, Offset = 0.1f, HeatRating = 2f, FCA = 0.9f, MediumType = 2 };
            Sens.setGasParameters(gp);
            var back = Sens.getGasParameters();
            Assert.Equal(287.1f, back.RS);
            Assert.Equal(0.9f, back.FCA);
            Assert.Equal(2, back.MediumType);

            Device.SetFloat(60500, 1.5f);
            Device.SetFloat(60504, 2.5f);
            Device.SetU32(60508, 0x4C4F434B);
            Device.SetU32(61010, 2);          // NoCalPoints
            Device.SetFloat(61022, 10f);
            Device.SetFloat(61024, 1f);
            Device.SetFloat(61026, 20f);
            Device.SetFloat(61028, 2f);
            // LoadGas takes the two calibration values from 60500 and 60504, the lock word from
            // 60508 and the point count from 61010; with a count of 2 it reads two float pairs,
            // power then velocity, from 61022 on.
            SCalGas gas = Sens.LoadGas(3);
            Assert.Equal(1.5f, gas.AmbCalVal);
            Assert.Equal(2.5f, gas.HeatCalVal);
            Assert.Equal("LOCK", gas.IsLocked);
            Assert.Equal(2u, gas.CalConditions.NoCalPoints);
            Assert.Equal(2, gas.CalPoints.Count);
            Assert.Equal(20f, gas.CalPoints[1].Pwr);
            Assert.Equal(2f, gas.CalPoints[1].Vel);
        }

        [Fact]
        public void CalibrationConditionsPointsAndCurveCommands()
        {
            var con = new SCALCONDITIONS { RefPressure = 1013.25f, RefTemp = 0f, NoCalPoints = 22, CalType = 4, MinSpeed = 0.1f, CalMethodVersion = 3 };
            Sens.setCalCon(5, con);
            ushort[] w = Written(61000);
            // The curve number 5 and then 22 registers, whose last two hold CalMethodVersion 3
            // high word first.
            Assert.Equal(23, w.Length);
            Assert.Equal(5, w[0]);
            Assert.Equal(new ushort[] { 0, 3 }, w[21..]);

            Device.SetU32(61020, 3);          // CalMethodVersion of the 22-register read
            Device.SetU32(61010, 22);
            // The read does not mirror the write offsets: setCalCon put CalMethodVersion at 61021
            // and 61022, behind the curve number, while GetCalConditions takes it from 61020.
            Assert.Equal(3u, Sens.GetCalConditions().CalMethodVersion);
            Device.SetFloat(61024 + 4, 5f);   // second block, second point: pwr
            Assert.Equal(22, Sens.GetCalPnts(22).Count);
            // Index 21 being the second point of the second block means the first block holds
            // indices 0 to 19.
            Assert.Equal(5f, Sens.GetCalPnts(22)[21].Pwr);
            Assert.Empty(Sens.GetCalPnts(41));

            Sens.setCalPnt(1, 4, 0.25f, 12f);
            // Curve 1, point 4, then 0.25 as 0x3E800000 and 12 as 0x41400000, each high word
            // first.
            Assert.Equal(new ushort[] { 1, 4, 0x3E80, 0, 0x4140, 0 }, Written(61022));
            Sens.startCal();
            Assert.Equal(Secure(1), Written(64456));
            Sens.CopyCalCurve(1, 2);
            // The target curve goes in the high 16 bits and the source in the low: 2 << 16 | 1 =
            // 0x20001.
            Assert.Equal(Secure(0x20001), Written(64460));
            Sens.DeleteCalCurve(2);
            Assert.Equal(Secure(2), Written(64464));
            Sens.SaveDefSettings();
            // startCal, CopyCalCurve, DeleteCalCurve and SaveDefSettings each have their own
            // secure slot, four registers apart from 64456 to 64468.
            Assert.Equal(Secure(0), Written(64468));
            Sens.StartHeaterCalibration();
            Assert.Equal(Secure(0x5A5A), Written(60504));

            Device.SetFloat(20006, 3f);       // check point 2: ref
            Assert.Equal(3f, Sens.GetCheckPnts()[1].Ref);
            var pid = new SCtrSettings { P = 15, I = 33, D = 0, dTH = 20 };
            Sens.setCtrSettings(pid);
            Device.SetU32(60512, ((uint)20 << 24) | ((uint)33 << 8) | 15);
            Assert.Equal(33, Sens.getCtrSettings().I);
            Assert.Equal(20, Sens.getCtrSettings().dTH);
        }

        [Fact]
        public void LocksPasswordOptionsFactoryMode()
        {
            Sens.LockGas();
            Assert.Equal(Secure(0x4C4F434B), Written(60508));
            // Secure puts the low 32 bits first, so 60508 and 60509 hold 0x4C4F and 0x434B and a
            // plain 32-bit read at 60508 sees the whole lock word; that is how IsGasLocked and
            // LoadGas read back what a secure write stored.
            Assert.True(Sens.IsGasLocked());
            Assert.Equal("LOCK", Sens.GetGasLockState());
            Sens.UnLockGas();
            Assert.False(Sens.IsGasLocked());
            Sens.LockDiameter();
            Assert.Equal(Secure(0x4C4F434B), Written(60516));

            Device.SetU32(26, 0b10101);
            cLockState state = Sens.GetLockState();
            Assert.True(state.DiameterLocked);
            Assert.False(state.ConsumptionLocked);
            Assert.True(state.GasLocked);
            Assert.True(state.RefPressureLocked);

            Sens.SetPassword("abcd");
            // The four ASCII bytes form one 32-bit value with the first character in the lowest
            // byte: 'a' is 0x61, so abcd gives 0x64636261.
            Assert.Equal(Secure(0x64636261), Written(60060));
            Sens.SetSWOptions(6);
            Assert.Equal(Secure(6), Written(60064));
            Sens.ActivateSWOption(77);
            Assert.Equal(Secure(77), Written(60068));

            Sens.setFactoryMode();
            Assert.Equal(Secure(Sensor.Serial), Written(64444));
            Sens.quitFactoryMode();
            // Leaving factory mode writes the bitwise complement of the serial as a 64-bit value
            // to the same slot, so its upper half is all ones.
            Assert.Equal(Secure(~(ulong)Sensor.Serial), Written(64444));
            Sens.ClearEEProm();
            Assert.Equal(Secure(Sensor.Serial), Written(64476));
        }

        [Fact]
        public void FlowDirection()
        {
            Sens.SetDirectionLR(true);
            Assert.True(Sens.GetDirectionLR());
            Sens.SetDirectionLR(false);
            Assert.False(Sens.GetDirectionLR());
            Device.SetFloat(62030, -1f);
            Assert.Equal(-1f, Sens.GetDirection());
            Sens.CalibrateDirection();
            Assert.Equal(new ushort[] { 0, 0 }, Written(61080));
        }

        [Fact]
        public void Current4_20mA()
        {
            var set = new mA4_20 { IError = 1 };
            set.CH1.value = 1; set.CH1.Unit = 14; set.CH1.Scale_20mA = 100f;
            set.CH2.value = 3; set.CH2.Scale_4mA = -20f;
            Sens.set4_20mASettings(set);
            // The settings block is 22 registers from 2200; the channel count is preset at 2222,
            // just past it, so the getter reads beyond what the setter writes.
            Assert.Equal(22, Written(2200).Length);
            Device.SetU32(2222, 2);            // number of channels
            mA4_20 back = Sens.get4_20mASettings();
            Assert.Equal(14u, back.CH1.Unit);
            Assert.Equal(100f, back.CH1.Scale_20mA);
            Assert.Equal(-20f, back.CH2.Scale_4mA);
            Assert.Equal(1u, back.IError);
            Assert.Equal(2u, back.nCh);

            Sens.Set4_20mA_CalValue(2, 4.0f, 20.0f);
            // Channel 2, then 4.0 as 0x40800000 and 20.0 as 0x41A00000; the getter reads from
            // 61058 and 61060, not from the registers the setter filled.
            Assert.Equal(new ushort[] { 2, 0x4080, 0, 0x41A0, 0 }, Written(61054));
            Device.SetFloat(61058, 3.9f);
            Device.SetFloat(61060, 20.1f);
            Assert.Equal(20.1f, Sens.Get4_20mA_CalValue(2).Cal20mA);
            Sens.Set4_20mA_I(12f);
            Assert.Equal(12f, Device.GetFloat(61050));
        }

        [Fact]
        public void Relays()
        {
            var relay = new SRelaisSettings { RelayMode = 2, UnitPuls = 24, PulsValue = 0.5f, UnitAlarm = 14, AlmValue = 80f, Hyst = 2f, Lim = 1 };
            Sens.setRelaisSettings(relay);
            var back = Sens.getRelaisSettings();
            Assert.Equal(2u, back.RelayMode);
            Assert.Equal(0.5f, back.PulsValue);
            Assert.Equal(80f, back.AlmValue);
            Assert.Equal(1u, back.Lim);
            Sens.ToggleRelais();
            Assert.Equal(new ushort[] { 0, 0 }, Written(61062));
        }

        [Fact]
        public void Rs485()
        {
            Sens.setRs485(new Rs485Setting { ID = 5, Baud = 3, Par = 2, Stop = 1, ByteOrder = 0xCDAB, Term = 0 });
            // One register each from 2000: ID, baud, parity, stop bits, byte order and
            // termination.
            Assert.Equal(new ushort[] { 5, 3, 2, 1, 0xCDAB, 0 }, Written(2000));
            Device[2001] = 0xFF;               // only the low three bits are the baud rate
            Rs485Setting back = Sens.getRs485();
            Assert.Equal(5, back.ID);
            Assert.Equal(7, back.Baud);
            Assert.Equal(0xCDAB, back.ByteOrder);
        }

        [Fact]
        public void Ethernet()
        {
            Sens.SetEthernetDHCP(true);
            Assert.True(Sens.GetEthernetDHCP());
            Sens.SetIpAddress(0xC0A80A05);
            Sens.SetMask(0xFFFFFF00);
            Assert.Equal(0xC0A80A05u, Sens.GetIpAddress());
            Assert.Equal(0xFFFFFF00u, Sens.GetMask());
            Sens.SetHostName("va500");
            Assert.Equal("va500", Sens.GetHostName());
            Sens.SetMBTCPPort(502);
            Assert.Equal(502u, Sens.GetMBTCPPort());
            Sens.SetMBTWordOrder(1);
            Assert.Equal(1, Sens.GetMBTCWordOrder());

            Sens.SetMac(new uint[] { 0x0011, 0x22334455 });
            // The MAC is written as two Secure slots but read back from the plain registers 3202
            // and 3204, so the test presets those.
            Assert.Equal(Secure(0x0011), Written(60052));
            Assert.Equal(Secure(0x22334455), Written(60056));
            Device.SetU32(3202, 0x0011);
            Device.SetU32(3204, 0x22334455);
            Assert.Equal(new uint[] { 0x0011, 0x22334455 }, Sens.GetMac());
            Sens.SetGatewayMode(0xFFFFFFFF);
            Assert.Equal(new ushort[] { 0xFFFF, 0xFFFF }, Written(65500));
        }

        [Fact]
        public void MBus()
        {
            Sens.SetMBusSet(new MBusDat { PrimAdr = 7, Id = "0000ABCD", Medium = 3, Baudrate = 2, Mfc = "ABC", Units_as_String = true });
            MBusDat back = Sens.GetMBusSet();
            Assert.Equal(7, back.PrimAdr);
            Assert.Equal("0000ABCD", back.Id);
            Assert.Equal("ABC", back.Mfc);
            Assert.True(back.Units_as_String);
            Assert.Equal(3, Sens.GetMBusMedium());
            Assert.Equal("ABC", Sens.GetMBusMFC());

            Sens.SetMBusID("12345678");
            Assert.Equal("12345678", Sens.GetMBusID());
            Sens.SetMBusPrimaryAddress(9);
            Assert.Equal(9, Sens.GetMBusPrimaryAddress());

            Sens.SetMBusValSet(new List<MBusVal> { new MBusVal(0, 14), new MBusVal(7, 10) });
            List<MBusVal> vals = Sens.GetMBusValSet();
            Assert.Equal(2, vals.Count);
            Assert.Equal(7u, vals[1].valueIdx);
            Assert.Equal(10u, vals[1].unitIdx);
            Assert.Equal(2, Sens.getNumOfMBusValues());
            // The register pair at 3018 is the second entry: value index 7, then unit index 10.
            Assert.Equal(new ushort[] { 7, 10 }, Sens.getMBusValueSetting(3018));
        }

        [Fact]
        public void Profibus()
        {
            Sens.SetProfiSet(new ProfiDat { StatAddr = 12 });
            Assert.Equal(12, Sens.GetProfiSet().StatAddr);
            Sens.SetProfiValSet(new List<ProfiVal> { new ProfiVal(1, 2), new ProfiVal(11, 1) });
            List<ProfiVal> vals = Sens.GetProfiValSet();
            Assert.Equal(2, vals.Count);
            Assert.Equal(11u, vals[1].valueIdx);
        }

        [Fact]
        public void IOLink()
        {
            Sens.SetIOLVendorIDAll("1234", "567", "Flow sensor", "VA500", "Thermal mass flow");
            uint vid = 0, did = 0;
            string name = null, id = null, text = null;
            // The getters fill their ref arguments; vendor and device IDs, given as decimal text,
            // come back as numbers.
            Sens.GetIOLVendorIDAll(ref vid, ref did, ref name, ref id, ref text);
            Assert.Equal(1234u, vid);
            Assert.Equal(567u, did);
            Assert.Equal("Flow sensor", name);
            Assert.Equal("VA500", id);
            Assert.Equal("Thermal mass flow", text);

            Sens.SetIOLVendorInfoAll("VA", "Sensors", "http://localhost/va");
            string vend = null, vtext = null, uri = null;
            Sens.GetIOLVendorInfoAll(ref vend, ref vtext, ref uri);
            Assert.Equal("VA", vend);
            Assert.Equal("Sensors", vtext);
            Assert.Equal("http://localhost/va", uri);

            Sens.RestoreIOLDefaults();
            Assert.Equal(new ushort[] { 0xFF00, 0xFF00 }, Written(59004));
        }

        [Fact]
        public void ExternalPressureSensor()
        {
            Device.SetU32(5000, 4711);
            Device.SetFloat(5004, 16f);
            Device.SetU32(5006, 1);
            Device[44] = 1;
            Device[45] = 12;
            Device.SetU32(42, 99);
            // The serial at 5000 is printed as eight digits with leading zeros.
            Assert.Equal("00004711", Sens.GetMediumPresSerial());
            Assert.Equal(16f, Sens.GetMediumPresMax());
            Assert.Equal(VA500_Modbus.PressureSensorType.Absolute, Sens.GetPressureSensorTyp());
            // Registers 44 and 45 hold the two parts of the version, joined with a dot as 1.12.
            Assert.Equal("1.12", Sens.GetExternalSensorSwV());
            Assert.Equal(99u, Sens.GetExternalSensorSerial());
            Sens.setExternalSensorSerialNumber(100);
            Assert.Equal(Secure(100), Written(60088));
            Sens.setPressTypeRelAbs(true);
            Assert.Equal(new ushort[] { 0, 1 }, Written(2068));
        }

        [Fact]
        public void SpecificDataBlock_CarriesCmm500Data()
        {
            var cmm = new CMM500SpecificData { SerialNumber = 42, ElectricSupply = 24f };
            cmm.PressureCoefficients[2].C1 = 0.5f;
            var regs = new ushort[72];
            cmm.ToModbus(ref regs);
            // The 72 registers pass through the Sensor's memory, so this checks that ToModbus and
            // FromModbus agree on where the serial and the coefficients sit.
            Sens.StoreSpecificData(ref regs);

            var read = new ushort[72];
            Sens.GetSpecificData(ref read);
            var back = new CMM500SpecificData();
            back.FromModbus(ref read);
            Assert.Equal(42u, back.SerialNumber);
            Assert.Equal(0.5f, back.PressureCoefficients[2].C1);
        }

        [Fact]
        public void VD5xxCapture()
        {
            Sens.VD5xxStartCapture();
            Assert.True(Sens.VD5xxGetCaptureState());
            Device.SetU32(61084, 3);
            Device[61086] = 10; Device[61087] = 20; Device[61088] = 30;
            Assert.Equal(3u, Sens.VD5xxGetNumberOfSamples());
            // The sample count is the 32-bit value at 61084, and the samples follow from 61086,
            // one register each.
            Assert.Equal(new ushort[] { 10, 20, 30 }, Sens.VD5xxGetRawData(3));
        }

        [Fact]
        public void FlashEraseAndWrite()
        {
            Sens.EraseFlash(0x08060000, 3);
            // Addresses and counts go as 32-bit values, high word first: 0x08060000 becomes 0x0806
            // and 0.
            Assert.Equal(new ushort[] { 0x0806, 0, 0, 3 }, Written(61066));
            Sens.EraseExtFlash(0x10000, 1);
            Assert.Equal(new ushort[] { 1, 0, 0, 1 }, Written(3498));
            Sens.WriteExtFlash(0x100, new ushort[] { 0xAAAA, 0xBBBB });
            // WriteExtFlash puts the 32-bit target address ahead of the data in the same write: 0
            // and 0x100, then the two data words.
            Assert.Equal(new ushort[] { 0, 0x100, 0xAAAA, 0xBBBB }, Written(3500));
        }
    }
}
