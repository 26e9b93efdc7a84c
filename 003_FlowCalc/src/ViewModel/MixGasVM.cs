/*
 * Drives a mixture editor. Gases are picked from a standard list (data.GasList) or from the custom
 * gases in CustomGas.xml and added as draft entries to GasMixList, each entry carrying a
 * percentage. CreateMix validates the draft, computes the mix factor, density and Rs from the
 * parts, appends a MixGas to MixedGases and rewrites MixGas.xml. The selection index setters
 * switch the enable flags for Add, Remove and Delete, and IsCreateCancelEnable follows whether the
 * draft has entries. The static load and write helpers set the thread culture to en-us around each
 * file access and restore it afterwards.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows;
using MvvmFoundation.Wpf;

using FlowCalc.Model;
using FlowCalc.Gas.Data;
using System.Xml.Serialization;
using System.IO;
using System.Threading;
using System.Globalization;

namespace FlowCalc.ViewModel
{
    public class MixGasVM : ObservableObject
    {
        #region Private Members

        private List<GasData> _StandartGases = null;
        private ObservableCollection<CustomGasData> _CustomGases = null;
        /// <summary>
        /// Draft entries for the mix being built; Cancel empties it.
        /// </summary>
        private ObservableCollection<CreateMixGas> _GasMixList = null;
        private ObservableCollection<MixGas> _MixedGases = null;
        private int _StandartGasesIdx = -1;
        private int _CustomGasesIdx = -1;
        private int _GasMixIdx = -1;
        /// <summary>
        /// Starts at 0 while the other indices start at -1. IsDeleteEnable still starts false
        /// because its field is set directly.
        /// </summary>
        private int _MixedGasesIdx = 0;
        private bool _IsAddEnable = false;
        private bool _IsRemoveEnable = false;
        private bool _IsCreateCancelEnable = false;
        private bool _IsDeleteEnable = false;

        private string _MixGasName = null;
        private string _MixGasDiscr = null;
        /// <summary>
        /// Sum of the draft percentages as last computed by UpdatePercent. ValidateMixGas reads
        /// this stored value rather than summing again.
        /// </summary>
        private float _fTotalPerc = 0;
        private string _sTotalPercent = "Total: 0 %";
        #endregion

        #region Public Members

        public List<GasData> StandartGases
        {
            get { return _StandartGases; }
            set
            {
                _StandartGases = value;
                RaisePropertyChanged("StandartGases");
            }
        }
        public ObservableCollection<CustomGasData> CustomGases
        {
            get { return _CustomGases; }
            set
            {
                _CustomGases = value;
                RaisePropertyChanged("CustomGases");
            }
        }
        /// <summary>
        /// Replacing the whole list also sets IsCreateCancelEnable from its count. Adding or
        /// removing items inside the existing list does not, so the commands set that flag
        /// themselves.
        /// </summary>
        public ObservableCollection<CreateMixGas> GasMixList
        {
            get { return _GasMixList; }
            set
            {
                _GasMixList = value;
                if (_GasMixList.Count > 0)
                {
                    IsCreateCancelEnable = true;
                }
                else { IsCreateCancelEnable = false; }
                RaisePropertyChanged("GasMixList");
            }
        }
        public ObservableCollection<MixGas> MixedGases
        {
            get { return _MixedGases; }
            set
            {
                _MixedGases = value;
                RaisePropertyChanged("MixedGases");
            }
        }
        /// <summary>
        /// StandartGasesIdx and CustomGasesIdx both drive IsAddEnable, so whichever is set last
        /// decides it. Setting -1 on one disables Add even if the other still holds a selection.
        /// </summary>
        public int StandartGasesIdx
        {
            get { return _StandartGasesIdx; }
            set
            {
                if (value == -1)
                {
                    IsAddEnable = false;
                }
                else { IsAddEnable = true; }
                _StandartGasesIdx = value;
                RaisePropertyChanged("StandartGasesIdx");
            }
        }
        public int CustomGasesIdx
        {
            get { return _CustomGasesIdx; }
            set
            {
                if (value == -1)
                {
                    IsAddEnable = false;
                }
                else { IsAddEnable = true; }
                _CustomGasesIdx = value;
                RaisePropertyChanged("CustomGasesIdx");
            }
        }
        public int GasMixIdx
        {
            get { return _GasMixIdx; }
            set
            {
                if (value == -1)
                {
                    IsRemoveEnable = false;
                }
                else { IsRemoveEnable = true; }
                _GasMixIdx = value;
                RaisePropertyChanged("GasMixIdx");
            }
        }
        public int MixedGasesIdx
        {
            get { return _MixedGasesIdx; }
            set
            {
                if (value == -1)
                {
                    IsDeleteEnable = false;
                }
                else { IsDeleteEnable = true; }
                _MixedGasesIdx = value;
                RaisePropertyChanged("MixedGasesIdx");
            }
        }
        public bool IsAddEnable
        {
            get { return _IsAddEnable; }
            set
            {
                _IsAddEnable = value;
                RaisePropertyChanged("IsAddEnable");
            }
        }
        public bool IsRemoveEnable
        {
            get { return _IsRemoveEnable; }
            set
            {
                _IsRemoveEnable = value;
                RaisePropertyChanged("IsRemoveEnable");
            }
        }
        public bool IsCreateCancelEnable
        {
            get { return _IsCreateCancelEnable; }
            set
            {
                _IsCreateCancelEnable = value;
                RaisePropertyChanged("IsCreateCancelEnable");
            }
        }
        public bool IsDeleteEnable
        {
            get { return _IsDeleteEnable; }
            set
            {
                _IsDeleteEnable = value;
                RaisePropertyChanged("IsDeleteEnable");
            }
        }
        public string MixGasName
        {
            get { return _MixGasName; }
            set
            {
                _MixGasName = value;
                RaisePropertyChanged("MixGasName");
            }
        }
        public string MixGasDiscr
        {
            get { return _MixGasDiscr; }
            set
            {
                _MixGasDiscr = value;
                RaisePropertyChanged("MixGasDiscr");
            }
        }
        public float fTotalPerc
        {
            get { return _fTotalPerc; }
            set
            {
                _fTotalPerc = value;
                RaisePropertyChanged("fTotalPerc");
            }
        }
        public string sTotalPercent
        {
            get { return _sTotalPercent; }
            set
            {
                _sTotalPercent = value;
                RaisePropertyChanged("sTotalPercent");
            }
        }
        #endregion

        #region Constructor
        /// <summary>
        /// Fields are set directly, so no change notifications are raised here. The standard gases
        /// are taken as the list object from data.GasList. The custom gases are read from the same
        /// CustomGas.xml that CustomGasVM edits, and this class reads that file only here.
        /// </summary>
        public MixGasVM()
        {
            _StandartGases = new List<GasData>();
            _CustomGases = new ObservableCollection<CustomGasData>();
            _GasMixList = new ObservableCollection<CreateMixGas>();
            _MixedGases = new ObservableCollection<MixGas>();
            LoadMixedGases(ref _MixedGases);
            _StandartGases = data.GasList;
            LoadCustomGases(ref _CustomGases);
        }
        #endregion
        #region Methods

        /// <summary>
        /// In the designer, the file is neither created nor read, and the ref argument keeps the
        /// passed collection. Otherwise a missing MixGas.xml is first written from the passed list;
        /// the file is then deserialized and the ref argument points at the new collection.
        /// </summary>
        public static void LoadMixedGases(ref ObservableCollection<MixGas> _MixedGases)
        {
            CultureInfo newCulture;
            CultureInfo oldCulture;
            oldCulture = Thread.CurrentThread.CurrentCulture;
            newCulture = new CultureInfo("en-us");
            Thread.CurrentThread.CurrentCulture = newCulture;
            XmlSerializer xmlSerializerMixedGases = new XmlSerializer(typeof(ObservableCollection<MixGas>));
            // In the designer nothing is read.
            if (!(bool)DesignerProperties.IsInDesignModeProperty.
            GetMetadata(typeof(DependencyObject)).DefaultValue)
            {
                if (!File.Exists(Path.Combine(ProjectDef.ENVIRONEMENT_PATH, ProjectDef.MIXGAS_TABLE_FILE)))
                {
                    WriteToMixGasXML(_MixedGases);//Created MixGas.xml file in the environment directory.
                }
                using (TextReader readerMixGas = new StreamReader(Path.Combine(ProjectDef.ENVIRONEMENT_PATH, ProjectDef.MIXGAS_TABLE_FILE)))
                {
                    object objMixGas = xmlSerializerMixedGases.Deserialize(readerMixGas);
                    _MixedGases = (ObservableCollection<MixGas>)objMixGas;
                }
            }
            Thread.CurrentThread.CurrentCulture = oldCulture;
        }

        /// <summary>
        /// Rewrites MixGas.xml with every mix in the collection; there is no update of single
        /// items.
        /// </summary>
        public static void WriteToMixGasXML(ObservableCollection<MixGas> MixedGases)
        {

            CultureInfo newCulture;
            CultureInfo oldCulture;
            oldCulture = Thread.CurrentThread.CurrentCulture;
            newCulture = new CultureInfo("en-us");
            Thread.CurrentThread.CurrentCulture = newCulture;
            XmlSerializer xmlSerializerMixedGases = new XmlSerializer(typeof(ObservableCollection<MixGas>));
            using (TextWriter writerMixedGases = new StreamWriter(Path.Combine(ProjectDef.ENVIRONEMENT_PATH, ProjectDef.MIXGAS_TABLE_FILE)))
            {
                xmlSerializerMixedGases.Serialize(writerMixedGases, MixedGases);
            }
            Thread.CurrentThread.CurrentCulture = oldCulture;
        }

        /// <summary>
        /// Follows the same steps as CustomGasVM.LoadFromXML on the same file: create it from the
        /// passed list if it is missing, then replace the ref argument with the deserialized
        /// collection.
        /// </summary>
        public static void LoadCustomGases(ref ObservableCollection<CustomGasData> _CustomGases)
        {
            CultureInfo newCulture;
            CultureInfo oldCulture;
            oldCulture = Thread.CurrentThread.CurrentCulture;
            newCulture = new CultureInfo("en-us");
            Thread.CurrentThread.CurrentCulture = newCulture;
            XmlSerializer xmlSerializerCustomGases = new XmlSerializer(typeof(ObservableCollection<CustomGasData>));
            if (!File.Exists(Path.Combine(ProjectDef.ENVIRONEMENT_PATH, ProjectDef.CUSTOMGAS_TABLE_FILE)))
            {
                WriteToCustomGasesXML(_CustomGases);//Created CustomGas.xml file in the environment directory.
            }
            using (TextReader readerCustom = new StreamReader(Path.Combine(ProjectDef.ENVIRONEMENT_PATH, ProjectDef.CUSTOMGAS_TABLE_FILE)))
            {
                object objCustomGases = xmlSerializerCustomGases.Deserialize(readerCustom);
                _CustomGases = (ObservableCollection<CustomGasData>)objCustomGases;
            }

            Thread.CurrentThread.CurrentCulture = oldCulture;
        }

        public static void WriteToCustomGasesXML(ObservableCollection<CustomGasData> CustomGases)
        {
            
            CultureInfo newCulture;
            CultureInfo oldCulture;
            oldCulture = Thread.CurrentThread.CurrentCulture;
            newCulture = new CultureInfo("en-us");
            Thread.CurrentThread.CurrentCulture = newCulture;
            XmlSerializer xmlSerializerCustomGas = new XmlSerializer(typeof(ObservableCollection<CustomGasData>));
            using (TextWriter writerCustomGas = new StreamWriter(Path.Combine(ProjectDef.ENVIRONEMENT_PATH, ProjectDef.CUSTOMGAS_TABLE_FILE)))
            {
                xmlSerializerCustomGas.Serialize(writerCustomGas, CustomGases);
            }
            Thread.CurrentThread.CurrentCulture = oldCulture;
        }

        /// <summary>
        /// Adds up all draft percentages, and an empty list gives 0. The label uses the current
        /// culture's float formatting; for example, entries of 40 and 60 give Total: 100%.
        /// </summary>
        public void UpdatePercent()
        {
            float fTemp = 0;
            foreach (CreateMixGas item in GasMixList)
            {
                fTemp = fTemp + item.fmPercent;
            }
            fTotalPerc = fTemp;
            sTotalPercent = "Total: " + fTotalPerc + "%";
        }
        #endregion

        #region Relay Commands
        #region AddGasToMix
        RelayCommand _AddGasToMix = null;
        public RelayCommand AddGasToMix { get { return _AddGasToMix ?? (_AddGasToMix = new RelayCommand(() => AddGas())); } }

        /// <summary>
        /// A standard selection wins if both indices are set, and no check stops the same gas from
        /// being added twice. The entry copies sFlowCalcName, fFactor, fRho and fRs from the chosen
        /// gas. Resetting the index to -1 afterwards disables Add until another index is set.
        /// </summary>
        private void AddGas()
        {
            if (StandartGasesIdx >= 0)
            {
                GasMixList.Add( new CreateMixGas(StandartGases[StandartGasesIdx].sFlowCalcName, 0, StandartGases[StandartGasesIdx].fFactor, StandartGases[StandartGasesIdx].fRho, StandartGases[StandartGasesIdx].fRs));
                StandartGasesIdx = -1;
                IsCreateCancelEnable = true;
            }
            else if (CustomGasesIdx >= 0)
            {
                GasMixList.Add(new CreateMixGas(CustomGases[CustomGasesIdx].sFlowCalcName, 0, CustomGases[CustomGasesIdx].fFactor, CustomGases[CustomGasesIdx].fRho, CustomGases[CustomGasesIdx].fRs));
                CustomGasesIdx = -1;
                IsCreateCancelEnable = true;
            }
        }

        #endregion

        #region RemoveGasFromMix
        RelayCommand _RemoveGasFromMix = null;
        public RelayCommand RemoveGasFromMix { get { return _RemoveGasFromMix ?? (_RemoveGasFromMix = new RelayCommand(() => RemoveGas())); } }

        /// <summary>
        /// Removes the entry at GasMixIdx, so a selection is expected. The total is then
        /// recomputed, and the Create/Cancel flag follows the remaining count.
        /// </summary>
        private void RemoveGas()
        {
            GasMixList.Remove(GasMixList[GasMixIdx]);
            UpdatePercent();
            if(_GasMixList.Count > 0)
            {
                IsCreateCancelEnable = true;
            }
            else { IsCreateCancelEnable = false; }
        }
        #endregion

        #region CancelCreateMix
        RelayCommand _CancelCreateMix = null;
        public RelayCommand CancelCreateMix { get { return _CancelCreateMix ?? (_CancelCreateMix = new RelayCommand(() => Cancel())); } }

        /// <summary>
        /// Entries are removed from the end so the indices still to be visited stay valid. Setting
        /// the three indices to -1 turns off Add and Remove, and UpdatePercent on the now empty
        /// list shows a total of 0.
        /// </summary>
        private void Cancel()
        {
            for (int i = GasMixList.Count - 1; i >= 0; i--)
            {
                GasMixList.RemoveAt(i);
            }
            MixGasName = null;
            MixGasDiscr = null;
            StandartGasesIdx = -1;
            CustomGasesIdx = -1;
            GasMixIdx = -1;
            UpdatePercent();
            IsCreateCancelEnable = false;
        }
        #endregion

        #region CreateMixGas
        RelayCommand _CreateMixGas = null;
        public RelayCommand CreateMixGas { get { return _CreateMixGas ?? (_CreateMixGas = new RelayCommand(() => CreateMix())); } }

        /// <summary>
        /// Runs only when validation passes. The new mix gets the computed factor, density and Rs
        /// plus copies of the parts. The full list is then written and read back as a new
        /// collection, which is assigned through MixedGases to raise a notification, and Cancel
        /// clears the draft.
        /// </summary>
        private void CreateMix()
        {
            if (ValidateMixGas())
            {
                MixedGases.Add(new MixGas(MixGasName, MixGasDiscr, MixGasFactor(), MixGasRho(), MixGasRS(), MixGasList()));
                WriteToMixGasXML(MixedGases);
                LoadMixedGases(ref _MixedGases);
                MixedGases = _MixedGases;
                MixGasName = null;
                MixGasDiscr = null;
                _fTotalPerc = 0;
                Cancel();
            }
        }

        /// <summary>
        /// Copies each draft entry into a MixSubGas, so the saved mix keeps each part's name,
        /// factor, density, Rs and percent.
        /// </summary>
        private List<MixSubGas> MixGasList()
        {
            List<MixSubGas> _newMixGasList = new List<MixSubGas>();
            foreach (CreateMixGas item in GasMixList)
            {
                _newMixGasList.Add(new MixSubGas(item.smName, item.fmFactor, item.fmRho, item.fmRs, item.fmPercent));
            }
            return _newMixGasList;
        }
        /// <summary>
        /// Weights the inverse factors by share and inverts the sum. For example, 50 % with factor
        /// 1.0 and 50 % with factor 0.5 give 0.5/1.0 + 0.5/0.5 = 1.5, so the result is 1/1.5 ≈
        /// 0.667. A factor of 0 with a nonzero share makes its term infinite in float arithmetic
        /// and the result 0, without an exception.
        /// </summary>
        private float MixGasFactor()
        {
            float _fTempFactor = 0;
            foreach(CreateMixGas item in GasMixList)
            {
                _fTempFactor = _fTempFactor + (item.fmPercent / 100) / item.fmFactor;
            }
            return 1 / _fTempFactor;
        }
        /// <summary>
        /// Share-weighted mean of the densities: 50 % at 1.2 and 50 % at 0.8 give 0.6 + 0.4 = 1.0.
        /// </summary>
        private float MixGasRho()
        {
            float _fTempRho = 0;
            foreach (CreateMixGas item in GasMixList)
            {
                _fTempRho = _fTempRho + item.fmPercent / 100 * item.fmRho;
            }
            return _fTempRho;
        }
        /// <summary>
        /// Share-weighted mean of Rs, computed the same way as the density.
        /// </summary>
        private float MixGasRS()
        {
            float _fTempRS = 0;
            foreach (CreateMixGas item in GasMixList)
            {
                _fTempRS = _fTempRS + item.fmRs * (item.fmPercent / 100);
            }
            return _fTempRS;
        }

        /// <summary>
        /// Checks in this order and stops at the first failure with an error box: at least two
        /// entries, a stored total of 100, a name, a description, and a name not used by any saved
        /// mix. The name comparison is ordinal, so names that differ only in case pass, and the
        /// description need not be unique.
        /// </summary>
        bool ValidateMixGas()
        {
            if (_GasMixList.Count < 2)
            {
                MessageBox.Show("Atleast 2 gases are needed to create mix.", "Create gas mix", MessageBoxButton.OK, MessageBoxImage.Error);
                return false;
            }   
            // Compared with a small tolerance, since a total such as 33.3 + 33.3 + 33.4 may not
            // sum to exactly 100 in float.
            if(System.Math.Abs(_fTotalPerc - 100) > 0.001f)
            {
                MessageBox.Show("The substance of the gases must be 100%", "Create gas mix", MessageBoxButton.OK, MessageBoxImage.Error);
                return false;
            }
            if (string.IsNullOrEmpty(_MixGasName))
            {
                MessageBox.Show("Mix gas Name can not be empty.", "Create gas mix", MessageBoxButton.OK, MessageBoxImage.Error);
                return false;
            }
            if (string.IsNullOrEmpty(_MixGasDiscr))
            {
                MessageBox.Show("Mix gas Description can not be empty.", "Create gas mix", MessageBoxButton.OK, MessageBoxImage.Error);
                return false;
            }
            for (int i = 0; i < _MixedGases.Count; i++)
            {
                if (string.Equals(_MixGasName, _MixedGases[i].smName))
                {
                    MessageBox.Show("Mix gas name is already taken. Please type another name.", "Create gas mix", MessageBoxButton.OK, MessageBoxImage.Error);
                    return false;
                }
            }
            return true;
        }
        #endregion

        #region DeleteMixGas
        RelayCommand _DeleteMixGas = null;
        public RelayCommand DeleteMixGas { get { return _DeleteMixGas ?? (_DeleteMixGas = new RelayCommand(() => DeleteMix())); } }

        /// <summary>
        /// Removes the mix at _MixedGasesIdx and rewrites MixGas.xml without reloading, since the
        /// observable collection raises its own change event on removal. Either answer clears the
        /// selection, which disables Delete.
        /// </summary>
        private void DeleteMix()
        {

            if (MessageBox.Show("Are you sure, you want to remove this gas from the table ?", "Remove mix gas",
                                    MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
            {
                _MixedGases.Remove(_MixedGases[_MixedGasesIdx]);
                WriteToMixGasXML(_MixedGases);
                MixedGasesIdx = -1;
            }
            else
            {
                MixedGasesIdx = -1;
            }
        }
        #endregion
        #endregion
    }
}
