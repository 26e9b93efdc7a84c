/*
 * Builds the per-sensor choices and speed limits of the flow calculator's view model. It fills the
 * additional sensor's diameter list for a chosen sensor type and picks its default entry, and it
 * turns the selected subtype indexes of the source and additional sensors into maximum and minimum
 * speeds with their units. In the second subtype family the limits are either fixed values or, for
 * differential pressure, come from a Venturi calculation that uses the current diameter, process
 * pressure, process temperature and fRS of the chosen side. The first family's minimum speed is
 * the larger of a subtype floor and a pressure-derived value, both normalised. UpdateMaxspeed and
 * UpdateMaxspeed2 both write fMaxSpeedSrc, and UpdateMaxspeed and UpdateMaxspeedAdd both write
 * sValueUnit, so whichever runs last sets those fields.
 */
using System;
using System.Windows;
using System.Windows.Markup;
using Microsoft.Win32;
using MvvmFoundation.Wpf;
using VA_Common.Convert;
using FlowCalc;
using FlowCalc.Data;

namespace FlowCalc.ViewModel
{
    /// <summary>
    /// ViewModel des Flowcalchauptfeldes.
    /// 
    /// Enthält alle Liste mit eingebetteten Namen der Draht-Gase
    /// und Kalibriergase. Diese Namen werden an die entsprechenden
    /// 
    /// Viewcomboboxen nach Anforderung weitergegeben.
    /// 
    /// </summary>
    public partial class FlowCalcVM : ObservableObject
    {
        /// <summary>
        /// Belegung der Blendenliste
        /// </summary>
        /// <param name="eSensTyp"></param>
        private void FillDiameterAdd(Data.E_SENS_TYP eSensTyp)
        {
            // The list is rebuilt from scratch on every call. A sensor type that has no case below
            // leaves it empty and keeps both the DiameterAdd property and DiaIdxAdd as they were.
            _DiameterAdd.Clear();

            switch (eSensTyp)
            {
                case E_SENS_TYP.VA500:
                    // The USERDEF entry carries NaN for both values, so any arithmetic done on its
                    // values yields NaN.
                    _DiameterAdd.Add(new DiameterInfo(E_DIA_TYP.USERDEF, "USERDEF", float.NaN, float.NaN));
                    _DiameterAdd.Add(new DiameterInfo(E_DIA_TYP.D0Z25, "1/4\"", (float)8.9, (float)8.9));
                    // With SensordataIsSelected the 3/8" entry is left out, which moves every
                    // later entry down one position. That is why the default index below has two
                    // cases.
                    if (!SensordataIsSelected)
                        _DiameterAdd.Add(new DiameterInfo(E_DIA_TYP.D0Z38, "3/8\"", (float)12.5, (float)12.5));
                    _DiameterAdd.Add(new DiameterInfo(E_DIA_TYP.D0Z5, "1/2\"", (float)16.1, (float)16.1));
                    _DiameterAdd.Add(new DiameterInfo(E_DIA_TYP.D0Z75, "3/4\"", (float)21.7, (float)21.7));
                    _DiameterAdd.Add(new DiameterInfo(E_DIA_TYP.D1Z, "1\"", (float)27.3, (float)27.3));
                    _DiameterAdd.Add(new DiameterInfo(E_DIA_TYP.D1Z25, "1 1/4\"", (float)36.0, (float)36.0));
                    _DiameterAdd.Add(new DiameterInfo(E_DIA_TYP.D1Z5, "1 1/2\"", (float)41.9, (float)41.9));
                    _DiameterAdd.Add(new DiameterInfo(E_DIA_TYP.D2Z, "2\"", (float)53.1, (float)53.1));
                    _DiameterAdd.Add(new DiameterInfo(E_DIA_TYP.D2Z5, "2 1/2\"", (float)68.9, (float)68.9));
                    _DiameterAdd.Add(new DiameterInfo(E_DIA_TYP.D3Z, "3\"", (float)80.9, (float)80.9));
                    _DiameterAdd.Add(new DiameterInfo(E_DIA_TYP.D4Z, "4\"", (float)110.0, (float)110.0));
                    _DiameterAdd.Add(new DiameterInfo(E_DIA_TYP.D5Z, "5\"", (float)133.7, (float)133.7));
                    _DiameterAdd.Add(new DiameterInfo(E_DIA_TYP.D6Z, "6\"", (float)159.3, (float)159.3));
                    _DiameterAdd.Add(new DiameterInfo(E_DIA_TYP.D8Z, "8\"", (float)200.0, (float)200.0));
                    _DiameterAdd.Add(new DiameterInfo(E_DIA_TYP.D10Z, "10\"", (float)250.0, (float)250.0));
                    _DiameterAdd.Add(new DiameterInfo(E_DIA_TYP.D12Z, "12\"", (float)300.0, (float)300.0));
                    // The refilled collection is handed to the DiameterAdd property before
                    // DiaIdxAdd is set, so the default index counts positions in the new list.
                    this.DiameterAdd = _DiameterAdd;

                    // Both branches select 2". Without sensor data the list runs USERDEF, 1/4",
                    // 3/8", 1/2", 3/4", 1", 1 1/4", 1 1/2", 2", which puts 2" at 8; dropping 3/8"
                    // moves it to 7.
                    if (!SensordataIsSelected)
                        DiaIdxAdd = 8;  // 2"
                    else
                        DiaIdxAdd = 7;
                    break;
                case E_SENS_TYP.VA520:
                    // The 1/4" entry is the only one in this list whose two values differ (5.0 and
                    // 8.9); every other entry repeats the same value twice.
                    _DiameterAdd.Add(new DiameterInfo(E_DIA_TYP.D0Z25, "1/4\"", (float)5.0, (float)8.9));
                    _DiameterAdd.Add(new DiameterInfo(E_DIA_TYP.D0Z38, "3/8\"", (float)12.5, (float)12.5));
                    _DiameterAdd.Add(new DiameterInfo(E_DIA_TYP.D0Z5, "1/2\"", (float)16.1, (float)16.1));
                    _DiameterAdd.Add(new DiameterInfo(E_DIA_TYP.D0Z75, "3/4\"", (float)21.7, (float)21.7));
                    _DiameterAdd.Add(new DiameterInfo(E_DIA_TYP.D1Z, "1\"", (float)27.3, (float)27.3));
                    _DiameterAdd.Add(new DiameterInfo(E_DIA_TYP.D1Z25, "1 1/4\"", (float)36.0, (float)36.0));
                    _DiameterAdd.Add(new DiameterInfo(E_DIA_TYP.D1Z5, "1 1/2\"", (float)41.9, (float)41.9));
                    _DiameterAdd.Add(new DiameterInfo(E_DIA_TYP.D2Z, "2\"", (float)53.1, (float)53.1));
                    _DiameterAdd.Add(new DiameterInfo(E_DIA_TYP.D2Z5, "2 1/2\"", (float)68.9, (float)68.9));
                    _DiameterAdd.Add(new DiameterInfo(E_DIA_TYP.D3Z, "3\"", (float)80.9, (float)80.9));
                    this.DiameterAdd = _DiameterAdd;
                    // Counting from 1/4" at 0, index 6 lands on 1 1/2" in this ten-entry list.
                    DiaIdxAdd = 6;
                    break;
                case E_SENS_TYP.VA521:
                    // This list has no USERDEF entry, so index 0 is already a real size.
                    _DiameterAdd.Add(new DiameterInfo(E_DIA_TYP.D0Z5, "1/2\"", (float)16.1, (float)16.1));
                    _DiameterAdd.Add(new DiameterInfo(E_DIA_TYP.D0Z75, "3/4\"", (float)21.7, (float)21.7));
                    _DiameterAdd.Add(new DiameterInfo(E_DIA_TYP.D1Z, "1\"", (float)27.3, (float)27.3));
                    _DiameterAdd.Add(new DiameterInfo(E_DIA_TYP.D1Z25, "1 1/4\"", (float)36.0, (float)36.0));
                    _DiameterAdd.Add(new DiameterInfo(E_DIA_TYP.D1Z5, "1 1/2\"", (float)41.9, (float)41.9));
                    _DiameterAdd.Add(new DiameterInfo(E_DIA_TYP.D2Z, "2\"", (float)53.1, (float)53.1));
                    this.DiameterAdd = _DiameterAdd;
                    // Index 5 is 2", the last of the six entries.
                    DiaIdxAdd = 5;
                    break;
                case E_SENS_TYP.VA525:
                    // Like VA520 this list opens with 1/4" at 5.0 and 8.9, but it skips 3/8".
                    _DiameterAdd.Add(new DiameterInfo(E_DIA_TYP.D0Z25, "1/4\"", (float)5.0, (float)8.9));
                    _DiameterAdd.Add(new DiameterInfo(E_DIA_TYP.D0Z5, "1/2\"", (float)16.1, (float)16.1));
                    _DiameterAdd.Add(new DiameterInfo(E_DIA_TYP.D0Z75, "3/4\"", (float)21.7, (float)21.7));
                    _DiameterAdd.Add(new DiameterInfo(E_DIA_TYP.D1Z, "1\"", (float)27.3, (float)27.3));
                    _DiameterAdd.Add(new DiameterInfo(E_DIA_TYP.D1Z25, "1 1/4\"", (float)36.0, (float)36.0));
                    _DiameterAdd.Add(new DiameterInfo(E_DIA_TYP.D1Z5, "1 1/2\"", (float)41.9, (float)41.9));
                    _DiameterAdd.Add(new DiameterInfo(E_DIA_TYP.D2Z, "2\"", (float)53.1, (float)53.1));
                    this.DiameterAdd = _DiameterAdd;
                    // Because 3/8" is missing, index 6 is 2", the last of the seven entries.
                    DiaIdxAdd = 6;
                    break;
                case E_SENS_TYP.VA550:
                    // Same sizes as the VA500 list without 3/8", and this list never offers 3/8"
                    // whatever SensordataIsSelected holds.
                    _DiameterAdd.Add(new DiameterInfo(E_DIA_TYP.USERDEF, "USERDEF", float.NaN, float.NaN));
                    _DiameterAdd.Add(new DiameterInfo(E_DIA_TYP.D0Z25, "1/4\"", (float)8.9, (float)8.9));
                    _DiameterAdd.Add(new DiameterInfo(E_DIA_TYP.D0Z5, "1/2\"", (float)16.1, (float)16.1));
                    _DiameterAdd.Add(new DiameterInfo(E_DIA_TYP.D0Z75, "3/4\"", (float)21.7, (float)21.7));
                    _DiameterAdd.Add(new DiameterInfo(E_DIA_TYP.D1Z, "1\"", (float)27.3, (float)27.3));
                    _DiameterAdd.Add(new DiameterInfo(E_DIA_TYP.D1Z25, "1 1/4\"", (float)36.0, (float)36.0));
                    _DiameterAdd.Add(new DiameterInfo(E_DIA_TYP.D1Z5, "1 1/2\"", (float)41.9, (float)41.9));
                    _DiameterAdd.Add(new DiameterInfo(E_DIA_TYP.D2Z, "2\"", (float)53.1, (float)53.1));
                    _DiameterAdd.Add(new DiameterInfo(E_DIA_TYP.D2Z5, "2 1/2\"", (float)68.9, (float)68.9));
                    _DiameterAdd.Add(new DiameterInfo(E_DIA_TYP.D3Z, "3\"", (float)80.9, (float)80.9));
                    _DiameterAdd.Add(new DiameterInfo(E_DIA_TYP.D4Z, "4\"", (float)110.0, (float)110.0));
                    _DiameterAdd.Add(new DiameterInfo(E_DIA_TYP.D5Z, "5\"", (float)133.7, (float)133.7));
                    _DiameterAdd.Add(new DiameterInfo(E_DIA_TYP.D6Z, "6\"", (float)159.3, (float)159.3));
                    _DiameterAdd.Add(new DiameterInfo(E_DIA_TYP.D8Z, "8\"", (float)200.0, (float)200.0));
                    _DiameterAdd.Add(new DiameterInfo(E_DIA_TYP.D10Z, "10\"", (float)250.0, (float)250.0));
                    _DiameterAdd.Add(new DiameterInfo(E_DIA_TYP.D12Z, "12\"", (float)300.0, (float)300.0));
                    this.DiameterAdd = _DiameterAdd;
                    // Counting USERDEF at 0, index 7 is 2". Since 3/8" never appears here, no
                    // SensordataIsSelected case is needed.
                    DiaIdxAdd = 7;
                    break;
                case E_SENS_TYP.VA570:
                    _DiameterAdd.Add(new DiameterInfo(E_DIA_TYP.D0Z5, "1/2\"", (float)16.1, (float)16.1));
                    _DiameterAdd.Add(new DiameterInfo(E_DIA_TYP.D0Z75, "3/4\"", (float)21.7, (float)21.7));
                    _DiameterAdd.Add(new DiameterInfo(E_DIA_TYP.D1Z, "1\"", (float)27.3, (float)27.3));
                    _DiameterAdd.Add(new DiameterInfo(E_DIA_TYP.D1Z25, "1 1/4\"", (float)36.0, (float)36.0));
                    _DiameterAdd.Add(new DiameterInfo(E_DIA_TYP.D1Z5, "1 1/2\"", (float)41.9, (float)41.9));
                    _DiameterAdd.Add(new DiameterInfo(E_DIA_TYP.D2Z, "2\"", (float)53.1, (float)53.1));
                    _DiameterAdd.Add(new DiameterInfo(E_DIA_TYP.D2Z5, "2 1/2\"", (float)68.9, (float)68.9));
                    _DiameterAdd.Add(new DiameterInfo(E_DIA_TYP.D3Z, "3\"", (float)80.9, (float)80.9));
                    this.DiameterAdd = _DiameterAdd;
                    // Index 5 is 2", even though the list runs on to 3".
                    DiaIdxAdd = 5;
                    break;
                case E_SENS_TYP.VA571:
                    // Lists the same six entries as VA521, and index 5 again picks 2", the last
                    // one.
                    _DiameterAdd.Add(new DiameterInfo(E_DIA_TYP.D0Z5, "1/2\"", (float)16.1, (float)16.1));
                    _DiameterAdd.Add(new DiameterInfo(E_DIA_TYP.D0Z75, "3/4\"", (float)21.7, (float)21.7));
                    _DiameterAdd.Add(new DiameterInfo(E_DIA_TYP.D1Z, "1\"", (float)27.3, (float)27.3));
                    _DiameterAdd.Add(new DiameterInfo(E_DIA_TYP.D1Z25, "1 1/4\"", (float)36.0, (float)36.0));
                    _DiameterAdd.Add(new DiameterInfo(E_DIA_TYP.D1Z5, "1 1/2\"", (float)41.9, (float)41.9));
                    _DiameterAdd.Add(new DiameterInfo(E_DIA_TYP.D2Z, "2\"", (float)53.1, (float)53.1));
                    this.DiameterAdd = _DiameterAdd;
                    DiaIdxAdd = 5;
                    break;
                case E_SENS_TYP.VD500_550:
                    _DiameterAdd.Add(new DiameterInfo(E_DIA_TYP.USERDEF, "USERDEF", float.NaN, float.NaN));
                    // The smallest size offered after USERDEF is 3/4", so the first four positions
                    // run USERDEF, 3/4", 1", 1 1/4".
                    _DiameterAdd.Add(new DiameterInfo(E_DIA_TYP.D0Z75, "3/4\"", 21.7F, 21.7F));
                    _DiameterAdd.Add(new DiameterInfo(E_DIA_TYP.D1Z, "1\"", 27.3F, 27.3F));
                    _DiameterAdd.Add(new DiameterInfo(E_DIA_TYP.D1Z25, "1 1/4\"", 36.0F, 36.0F));
                    _DiameterAdd.Add(new DiameterInfo(E_DIA_TYP.D1Z5, "1 1/2\"", (float)41.9, (float)41.9));
                    _DiameterAdd.Add(new DiameterInfo(E_DIA_TYP.D2Z, "2\"", (float)53.1, (float)53.1));
                    _DiameterAdd.Add(new DiameterInfo(E_DIA_TYP.D2Z5, "2 1/2\"", (float)68.9, (float)68.9));
                    _DiameterAdd.Add(new DiameterInfo(E_DIA_TYP.D3Z, "3\"", (float)80.9, (float)80.9));
                    _DiameterAdd.Add(new DiameterInfo(E_DIA_TYP.D4Z, "4\"", (float)110.0, (float)110.0));
                    _DiameterAdd.Add(new DiameterInfo(E_DIA_TYP.D5Z, "5\"", (float)133.7, (float)133.7));
                    _DiameterAdd.Add(new DiameterInfo(E_DIA_TYP.D6Z, "6\"", (float)159.3, (float)159.3));
                    _DiameterAdd.Add(new DiameterInfo(E_DIA_TYP.D8Z, "8\"", (float)200.0, (float)200.0));
                    _DiameterAdd.Add(new DiameterInfo(E_DIA_TYP.D10Z, "10\"", (float)250.0, (float)250.0));
                    _DiameterAdd.Add(new DiameterInfo(E_DIA_TYP.D12Z, "12\"", (float)300.0, (float)300.0));
                    this.DiameterAdd = _DiameterAdd;
                    DiaIdxAdd = 4;  // 1 1/2"
                    break;
                case E_SENS_TYP.VD520_570:
                    _DiameterAdd.Add(new DiameterInfo(E_DIA_TYP.USERDEF, "USERDEF", float.NaN, float.NaN));
                    // These labels use DN sizes instead of inches but keep the type codes and
                    // values of the inch lists; for example DN15 pairs with D0Z5 and 16.1.
                    _DiameterAdd.Add(new DiameterInfo(E_DIA_TYP.D0Z5, "DN15", (float)16.1, (float)16.1));
                    _DiameterAdd.Add(new DiameterInfo(E_DIA_TYP.D0Z75, "DN20", (float)21.7, (float)21.7));
                    _DiameterAdd.Add(new DiameterInfo(E_DIA_TYP.D1Z, "DN25", (float)27.3, (float)27.3));
                    _DiameterAdd.Add(new DiameterInfo(E_DIA_TYP.D1Z25, "DN32", (float)36.0, (float)36.0));
                    _DiameterAdd.Add(new DiameterInfo(E_DIA_TYP.D1Z5, "DN40", (float)41.9, (float)41.9));
                    _DiameterAdd.Add(new DiameterInfo(E_DIA_TYP.D2Z, "DN50", (float)53.1, (float)53.1));
                    _DiameterAdd.Add(new DiameterInfo(E_DIA_TYP.D2Z5, "DN65", (float)68.9, (float)68.9));
                    _DiameterAdd.Add(new DiameterInfo(E_DIA_TYP.D3Z, "DN80", (float)80.9, (float)80.9));
                    // Each combined entry repeats the type and values of its smaller size; for
                    // example DN25-DN15 reuses D0Z5 and 16.1 from DN15. Within this list such an
                    // entry can be told apart from its plain counterpart only by its label and
                    // position.
                    _DiameterAdd.Add(new DiameterInfo(E_DIA_TYP.D0Z5, "DN25-DN15", (float)16.1, (float)16.1));
                    _DiameterAdd.Add(new DiameterInfo(E_DIA_TYP.D0Z75, "DN32-DN20", (float)21.7, (float)21.7));
                    _DiameterAdd.Add(new DiameterInfo(E_DIA_TYP.D1Z, "DN40-DN25", (float)27.3, (float)27.3));
                    _DiameterAdd.Add(new DiameterInfo(E_DIA_TYP.D1Z25, "DN50-DN32", (float)36.0, (float)36.0));
                    _DiameterAdd.Add(new DiameterInfo(E_DIA_TYP.D1Z5, "DN65-DN40", (float)41.9, (float)41.9));
                    _DiameterAdd.Add(new DiameterInfo(E_DIA_TYP.D2Z, "DN80-DN50", (float)53.1, (float)53.1));
                    _DiameterAdd.Add(new DiameterInfo(E_DIA_TYP.D2Z5, "DN100-DN65", (float)68.9, (float)68.9));
                    this.DiameterAdd = _DiameterAdd;
                    // Counting USERDEF at 0, index 4 is DN32.
                    DiaIdxAdd = 4;
                    break;
            }
        }

        /// <summary>
        /// Holt den du die aktuell ausgewählte Subtype
        /// den passenden Maximalwert über den Enum und speichert ihn im
        /// entsprechende Member.
        /// </summary>
        private void UpdateMaxspeed()
        {
            // _SubtypIdx is read directly as an E_SUB_TYP value. An index with no case leaves
            // fMaxSpeedSrc and the unit fields as they were, so fValue below then gets the
            // previous maximum again.
            switch ((Data.E_SUB_TYP)_SubtypIdx)
            {
                case Data.E_SUB_TYP.STANDARD:
                    // Sensor 92.7m/s
                    this.fMaxSpeedSrc = 92.7f;
                    // The reference conditions are written only while SensordataIsSelected;
                    // otherwise fRefPresSrc, fRefTempSrc and their units keep what they held. All
                    // four subtypes use the same 1000 mbar and 20 °C.
                    if (SensordataIsSelected)
                    {
                        this.fRefPresSrc = (float)1000.0;
                        this.fRefTempSrc = (float)20.0;
                        this.UnitPressSrc = "mbar";
                        this.UnitTempSrc = "°C";
                    }

                    this._sValueMinUnitVa5xx = "m/s";
                    break;
                case Data.E_SUB_TYP.MAX:
                    // The cases differ in the maximum (92.7, 185, 224, 50) and, for LOWFLOW only,
                    // in the minimum-value unit.
                    this.fMaxSpeedSrc = 185.0f;
                    if (SensordataIsSelected)
                    {
                        this.fRefPresSrc = (float)1000.0;
                        this.fRefTempSrc = (float)20.0;
                        this.UnitPressSrc = "mbar";
                        this.UnitTempSrc = "°C";
                    }

                    this._sValueMinUnitVa5xx = "m/s";
                    break;
                case Data.E_SUB_TYP.HIGHSPEED:
                    this.fMaxSpeedSrc = 224.0f;
                    if (SensordataIsSelected)
                    {
                        this.fRefPresSrc = (float)1000.0;
                        this.fRefTempSrc = (float)20.0;
                        this.UnitPressSrc = "mbar";
                        this.UnitTempSrc = "°C";
                    }

                    this._sValueMinUnitVa5xx = "m/s";
                    break;
                case Data.E_SUB_TYP.LOWFLOW:
                    this.fMaxSpeedSrc = 50.0f;
                    if (SensordataIsSelected)
                    {
                        this.fRefPresSrc = (float)1000.0;
                        this.fRefTempSrc = (float)20.0;
                        this.UnitPressSrc = "mbar";
                        this.UnitTempSrc = "°C";
                    }

                    // LOWFLOW is the only subtype whose minimum-value unit is Nm/s rather than
                    // m/s.
                    this._sValueMinUnitVa5xx = "Nm/s";
                    break;
            }

            // The shared sValueUnit is set to m/s whichever case ran, and fValue receives the
            // maximum just chosen; for example MAX gives 185.
            this.sValueUnit = "m/s";
            this.fValue = fMaxSpeedSrc;
        }

        /// <summary>
        /// Same as UpdateMaxspeed for the additional sensor. Like UpdateMaxspeed2Add it keeps its
        /// maximum in a local variable, so the source sensor's fMaxSpeedSrc stays as it is.
        /// </summary>
        private void UpdateMaxspeedAdd()
        {
            // Starting at 0 means an index with no case sets fValueAdd to 0, whereas
            // UpdateMaxspeed keeps the previous maximum in that situation.
            float fMaxSpeedAdd = 0;
            switch ((Data.E_SUB_TYP)_SubtypIdxAdd)
            {
                case Data.E_SUB_TYP.STANDARD:
                    // 92.7m/s
                    fMaxSpeedAdd = 92.7f;
                    // The add-side reference fields are written here, but the flag tested is the
                    // same SensordataIsSelected that the source side uses.
                    if (SensordataIsSelected)
                    {
                        this.fRefPresSrcAdd = (float)1000.0;
                        this.fRefTempSrcAdd = (float)20.0;
                        this.UnitPressSrcAdd = "mbar";
                        this.UnitTempSrcAdd = "°C";
                    }
                    this._sValueMinUnitVa5xxAdd = "m/s";
                    break;
                case Data.E_SUB_TYP.MAX:
                    // 185m/s
                    fMaxSpeedAdd = 185.0f;
                    if (SensordataIsSelected)
                    {
                        this.fRefPresSrcAdd = (float)1000.0;
                        this.fRefTempSrcAdd = (float)20.0;
                        this.UnitPressSrcAdd = "mbar";
                        this.UnitTempSrcAdd = "°C";
                    }

                    this._sValueMinUnitVa5xxAdd = "m/s";
                    break;
                case Data.E_SUB_TYP.HIGHSPEED:
                    // 224m/s
                    fMaxSpeedAdd = 224.0f;
                    if (SensordataIsSelected)
                    {
                        this.fRefPresSrcAdd = (float)1000.0;
                        this.fRefTempSrcAdd = (float)20.0;
                        this.UnitPressSrcAdd = "mbar";
                        this.UnitTempSrcAdd = "°C";
                    }

                    this._sValueMinUnitVa5xxAdd = "m/s";
                    break;
                case Data.E_SUB_TYP.LOWFLOW:
                    // 50m/s
                    fMaxSpeedAdd = 50.0f;
                    if (SensordataIsSelected)
                    {
                        this.fRefPresSrcAdd = (float)1000.0;
                        this.fRefTempSrcAdd = (float)20.0;
                        this.UnitPressSrcAdd = "mbar";
                        this.UnitTempSrcAdd = "°C";
                    }

                    this._sValueMinUnitVa5xxAdd = "Nm/s";
                    break;
            }
            // sValueUnit is the same field that UpdateMaxspeed writes, and both methods set it to
            // m/s.
            this.sValueUnit = "m/s";
            this.fValueAdd = fMaxSpeedAdd;
        }

        /// <summary>
        /// Derives the source sensor's speed range for the second subtype family. HIGHSPEED and
        /// ULTRASPEED get fixed maxima with _dValueMinVD5xx as the minimum; DIFFPRESS gets both
        /// limits from GetSpeedDiffPress. The results go to _dSubtype2MinSpeed and
        /// _dSubtype2MaxSpeed.
        /// </summary>
        private void UpdateMaxspeed2()
        {
            // For an unmatched index dSpeedMin stays 0, while the stored maximum is whatever
            // fMaxSpeedSrc already held.
            double dSpeedMin = 0;
            switch ((Data.E_SUB_TYP_2)_SubtypIdx2)
            {
                case Data.E_SUB_TYP_2.HIGHSPEED:
                    dSpeedMin = _dValueMinVD5xx;
                    this.fMaxSpeedSrc = (float)224.0;
                    if (this.SensordataIsSelected)
                    {
                        this.fRefPresSrc = (float)1000.0;
                        this.fRefTempSrc = (float)20.0;
                        this.UnitPressSrc = "mbar";
                        this.UnitTempSrc = "°C";
                    }

                    _sSubtype2MaxSpeedUnit = "m/s";
                    break;
                case Data.E_SUB_TYP_2.ULTRASPEED:
                    dSpeedMin = _dValueMinVD5xx;
                    this.fMaxSpeedSrc = 600.0f;
                    if (this.SensordataIsSelected)
                    {
                        this.fRefPresSrc = (float)1000.0;
                        this.fRefTempSrc = (float)20.0;
                        this.UnitPressSrc = "mbar";
                        this.UnitTempSrc = "°C";
                    }

                    _sSubtype2MaxSpeedUnit = "m/s";
                    break;
                case Data.E_SUB_TYP_2.DIFFPRESS:
                    // Both limits come from the Venturi calculation with the source diameter,
                    // process pressure, temperature and fRS, so those fields must be current
                    // before this runs. The minimum and maximum differ only in the differential
                    // pressure passed in.
                    dSpeedMin = GetSpeedDiffPress(CalcTypeEnum.Src, _dDiffPressMin);
                    this.fMaxSpeedSrc = GetSpeedDiffPress(CalcTypeEnum.Src, _dDiffPressMax);
                    if (this.SensordataIsSelected)
                    {
                        // Unlike the other subtypes, which use 1000 mbar and 20 °C, differential
                        // pressure sets 1013.25 mbar and 0 °C as the reference values.
                        this.fRefPresSrc = (float)1013.25;
                        this.fRefTempSrc = (float)0.0;
                        this.UnitPressSrc = "mbar";
                        this.UnitTempSrc = "°C";
                    }

                    _sSubtype2MaxSpeedUnit = "Nm/s";
                    break;
            }


            _dSubtype2MinSpeed = dSpeedMin;
            // The maximum is read back from fMaxSpeedSrc, which this method shares with
            // UpdateMaxspeed, and is widened from float to double.
            _dSubtype2MaxSpeed = fMaxSpeedSrc;
        }

        /// <summary>
        /// Keeps its maximum in a local variable, so it leaves fMaxSpeedSrc untouched. An unmatched
        /// index stores 0 for both limits.
        /// </summary>
        private void UpdateMaxspeed2Add()
        {
            double dSpeedMin = 0;
            double dSpeedMax = 0;
            switch ((Data.E_SUB_TYP_2)_SubtypIdx2Add)
            {
                // The fixed maxima 224 and 600 are the same numbers UpdateMaxspeed2 uses for the
                // source side.
                case Data.E_SUB_TYP_2.HIGHSPEED:
                    dSpeedMin = _dValueMinVD5xx;
                    dSpeedMax = 224;
                    if (this.SensordataIsSelected)
                    {
                        this.fRefPresSrcAdd = (float)1000.0;
                        this.fRefTempSrcAdd = (float)20.0;
                        this.UnitPressSrcAdd = "mbar";
                        this.UnitTempSrcAdd = "°C";
                    }

                    _sSubtype2MaxSpeedUnitAdd = "m/s";
                    break;
                case Data.E_SUB_TYP_2.ULTRASPEED:
                    dSpeedMin = _dValueMinVD5xx;
                    dSpeedMax = 600;
                    if (this.SensordataIsSelected)
                    {
                        this.fRefPresSrcAdd = (float)1000.0;
                        this.fRefTempSrcAdd = (float)20.0;
                        this.UnitPressSrcAdd = "mbar";
                        this.UnitTempSrcAdd = "°C";
                    }

                    _sSubtype2MaxSpeedUnitAdd = "m/s";
                    break;
                case Data.E_SUB_TYP_2.DIFFPRESS:
                    // CalcTypeEnum.Add makes GetSpeedDiffPress read the additional sensor's
                    // diameter, process pressure, temperature and fRSAdd.
                    dSpeedMin = GetSpeedDiffPress(CalcTypeEnum.Add, _dDiffPressMin);
                    dSpeedMax = GetSpeedDiffPress(CalcTypeEnum.Add, _dDiffPressMax);
                    if (this.SensordataIsSelected)
                    {
                        this.fRefPresSrcAdd = (float)1013.25;
                        this.fRefTempSrcAdd = (float)0.0;
                        this.UnitPressSrcAdd = "mbar";
                        this.UnitTempSrcAdd = "°C";
                    }

                    _sSubtype2MaxSpeedUnitAdd = "Nm/s";
                    break;
            }

            _dSubtype2MinSpeedAdd = dSpeedMin;
            _dSubtype2MaxSpeedAdd = dSpeedMax;
        }

        /// <summary>
        /// Returns the speed that Conv.GetVenturi reports as dSpeedVm for the given differential
        /// pressure. CalcTypeEnum.Src uses the source side's inputs, and any other value uses the
        /// additional side's inputs.
        /// </summary>
        private float GetSpeedDiffPress(CalcTypeEnum eCalcTyp, double dDiffPress)
        {
            double dDiameter;
            double dTemp, dPress;
            double dRS;

            if (eCalcTyp == CalcTypeEnum.Src)
            {
                dDiameter = Convert.ToDouble(fDiameterCalc);
                // Pressure and temperature are converted into bar and °C from the units named in
                // sProcessPressUnit and sProcessTempUnit. Conv.Unit takes unit indexes that are
                // looked up by name and cast to byte.
                dPress = Convert.ToDouble(Conv.Unit(fProcessPress, (byte)Conv.GetUnitIndex(sProcessPressUnit), (byte)Conv.GetUnitIndex("bar")));
                dTemp = Convert.ToDouble(Conv.Unit(fProcessTemp, (byte)Conv.GetUnitIndex(sProcessTempUnit), (byte)Conv.GetUnitIndex("°C")));
                dRS = Convert.ToDouble(fRS);
            }
            else
            {
                dDiameter = Convert.ToDouble(fDiameterCalcAdd);
                // The add branch does the same conversions from the add-side fields and their own
                // unit strings.
                dPress = Convert.ToDouble(Conv.Unit(fProcessPressAdd, (byte)Conv.GetUnitIndex(sProcessPressAddUnit), (byte)Conv.GetUnitIndex("bar")));
                dTemp = Convert.ToDouble(Conv.Unit(fProcessTempAdd, (byte)Conv.GetUnitIndex(sProcessTempAddUnit), (byte)Conv.GetUnitIndex("°C")));
                dRS = Convert.ToDouble(fRSAdd);
            }

            double dPabs = 0;
            double dTabs = 0;
            double dSpeedVm = 0;
            double dSpeedV = 0;
            // GetVenturi returns its results through ref parameters. Only dSpeedVm is passed back;
            // dPabs, dTabs and dSpeedV are discarded.
            Conv.GetVenturi(dDiffPress, dDiameter, dPress, dTemp, dRS, ref dPabs, ref dTabs, ref dSpeedVm, ref dSpeedV);

            // The double result is narrowed to float, which lets UpdateMaxspeed2 store it directly
            // in fMaxSpeedSrc.
            return (float)dSpeedVm;
        }

        /// <summary>
        /// Computes the first subtype family's minimum speed for one side. It takes the larger of a
        /// fixed floor per subtype and 0.055 times the relative process pressure in bar, after
        /// passing both through Conv.Norm, and stores the result in _fValueMinVa5xxSrc or
        /// _fValueMinVa5xxAdd.
        /// </summary>
        private void UpdateVA5xxMinSpeed(CalcTypeEnum calcType)
        {
            float MinSpeed = 0;
            float fStdVal = 0;
            float fPressActual = 0;
            const float cfBarRel2m3h = (float)0.055; // Faktor zur Ermittlung des min. Volumenstrom aus dem Druck

            if (calcType == CalcTypeEnum.Src)
            {
                // The relative pressure is converted to bar first because the factor is applied
                // per bar.
                fPressActual = Conv.Unit(fProcessPressRel, (byte)Conv.GetUnitIndex(sProcessPressRelUnit), (byte)Conv.GetUnitIndex("bar"));
            }
            else
            {
                fPressActual = Conv.Unit(fProcessPressRelAdd, (byte)Conv.GetUnitIndex(sProcessPressRelAddUnit), (byte)Conv.GetUnitIndex("bar"));
            }

            // The subtype index is chosen by side in the same way as the pressure above.
            switch ((Data.E_SUB_TYP)((calcType == CalcTypeEnum.Src) ? _SubtypIdx : _SubtypIdxAdd))
            {
                // The pressure term is the same for all four subtypes. The first three share the
                // floor 0.18, and LOWFLOW lowers it to 0.05. Before normalisation, 2 bar gives
                // 0.055 × 2 = 0.11, below 0.18, while 6 bar gives 0.33, above it.
                case Data.E_SUB_TYP.STANDARD:
                    fStdVal = (float)0.18;
                    MinSpeed = cfBarRel2m3h * fPressActual;
                    break;
                case Data.E_SUB_TYP.MAX:
                    fStdVal = (float)0.18;
                    MinSpeed = cfBarRel2m3h * fPressActual;
                    break;
                case Data.E_SUB_TYP.HIGHSPEED:
                    fStdVal = (float)0.18;
                    MinSpeed = cfBarRel2m3h * fPressActual;
                    break;
                case Data.E_SUB_TYP.LOWFLOW:
                    fStdVal = (float)0.05;
                    MinSpeed = cfBarRel2m3h * fPressActual;
                    break;
                default:
                    // An index outside the four subtypes throws before either stored minimum is
                    // written, so the old minimum stays in place.
                    throw new NotImplementedException("MinSpeed not defined!");
            }

            // Umrechnung des Druckes auf Normbedingungen
            fStdVal = Conv.Norm(fStdVal, 1013.25f, 0.0f, 1000, 20.0f);
            // Both values go through Conv.Norm with the same arguments, 1013.25 and 0 paired with
            // 1000 and 20, the same numbers used above as reference pressure and temperature. The
            // floor and the pressure term are therefore compared after identical treatment.
            MinSpeed = Conv.Norm(MinSpeed, 1013.25f, 0.0f, 1000, 20.0f);

            if (calcType == CalcTypeEnum.Src)
            {
                // The larger value is stored; when the two are equal the floor fStdVal is kept. A
                // zero or negative relative pressure makes the pressure term zero or negative
                // before normalisation.
                _fValueMinVa5xxSrc = (MinSpeed > fStdVal) ? MinSpeed : fStdVal;
            }
            else
            {
                _fValueMinVa5xxAdd = (MinSpeed > fStdVal) ? MinSpeed : fStdVal;
            }
        }
    }
}
