using FlowCalc.Data;
using Microsoft.Office.Interop.Excel;
using MvvmFoundation.Wpf;
using System;
using System.Linq;
using System.Runtime.InteropServices;

namespace FlowCalc.ViewModel
{
    public partial class FlowCalcVM : ObservableObject
    {
        private void ManipulateExcel(string file)
        {
            Boolean FurtherTry = true;
            string probeType;
            Single fValueDest = 0.0F;
            Int32 GasNameFromTable;
            Single refPressure;
            Single refTemperature;
            string GasFromTheTable;
            int rowCount;
            E_DIA_TYP eDiaType;

            UnitLengthId = "mm";

            // Input and output use separate hidden Excel instances, each quit and released on its
            // own.
            xlAppIn = new Application();
            xlAppIn.Visible = false;
            xlBookIn = xlAppIn.Workbooks.Open(file);

            int iSheetCount = xlBookIn.Sheets.Count;

            System.IO.FileInfo fi = new System.IO.FileInfo(file);
            string myFolder = System.IO.Path.Combine(fi.DirectoryName);

            // This path names the same file as the input. It opens a second copy to write into, so
            // the input copy stays unchanged.
            System.IO.FileInfo templateFile = new System.IO.FileInfo(myFolder + @"\" + fi.Name);

            xlAppOut = new Application();
            xlAppOut.Visible = false;
            xlBookOut = xlAppOut.Workbooks.Open(templateFile.FullName);

            // FileMode.Create empties any log left by an earlier run.
            var logFile = new System.IO.FileStream(myFolder + @"\OutputExcelError.txt", System.IO.FileMode.Create, System.IO.FileAccess.Write);
            var logWriter = new System.IO.StreamWriter(logFile);

            // Whatever a row throws, the log is closed and both Excel instances are quit and
            // released below.
            try
            {
                // Excel collections are 1-based, so sheets run from 1 to Count inclusive.
                for (int i = 1; i < iSheetCount + 1; i++)
                {
                    xlSheetIn = xlBookIn.Sheets[i];
                    string sheetName = xlSheetIn.Name;
                    xlrangeIn = xlSheetIn.UsedRange;
                    rowCount = xlrangeIn.Rows.Count;

                    // The output workbook is the same file as the input, so sheet i and row j there
                    // point at the same row that is read here. The sheet is taken before any row,
                    // so the save below has it even when every row is skipped.
                    xlSheetOut = xlBookOut.Sheets[i];
                    xlrangeOut = xlSheetOut.UsedRange;

                    logWriter.Write(string.Format("Sheet {0}:\n", i));

                    // Row 1 is taken as the header, so data starts at row 2. Rows beyond UsedRange
                    // are never read.
                    for (int j = 2; j <= rowCount; j++)
                    {
                        //get probetype from excel sheet
                        probeType = null;
                        // Value2 of an empty cell is null, which leads to the empty-row branch
                        // below.
                        probeType = (xlrangeIn.Cells[j, 1] as Range).Value2?.ToString();

                        // if cell is empty goto next row
                        if (probeType != null)
                        {
                            // check which probe type is written in first column
                            string digits = new string(probeType.Where(Char.IsDigit).ToArray());

                            // The digit string comes from the whole probe text, so "V0520" yields
                            // "0520". That passes this check by containment but matches no exact
                            // case below, and the row is rejected there.
                            if (digits.Contains("500") || digits.Contains("520") || digits.Contains("550") || digits.Contains("570"))
                            {
                                // Only an exact digit string sets the sensor index; any other
                                // string rejects the row, so it is not computed with the previous
                                // row's sensor.
                                switch (digits)
                                {
                                    case "500":
                                        this._SensortypIdx = (int)E_SENS_TYP.VA500;
                                        break;
                                    case "520":
                                        this._SensortypIdx = (int)E_SENS_TYP.VA520;
                                        break;
                                    case "550":
                                        this._SensortypIdx = (int)E_SENS_TYP.VA550;
                                        break;
                                    case "570":
                                        this._SensortypIdx = (int)E_SENS_TYP.VA570;
                                        break;
                                    default:
                                        logWriter.Write(string.Format("Incorect sensortype in sheet {0}, row {1}.\n", i, j));
                                        continue;
                                }
                            }
                            else
                            {
                                // Rejected rows are logged and skipped, so nothing is written to
                                // their output cells.
                                logWriter.Write(string.Format("Incorect sensortype in sheet {0}, row {1}.\n", i, j));
                                continue;
                            }
                        }
                        else
                        {
                            logWriter.Write(string.Format("Incorect sensortype or empty row in sheet {0}, row {1}.\n", i, j));
                            continue;
                        }

                        // based on sheet name
                        switch (sheetName)
                        {
                            // A sheet with any other name keeps fValueDest from the previous row,
                            // or 0 if no row has set it yet.
                            case "Max-Version":
                                fValueDest = 185.0F;
                                break;
                            case "Standard":
                                fValueDest = 92.7F;
                                break;
                            case "High-Speed version":
                                fValueDest = 224.0F;
                                break;
                            case "LowSpeed":
                                fValueDest = 50.0F;
                                break;
                        }

                        //gettings gas from excel sheet
                        GasFromTheTable = null;
                        GasFromTheTable = (string)(xlrangeIn.Cells[j, 2] as Range).Value2;
                        GasFromTheTable = ExtractNameOfGas(GasFromTheTable);
                        // An empty result means the cell was empty or named none of the known
                        // gases.
                        if (GasFromTheTable != string.Empty)
                        {
                            GasNameFromTable = GetGasIdx(GasFromTheTable);
                            // FindIndex returns -1 when Gas1 holds no gas with the mapped name.
                            if (GasNameFromTable == -1)
                            {
                                logWriter.Write(string.Format("Incorect gas in sheet {0}, row {1}.\n", i, j));
                                continue;
                            }
                        }
                        else
                        {
                            logWriter.Write(string.Format("Incorect gas in sheet {0}, row {1}.\n", i, j));
                            continue;
                        }

                        //get diameter from excel sheet
                        if (!TryGetCellValue(xlrangeIn.Cells[j, 7] as Range, out float fdiameter) || fdiameter < 0.0F)
                        {
                            logWriter.Write(string.Format("Incorect diameter in sheet {0}, row {1}.\n", i, j));
                            continue;
                        }
                        // GetDiaTyp compares floats exactly. A cell reading "21.7" parses to the
                        // same float as the literal 21.7F and matches, but "21.70001" does not.
                        eDiaType = GetDiaTyp(fdiameter);
                        // Diameters that are not listed come back as UNDEF.
                        if (eDiaType == E_DIA_TYP.UNDEF)
                        {
                            logWriter.Write(string.Format("Incorect diameter in sheet {0}, row {1}.\n", i, j));
                            continue;
                        }

                        // get factors from tables
                        FillDiameterAdd((E_SENS_TYP)_SensortypIdxAdd);

                        // This must run before the loop below, which searches _Diameter for the
                        // row's diameter type.
                        FillDiameter((E_SENS_TYP)_SensortypIdx);

                        //find diameter from array
                        bool bDiameterFound = false;
                        foreach (DiameterInfo diameter in _Diameter)
                        {
                            if (eDiaType == diameter.eIdx)
                            {
                                float fDiameter = diameter.fDiameter;
                                this.fDiameterCalc = VA_Common.Convert.Conv.ConvLength(fDiameter, this._sRefLengthUnitSrc, this._UnitLengthId);
                                bDiameterFound = true;
                            }
                        }
                        // A diameter the sensor's list lacks would leave fDiameterCalc from an
                        // earlier row, so the row is rejected.
                        if (!bDiameterFound)
                        {
                            logWriter.Write(string.Format("Incorect diameter in sheet {0}, row {1}.\n", i, j));
                            continue;
                        }

                        // get reference pressure from excel sheet
                        bool bRefValid = TryGetCellValue(xlrangeIn.Cells[j, 5] as Range, out refPressure);

                        // get referent temperature from excel sheet
                        bRefValid &= TryGetCellValue(xlrangeIn.Cells[j, 4] as Range, out refTemperature);
                        if (!bRefValid || refPressure < 0.0F || refTemperature < 0.0F)
                        {
                            logWriter.Write(string.Format("Incorect referent values in sheet {0}, row {1}.\n", i, j));
                            continue;
                        }

                        // All inputs must be set before CalcSrc, which reads them from these
                        // properties.
                        this.fValue = fValueDest;
                        this.fValueAdd = this.fValue;
                        this.sValueUnit = "m/s";
                        this.GasIdx = GasNameFromTable;
                        this.fRefPres = refPressure;
                        this.fRefTemp = refTemperature;

                        this.CalcSrc("ManipulateExel");

                        (xlrangeOut.Cells[j, ColValue] as Range).Value2 = Convert.ToInt32(this.OutputValue);
                        (xlrangeOut.Cells[j, ColValueUnit] as Range).Value2 = this.OutputUnit;
                    }
                }
                object misValue = System.Reflection.Missing.Value;

                while (FurtherTry)
                {
                    try
                    {
                        // SaveAs on a sheet writes the whole workbook under the new name and leaves
                        // the source file as it is.
                        xlSheetOut.SaveAs(myFolder + @"\OutputExcel.xlsx", misValue, misValue, misValue, misValue, misValue, XlSaveAsAccessMode.xlNoChange, misValue, misValue, misValue);
                        FurtherTry = false;
                    }
                    catch
                    {
                        // SaveAs fails when the target is open elsewhere. Yes repeats the attempt
                        // and No gives up without saving.
                        if (System.Windows.MessageBoxResult.Yes == System.Windows.MessageBox.Show("Please close " + myFolder + @"\OutputExcel.xlsx. Retry ?", "Error", System.Windows.MessageBoxButton.YesNo))
                        {
                            FurtherTry = true;
                        }
                        else
                        {
                            FurtherTry = false;
                        }
                    }
                }
            }
            finally
            {
                // The log is closed before Excel is shut down, so it is flushed even if closing the
                // workbooks fails.
                logWriter.Close();

                xlBookIn.Close(false);
                xlAppIn.Quit();

                // Each COM reference must be released, or the hidden Excel process can outlive the
                // method.
                Marshal.ReleaseComObject(xlSheetIn);
                Marshal.ReleaseComObject(xlBookIn);
                Marshal.ReleaseComObject(xlAppIn);

                try
                {
                    // After a successful SaveAs the workbook is bound to OutputExcel.xlsx, so
                    // saving on close goes there. FurtherTry is still true only when a row threw,
                    // and then the output is closed without saving.
                    xlBookOut.Close(!FurtherTry);
                }
                catch
                {
                    // Closing without saving still lets the instance quit and be released below.
                    xlBookOut.Close(false);
                    System.Windows.MessageBox.Show("Output file is not saved !", "Error", System.Windows.MessageBoxButton.OK);
                }

                xlAppOut.Quit();

                Marshal.ReleaseComObject(xlSheetOut);
                Marshal.ReleaseComObject(xlBookOut);
                Marshal.ReleaseComObject(xlAppOut);
            }
        }

        /**
         * <summary>
         * Function checks wether the file is opened
         * </summary>
         * <param name="wbook">Path of file for examination</param>
         * <returns>True for opened file, False for closed file</returns>
        **/

        private static bool IsOpened(string wbook)
        {
            try
            {
                // FileShare.None fails whenever another process has the file open. Any other
                // failure, such as a missing file, also reports the file as opened.
                using (var fs = System.IO.File.Open(wbook, System.IO.FileMode.Open, System.IO.FileAccess.Read, System.IO.FileShare.None))
                {
                    fs.Close();
                }
                return false;
            }
            catch (Exception)
            {
                return true;
            }
        }

        /**
         * <summary>
         * Function gets diameter type
         * </summary>
         * <param name="fDiameter">Input diameter</param>
         * <returns>Inernal diameter type</returns>
        **/
        private E_DIA_TYP GetDiaTyp(Single fDiameter)
        {
            // The pipe diameter in the cell maps to an internal type, for example 21.7 gives D0Z75
            // and 8.9 gives D0Z25.
            if (fDiameter == 21.7F)
            {
                return E_DIA_TYP.D0Z75;
            }
            else if (fDiameter == 16.1F)
            {
                return E_DIA_TYP.D0Z5;
            }
            else if (fDiameter == 27.3F)
            {
                return E_DIA_TYP.D1Z;
            }
            else if (fDiameter == 36.0F)
            {
                return E_DIA_TYP.D1Z25;
            }
            else if (fDiameter == 41.9F)
            {
                return E_DIA_TYP.D1Z5;
            }
            else if (fDiameter == 53.1F)
            {
                return E_DIA_TYP.D2Z;
            }
            else if (fDiameter == 68.9F)
            {
                return E_DIA_TYP.D2Z5;
            }
            else if (fDiameter == 80.9F)
            {
                return E_DIA_TYP.D3Z;
            }
            else if (fDiameter == 8.9F)
            {
                return E_DIA_TYP.D0Z25;
            }
            else
            {
                return E_DIA_TYP.UNDEF;
            }
        }

        /// <summary>
        /// Reads a number from a cell that holds it as a number or as text with a decimal point or
        /// comma; false for an empty cell or other text.
        /// </summary>
        private static bool TryGetCellValue(Range cell, out float value)
        {
            return float.TryParse(Convert.ToString((object)cell.Value2, System.Globalization.CultureInfo.InvariantCulture).Replace(',', '.'),
                System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out value);
        }

        /**
         * <summary>
         * Function extracts name of gas
         * </summary>
         * <param name="sTxt">Complete name from column "Gas under measurement"</param>
         * <returns>Name of gas </returns>
        **/
        private string ExtractNameOfGas(string sTxt)
        {
            string sFeedGas = string.Empty;
            foreach (string str in new string[] { "Argon", "Biogas", "Druckluft", "Erdgas", "Helium", "Kohlendioxid", "Lachgas", "Methan", "Propan", "Sauerstoff", "Stickstoff", "Wasserstoff" })
            {
                // The names are checked in list order and the first one contained wins, so a text
                // with several gas names gives the earliest listed.
                if (sTxt != null && sTxt.Contains(str))
                {
                    sFeedGas = str;
                    break;
                }
            }

            return sFeedGas;
        }

        /**
         * <summary>
         * Function gets index of gas from gas table
         * </summary>
         * <param name="GasFromTheTable">Name of gas form table in excell</param>
         * <returns>Index of gas</returns>
        **/
        private int GetGasIdx(string GasFromTheTable)
        {
            int gasIdx;
            switch (GasFromTheTable)
            {
                case "Argon":
                    // Each sheet name is mapped to its entry in Gas1. A name missing from Gas1
                    // yields -1.
                    gasIdx = this.Gas1.FindIndex(x => x.sName == "Argon");
                    break;
                case "Biogas":
                    gasIdx = this.Gas1.FindIndex(x => x.sName == "Biogas1");
                    break;
                case "Druckluft":
                    gasIdx = this.Gas1.FindIndex(x => x.sName == "Air");
                    break;
                case "Erdgas":
                    gasIdx = this.Gas1.FindIndex(x => x.sName == "Natural gas");
                    break;
                case "Helium":
                    gasIdx = this.Gas1.FindIndex(x => x.sName == "Helium");
                    break;
                case "Kohlendioxid":
                    gasIdx = this.Gas1.FindIndex(x => x.sName == "Carbon dioxide");
                    break;
                case "Lachgas":
                    gasIdx = this.Gas1.FindIndex(x => x.sName == "Nitrous oxide");
                    break;
                case "Methan":
                    gasIdx = this.Gas1.FindIndex(x => x.sName == "Methane");
                    break;
                case "Propan":
                    gasIdx = this.Gas1.FindIndex(x => x.sName == "Propane");
                    break;
                case "Sauerstoff":
                    gasIdx = this.Gas1.FindIndex(x => x.sName == "Oxygen");
                    break;
                case "Stickstoff":
                    gasIdx = this.Gas1.FindIndex(x => x.sName == "Nitrogen");
                    break;
                case "Wasserstoff":
                    gasIdx = this.Gas1.FindIndex(x => x.sName == "Hydrogen");
                    break;
                default:
                    // ExtractNameOfGas only returns names listed above, so this branch returns the
                    // current GasIdx unchanged.
                    return this.GasIdx;
            }
            return gasIdx;
        }

        /**
         * <summary>
         * Function updates numerical value of source factor
         * </summary>
        **/
        private void UpdateFactor()
        {
            // With sensor data selected the source factor is fixed at 1. Otherwise it follows the
            // destination factor, and the additional factor copies it.
            if (this.SensordataIsSelected)
            {
                this.fSrcFactor = 1.0F;
            }
            else if (!this.SensordataIsSelected)
            {
                this.fSrcFactor = fDestFactor;
                this.fSrcFactorAdd = this.fSrcFactor;
            }
        }
    }
}
