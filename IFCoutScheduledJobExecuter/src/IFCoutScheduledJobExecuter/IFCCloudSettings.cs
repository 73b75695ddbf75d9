/*
 * Holds the data model that XmlSerializer writes to and reads from the schedule and configuration
 * files. A ScheduleData holds timing fields and a list of IFCCloudSettings. Each IFCCloudSettings
 * holds what RunExport needs to launch AutoCAD: program, executable path, plug-in paths and the
 * config folder and name. It also holds export options, property lists and view state.
 * XmlSerializer stores public fields as well as public read/write properties, so plain fields such
 * as AddInsulation are saved too. Enum values are written by member name, so renaming a member
 * stops older files from loading.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using System.Xml.Serialization;

namespace IFCoutScheduledJobExecuter
{
    /// <summary>
    /// Root of a schedule file; Program reads it through ReadScheduleFile.
    /// </summary>
    [System.Serializable]
    public class ScheduleData
    {
        public SchedulePeriod _SchedulePeriod = SchedulePeriod.Hour;
        public string ScheduleName { get; set; } = "";
        public string ScheduleDescription { get; set; } = "";
        public int Repetition_Interval { get; set; } = 1;
        public int Hours { get; set; } = 1;
        public int Repetition_Duration { get; set; } = 0;
        public int Every { get; set; } = 0;
        public int Am { get; set; } = 0;
        public string SchedulePath { get; set; } = "";
        /// <summary>
        /// The default is the moment of construction, so an instance keeps that time unless the XML
        /// supplies a value.
        /// </summary>
        public DateTime dateTime { get; set; } = DateTime.Now;
        /// <summary>
        /// Has no initializer, so it stays null when the XML lacks this element; Main checks for
        /// null before looping.
        /// </summary>
        public List<IFCCloudSettings> ConfigFiles { get; set; }
    }

    [System.Serializable]
    public class DrawingData
    {
        public SourceType _SourceType = SourceType.LocalMachine;
        public string DWGPath { get; set; } = "";
    }

    /// <summary>
    /// Class for saving the IFCout Cloud settings
    /// </summary>
    [System.Serializable]
    public class IFCCloudSettings
    {
        /// <summary>
        /// Serialized even though it is a field, since XmlSerializer includes public fields.
        /// </summary>
        public SourceType _SourceType = SourceType.LocalMachine;
        /// <summary>
        /// AutoCAD program that is going to be launched
        /// </summary>
        public SourceProgram m_SourceProgram;
        /// <summary>
        /// Property to hold the IFCout application that needs to be loaded
        /// </summary>
        public string IFCoutAppToLoad { get; set; } = "";
        public string _sLastLaunchedLanguage { get; set; } = "";
        /// <summary>
        /// Loaded by netload for every SourceProgram except ADT and MEP.
        /// </summary>
        public string IFCoutAppToLoadDBX { get; set; } = "";

        public string LogFilesFolder { get; set; } = "";
        /// <summary>
        /// Full path of the executable that RunExport starts.
        /// </summary>
        public string AutoCADLocation { get; set; } = "";
        public string IFCFolderLocation { get; set; } = "";

        /// <summary>
        /// Joined with ConfigFilePath and ".ifcc" to form the value put in USERS1, and printed in
        /// the start and end console lines.
        /// </summary>
        public string ConfigFileName { get; set; } = "";
        public double UnitMultiplier { get; set; } = 1.0;
        public bool ShowColor { get; set; } = true;
        /// <summary>
        /// Read by RunExport only in the PLANT3D branch.
        /// </summary>
        public bool AddInsulation = false;
        public bool UseMeshing { get; set; } = true;
        public bool IncludeAcadEntities { get; set; } = true;
        public bool ExportNestedEntities = false;
        public List<string> PropList { get; set; } = new List<string>();
        public List<DrawingData> _DrawingDataCol = new List<DrawingData>();
        public List<Topic> AddProperties = new List<Topic>();
        /// <summary>
        /// Folder that receives ifcoutscript.scr and holds the .ifcc file.
        /// </summary>
        public string ConfigFilePath { get; set; } = "";
        public string IFCVer { get; set; } = "";
        public int R = 0;
        public int G = 255;
        public int B = 0;
        public int MaxNumFaces = 100;
        public double InsulationTranceperancy = 0.4;
        public string GroupName = "";
        public int IFCoutAppToLoadIndex { get; set; } = 0;
        public bool PlaceIFCFileInSameFolder { get; set; } = false;
        public bool ExportAllinFolder { get; set; } = false ;
        public bool CombineFiles { get; set; } = false;
        public bool UsePipeColor = false;
        /// <summary>
        /// The properties to export, as the plug-ins read them; the members below are kept by the
        /// program IFCoutCloud only, for its views.
        /// </summary>
        public List<Topic> PropertyList = new List<Topic>();
        /// <summary>
        /// Serialized through TreeViewModel's public members, so each node's Name, Children and
        /// _isChecked are kept.
        /// </summary>
        public List<TreeViewModel> _adsProperties = new List<TreeViewModel>();
        public string PropFileNameADS = "";
        public string PropFileNamePlant = "";
        public string PropFileNameACAD = "";
        public string NumDwgs = "";
        public string NumProps = "";
    }


    /// <summary>
    /// The setters only assign when the value differs; a change of IsChecked is announced, so
    /// the program's Check All redraws its list.
    /// </summary>
    [Serializable]
    public class Topic : INotifyPropertyChanged
    {
        private string _Name, _Value, _Parent;
        bool _IsChecked = false;
        public int RED;
        public int BLUE;
        public int GREEN;
        public bool IsAdded;
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// XmlSerializer needs this parameterless constructor to create instances while reading.
        /// </summary>
        public Topic()
        {
            _Name = "";
            _IsChecked = false;
            _Value = "";
            _Parent = "";
        }
        public string Name
        {
            get
            {
                return _Name;
            }
            set
            {
                if (_Name != value)
                {
                    _Name = value;
                }
            }
        }
        public string Parent
        {
            get
            {
                return _Parent;
            }
            set
            {
                if (_Parent != value)
                {
                    _Parent = value;
                }
            }
        }

        public bool IsChecked
        {
            get
            {
                return _IsChecked;
            }
            set
            {
                if (_IsChecked != value)
                {
                    _IsChecked = value;
                    // Raised only on a real change, so setting the same value twice sends no
                    // event.
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("IsChecked"));
                }
            }
        }

        public string Value
        {
            get
            {
                return _Value;
            }
            set
            {
                if (_Value != value)
                {
                    _Value = value;
                }
            }
        }
    }

    /// <summary>
    /// A node of the program's Advance Steel property tree. The parent stays out of the XML.
    /// </summary>
    [Serializable]
    public class TreeViewModel
    {
        /// <summary>
        /// Private, so XmlSerializer skips it; after loading it is null until SetParent is called.
        /// </summary>
        private TreeViewModel _parent;
        /// <summary>
        /// Public, so this field, not IsChecked, carries the checked state through the XML.
        /// </summary>
        public bool _isChecked;
        public string Name { get; set; } = "";
        public List<TreeViewModel> Children { get; set; } = new List<TreeViewModel>();
        /// <summary>
        /// Kept out of the XML, so the state is stored once through _isChecked.
        /// </summary>
        [XmlIgnore]
        public bool IsChecked { get { return _isChecked; } set { _isChecked = value; } }

        public TreeViewModel GetParent()
        {
            return _parent;
        }

        public void SetParent(TreeViewModel parent)
        {
            _parent = parent;
        }
    }

    [Serializable]
    public class TreeItemExport
    {
        public string Name { get; set; } = "";

        public string ParentName { get; set; } = "";

        /// <summary>
        /// Public field, so it is saved with Name and ParentName.
        /// </summary>
        public bool _isSelected = false;

        public TreeItemExport()
        { }
    }

    /// <summary>
    /// One Plant 3D table of a project property file (.prtp) and its columns.
    /// </summary>
    [Serializable]
    public class CustomizedProps
    {
        public string Name { get; set; } = "";
        public string OrignalName { get; set; } = "";
        public List<PropData> _PropData { get; set; } = new List<PropData>();
    }

    [Serializable]
    public class PropData
    {
        public string Property { get; set; } = "";
        public string ModifiedProperty { get; set; } = "";
    }

    /// <summary>
    /// Written to XML by member name, so _SchedulePeriod values in existing files depend on these
    /// names.
    /// </summary>
    public enum SchedulePeriod
    {
        Hour,
        Day,
        Week,
    }

    public enum SourceType
    {
        LocalMachine,
        AdeskDrive,
        AdeskBIM360,
        MSAzure
    }

    /// <summary>
    /// RunExport has branches for PLANT3D, ADS, ADT and MEP, and all other values take its default
    /// branch.
    /// </summary>
    public enum SourceProgram
    {
        PLANT3D,
        ADS,
        ADT,
        AutoCAD,
        Mechanical,
        MEP,
        Revit
    }
}
