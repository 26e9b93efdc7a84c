/*
 * Rebuilds the list of pipe diameters offered for a sensor type and picks a default entry.
 * FillDiameter empties the shared _Diameter collection, appends DiameterInfo entries (diameter
 * type, label and two float values) in a fixed order for the chosen sensor, assigns the collection
 * to Diameter and then sets DiaIdx. DiaIdx is a position in that list, not a diameter type. So
 * each default depends on the exact order and count of the entries added before it, and on
 * SensordataIsSelected for VA500.
 */
using FlowCalc.Data;
using MvvmFoundation.Wpf;
using System.Windows;

namespace FlowCalc.ViewModel
{
    public partial class FlowCalcVM : ObservableObject
    {
        /// <summary>
        /// The switch has no default branch. For a sensor type not listed below, _Diameter is left
        /// empty, while Diameter and DiaIdx keep whatever values they had before.
        /// </summary>
        void FillDiameter(E_SENS_TYP eSensTyp)
        {
            // Every case rebuilds from an empty collection, so entries from the previously
            // selected sensor never remain mixed in.
            _Diameter.Clear();
            switch (eSensTyp)
            {
                case E_SENS_TYP.VA500:
                    // for Combo USERDEF
                    _Diameter.Add(new DiameterInfo(E_DIA_TYP.USERDEF, "USERDEF", float.NaN, float.NaN));
                    _Diameter.Add(new DiameterInfo(E_DIA_TYP.D0Z25, "1/4\"", 8.9f, 8.9f));
                    // Leaving out 3/8" when sensor data is selected shifts every later entry down
                    // by one position, which is why the default index below differs between the
                    // two branches.
                    if (!SensordataIsSelected)
                    {
                        _Diameter.Add(new DiameterInfo(E_DIA_TYP.D0Z38, "3/8\"", 12.5f, 12.5f));
                    }
                    _Diameter.Add(new DiameterInfo(E_DIA_TYP.D0Z5, "1/2\"", 16.1f, 16.1f));
                    _Diameter.Add(new DiameterInfo(E_DIA_TYP.D0Z75, "3/4\"", 21.7f, 21.7f));
                    _Diameter.Add(new DiameterInfo(E_DIA_TYP.D1Z, "1\"", 27.3f, 27.3f));
                    _Diameter.Add(new DiameterInfo(E_DIA_TYP.D1Z25, "1 1/4\"", 36, 36));
                    _Diameter.Add(new DiameterInfo(E_DIA_TYP.D1Z5, "1 1/2\"", 41.9f, 41.9f));
                    _Diameter.Add(new DiameterInfo(E_DIA_TYP.D2Z, "2\"", 53.1f, 53.1f));
                    _Diameter.Add(new DiameterInfo(E_DIA_TYP.D2Z5, "2 1/2\"", 68.9f, 68.9f));
                    _Diameter.Add(new DiameterInfo(E_DIA_TYP.D3Z, "3\"", 80.9f, 80.9f));
                    _Diameter.Add(new DiameterInfo(E_DIA_TYP.D4Z, "4\"", 110, 110));
                    _Diameter.Add(new DiameterInfo(E_DIA_TYP.D5Z, "5\"", 133.7f, 133.7f));
                    _Diameter.Add(new DiameterInfo(E_DIA_TYP.D6Z, "6\"", 159.3f, 159.3f));
                    _Diameter.Add(new DiameterInfo(E_DIA_TYP.D8Z, "8\"", 200, 200));
                    _Diameter.Add(new DiameterInfo(E_DIA_TYP.D10Z, "10\"", 250, 250));
                    _Diameter.Add(new DiameterInfo(E_DIA_TYP.D12Z, "12\"", 300, 300));
                    // DiaIdx is set only after the list is complete and assigned, so the index
                    // refers to the new entries.
                    Diameter = _Diameter;

                    // Both branches select 2". Without sensor data the list runs USERDEF(0),
                    // 1/4"(1), 3/8"(2), 1/2"(3), 3/4"(4), 1"(5), 1 1/4"(6), 1 1/2"(7), 2"(8). With
                    // sensor data 3/8" is missing, so 2" sits at 7.
                    if (!SensordataIsSelected)
                    {
                        DiaIdx = 8;
                    }
                    else
                    {
                        DiaIdx = 7;
                    }
                    break;

                // This list has no USERDEF entry, so index 0 is a real diameter.
                case E_SENS_TYP.VA520:
                    // Unlike the other entries, 1/4" here carries two different values, 5 and 8.9,
                    // rather than the same value twice.
                    _Diameter.Add(new DiameterInfo(E_DIA_TYP.D0Z25, "1/4\"", 5, 8.9f));
                    _Diameter.Add(new DiameterInfo(E_DIA_TYP.D0Z38, "3/8\"", 12.5f, 12.5f));
                    _Diameter.Add(new DiameterInfo(E_DIA_TYP.D0Z5, "1/2\"", 16.1f, 16.1f));
                    _Diameter.Add(new DiameterInfo(E_DIA_TYP.D0Z75, "3/4\"", 21.7f, 21.7f));
                    _Diameter.Add(new DiameterInfo(E_DIA_TYP.D1Z, "1\"", 27.3f, 27.3f));
                    _Diameter.Add(new DiameterInfo(E_DIA_TYP.D1Z25, "1 1/4\"", 36, 36));
                    _Diameter.Add(new DiameterInfo(E_DIA_TYP.D1Z5, "1 1/2\"", 41.9f, 41.9f));
                    _Diameter.Add(new DiameterInfo(E_DIA_TYP.D2Z, "2\"", 53.1f, 53.1f));
                    _Diameter.Add(new DiameterInfo(E_DIA_TYP.D2Z5, "2 1/2\"", 68.9f, 68.9f));
                    _Diameter.Add(new DiameterInfo(E_DIA_TYP.D3Z, "3\"", 80.9f, 80.9f));
                    Diameter = _Diameter;
                    // Index 6 is 1 1/2": 1/4"(0), 3/8"(1), 1/2"(2), 3/4"(3), 1"(4), 1 1/4"(5), 1
                    // 1/2"(6).
                    DiaIdx = 6;
                    break;

                case E_SENS_TYP.VA521:
                    _Diameter.Add(new DiameterInfo(E_DIA_TYP.D0Z5, "1/2\"", 16.1f, 16.1f));
                    _Diameter.Add(new DiameterInfo(E_DIA_TYP.D0Z75, "3/4\"", 21.7f, 21.7f));
                    _Diameter.Add(new DiameterInfo(E_DIA_TYP.D1Z, "1\"", 27.3f, 27.3f));
                    _Diameter.Add(new DiameterInfo(E_DIA_TYP.D1Z25, "1 1/4\"", 36, 36));
                    _Diameter.Add(new DiameterInfo(E_DIA_TYP.D1Z5, "1 1/2\"", 41.9f, 41.9f));
                    _Diameter.Add(new DiameterInfo(E_DIA_TYP.D2Z, "2\"", 53.1f, 53.1f));
                    Diameter = _Diameter;
                    // Index 5 is the last entry, 2": 1/2"(0), 3/4"(1), 1"(2), 1 1/4"(3), 1
                    // 1/2"(4), 2"(5).
                    DiaIdx = 5;
                    break;
                case E_SENS_TYP.VA525:
                    // Same split 1/4" values as VA520, but there is no 3/8" entry after it.
                    _Diameter.Add(new DiameterInfo(E_DIA_TYP.D0Z25, "1/4\"", 5, 8.9f));
                    _Diameter.Add(new DiameterInfo(E_DIA_TYP.D0Z5, "1/2\"", 16.1f, 16.1f));
                    _Diameter.Add(new DiameterInfo(E_DIA_TYP.D0Z75, "3/4\"", 21.7f, 21.7f));
                    _Diameter.Add(new DiameterInfo(E_DIA_TYP.D1Z, "1\"", 27.3f, 27.3f));
                    _Diameter.Add(new DiameterInfo(E_DIA_TYP.D1Z25, "1 1/4\"", 36, 36));
                    _Diameter.Add(new DiameterInfo(E_DIA_TYP.D1Z5, "1 1/2\"", 41.9f, 41.9f));
                    _Diameter.Add(new DiameterInfo(E_DIA_TYP.D2Z, "2\"", 53.1f, 53.1f));
                    Diameter = _Diameter;
                    // Index 6 is the last entry, 2": 1/4"(0), 1/2"(1), 3/4"(2), 1"(3), 1 1/4"(4),
                    // 1 1/2"(5), 2"(6).
                    DiaIdx = 6;
                    break;
                case E_SENS_TYP.VA550: // Combo:(1/4“ bis 12“)
                    // Same range as VA500 without sensor data, but with no 3/8" entry, so
                    // positions after 1/4" are one lower than in that list.
                    _Diameter.Add(new DiameterInfo(E_DIA_TYP.USERDEF, "USERDEF", float.NaN, float.NaN));
                    _Diameter.Add(new DiameterInfo(E_DIA_TYP.D0Z25, "1/4\"", 8.9f, 8.9f));
                    _Diameter.Add(new DiameterInfo(E_DIA_TYP.D0Z5, "1/2\"", 16.1f, 16.1f));
                    _Diameter.Add(new DiameterInfo(E_DIA_TYP.D0Z75, "3/4\"", 21.7f, 21.7f));
                    _Diameter.Add(new DiameterInfo(E_DIA_TYP.D1Z, "1\"", 27.3f, 27.3f));
                    _Diameter.Add(new DiameterInfo(E_DIA_TYP.D1Z25, "1 1/4\"", 36, 36));
                    _Diameter.Add(new DiameterInfo(E_DIA_TYP.D1Z5, "1 1/2\"", 41.9f, 41.9f));
                    _Diameter.Add(new DiameterInfo(E_DIA_TYP.D2Z, "2\"", 53.1f, 53.1f));
                    _Diameter.Add(new DiameterInfo(E_DIA_TYP.D2Z5, "2 1/2\"", 68.9f, 68.9f));
                    _Diameter.Add(new DiameterInfo(E_DIA_TYP.D3Z, "3\"", 80.9f, 80.9f));
                    _Diameter.Add(new DiameterInfo(E_DIA_TYP.D4Z, "4\"", 110f, 110f));
                    _Diameter.Add(new DiameterInfo(E_DIA_TYP.D5Z, "5\"", 133.7f, 133.7f));
                    _Diameter.Add(new DiameterInfo(E_DIA_TYP.D6Z, "6\"", 159.3f, 159.3f));
                    _Diameter.Add(new DiameterInfo(E_DIA_TYP.D8Z, "8\"", 200f, 200f));
                    _Diameter.Add(new DiameterInfo(E_DIA_TYP.D10Z, "10\"", 250f, 250f));
                    _Diameter.Add(new DiameterInfo(E_DIA_TYP.D12Z, "12\"", 300f, 300f));
                    Diameter = _Diameter;
                    // Index 7 is 2": USERDEF(0), 1/4"(1), 1/2"(2), 3/4"(3), 1"(4), 1 1/4"(5), 1
                    // 1/2"(6), 2"(7).
                    DiaIdx = 7;
                    break;
                case E_SENS_TYP.VA570:
                    _Diameter.Add(new DiameterInfo(E_DIA_TYP.D0Z5, "1/2\"", 16.1f, 16.1f));
                    _Diameter.Add(new DiameterInfo(E_DIA_TYP.D0Z75, "3/4\"", 21.7f, 21.7f));
                    _Diameter.Add(new DiameterInfo(E_DIA_TYP.D1Z, "1\"", 27.3f, 27.3f));
                    _Diameter.Add(new DiameterInfo(E_DIA_TYP.D1Z25, "1 1/4\"", 36, 36));
                    _Diameter.Add(new DiameterInfo(E_DIA_TYP.D1Z5, "1 1/2\"", 41.9f, 41.9f));
                    _Diameter.Add(new DiameterInfo(E_DIA_TYP.D2Z, "2\"", 53.1f, 53.1f));
                    _Diameter.Add(new DiameterInfo(E_DIA_TYP.D2Z5, "2 1/2\"", 68.9f, 68.9f));
                    _Diameter.Add(new DiameterInfo(E_DIA_TYP.D3Z, "3\"", 80.9f, 80.9f));
                    Diameter = _Diameter;
                    // Index 5 is 2", here followed by 2 1/2" and 3": 1/2"(0), 3/4"(1), 1"(2), 1
                    // 1/4"(3), 1 1/2"(4), 2"(5).
                    DiaIdx = 5;
                    break;
                case E_SENS_TYP.VA571:
                    _Diameter.Add(new DiameterInfo(E_DIA_TYP.D0Z5, "1/2\"", 16.1f, 16.1f));
                    _Diameter.Add(new DiameterInfo(E_DIA_TYP.D0Z75, "3/4\"", 21.7f, 21.7f));
                    _Diameter.Add(new DiameterInfo(E_DIA_TYP.D1Z, "1\"", 27.3f, 27.3f));
                    _Diameter.Add(new DiameterInfo(E_DIA_TYP.D1Z25, "1 1/4\"", 36, 36));
                    _Diameter.Add(new DiameterInfo(E_DIA_TYP.D1Z5, "1 1/2\"", 41.9f, 41.9f));
                    _Diameter.Add(new DiameterInfo(E_DIA_TYP.D2Z, "2\"", 53.1f, 53.1f));
                    Diameter = _Diameter;
                    // Same six entries as VA521, so index 5 is again the last entry, 2".
                    DiaIdx = 5;
                    break;

                case E_SENS_TYP.VD500_550:
                    // Starts at 3/4" after USERDEF, so the inch entries begin at position 1 with a
                    // larger size than in the other combo lists.
                    _Diameter.Add(new DiameterInfo(E_DIA_TYP.USERDEF, "USERDEF", float.NaN, float.NaN));
                    _Diameter.Add(new DiameterInfo(E_DIA_TYP.D0Z75, "3/4\"", 21.7f, 21.7f));
                    _Diameter.Add(new DiameterInfo(E_DIA_TYP.D1Z, "1\"", 27.3f, 27.3f));
                    _Diameter.Add(new DiameterInfo(E_DIA_TYP.D1Z25, "1 1/4\"", 36, 36));
                    _Diameter.Add(new DiameterInfo(E_DIA_TYP.D1Z5, "1 1/2\"", 41.9f, 41.9f));
                    _Diameter.Add(new DiameterInfo(E_DIA_TYP.D2Z, "2\"", 53.1f, 53.1f));
                    _Diameter.Add(new DiameterInfo(E_DIA_TYP.D2Z5, "2 1/2\"", 68.9f, 68.9f));
                    _Diameter.Add(new DiameterInfo(E_DIA_TYP.D3Z, "3\"", 80.9f, 80.9f));
                    _Diameter.Add(new DiameterInfo(E_DIA_TYP.D4Z, "4\"", 110f, 110f));
                    _Diameter.Add(new DiameterInfo(E_DIA_TYP.D5Z, "5\"", 133.7f, 133.7f));
                    _Diameter.Add(new DiameterInfo(E_DIA_TYP.D6Z, "6\"", 159.3f, 159.3f));
                    _Diameter.Add(new DiameterInfo(E_DIA_TYP.D8Z, "8\"", 200, 200));
                    _Diameter.Add(new DiameterInfo(E_DIA_TYP.D10Z, "10\"", 250f, 250f));
                    _Diameter.Add(new DiameterInfo(E_DIA_TYP.D12Z, "12\"", 300f, 300f));
                    Diameter = _Diameter;
                    // Index 4 is 1 1/2": USERDEF(0), 3/4"(1), 1"(2), 1 1/4"(3), 1 1/2"(4).
                    DiaIdx = 4;
                    break;
                case E_SENS_TYP.VD520_570:
                    _Diameter.Add(new DiameterInfo(E_DIA_TYP.USERDEF, "USERDEF", float.NaN, float.NaN));
                    // These entries reuse the same diameter types and values as the inch entries
                    // elsewhere, and only the label differs.
                    _Diameter.Add(new DiameterInfo(E_DIA_TYP.D0Z5, "DN15", 16.1f, 16.1f));
                    _Diameter.Add(new DiameterInfo(E_DIA_TYP.D0Z75, "DN20", 21.7f, 21.7f));
                    _Diameter.Add(new DiameterInfo(E_DIA_TYP.D1Z, "DN25", 27.3f, 27.3f));
                    _Diameter.Add(new DiameterInfo(E_DIA_TYP.D1Z25, "DN32", 36, 36));
                    _Diameter.Add(new DiameterInfo(E_DIA_TYP.D1Z5, "DN40", 41.9f, 41.9f));
                    _Diameter.Add(new DiameterInfo(E_DIA_TYP.D2Z, "DN50", 53.1f, 53.1f));
                    _Diameter.Add(new DiameterInfo(E_DIA_TYP.D2Z5, "DN65", 68.9f, 68.9f));
                    _Diameter.Add(new DiameterInfo(E_DIA_TYP.D3Z, "DN80", 80.9f, 80.9f));

                    // This second block repeats the diameter types and values of the first block
                    // under combined labels. Each repeated entry is told apart from its twin only
                    // by its label and its position in the list.
                    _Diameter.Add(new DiameterInfo(E_DIA_TYP.D0Z5, "DN25-DN15", 16.1f, 16.1f));
                    _Diameter.Add(new DiameterInfo(E_DIA_TYP.D0Z75, "DN32-DN20", 21.7f, 21.7f));
                    _Diameter.Add(new DiameterInfo(E_DIA_TYP.D1Z, "DN40-DN25", 27.3f, 27.3f));
                    _Diameter.Add(new DiameterInfo(E_DIA_TYP.D1Z25, "DN50-DN32", 36, 36));
                    _Diameter.Add(new DiameterInfo(E_DIA_TYP.D1Z5, "DN65-DN40", 41.9f, 41.9f));
                    _Diameter.Add(new DiameterInfo(E_DIA_TYP.D2Z, "DN80-DN50", 53.1f, 53.1f));
                    _Diameter.Add(new DiameterInfo(E_DIA_TYP.D2Z5, "DN100-DN65", 68.9f, 68.9f));
                    Diameter = _Diameter;
                    // Index 4 is DN32, which carries type D1Z25 and the value 36: USERDEF(0),
                    // DN15(1), DN20(2), DN25(3), DN32(4).
                    DiaIdx = 4;
                    break;
            }
        }
    }
}
