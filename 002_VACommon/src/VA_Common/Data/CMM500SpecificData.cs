/*
 * Holds one sensor's serial number, electric supply and three sets of coefficients as bindable
 * properties. It moves them between the objects, a flat array of 16-bit registers and a
 * calibration JSON file. ToModbus and FromModbus walk the same fixed order: serial, supply, line
 * pressure, pressure, then temperature. Each 32-bit value is split into two words through an
 * overlaid struct. The item counts set in the constructor fix the register layout, so both
 * directions must agree on them. ImportFromJson fills the same item objects in place.
 */
using MvvmFoundation.Wpf;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.ObjectModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;

namespace VA_Common.Data
{
    public class CMM500SpecificData : ObservableObject
    {
        /// <summary>
        /// Lays a float, a uint, two 16-bit halves and four bytes over the same four bytes. Writing
        /// one field and reading another therefore reinterprets the bits without any numeric
        /// conversion. Which byte lands in which half follows the host's byte order.
        /// </summary>
        [StructLayout(LayoutKind.Explicit)]
        private struct FLOAT_UNION
        {
            [FieldOffset(0)]
            public byte b0;
            [FieldOffset(1)]
            public byte b1;
            [FieldOffset(2)]
            public byte b2;
            [FieldOffset(3)]
            public byte b3;
            [FieldOffset(0)]
            public ushort ushortVal0;
            [FieldOffset(2)]
            public ushort ushortVal1;
            [FieldOffset(0)]
            public uint dwordVal;
            [FieldOffset(0)]
            public float floatVal;
        }

        private ObservableCollection<TemperatureCoefItem> _TemperatureCoefficients;

        public ObservableCollection<TemperatureCoefItem> TemperatureCoefficients
        {
            get { return _TemperatureCoefficients; }
            set { _TemperatureCoefficients = value; RaisePropertyChanged("TemperatureCoefficients"); }
        }


        private ObservableCollection<PressureCoefItem> _PressureCoefficients;

        public ObservableCollection<PressureCoefItem> PressureCoefficients
        {
            get { return _PressureCoefficients; }
            set { _PressureCoefficients = value; RaisePropertyChanged("PressureCoefficients"); }
        }


        private ObservableCollection<LinePressureItem> _LinePressureCoefficients;

        public ObservableCollection<LinePressureItem> LinePressureCoefficients
        {
            get { return _LinePressureCoefficients; }
            set { _LinePressureCoefficients = value; RaisePropertyChanged("LinePressureCoefficients"); }
        }


        /// <summary>
        /// Creates four temperature items and four pressure items named a to d, plus one line
        /// pressure item. This gives a register block of 2 + 2 + 1×4 + 4×8 + 4×8 = 72 words.
        /// </summary>
        public CMM500SpecificData()
        {
            _TemperatureCoefficients = new ObservableCollection<TemperatureCoefItem>
            {
                new TemperatureCoefItem("a"),
                new TemperatureCoefItem("b"),
                new TemperatureCoefItem("c"),
                new TemperatureCoefItem("d")
            };

            _PressureCoefficients = new ObservableCollection<PressureCoefItem>
            {
                new PressureCoefItem("a"),
                new PressureCoefItem("b"),
                new PressureCoefItem("c"),
                new PressureCoefItem("d")
            };

            _LinePressureCoefficients = new ObservableCollection<LinePressureItem>
            {
                new LinePressureItem("a"),
            };


        }

        private uint _SerialNumber;

        public uint SerialNumber
        {
            get { return _SerialNumber; }
            set { _SerialNumber = value; RaisePropertyChanged("SerialNumber"); }
        }


        private float _ElectricSupply;

        public float ElectricSupply
        {
            get { return _ElectricSupply; }
            set { _ElectricSupply = value; RaisePropertyChanged("ElectricSupply"); }
        }

        /// <summary>
        /// Swaps the two bytes inside each 16-bit half and keeps the halves in place, so bytes 01
        /// 02 03 04 become 02 01 04 03. Applying it twice gives back the input, which lets the
        /// write and read helpers share it.
        /// </summary>
        private FLOAT_UNION BigLittleEndianCorrection(FLOAT_UNION data)
        {
            byte[] buf;
            buf = new byte[4];
            buf[0] = data.b0;
            buf[1] = data.b1;
            buf[2] = data.b2;
            buf[3] = data.b3;
            Array.Reverse(buf, 0, 2);
            Array.Reverse(buf, 2, 2);
            data.b0 = buf[0];
            data.b1 = buf[1];
            data.b2 = buf[2];
            data.b3 = buf[3];
            return data;
        }

        /// <summary>
        /// Writes the value as two words starting at index and leaves index two further on, so
        /// successive calls fill the array back to back. An array too short for both words throws
        /// IndexOutOfRangeException.
        /// </summary>
        public void WrFloat(ref ushort[] buf, ref int index, float dat)
        {
            FLOAT_UNION myFLOAT;
            myFLOAT = new FLOAT_UNION();
            myFLOAT.floatVal = dat;
            myFLOAT = BigLittleEndianCorrection(myFLOAT);
            buf[index++] = myFLOAT.ushortVal0;
            buf[index++] = myFLOAT.ushortVal1;
        }

        /// <summary>
        /// Reads two words from index, advances it by two and undoes the byte swap, so words
        /// written by WrFloat return the identical bit pattern.
        /// </summary>
        public float RdFloat(ushort[] dat, ref int index)
        {
            FLOAT_UNION myFLOAT;
            myFLOAT = new FLOAT_UNION();
            myFLOAT.ushortVal0 = dat[index++];
            myFLOAT.ushortVal1 = dat[index++];
            myFLOAT = BigLittleEndianCorrection(myFLOAT);
            return myFLOAT.floatVal;
        }

        /// <summary>
        /// Uses the same layout as WrFloat. On a little-endian host, 0x12345678 is stored as bytes
        /// 78 56 34 12, swapped to 56 78 12 34, and written as 0x7856 then 0x1234, so the low half
        /// comes first.
        /// </summary>
        public void WrU32(ref ushort[] buf, ref int index, uint dat)
        {
            FLOAT_UNION myUINT;
            myUINT = new FLOAT_UNION();
            myUINT.dwordVal = dat;
            myUINT = BigLittleEndianCorrection(myUINT);
            buf[index++] = myUINT.ushortVal0;
            buf[index++] = myUINT.ushortVal1;
        }

        public uint RdU32(ushort[] dat, ref int index)
        {
            FLOAT_UNION myUINT;
            myUINT = new FLOAT_UNION();
            myUINT.ushortVal0 = dat[index++];
            myUINT.ushortVal1 = dat[index++];
            myUINT = BigLittleEndianCorrection(myUINT);
            return myUINT.dwordVal;
        }


        /// <summary>
        /// Always starts at word 0 and needs an array of at least 72 words with the default item
        /// counts. The array is filled in place, and words after the last coefficient are left as
        /// they were.
        /// </summary>
        public void ToModbus(ref ushort[] data)
        {
            int index = 0;
            WrU32(ref data, ref index, _SerialNumber);
            WrFloat(ref data, ref index, _ElectricSupply);

            foreach (LinePressureItem item in _LinePressureCoefficients)
            {
                WrFloat(ref data, ref index, item.C0);
                WrFloat(ref data, ref index, item.C1);
            }

            foreach (PressureCoefItem item in _PressureCoefficients)
            {
                WrFloat(ref data, ref index, item.C0);
                WrFloat(ref data, ref index, item.C1);
                WrFloat(ref data, ref index, item.C2);
                WrFloat(ref data, ref index, item.C3);
            }

            foreach (TemperatureCoefItem item in _TemperatureCoefficients)
            {
                WrFloat(ref data, ref index, item.C0);
                WrFloat(ref data, ref index, item.C1);
                WrFloat(ref data, ref index, item.C2);
                WrFloat(ref data, ref index, item.C3);
            }
        }

        /// <summary>
        /// Reads in the same order that ToModbus writes and assigns through the properties, so each
        /// value raises its own change notification. The existing items are updated rather than
        /// replaced, so views bound to the collections keep their references.
        /// </summary>
        public void FromModbus(ref ushort[] data)
        {
            int index = 0;
            SerialNumber = RdU32(data, ref index);
            ElectricSupply = RdFloat(data, ref index);

            foreach (LinePressureItem item in _LinePressureCoefficients)
            {
                item.C0 = RdFloat(data, ref index);
                item.C1 = RdFloat(data, ref index);
            }

            foreach (PressureCoefItem item in _PressureCoefficients)
            {
                item.C0 = RdFloat(data, ref index);
                item.C1 = RdFloat(data, ref index);
                item.C2 = RdFloat(data, ref index);
                item.C3 = RdFloat(data, ref index);
            }

            foreach (TemperatureCoefItem item in _TemperatureCoefficients)
            {
                item.C0 = RdFloat(data, ref index);
                item.C1 = RdFloat(data, ref index);
                item.C2 = RdFloat(data, ref index);
                item.C3 = RdFloat(data, ref index);
            }
        }


        /// <summary>
        /// Sets the reader's culture so number parsing does not depend on the machine's regional
        /// settings. A missing key makes one of the chained lookups throw, and values assigned
        /// before that point stay changed.
        /// </summary>
        public void ImportFromJson(string path)
        {
            using (StreamReader sr = File.OpenText(path))
            {
                using (JsonTextReader reader = new JsonTextReader(sr))
                {
                    reader.Culture = new CultureInfo("en-US");
                    JObject j = (JObject)JToken.ReadFrom(reader);

                    SerialNumber = j["header"]["serialNumber"].ToObject<uint>();

                    ElectricSupply = j["header"]["electricSupply"]["magnitude"].ToObject<float>();

                    // Pressure and temperature coefficients are read as arrays of rows. There is
                    // one row per item in collection order, with four columns for C0 to C3, so
                    // fewer rows or columns throw.
                    JToken jPressCoef = j["compensationMethods"]["mathematicalModels"]["MM0338"]["parts"]["pressure"]["coefficients"];
                    JToken jTempCoef = j["compensationMethods"]["mathematicalModels"]["MM0338"]["parts"]["temperature"]["coefficients"];
                    JToken jPressureDepCoef = j["compensationMethods"]["mathematicalModels"]["MM0338"]["parts"]["linePressureDependency"]["coefficients"];

                    int index;

                    index = 0;
                    foreach (PressureCoefItem item in _PressureCoefficients)
                    {
                        item.C0 = jPressCoef[index][0].ToObject<float>();
                        item.C1 = jPressCoef[index][1].ToObject<float>();
                        item.C2 = jPressCoef[index][2].ToObject<float>();
                        item.C3 = jPressCoef[index][3].ToObject<float>();
                        index++;
                    }

                    index = 0;
                    foreach (TemperatureCoefItem item in _TemperatureCoefficients)
                    {
                        item.C0 = jTempCoef[index][0].ToObject<float>();
                        item.C1 = jTempCoef[index][1].ToObject<float>();
                        item.C2 = jTempCoef[index][2].ToObject<float>();
                        item.C3 = jTempCoef[index][3].ToObject<float>();
                        index++;
                    }

                    // Line pressure coefficients are read as a column of one-value rows. The
                    // single item takes C0 from row 0 and C1 from row 1, so [[0.5],[1.2]] gives C0
                    // = 0.5 and C1 = 1.2.
                    index = 0;
                    foreach (LinePressureItem item in LinePressureCoefficients)
                    {
                        item.C0 = jPressureDepCoef[index][0].ToObject<float>();
                        item.C1 = jPressureDepCoef[index + 1][0].ToObject<float>();
                        index++;
                    }

        }
        }
        }


    }
}
