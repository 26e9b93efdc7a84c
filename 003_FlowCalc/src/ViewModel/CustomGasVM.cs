/*
 * Backs an editable table of custom gases that is persisted to CustomGas.xml. The constructor
 * reads the file, creating it from the empty list if it is missing, and enters IDLE. The add,
 * edit, save, cancel and remove commands then move between IDLE, ADD and EDIT through ChangeState,
 * which sets the enable flags the view reads. Changes that must last rewrite the whole collection.
 * Add, save and cancel also read it back, which yields a new collection object that is assigned
 * through cGasList so a change notification is raised.
 */
using System.Collections.ObjectModel;
using System.Xml.Serialization;
using System.IO;

using MvvmFoundation.Wpf;
using FlowCalc.Model;
using System.Windows;
using System.Linq;
using System;
using System.Threading;
using System.Globalization;

namespace FlowCalc.ViewModel
{
    public class CustomGasVM : ObservableObject
    {
        private enum E_MODE
        {
            IDLE,
            ADD,
            EDIT
        }


        #region Private Members
        private int _I32state;
        private ObservableCollection<CustomGasData> _cGasList = null;
        private int _cGasTableIdx = -1;

        private bool _ConfigIdx = false;
        private bool _IsEdit = false;
        private bool _IsAdd = false;
        private bool _GridEnable = false;
        private bool _IsRemovable = false;
        #endregion

        #region Public Members

        public int I32state
        {
            get { return _I32state; }
            set
            {
                RaisePropertyChanged("I32state");
            }
        }
        public ObservableCollection<CustomGasData> cGasList
        {
            get { return _cGasList; }
            set
            {
                _cGasList = value;
                RaisePropertyChanged("cGasList");
            }
        }
        /// <summary>
        /// Selected row, with -1 for none. Before the index is stored, any other value turns on
        /// IsRemovable and IsEdit, and -1 turns both off. AddGas overrides these flags right after
        /// setting the index.
        /// </summary>
        public int cGasTableIdx
        {
            get { return _cGasTableIdx; }
            set
            {
                if (value != -1)
                {
                    IsRemovable = true;
                    IsEdit = true;
                }
                else { IsRemovable = false; IsEdit = false; }
                _cGasTableIdx = value;
                RaisePropertyChanged("cGasTableIdx");
            }
        }
        public bool ConfigIdx
        {
            get { return _ConfigIdx; }
            set
            {
                _ConfigIdx = value;
                RaisePropertyChanged("ConfigIdx");
            }
        }
        public bool IsEdit
        {
            get { return _IsEdit; }
            set
            {
                _IsEdit = value;
                RaisePropertyChanged("IsEdit");
            }
        }
        public bool IsAdd
        {
            get { return _IsAdd; }
            set
            {
                _IsAdd = value;
                RaisePropertyChanged("IsAdd");
            }
        }
        public bool GridEnable
        {
            get { return _GridEnable; }
            set
            {
                _GridEnable = value;
                RaisePropertyChanged("GridEnable");
            }
        }
        public bool IsRemovable
        {
            get { return _IsRemovable; }
            set
            {
                _IsRemovable = value;
                RaisePropertyChanged("IsRemovable");
            }
        }
        #endregion

        #region Constructor
        /// <summary>
        /// LoadFromXML replaces _cGasList through the ref, so the empty collection made here only
        /// matters when the file is missing and is written as the initial empty table.
        /// </summary>
        public CustomGasVM()
        {
            _cGasList = new ObservableCollection<CustomGasData>();
            LoadFromXML(ref _cGasList);
            ChangeState(E_MODE.IDLE);
        }
        #endregion
        #region Methods

        /// <summary>
        /// Writes the mode to the field directly, so no I32state notification is raised. IDLE
        /// clears the selection and allows only Add. ADD and EDIT disable the grid and Add and turn
        /// on ConfigIdx. EDIT also turns off removal, while ADD leaves IsRemovable as it was.
        /// </summary>
        private void ChangeState(E_MODE eNewMode)
        {
            _I32state = (int)eNewMode;
            switch ((E_MODE)_I32state)
            {
                default:
                    break;
                case E_MODE.IDLE:
                    GridEnable = true;
                    cGasTableIdx = -1;
                    ConfigIdx = false;
                    IsEdit = false;
                    IsAdd = true;
                    IsRemovable = false;
                    break;
                case E_MODE.ADD:
                    GridEnable = false;
                    IsAdd = false;
                    IsEdit = false;
                    ConfigIdx = true;
                    break;
                case E_MODE.EDIT:
                    GridEnable = false;
                    IsAdd = false;
                    IsEdit = false;
                    ConfigIdx = true;
                    IsRemovable = false;
                    break;
            }
        }

        /// <summary>
        /// Serializes the whole collection over CustomGas.xml in the ProjectDef folder. The thread
        /// culture is set to en-us for the write and put back afterwards.
        /// </summary>
        public static void WriteToXML(ObservableCollection<CustomGasData> cGasList)
        {
            CultureInfo newCulture;
            CultureInfo oldCulture;
            oldCulture = Thread.CurrentThread.CurrentCulture;
            newCulture = new CultureInfo("en-us");
            Thread.CurrentThread.CurrentCulture = newCulture;
            XmlSerializer xmlSerializerCustomGasesData = new XmlSerializer(typeof(ObservableCollection<CustomGasData>));
            using (TextWriter writerCustomGasesData = new StreamWriter(Path.Combine(ProjectDef.ENVIRONEMENT_PATH, ProjectDef.CUSTOMGAS_TABLE_FILE)))
            {
                xmlSerializerCustomGasesData.Serialize(writerCustomGasesData, cGasList);
            }
            Thread.CurrentThread.CurrentCulture = oldCulture;
        }
        /// <summary>
        /// If the file is absent, it is first written from the passed list, so a first run creates
        /// an empty table. The file is then deserialized and the ref argument is pointed at the new
        /// collection; the old collection object is left as it was.
        /// </summary>
        public static void LoadFromXML(ref ObservableCollection<CustomGasData> _cGasList)
        {
            CultureInfo newCulture;
            CultureInfo oldCulture;
            oldCulture = Thread.CurrentThread.CurrentCulture;
            newCulture = new CultureInfo("en-us");
            Thread.CurrentThread.CurrentCulture = newCulture;
            XmlSerializer xmlSerializerCustomGasesData = new XmlSerializer(typeof(ObservableCollection<CustomGasData>));
            if (!File.Exists(Path.Combine(ProjectDef.ENVIRONEMENT_PATH, ProjectDef.CUSTOMGAS_TABLE_FILE)))
            {
                WriteToXML(_cGasList);//Created CustomGas.xml file in the environment directory.
            }
            using (TextReader readerCustomGasesData = new StreamReader(Path.Combine(ProjectDef.ENVIRONEMENT_PATH, ProjectDef.CUSTOMGAS_TABLE_FILE)))
            {
                object objCustomGases = xmlSerializerCustomGasesData.Deserialize(readerCustomGasesData);
                _cGasList = (ObservableCollection<CustomGasData>)objCustomGases;
            }

            Thread.CurrentThread.CurrentCulture = oldCulture;
        }

        #endregion

        #region Relay Commands
        #region AddCustomGas

        RelayCommand _AddCustomGas = null;

        public RelayCommand AddCustomGas { get { return _AddCustomGas ?? (_AddCustomGas = new RelayCommand(() => AddGas())); } }

        /// <summary>
        /// Enters ADD mode and appends a placeholder gas with id 999 and default values. The name
        /// uses the row count before adding, so with 3 rows it is Customgas3. The row is written to
        /// the file at once, which is why CancelGas in ADD mode has to remove it again.
        /// </summary>
        private void AddGas()
        {
            ChangeState(E_MODE.ADD);

            cGasList.Add(new CustomGasData(999, "Customgas" + cGasList.Count, 1, 1, 0, 1, 0, 0, "Custom", "Description"));
            WriteToXML(cGasList);
            // Reading back produces a new collection, and assigning it through cGasList raises the
            // notification for the table.
            LoadFromXML(ref _cGasList);
            cGasList = _cGasList;
            
            // Selects the new last row; this also enables edit and remove, so both are switched
            // off again below.
            cGasTableIdx = cGasList.Count() - 1;
            IsRemovable = false;
            IsEdit = false;
        }
        #endregion

        #region RemoveSelectedRow
        RelayCommand _RemoveSelectedRow = null;

        public RelayCommand RemoveSelectedRow { get { return _RemoveSelectedRow ?? (_RemoveSelectedRow = new RelayCommand(() => RemoveDataGridRow())); } }

        /// <summary>
        /// Uses cGasTableIdx as the row to remove, so it expects a selection; the index setter
        /// turns IsRemovable on only for values other than -1. Yes removes the row and rewrites the
        /// file, and either answer clears the selection.
        /// </summary>
        private void RemoveDataGridRow() 
        {

            if (MessageBox.Show("Are you sure, you want to remove this gas from the table ?", "Remove gas",
                                    MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
            {
                cGasList.Remove(cGasList[cGasTableIdx]);
                WriteToXML(cGasList);
                cGasTableIdx = -1;
            }
            else
            { 
                    cGasTableIdx = -1;
            }
        }
        #endregion

        #region EditSelectedRow
        RelayCommand _EditSelectedRow = null;

        public RelayCommand EditSelectedRow { get { return _EditSelectedRow ?? (_EditSelectedRow = new RelayCommand(() => EditDataGridRow())); } }

        /// <summary>
        /// Only switches mode; nothing is copied. SaveGas later writes the list as it then stands,
        /// and CancelGas discards changes by reloading the file.
        /// </summary>
        private void EditDataGridRow()
        {
            this.ChangeState(E_MODE.EDIT);
        }

        #endregion

        #region SaveCustomGas
        RelayCommand _SaveCustomGas = null;

        public RelayCommand SaveCustomGas { get { return _SaveCustomGas ?? (_SaveCustomGas = new RelayCommand(() => SaveGas())); } }

        /// <summary>
        /// Checks each row in order and returns at the first problem: 1 for an empty or repeated
        /// sName, 2 for sFlowCalcName, 3 for sDescription, and 0 if there is none. Each row is
        /// compared only with later rows, so every pair is tested once. For rows A, B, A, the pass
        /// at i = 0 meets the match at j = 2 and returns 1. string.Equals is ordinal and
        /// case-sensitive here, so Air and air count as different.
        /// </summary>
        private int ValidateGasList()
        {
            for (int i = 0; i < cGasList.Count; i++)
            {
                string sName;
                sName = cGasList[i].sName;
                if (string.IsNullOrEmpty(sName))
                {
                    return 1;
                }
                for (int j = i+1; j < cGasList.Count; j++)
                {
                    if(string.Equals(sName, cGasList[j].sName))
                    {
                        return 1;
                    }
                }
                sName = cGasList[i].sFlowCalcName;
                if (string.IsNullOrEmpty(sName))
                {
                    return 2;
                }
                for (int j = i + 1; j < cGasList.Count; j++)
                {
                    if (string.Equals(sName, cGasList[j].sFlowCalcName))
                    {
                        return 2;
                    }
                }
                string sDescription;
                sDescription = cGasList[i].sDescription;
                if (string.IsNullOrEmpty(sDescription))
                {
                    return 3;
                }
                for (int j = i + 1; j < cGasList.Count; j++)
                {
                    if (string.Equals(sDescription, cGasList[j].sDescription))
                    {
                        return 3;
                    }
                }
            }
            return 0;
        }
        /// <summary>
        /// Codes 1 and 2 show the same name message, so a clash in sFlowCalcName is reported as a
        /// name problem. On any failure, the mode stays as it is and nothing is written.
        /// </summary>
        private void SaveGas()
        {
            int retValue = ValidateGasList();
            if (retValue == 0)
            {
                WriteToXML(_cGasList);
                LoadFromXML(ref _cGasList);
                cGasList = _cGasList;
                ChangeState(E_MODE.IDLE);
            }
            else if (retValue == 1)
            {
                MessageBox.Show("Gas Name is empty or already taken. Please type another Name.");
            }
            else if (retValue == 2)
            {
                MessageBox.Show("Gas Name is empty or already taken. Please type another Name.");
            }
            else if (retValue == 3)
            {
                MessageBox.Show("Gas Description is empty or already taken. Please type another Description.");
            }


        }
        #endregion

        #region CancelCustomGas
        RelayCommand _CancelCustomGas = null;

        public RelayCommand CancelCustomGas { get { return _CancelCustomGas ?? (_CancelCustomGas = new RelayCommand(() => CancelGas())); } }

        /// <summary>
        /// In ADD mode, the placeholder from AddGas is already in the file. It is removed at
        /// cGasTableIdx, the index AddGas selected, and the file is rewritten. In any other mode,
        /// the file is simply reloaded, which drops edits that were not saved.
        /// </summary>
        private void CancelGas()
        {
            if (_I32state == (int)E_MODE.ADD)
            {
                cGasList.Remove(cGasList[cGasTableIdx]);
                WriteToXML(cGasList);
                LoadFromXML(ref _cGasList);
                cGasList = _cGasList;
                ChangeState(E_MODE.IDLE);
            }
            else
            {
                LoadFromXML(ref _cGasList);
                cGasList = _cGasList;
                ChangeState(E_MODE.IDLE);
            }
        }
        #endregion
        #endregion
    }
}
