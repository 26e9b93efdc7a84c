/*
 * Covers the data helpers: tolerance and flow rounding in VA5xxTol, material numbers from Matnr,
 * and the CMM500 JSON import with its Modbus register round trip. It also tests the 4–20 mA option
 * channels, the unit and M-Bus lookup tables, change notification on the flammable unit lists, and
 * PID presets from VA5xxPID. Each test builds its own objects, and the only outside resource is a
 * uniquely named temporary file.
 */
using System;
using System.Collections.Generic;
using System.IO;
using VA500_ModbusLib;
using VA500Common.Data;
using VA_Common.Data;
using VA_Common.Evrato;
using VA_Common.Tolerance;
using Xunit;

namespace VA5xx.Tests.VACommon
{
    public class DataTests
    {
        [Fact]
        public void Tolerance_RelativeAbsoluteAndUnknownPrecision()
        {
            // The values match reading plus span offset: 1.5 % of 10 plus 0.3 % of 100 is 0.45,
            // which is 4.5 % of 10. At a reading of 0 only the 0.3 is left. At 1.0 %, -20 counts
            // by its size, giving 0.2 + 0.3 = 0.5.
            Assert.Equal(4.5f, VA5xxTol.GetToleranceRelative(10f, 100f, E_PREC.PREC__1_5), 4);
            Assert.Equal(0.3f, VA5xxTol.GetToleranceRelative(0f, 100f, E_PREC.PREC__1_5), 4);
            Assert.Equal(0.5f, VA5xxTol.GetToleranceAbsolut(-20f, 100f, E_PREC.PREC__1_0), 4);
            // A precision class with no rule throws instead of returning a value.
            Assert.Throws<NotImplementedException>(() => VA5xxTol.GetToleranceAbsolut(1f, 1f, E_PREC.PREC__4_0));
        }

        [Fact]
        public void RoundFlow_RoundsDownToFive_AndBelow15InLitrePerMinuteSteps()
        {
            // 17.9 drops to the multiple of 5 below it, while 10, which is under 15, comes back as
            // 9.9.
            Assert.Equal(15f, VA5xxTol.RoundFlow(17.9f));
            Assert.Equal(9.9f, VA5xxTol.RoundFlow(10f), 4);
        }

        [Fact]
        public void Matnr_BuildsMaterialNumbers()
        {
            var m = new Matnr();
            // A five-character first argument gives undef., and an unknown suffix number puts
            // undef after the dot. A non-numeric suffix throws FormatException, as it is parsed as
            // a number.
            Assert.Equal("920040.00010", m.GetEvratoMatNr("00070001", "2"));
            Assert.Equal("9E1008.0", m.GetEvratoMatNr("00070003", "9"));
            Assert.Equal("undef.", m.GetEvratoMatNr("70001", "1"));
            Assert.Equal("920040.undef", m.GetEvratoMatNr("00070001", "99"));
            Assert.Throws<FormatException>(() => m.GetEvratoMatNr("00070001", "x"));
        }

        [Fact]
        public void Cmm500_ImportsJson_AndRoundTripsRegisters()
        {
            // The GUID name keeps runs from sharing the file; it is deleted right after import,
            // and the asserts that follow read only the loaded object.
            string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".json");
            string rows = "[[1,2,3,4],[5,6,7,8],[9,10,11,12],[13,14,15,16]]";
            // 305419896 is 0x12345678; the temperature rows repeat the pressure rows with the
            // first value negated, and the line-pressure block has two one-value rows.
            File.WriteAllText(path, "{\"header\":{\"serialNumber\":305419896,\"electricSupply\":{\"magnitude\":24.0}},"
                + "\"compensationMethods\":{\"mathematicalModels\":{\"MM0338\":{\"parts\":{"
                + "\"pressure\":{\"coefficients\":" + rows + "},"
                + "\"temperature\":{\"coefficients\":" + rows.Replace("[1,", "[-1,") + "},"
                + "\"linePressureDependency\":{\"coefficients\":[[0.5],[1.25]]}}}}}}");
            var data = new CMM500SpecificData();
            data.ImportFromJson(path);
            File.Delete(path);

            Assert.Equal(0x12345678u, data.SerialNumber);
            Assert.Equal(24f, data.ElectricSupply);
            // Row 1's fourth entry is 8, so rows become array entries and columns become C0–C3;
            // the two line-pressure rows land in C0 and C1 of entry 0.
            Assert.Equal(8f, data.PressureCoefficients[1].C3);
            Assert.Equal(-1f, data.TemperatureCoefficients[0].C0);
            Assert.Equal(0.5f, data.LinePressureCoefficients[0].C0);
            Assert.Equal(1.25f, data.LinePressureCoefficients[0].C1);

            var regs = new ushort[72];
            data.ToModbus(ref regs);
            // The serial 0x12345678 is written low word first with each word byte-swapped (0x5678
            // → 0x7856, 0x1234 → 0x3412), and 24f, which is 0x41C00000, becomes 0x0000, 0xC041.
            Assert.Equal(new ushort[] { 0x7856, 0x3412, 0x0000, 0xC041 }, regs[..4]);
            var back = new CMM500SpecificData();
            // FromModbus on a fresh object reads the same registers back into equal values.
            back.FromModbus(ref regs);
            Assert.Equal(data.SerialNumber, back.SerialNumber);
            Assert.Equal(16f, back.PressureCoefficients[3].C3);
            Assert.Equal(-1f, back.TemperatureCoefficients[0].C0);
            Assert.Equal(1.25f, back.LinePressureCoefficients[0].C1);
        }

        [Fact]
        public void mA_4_20_OptionSelectsUnits_AndAutoScale()
        {
            var ma = new mA_4_20();
            ma.OptionValue = 1;
            // Option 1 chooses the flow unit list and m³/h, and option 2 gives m/s; option 0
            // empties the list while Unit still reads m/s.
            Assert.Equal(SSUnits.SunitFlow, ma.Units);
            Assert.Equal("m³/h", ma.Unit);
            ma.OptionValue = 2;
            Assert.Equal("m/s", ma.Unit);
            ma.OptionValue = 0;
            Assert.Empty(ma.Units);
            Assert.Equal("m/s", ma.Unit);

            // Calling twice adds Pressure only once, after the four fixed options.
            ma.SetPressureOption();
            ma.SetPressureOption();
            Assert.Equal(new List<string> { "none", "Flow", "Velocity", "Temperature", "Pressure" }, ma.OptionValues);

            // Scale 0 turns auto-scaling on with manual range 0; scale 5 yields manual range 1.
            ma.setAutoScale(0);
            Assert.True(ma.AutoScale);
            Assert.Equal(0u, ma.getManRange());
            ma.setAutoScale(5);
            Assert.Equal(1u, ma.getManRange());
        }

        [Fact]
        public void OptionBoards_ChannelsKeepTheirOwnUnits()
        {
            var boards = new OptionBoards();
            // Temperature (3) on one channel and pressure (4) on the other give °C and mbar side
            // by side.
            boards.CH1_4_20.OptionValue = 3;
            boards.CH2_4_20.OptionValue = 4;
            Assert.Equal("°C", boards.CH1_4_20.Unit);
            Assert.Equal("mbar", boards.CH2_4_20.Unit);
        }

        [Fact]
        public void Units_LookUpsAndFlammableLists()
        {
            Assert.Equal("mbar", SSUnits.getUnitName(37));
            Assert.Equal(19u, SSUnits.getUnitIndex("Nm³/h"));
            // A name missing from the table yields 0xFF rather than throwing.
            Assert.Equal(0xFFu, SSUnits.getUnitIndex("Pa"));
            Assert.True(SSUnits.IsUnitOfType(SSUnits.SunitPres, "psi"));
            Assert.False(SSUnits.IsUnitOfType(SSUnits.SunitPres, "°C"));

            var units = new SUnits();
            var changed = new List<string>();
            units.PropertyChanged += (s, e) => changed.Add(e.PropertyName);
            // Turning the flag off removes kW and kWh from the flow and consumption lists, and
            // turning it on adds them back. The collected names span both calls, so the asserts
            // cannot tell which call raised them.
            units.UpdateUnitFlamable(false);
            Assert.DoesNotContain("kW", units.SunitFlow);
            Assert.DoesNotContain("kWh", units.SunitConsumption);
            units.UpdateUnitFlamable(true);
            Assert.Contains("kW", units.SunitFlow);
            Assert.Contains("kWh", units.SunitConsumption);
            Assert.Contains("SunitFlow", changed);
            Assert.Contains("SunitConsumption", changed);
        }

        [Fact]
        public void MBusDictionaries()
        {
            // Each lookup maps a table index to its display name.
            Assert.Equal("9600", SMBusBaud.getBaudrateName(2));
            Assert.Equal("Gas", SMBusMedium.getMediumName(3));
            Assert.Equal("Velocity", SMBusValue.getValueName(7));
        }

        [Fact]
        public void GetPID_FillsKnownSignatures_AndLeavesUnknownUntouched()
        {
            var pid = new SCtrSettings();
            // Both known signatures fill the preset and return true.
            Assert.True(VA5xxPID.GetPID(300, 44443343, ref pid));
            Assert.Equal(new byte[] { 5, 10, 0, 8 }, new[] { pid.P, pid.I, pid.D, pid.dTH });
            Assert.True(VA5xxPID.GetPID(120, 44404444, ref pid));
            Assert.Equal(180, pid.P);

            // An unknown signature returns false; because pid is reused, it shows P keeps the 180
            // set before.
            Assert.False(VA5xxPID.GetPID(120, 12345, ref pid));
            Assert.Equal(180, pid.P);
        }
    }
}
