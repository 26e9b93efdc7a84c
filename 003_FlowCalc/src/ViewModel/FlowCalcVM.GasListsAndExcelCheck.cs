/*
 * Fills the gas selection lists and checks an Excel workbook before it is processed. LoadGasList
 * builds two parallel lists for either the source or the additional gas. It takes the standard
 * gases in data.GasList, then the custom gases read by LoadCustomGasesFromXML, then the mixed
 * gases read by LoadMixedGases; ReloadGases refreshes the gas database before rebuilding both
 * lists. ProcessExcel hands the file to ManipulateExcel only after ValidateExcel accepts every
 * sheet. ValidateExcel keeps the Excel application, workbook, sheet and range in the instance
 * fields xlAppIn, xlBookIn, xlSheetIn and xlrangeIn, and quits Excel and releases the sheet,
 * workbook and application before returning.
 */
using System;
using System.Collections.Generic;
using MvvmFoundation.Wpf;
using Microsoft.Office.Interop.Excel;
using FlowCalc.Gas.Data;
using FlowCalc.Model;
using System.IO;
using System.Xml.Serialization;
using System.Diagnostics;
using System.ComponentModel;
using System.Windows;
using System.Runtime.InteropServices;
using System.Threading;

namespace FlowCalc.ViewModel
{
    using System.Collections.ObjectModel;

    using Application = Microsoft.Office.Interop.Excel.Application;
    using MessageBox = System.Windows.MessageBox;
    using Path = System.IO.Path;

    public partial class FlowCalcVM : ObservableObject
    {
        #region Public Methods
        /// <summary>
        /// Loads the mixed-gas table file from the environment folder into the caller's variable.
        /// The parameter is ref because the deserialized collection replaces the one passed in
        /// rather than filling it.
        /// </summary>
        public static void LoadMixedGases(ref ObservableCollection<MixGas> _MixedGases)
        {
            // Kept so the caller's culture can be restored once the file has been read.
            var curCulture = Thread.CurrentThread.CurrentCulture;
            // Force a fixed culture so numbers in MixGas.xml are written and read in the same
            // format whatever the user's locale; the previous culture is put back at the end, in
            // the designer too.
            Thread.CurrentThread.CurrentCulture = new System.Globalization.CultureInfo("en-us");
            var xmls = new XmlSerializer(typeof(ObservableCollection<MixGas>));
            // In the designer no file is created or read, so the caller's collection stays as it
            // was passed in.
            if (!(bool)DesignerProperties.IsInDesignModeProperty.GetMetadata(typeof(DependencyObject)).DefaultValue)
            {
                // On first use the collection passed in becomes the file's content; with an empty
                // collection this writes an empty table, which is then read straight back below.
                if (!File.Exists(Path.Combine(ProjectDef.ENVIRONEMENT_PATH, ProjectDef.MIXGAS_TABLE_FILE)))
                {
                    XmlSerializer xmlMix = new XmlSerializer(typeof(ObservableCollection<MixGas>));
                    using (TextWriter tw = new StreamWriter(Path.Combine(ProjectDef.ENVIRONEMENT_PATH, ProjectDef.MIXGAS_TABLE_FILE)))
                    {
                        xmlMix.Serialize(tw, _MixedGases);
                    }
                }

                //Loaded Mixed Gas Info
                using (TextReader reader = new StreamReader(Path.Combine(ProjectDef.ENVIRONEMENT_PATH, ProjectDef.MIXGAS_TABLE_FILE)))
                {
                    // Deserialize returns object, so the result is cast back to the collection
                    // type before it replaces the caller's collection.
                    var _obj = xmls.Deserialize(reader);
                    _MixedGases = (ObservableCollection<MixGas>)_obj;
                }
            }
            Thread.CurrentThread.CurrentCulture = curCulture;
        }

        /// <summary>
        /// Reads the standard gases from the database again and rebuilds both gas lists.
        /// </summary>
        private void ReloadGases()
        {
            // data.GasList is refreshed first because both lists below are built from it.
            FlowCalc.Gas.Data.data.LoadGasList();
            LoadGasList(Src);
            LoadGasList(Add);
        }

        /// <summary>
        /// Builds Gas1 and Gas2, or Gas1Add and Gas2Add, as parallel lists. Gas1 holds a type
        /// prefix with the name and Gas2 holds the description. Entries follow a fixed order of
        /// standard, custom, then mixed gases. For example, 3 standard, 1 custom and 2 mixed gases
        /// give 6 entries, with the custom gas at index 3 and the mixed gases at 4 and 5.
        /// </summary>
        private void LoadGasList(string SrcOrAdd)
        {
            if (SrcOrAdd == Src)
            {
                _Gas1 = new List<GasInfo1>();
                _Gas2 = new List<GasInfo2>();

                // Standard gases are tagged "F:". Each pass adds one entry to both lists, so index
                // i in Gas1 matches index i in Gas2.
                foreach (var item in data.GasList)
                {
                    _Gas1.Add(new GasInfo1("F:", item.sFlowCalcName));
                    _Gas2.Add(new GasInfo2(item.sDescription));
                }

                _CustomGasList = new ObservableCollection<CustomGasData>();

                // Custom gases are read from XML again on every call, so rebuilding both the
                // source and the additional lists reads the file twice.
                LoadCustomGasesFromXML(ref _CustomGasList);

                foreach (var item in CustomGasList)
                {
                    // Custom gases are tagged "C:".
                    _Gas1.Add(new GasInfo1("C:", item.sFlowCalcName));
                    _Gas2.Add(new GasInfo2(item.sDescription));
                }

                _MixedGasList = new ObservableCollection<MixGas>();
                // Mixed gases are read again here as well, using the same fixed-culture loading as
                // LoadMixedGases above.
                LoadMixedGases(ref _MixedGasList);

                foreach (var item in MixedGasList)
                {
                    // Mixed gases use smName and smDescription instead of sFlowCalcName and
                    // sDescription, and are tagged "M:".
                    _Gas1.Add(new GasInfo1("M:", item.smName));
                    _Gas2.Add(new GasInfo2(item.smDescription));
                }

                // The lists are filled completely before they are handed to the properties.
                Gas1 = _Gas1;
                Gas2 = _Gas2;
                // The selection is reset to 1 on every rebuild, whatever was selected before.
                GasIdx = 1;
            }
            else
            {
                // Any value other than Src builds the additional-gas lists, in the same order and
                // with the same prefixes as the source lists.
                _Gas1Add = new List<GasInfo1>();
                _Gas2Add = new List<GasInfo2>();

                foreach (var item in data.GasList)
                {
                    _Gas1Add.Add(new GasInfo1("F:", item.sFlowCalcName));
                    _Gas2Add.Add(new GasInfo2(item.sDescription));
                }

                _CustomGasList = new ObservableCollection<CustomGasData>();

                LoadCustomGasesFromXML(ref _CustomGasList);

                foreach (var item in CustomGasList)
                {
                    _Gas1Add.Add(new GasInfo1("C:", item.sFlowCalcName));
                    _Gas2Add.Add(new GasInfo2(item.sDescription));
                }

                _MixedGasList = new ObservableCollection<MixGas>();
                LoadMixedGases(ref _MixedGasList);

                foreach (var item in MixedGasList)
                {
                    _Gas1Add.Add(new GasInfo1("M:", item.smName));
                    _Gas2Add.Add(new GasInfo2(item.smDescription));
                }

                Gas1Add = _Gas1Add;
                Gas2Add = _Gas2Add;
                GasIdxAdd = 1;
            }

        }
        /// <summary>
        /// Validation and processing run in sequence. If ValidateExcel rejects the file, the only
        /// messages the user sees are the ones it has already shown.
        /// </summary>
        private void ProcessExcel(string file)
        {
            if (this.ValidateExcel(file))
            {

                MessageBox.Show("Validation completed !", "Info", MessageBoxButton.OK, MessageBoxImage.Information);

                // The timing covers only ManipulateExcel, not the validation or the message boxes.
                Stopwatch stopWatch = Stopwatch.StartNew();

                ManipulateExcel(file);

                stopWatch.Stop();

                TimeSpan tmSpan = stopWatch.Elapsed;
                MessageBox.Show($"Excel file processing completed !\nElapsed time: {tmSpan}.", "Info", MessageBoxButton.OK, MessageBoxImage.Information);
            }
        }

        /// <summary>
        /// Opens the workbook in a hidden Excel instance and checks every sheet's name and the
        /// header texts in row 1. It stops at the first failure after showing a message with that
        /// sheet's number, and returns whether all sheets passed.
        /// </summary>
        private bool ValidateExcel(string file)
        {
            bool rv = true;

            // A file that is already open is rejected before Excel is started.
            if (IsOpened(file))
            {
                MessageBox.Show("Excel file is open or used by another application !", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                return false;
            };

            // A separate, invisible Excel instance keeps the check out of the user's view.
            xlAppIn = new Application { Visible = false };

            // Every optional argument is Type.Missing, so Excel applies its own defaults when
            // opening the file.
            xlBookIn = xlAppIn.Workbooks.Open(Filename: file,
                                            UpdateLinks: Type.Missing,
                                            ReadOnly: Type.Missing,
                                            Format: Type.Missing,
                                            Password: Type.Missing,
                                            WriteResPassword: Type.Missing,
                                            IgnoreReadOnlyRecommended: Type.Missing,
                                            Origin: Type.Missing,
                                            Delimiter: Type.Missing,
                                            Editable: Type.Missing,
                                            Notify: Type.Missing,
                                            Converter: Type.Missing,
                                            AddToMru: Type.Missing,
                                            Local: Type.Missing,
                                            CorruptLoad: Type.Missing);


            int count = xlBookIn.Sheets.Count;

            // Excel sheet indexes start at 1, so a workbook with 4 sheets is visited with s = 1,
            // 2, 3 and 4.
            for (int s = 1; s < count + 1; s++)
            {

                xlSheetIn = (Worksheet)xlBookIn.Sheets[s];

                xlrangeIn = (Range)xlSheetIn.UsedRange;

                int iColCount = xlrangeIn.Columns.Count;

                string sName = xlSheetIn.Name;

                // The sheet name must equal one of these four names exactly, including case and
                // spaces.
                if (sName != "Max-Version" && sName != "Standard" && sName != "High-Speed version" && sName != "LowSpeed")
                {
                    rv = false;
                    MessageBox.Show($"Incorect name of sheet {s}.", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                    break;
                }

                // The used range must span at least ColValueUnit columns so that the last header
                // checked below lies inside it.
                if (iColCount < ColValueUnit)
                {
                    rv = false;
                    MessageBox.Show($"Incorect column number in sheet {s}.", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                    break;
                }

                // The header checks are substring matches, so extra text around the keyword is
                // accepted. An empty header cell reads as an empty string and fails its check.
                string sColHeader = Convert.ToString((object)((Range)xlrangeIn.Cells[1, 2]).Value2);

                string sFind = "Gasart";

                // IndexOf(string) is case-sensitive and uses the current culture.
                if (sColHeader.IndexOf(sFind) == -1)
                {
                    rv = false;
                    MessageBox.Show($"Incorect header name of Gas column in sheet {s}.", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                    break;
                }


                // Column 4 must contain both "Temperatur" and "Referenz". "Referenztemperatur"
                // fails because it holds "temperatur" in lower case.
                sColHeader = Convert.ToString((object)((Range)xlrangeIn.Cells[1, 4]).Value2);
                sFind = "Temperatur";

                if (sColHeader.IndexOf(sFind) == -1)
                {
                    rv = false;
                    MessageBox.Show($"Incorect header name of RefTemp column in sheet {s}.", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                    break;
                }

                sFind = "Referenz";

                if (sColHeader.IndexOf(sFind) == -1)
                {
                    rv = false;
                    MessageBox.Show($"Incorect header name of RefTemp column in sheet {s}.", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                    break;
                }

                // Column 5 must contain both "Druck" and "Referenz".
                sColHeader = Convert.ToString((object)((Range)xlrangeIn.Cells[1, 5]).Value2);
                sFind = "Druck";

                if (sColHeader.IndexOf(sFind) == -1)
                {
                    rv = false;
                    MessageBox.Show($"Incorect header name of RefPress column in sheet {s}.", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                    break;
                }

                sFind = "Referenz";

                if (sColHeader.IndexOf(sFind) == -1)
                {
                    rv = false;
                    MessageBox.Show($"Incorect header name of RefPress column in sheet {s}.", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                    break;
                }



                // Column 7 must contain both "Durchmesser" and "mm".
                sColHeader = Convert.ToString((object)((Range)xlrangeIn.Cells[1, 7]).Value2);
                sFind = "Durchmesser";

                if (sColHeader.IndexOf(sFind) == -1)
                {
                    rv = false;
                    MessageBox.Show($"Incorect header name of Diameter column in sheet {s}.", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                    break;
                }

                sFind = "mm";

                if (sColHeader.IndexOf(sFind) == -1)
                {
                    rv = false;
                    MessageBox.Show($"Incorect header name of Diameter column in sheet {s}.", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                    break;
                }

                // The value and unit columns are located by ColValue and ColValueUnit rather than
                // by fixed numbers.
                sColHeader = Convert.ToString((object)((Range)xlrangeIn.Cells[1, ColValue]).Value2);
                sFind = "Messbereichsendwert";

                if (sColHeader.IndexOf(sFind) == -1)
                {
                    rv = false;
                    MessageBox.Show($"Incorect header name of Value column in sheet {s}.", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                    break;
                }


                sColHeader = Convert.ToString((object)((Range)xlrangeIn.Cells[1, ColValueUnit]).Value2);
                sFind = "Einheit";

                if (sColHeader.IndexOf(sFind) == -1)
                {
                    rv = false;
                    MessageBox.Show($"Incorect header name of ValueUnit column in sheet {s}.", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                    break;
                }
            }

            // Every break leaves the loop and reaches this point, so the workbook is closed
            // without saving and Excel is quit whether or not validation passed.
            xlBookIn.Close(false, Type.Missing, Type.Missing);
            xlAppIn.Quit();

            // xlSheetIn holds the last sheet the loop reached.
            Marshal.ReleaseComObject(xlSheetIn);
            Marshal.ReleaseComObject(xlBookIn);
            Marshal.ReleaseComObject(xlAppIn);

            if (rv)
                return true;

            return false;
        }

        #endregion  
    }
}
