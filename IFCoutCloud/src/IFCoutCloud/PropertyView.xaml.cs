/*
 * Lets the user choose which properties to export and which are checked, then passes that choice
 * back through the shared IFCCloudSettings object. The constructor reads the language setting
 * first, so every later Translate call knows whether to translate. It then picks a view by
 * SourceProgram: ADS items appear as a two-level tree held in _adsProperties, while PLANT3D,
 * AutoCAD and ADT items appear as a flat, name-sorted list of Topic objects in PropertyList. Lists
 * come from the settings object when it already holds some, otherwise from XML property files or
 * built-in name lists. Open, Import and Save As move these lists to and from XML files with
 * XmlSerializer, and the save button copies the lists and the checked count into the settings,
 * sets OK and closes the window.
 */
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using System.Xml.Serialization;

namespace IFCoutCloud
{
    /// <summary>
    /// Interaction logic for PropertyView.xaml
    /// </summary>
    public partial class PropertyView : Window
    {
        /// <summary>
        /// Copied from the settings in the constructor. Only the file dialog handlers read it; the
        /// other methods test _IFCCloudSettings.m_SourceProgram directly.
        /// </summary>
        private SourceProgram m_SourceProgram;
        /// <summary>
        /// Settings object passed in by the caller. This window reads its stored lists and file
        /// paths and writes the user's choices back into it, so the caller sees them after the
        /// window closes.
        /// </summary>
        private IFCCloudSettings _IFCCloudSettings;
        /// <summary>
        /// Built-in PLANT3D entries in "Key=Label" form, filled by SetDefaultProps.
        /// SetStandardPlant splits each entry at '='.
        /// </summary>
        List<string> PropsCol = new List<string>();
        /// <summary>
        /// Working list of the built-in ADT property names, which SetADTProperties turns into Topic
        /// objects.
        /// </summary>
        List<string> PropertyListValues = new List<string>();
        /// <summary>
        /// Flat list bound to PropertiesListView for the non-ADS sources. For ADS it is built from
        /// the tree leaves on save. SaveProps hands this same list instance to the settings.
        /// </summary>
        public List<Topic> PropertyList = new List<Topic>();
        /// <summary>
        /// Default ADS property file name. The constructor combines it with the folder of the
        /// executing assembly.
        /// </summary>
        private string sadsfile = "IFCout_ADVS_Props.prts";
        /// <summary>
        /// Set by ReadLangRegistry; while false, Translate returns its input unchanged.
        /// </summary>
        private bool bTranslate;
        private IFCoutCommon.EntryPoint ep;
        /// <summary>
        /// Number of checked properties, counted by SaveADS or SaveProps and written to NumProps as
        /// text.
        /// </summary>
        private int nCheckedProps;
        /// <summary>
        /// Set to true only by SaveProps, just before it closes the window, so the caller can tell
        /// a save from a plain close.
        /// </summary>
        public bool OK;
        /// <summary>
        /// Flat name/parent/selected records that are read from or written to an ADS .prts file.
        /// </summary>
        private List<TreeItemExport> treeExport = new List<TreeItemExport>();
        /// <summary>
        /// ADS property file loaded at start when the settings hold no ADS tree. A registry value
        /// replaces the default path unless that value is "0".
        /// </summary>
        private string _sADSFile = "";
        private string _sPLNTFile = "";
        /// <summary>
        /// Root items of the ADS tree bound to PropertyTreeCtrl; each root's Children are the
        /// properties the user can tick.
        /// </summary>
        private List<TreeViewModel> _adsProperties = new List<TreeViewModel>();
        private bool _bShowTooltips;
        /// <summary>
        /// Only its Source tag is set in this window, once per source program, in the constructor.
        /// </summary>
        private PropertyExport _PropertyExport = new PropertyExport();
        /// <summary>
        /// Builds the window for the source program stored in the settings; bShowTooltips decides
        /// whether the buttons get tooltips.
        /// </summary>
        public PropertyView(IFCCloudSettings setting, bool bShowTooltips)
        {
            InitializeComponent();
            this.Icon = GeneralUtils.GetEmbeddedImage("IFCoutCloud.ifcoutcld.ico");

            _IFCCloudSettings = setting;
            m_SourceProgram = _IFCCloudSettings.m_SourceProgram;

            string s = "";
            // The language must be read before the first Translate call below, because it sets the
            // bTranslate flag that Translate checks.
            ReadLangRegistry("Language", "Key", ref s);
            Title = Translate("Exported Properties");
            CheclAllProp.Content = Translate("Check All");
            OpebButton.Content = Translate("Open...");
            SaveAs.Content = Translate("Save As...");
            LableX.Text = Translate("Right click for more options");

            SavePropButton.Content = Translate("Save and Close...");
            CloseButton.Content = Translate("Close");

            _bShowTooltips = bShowTooltips;

            String strExecutablePath = System.Reflection.Assembly.GetExecutingAssembly().Location;
            // The default ADS file sits beside the running assembly; for a program folder X this
            // gives X\IFCout_ADVS_Props.prts.
            _sADSFile = System.IO.Path.Combine(System.IO.Path.GetDirectoryName(strExecutablePath), sadsfile);

            string spath = "";
            // A stored path replaces the default only when the registry read succeeds and the
            // value is not the string "0". SaveAs_Click writes this key when an ADS file is saved.
            if(GeneralUtils.ReadFromRegistry("Settings", "PropFileNameADS", ref spath))
            {
                if (spath.Equals("0") == false)
                {
                    _sADSFile = spath;
                }
            }
            spath = "";
            // Same rule for the PLANT3D path, which SaveAs_Click writes under PropFileNamePLNT.
            if (GeneralUtils.ReadFromRegistry("Settings", "PropFileNamePLNT", ref spath))
            {
                if (spath.Equals("0") == false)
                {
                    _sPLNTFile = spath;
                }
            }
            // Tooltips are set only on request and go through Translate like the labels.
            if (_bShowTooltips)
            {
                CheclAllProp.ToolTip = Translate("Check or uncheck all properties");
                OpebButton.ToolTip = Translate("Open a previously saved property file");
                SaveAs.ToolTip = Translate("Save currently displayed properties to a file");
                SavePropButton.ToolTip = Translate("Save all currently displayed properties and their checked states and close window");
                CloseButton.ToolTip = Translate("Close window");
            }
            // ADS uses the tree control and hides both the flat list and the Check All box,
            // because the Check All handlers only touch PropertyList.
            if ((_IFCCloudSettings.m_SourceProgram == SourceProgram.ADS))
            {
                PropertiesListView.Visibility = Visibility.Hidden;
                PropertyTreeCtrl.Visibility = Visibility.Visible;
                // When the settings hold no ADS tree yet, the default or registry-named file is
                // loaded if it exists. ReadImportPropFile fills _adsProperties and stores it back
                // into the settings.
                if(_IFCCloudSettings._adsProperties.Count == 0)
                {
                    if (File.Exists(_sADSFile))
                    {
                        ReadImportPropFile(_sADSFile);
                    }
                }
                else
                {
                    // Reuses the settings' list instance, so ticking items in the tree changes the
                    // settings' tree objects directly.
                    _adsProperties = _IFCCloudSettings._adsProperties;
                }
                PropertyTreeCtrl.ItemsSource = _adsProperties;
                CheclAllProp.Visibility = Visibility.Hidden;
                // MDCIFCoutGV.sFullPath receives the property file remembered for this source.
                MDCIFCoutGV.sFullPath = _IFCCloudSettings.PropFileNameADS;
                _PropertyExport.Source = "ADS";
            }
            else if (_IFCCloudSettings.m_SourceProgram == SourceProgram.PLANT3D)
            {
                PropertiesListView.Visibility = Visibility.Visible;
                PropertyTreeCtrl.Visibility = Visibility.Hidden;
                MDCIFCoutGV.sFullPath = _IFCCloudSettings.PropFileNamePlant;
                _PropertyExport.Source = "PLANT";
                // sFullPath must be set before SetProperties, because for PLANT3D it may read that
                // file.
                SetProperties();
            }
            else if (_IFCCloudSettings.m_SourceProgram == SourceProgram.AutoCAD)
            {
                PropertiesListView.Visibility = Visibility.Visible;
                PropertyTreeCtrl.Visibility = Visibility.Hidden;
                MDCIFCoutGV.sFullPath = _IFCCloudSettings.PropFileNameACAD;
                _PropertyExport.Source = "ACAD";
                SetProperties();
            }
            else if (_IFCCloudSettings.m_SourceProgram == SourceProgram.ADT)
            {
                // ADT shares the AutoCAD file path and the "ACAD" tag, but builds its list from
                // the built-in ADT names.
                PropertiesListView.Visibility = Visibility.Visible;
                PropertyTreeCtrl.Visibility = Visibility.Hidden;
                MDCIFCoutGV.sFullPath = _IFCCloudSettings.PropFileNameACAD;
                _PropertyExport.Source = "ACAD";
                SetADTProperties();
            }
        }

        /// <summary>
        /// Reads a string value from the current user's registry under the language settings
        /// section. It returns true and turns translation on only for a non-empty value other than
        /// "en". A missing value (null) becomes "" and leaves bTranslate as it was, while "en"
        /// turns translation off. Any exception, such as a non-string value failing the cast,
        /// returns false.
        /// </summary>
        private bool ReadLangRegistry(string csSection, string csKey, ref string csValue)
        {
            try
            {
                string sRegKey = "HKEY_CURRENT_USER\\SOFTWARE\\VELRENIA Software Solutions LLC\\VELRENIALanguages\\Settings\\" + csSection;
                csValue = (string)Microsoft.Win32.Registry.GetValue(sRegKey, csKey, "");
                if (csValue == null)
                {
                    csValue = "";
                    return false;
                }
                if (csValue.Length == 0)
                {
                    return false;
                }
                bTranslate = true;
                if (csValue.Equals("en"))
                {
                    bTranslate = false;
                    return false;
                }
                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// When translation is on, passes the text to an IFCoutCommon.EntryPoint, created on first
        /// use and kept for later calls. If creating it or translating throws, the untranslated
        /// text is returned, so a label never ends up empty because of a failure.
        /// </summary>
        private string Translate(string s)
        {
            string sReturn = s;

            if (bTranslate == true)
            {
                try
                {
                    if (ep == null)
                    {
                        ep = new IFCoutCommon.EntryPoint();
                    }
                    sReturn = ep.Translate(s);
                    return sReturn;
                }
                catch
                {
                    return sReturn;
                }
            }
            return sReturn;
        }

        /// <summary>
        /// Builds the ADT list from a fixed set of names and carries each name's checked state over
        /// from the settings' list, then binds the sorted result.
        /// </summary>
        private void SetADTProperties()
        {
            PropertyListValues.Clear();
            PropertyList.Clear();
            PropertiesListView.ItemsSource = null;
            if (PropertyList.Count == 0)
            {
                PropertyListValues.Add("Air Gap");
                PropertyListValues.Add("Baluster");
                PropertyListValues.Add("BaseArea");
                PropertyListValues.Add("BaseColor");
                PropertyListValues.Add("Bottom Frame");
                PropertyListValues.Add("Bottomrail");
                PropertyListValues.Add("Butt Joint");
                PropertyListValues.Add("Butt Mullion");
                PropertyListValues.Add("CeilingThickness");
                PropertyListValues.Add("CMU");
                PropertyListValues.Add("Color");
                PropertyListValues.Add("Cost");
                PropertyListValues.Add("Counter");
                PropertyListValues.Add("Default Frame");
                PropertyListValues.Add("Default Infill");
                PropertyListValues.Add("Default Mullion");
                PropertyListValues.Add("Dynamic Post");
                PropertyListValues.Add("ElevationType");
                PropertyListValues.Add("End Point");
                PropertyListValues.Add("EndOffset");
                PropertyListValues.Add("FireRating");
                PropertyListValues.Add("First Fixed Post");
                PropertyListValues.Add("Floor Mullion");
                PropertyListValues.Add("FloorThickness");
                PropertyListValues.Add("Frame");
                PropertyListValues.Add("FrameDepth");
                PropertyListValues.Add("FrameMaterial");
                PropertyListValues.Add("FrameWidth");
                PropertyListValues.Add("Glass");
                PropertyListValues.Add("Glass Infill");
                PropertyListValues.Add("Guardrail");
                PropertyListValues.Add("GWB");
                PropertyListValues.Add("Handrail");
                PropertyListValues.Add("HeadDetail");
                PropertyListValues.Add("Height");
                PropertyListValues.Add("JambDetail");
                PropertyListValues.Add("Justification");
                PropertyListValues.Add("Landing");
                PropertyListValues.Add("Last Fixed Post");
                PropertyListValues.Add("Layer");
                PropertyListValues.Add("Length");
                PropertyListValues.Add("LogicalLength");
                PropertyListValues.Add("LouverHeight");
                PropertyListValues.Add("LouverWidth");
                PropertyListValues.Add("Manufacturer");
                PropertyListValues.Add("Material");
                PropertyListValues.Add("MemberType");
                PropertyListValues.Add("Model");
                PropertyListValues.Add("Mullion");
                PropertyListValues.Add("Muntins");
                PropertyListValues.Add("Name");
                PropertyListValues.Add("Narrow Frame");
                PropertyListValues.Add("NetCeilingArea");
                PropertyListValues.Add("NetFloorArea");
                PropertyListValues.Add("No Frame");
                PropertyListValues.Add("Number");
                PropertyListValues.Add("Other Fixed Post");
                PropertyListValues.Add("Panel");
                PropertyListValues.Add("Partition");
                PropertyListValues.Add("Remarks");
                PropertyListValues.Add("Rigid Insulation");
                PropertyListValues.Add("Riser");
                PropertyListValues.Add("Roll");
                PropertyListValues.Add("Sash");
                PropertyListValues.Add("Section");
                PropertyListValues.Add("ShapeDesignation");
                PropertyListValues.Add("Shrink Wrap Body");
                PropertyListValues.Add("Shrinkwrap");
                PropertyListValues.Add("ShrinkWrap");
                PropertyListValues.Add("SillDetail");
                PropertyListValues.Add("Soffit Line");
                PropertyListValues.Add("SpaceAboveCeiling");
                PropertyListValues.Add("Spandrel Infill");
                PropertyListValues.Add("Splash");
                PropertyListValues.Add("Start End Frame");
                PropertyListValues.Add("Start Point");
                PropertyListValues.Add("StartOffset");
                PropertyListValues.Add("Stone");
                PropertyListValues.Add("Stop");
                PropertyListValues.Add("stringer");
                PropertyListValues.Add("Stud");
                PropertyListValues.Add("Style");
                PropertyListValues.Add("Top Frame");
                PropertyListValues.Add("Tread");
                PropertyListValues.Add("Type");
                PropertyListValues.Add("Unnamed");
                PropertyListValues.Add("Wide Frame");
                PropertyListValues.Add("Wide Horizontal  Mullion");
                PropertyListValues.Add("Wide Mullion");
                PropertyListValues.Add("Width");

                // Names are matched exactly and case-sensitively, so "Shrinkwrap" and "ShrinkWrap"
                // stay separate entries. If the settings list repeats a name, the last match wins.
                // With an empty settings list every name starts checked. With a non-empty list, a
                // name missing from it keeps Topic's default checked state.
                foreach (string s in PropertyListValues)
                {
                    Topic t = new Topic();
                    t.Name = s;
                    if (_IFCCloudSettings.PropertyList.Count > 0)
                    {
                        foreach (Topic t1 in _IFCCloudSettings.PropertyList)
                        {
                            if (t1.Name == s)
                            {
                                t.IsChecked = t1.IsChecked;
                            }
                        }
                    }
                    else
                    {
                        t.IsChecked = true;
                    }
                    PropertyList.Add(t);
                }
            }
            if (PropertyList.Count > 0)
            {
                // OrderBy uses the default culture-aware string comparison, so "stringer" sorts
                // among the other S names (before "Stud") rather than after all the capitalised
                // names.
                PropertyList = PropertyList.OrderBy(x => x.Name).ToList();
            }
            PropertiesListView.ItemsSource = PropertyList;
        }
        /// <summary>
        /// Walks the subtree depth-first and looks for leaves whose Name equals Name exactly. For
        /// each match it reports the leaf's parent name through sparent ("N/A" when GetParent
        /// returns null) and, if bchecked, checks the leaf. It never unchecks a leaf. With several
        /// matches, sparent ends up holding the last one found.
        /// </summary>
        private void SetOneADSCheck(TreeViewModel tvb, string Name, bool bchecked, ref string sparent)
        {
            if (tvb.Children.Count > 0)
            {
                foreach (TreeViewModel tvb1 in tvb.Children)
                {
                    SetOneADSCheck(tvb1, Name, bchecked, ref sparent);
                }
            }
            else
            {
                if (tvb.Name.Equals(Name))
                {
                    TreeViewModel tvm = tvb.GetParent();
                    if (tvm != null)
                    {
                        sparent = tvm.Name;
                    }
                    else
                    {
                        sparent = "N/A";
                    }
                    if (bchecked)
                    {
                        tvb._isChecked = true;
                    }
                }
            }
        }
        /// <summary>
        /// Replaces PropertyList with the Topic list saved in the file named by
        /// MDCIFCoutGV.sFullPath. A missing file leaves the list empty, which lets SetProperties
        /// fall back to the built-in list.
        /// </summary>
        private void SetPropFromFile()
        {
            PropertyList.Clear();
            if (File.Exists(MDCIFCoutGV.sFullPath) == false)
            {
                return;
            }
            if (File.Exists(MDCIFCoutGV.sFullPath))
            {
                ReadPropFile(MDCIFCoutGV.sFullPath);
            }
        }
        /// <summary>
        /// Fills the flat list for PLANT3D and AutoCAD. It takes the settings' list first;
        /// otherwise, for PLANT3D only, the remembered file; and if that is still empty, for
        /// PLANT3D only, the built-in list.
        /// </summary>
        private void SetProperties()
        {
            PropertyListValues.Clear();
            PropertyList.Clear();
            PropertiesListView.ItemsSource = null;
            if (_IFCCloudSettings.PropertyList.Count > 0)
            {
                // Adds the very Topic objects the settings hold, so ticking a box here changes the
                // settings' entries as well.
                foreach (Topic t in _IFCCloudSettings.PropertyList)
                {
                    PropertyList.Add(t);
                }
            }
            else
            {
                if (_IFCCloudSettings.m_SourceProgram == SourceProgram.PLANT3D)
                {
                    SetPropFromFile();
                }
            }
            // For AutoCAD with no saved list the view stays empty, because ItemsSource was set to
            // null above and is rebound only when something was loaded.
            if (PropertyList.Count == 0)
            {
                if (_IFCCloudSettings.m_SourceProgram == SourceProgram.PLANT3D)
                {
                    SetStandardPlant();
                }
            }

            if (PropertyList.Count > 0)
            {
                PropertyList = PropertyList.OrderBy(x => x.Name).ToList();
                PropertiesListView.ItemsSource = PropertyList;
            }
        }

        /// <summary>
        /// Adds the number of leaves under tvb to cnt by recursing into the children. A node with
        /// no children counts itself, so a root with three leaf children adds 3.
        /// </summary>
        private void GetAdsOneItemCount(TreeViewModel tvb, ref int cnt)
        {
            if (tvb.Children.Count > 0)
            {
                foreach (TreeViewModel tvb1 in tvb.Children)
                {
                    GetAdsOneItemCount(tvb1, ref cnt);
                }
            }
            else
            {
                cnt++;
            }
        }
        private void SavePropButton_Click(object sender, RoutedEventArgs e)
        {
            SaveProps();
        }

        /// <summary>
        /// Check All and its reverse change only the flat PropertyList; the ADS tree is not
        /// affected, and the box is hidden for ADS.
        /// </summary>
        private void CheclAllProp_Checked(object sender, RoutedEventArgs e)
        {
            foreach (Topic t in PropertyList)
            {
                t.IsChecked = true;
            }
        }

        private void CheclAllProp_Unchecked(object sender, RoutedEventArgs e)
        {
            foreach (Topic t in PropertyList)
            {
                t.IsChecked = false;
            }
        }

        private void CloseButton_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// Flattens one ADS subtree into PropertyList. Every leaf becomes a Topic whose Parent is
        /// sparent, which SaveProps passes as the root's name, so deeper leaves are filed under the
        /// root too. Checked leaves raise nCheckedProps. Example: a root "Beams" with leaves
        /// "Length" (checked) and "Width" adds two Topics with Parent "Beams" and raises the count
        /// by 1. Exceptions are swallowed, and whatever was added so far stays in the list.
        /// </summary>
        private void SaveADS(TreeViewModel tvb, string sparent)
        {
            try
            {


                if (tvb.Children.Count > 0)
                {
                    foreach (TreeViewModel tvb1 in tvb.Children)
                    {
                        SaveADS(tvb1, sparent);
                    }
                }
                else
                {
                    Topic topic = new Topic();
                    topic.Name = tvb.Name;
                    topic.IsAdded = false;
                    topic.IsChecked = tvb._isChecked;
                    if (topic.IsChecked == true)
                    {
                        nCheckedProps++;
                    }
                    topic.Parent = sparent;
                    PropertyList.Add(topic);
                }
            }
            catch { }
        }
        /// <summary>
        /// Builds the PLANT3D list from the built-in "Key=Label" entries: the key becomes Name and
        /// the label becomes Parent. For example, "COG X=Center of Gravity X" gives Name "COG X"
        /// and Parent "Center of Gravity X".
        /// </summary>
        private void SetStandardPlant()
        {
            PropertyList.Clear();
            PropertyListValues.Clear();
            SetDefaultProps();
            foreach (string sv in PropsCol)
            {
                // Every entry must contain '=', or reading sParts[1] throws. Only the text between
                // the first and second '=' becomes Parent.
                string[] sParts = sv.Split('=');
                Topic t = new Topic();
                t.Name = sParts[0];
                t.Parent = sParts[1];
                // A name is checked when the settings list already contains it, or when that list
                // is empty, in which case every entry starts checked.
                bool bexist = false;
                foreach (Topic t1 in _IFCCloudSettings.PropertyList)
                {
                    if (t1.Name.Equals(t.Name))
                    {
                        bexist = true;
                        break;
                    }
                }
                if (_IFCCloudSettings.PropertyList.Count == 0)
                {
                    bexist = true;
                }
                t.IsChecked = bexist;
                PropertyList.Add(t);
            }
        }
        /// <summary>
        /// Appends the built-in PLANT3D entries to PropsCol. Each string is the property key, then
        /// '=', then its display label.
        /// </summary>
        private void SetDefaultProps()
        {
            PropsCol.Add("AcquisitionProperties=Acquisition Properties");
            PropsCol.Add("ActuatorHeight=Actuator Height");
            PropsCol.Add("ActuatorType=Actuator Type");
            PropsCol.Add("ActuatorWidth=Actuator Width");
            PropsCol.Add("Area=Area");
            PropsCol.Add("AreaWeight=Area Weight");
            PropsCol.Add("AreaWeightUnit=Area Weight Unit");
            PropsCol.Add("BOP=BOP");
            PropsCol.Add("BoltCompatibleStd=Bolt Compatible Std");
            PropsCol.Add("BoltSize=Bolt Size");
            PropsCol.Add("NumberInSet=Number In Set");
            PropsCol.Add("BOS=BOS");
            PropsCol.Add("BranchAngle1=Branch Angle1");
            PropsCol.Add("BranchAngle2=Branch Angle2");
            PropsCol.Add("WeldNumber=Weld Number");
            PropsCol.Add("FlangeOffset=Flange Offset");
            PropsCol.Add("Cage=Cage");
            PropsCol.Add("Code=Code");
            PropsCol.Add("COG X=Center of Gravity X");
            PropsCol.Add("COG Y=Center of Gravity Y");
            PropsCol.Add("COG Z=Center of Gravity Z");
            PropsCol.Add("ColumnID=Column ID");
            PropsCol.Add("Comment=Comment");
            PropsCol.Add("CompatibleStandard=Compatible Standard");
            PropsCol.Add("ComponentDesignation=Component Designation");
            PropsCol.Add("ConnectionPortCount=Connection Port Count");
            PropsCol.Add("ContentIsoSymbolDefinition=Content Iso Symbol Definition");
            PropsCol.Add("ControlValve=Control Valve");
            PropsCol.Add("COS X=COS X");
            PropsCol.Add("COS Y=COS Y");
            PropsCol.Add("COS Z=COS Z");
            PropsCol.Add("CurveRadius=Curve Radius");
            PropsCol.Add("CutbackAngle=Cutback Angle");
            PropsCol.Add("CutLength=Cut Length");
            PropsCol.Add("DesignPressureFactor=Design Pressure Factor");
            PropsCol.Add("DesignStd=Design Std");
            PropsCol.Add("Eccentricity=Eccentricity");
            PropsCol.Add("End X=End X");
            PropsCol.Add("End Y=End Y");
            PropsCol.Add("End Z=End Z");
            PropsCol.Add("EndConnections=End Connections");
            PropsCol.Add("EndType=End Type");
            PropsCol.Add("EngagementLength=Engagement Length");
            PropsCol.Add("Facing=Facing");
            PropsCol.Add("Failure=Failure");
            PropsCol.Add("Fixed=Fixed");
            PropsCol.Add("FlangeStd=Flange Std");
            PropsCol.Add("FlangeThickness=Flange Thickness");
            PropsCol.Add("FlowDependent=Flow Dependent");
            PropsCol.Add("From Height=From Height");
            PropsCol.Add("GasketStd=Gasket Std");
            PropsCol.Add("Height=Height");
            PropsCol.Add("InsulationSpec=Insulation Spec");
            PropsCol.Add("InsulationThickness=Insulation Thickness");
            PropsCol.Add("InsulationType=Insulation Type");
            PropsCol.Add("ItemCode=Item Code");
            PropsCol.Add("JointType=Joint Type");
            PropsCol.Add("Justification=Justification");
            PropsCol.Add("Length=Length");
            PropsCol.Add("LengthUnit=Length Unit");
            PropsCol.Add("LinearWeight=Linear Weight");
            PropsCol.Add("LinearWeightUnit=Linear Weight Unit");
            PropsCol.Add("LineNumberTag=Line Number Tag");
            PropsCol.Add("LoopNumber=Loop Number");
            PropsCol.Add("Manufacturer=Manufacturer");
            PropsCol.Add("MatchingPipeOd=Matching Pipe Od");
            PropsCol.Add("Material=Material");
            PropsCol.Add("MaterialCode=Material Code");
            PropsCol.Add("MaterialStandard=Material Standard");
            PropsCol.Add("MaxLength=Max Length");
            PropsCol.Add("MinCutLength=Min Cut Length");
            PropsCol.Add("MinLength=Min Length");
            PropsCol.Add("NominalDiameter=Nominal Diameter");
            PropsCol.Add("NominalUnit=Nominal Unit");
            PropsCol.Add("Normally=Normally");
            PropsCol.Add("Number=Number");
            PropsCol.Add("Offset=Offset");
            PropsCol.Add("OperatorType=Operator Type");
            PropsCol.Add("Other=Other");
            PropsCol.Add("PartCategory=Part Category");
            PropsCol.Add("PartFamilyId=Part Family Id");
            PropsCol.Add("PartFamilyLongDesc=Long Description (Family)");
            PropsCol.Add("PartSizeLongDesc=Long Description (Size)");
            PropsCol.Add("PartSubType=Part Sub Type");
            PropsCol.Add("PathAngle=Path Angle");
            PropsCol.Add("PnPClassName=PnPClassName");
            PropsCol.Add("PnPGuid=PnPGuid");
            PropsCol.Add("PnPID=PnPID");
            PropsCol.Add("PnPRevision=PnPRevision");
            PropsCol.Add("PnPStatus=PnPStatus");
            PropsCol.Add("PnPTimestamp=PnPTimestamp");
            PropsCol.Add("PortName=Port Name");
            PropsCol.Add("Position X=X Coordinate (Port 1)");
            PropsCol.Add("Position Y=Y Coordinate (Port 1)");
            PropsCol.Add("Position Z=COP Elevation (Port 1)");
            PropsCol.Add("PressureClass=Pressure Class");
            PropsCol.Add("Reference=Reference");
            PropsCol.Add("Required Spec=Required Spec");
            PropsCol.Add("Schedule=Schedule");
            PropsCol.Add("SegmentCount=Segment Count");
            PropsCol.Add("Service=Service");
            PropsCol.Add("Shape Size=Shape Size");
            PropsCol.Add("Shop_Field=Shop/Field");
            PropsCol.Add("ShortDescription=Short Description");
            PropsCol.Add("Size=Size");
            PropsCol.Add("SizeRecordId=Size Record Id");
            PropsCol.Add("Spec=Spec");
            PropsCol.Add("SpecRecordId=Spec Record Id");
            PropsCol.Add("SpoolNumber=Spool Number");
            PropsCol.Add("Start X=Start X");
            PropsCol.Add("Start Y=Start Y");
            PropsCol.Add("Start Z=Start Z");
            PropsCol.Add("Status=Status");
            PropsCol.Add("Step Size=Step Size");
            PropsCol.Add("StepSizeRecordId=Step Size Record Id");
            PropsCol.Add("SupportDetail=Support Detail");
            PropsCol.Add("SupportType=Support Type");
            PropsCol.Add("Tag=Tag");
            PropsCol.Add("TieInNumber=Tie InNumber");
            PropsCol.Add("To Height=To Height");
            PropsCol.Add("TOP=Top of Pipe");
            PropsCol.Add("TOS=Bottom of Pipe");
            PropsCol.Add("TracingSpec=Tracing Spec");
            PropsCol.Add("TracingType=Tracing Type");
            PropsCol.Add("Type=Type");
            PropsCol.Add("Unit=Unit");
            PropsCol.Add("UseFixedLength=Use Fixed Length");
            PropsCol.Add("ValveAlignment=Valve Alignment");
            PropsCol.Add("ValveBodyType=Valve Body Type");
            PropsCol.Add("ValveCode=Valve Code");
            PropsCol.Add("ValveDetail=Valve Detail");
            PropsCol.Add("WallThickness=Wall Thickness ");
            PropsCol.Add("Weight=Weight");
            PropsCol.Add("WeightUnit=Weight Unit");

        }
        /// <summary>
        /// Loads an importable property file and rebuilds the view for the current source. PLANT3D
        /// and AutoCAD expect an XML list of CustomizedProps and add Topics to PropertyList without
        /// clearing it first. ADS expects an XML list of TreeItemExport records and rebuilds the
        /// tree. On success the file path is stored in the settings. Any failure, including a
        /// missing file or XML of the wrong type, shows one error message.
        /// </summary>
        private void ReadImportPropFile(string FileName)
        {
            try
            {
                if ((_IFCCloudSettings.m_SourceProgram == SourceProgram.PLANT3D) || (_IFCCloudSettings.m_SourceProgram == SourceProgram.AutoCAD))
                {
                    XmlSerializer deserializer = new XmlSerializer(typeof(List<CustomizedProps>));
                    using (StreamReader reader = new StreamReader(FileName))
                    if (reader != null)
                    {
                        List<CustomizedProps> customProps = (List<CustomizedProps>)deserializer.Deserialize(reader);
                        // Only the first PropData for each ModifiedProperty becomes a Topic. For
                        // example, two entries with ModifiedProperty "Size" give one Topic, whose
                        // Name is the first entry's Property and whose Parent is "Size".
                        HashSet<string> uniqueParent = new HashSet<string>();
                        foreach (CustomizedProps pd in customProps)
                        {
                            foreach (PropData aps in pd._PropData)
                            {
                                if (uniqueParent.Add(aps.ModifiedProperty) == true)
                                {
                                    Topic topic = new Topic();
                                    topic.Name = aps.Property;
                                    topic.Parent = aps.ModifiedProperty;
                                    // A Topic is checked only when its CustomizedProps has an
                                    // empty OrignalName; otherwise it keeps Topic's default state.
                                    // A null OrignalName throws and ends in the error message.
                                    if (pd.OrignalName.Length == 0)
                                    {
                                        topic.IsChecked = true;
                                    }
                                    PropertyList.Add(topic);
                                }
                            }
                        }
                        reader.Close();
                    }
                    // The path is stored only when something was read, so a file with no entries
                    // leaves the remembered path unchanged.
                    if (PropertyList.Count > 0)
                    {
                        PropertyList = PropertyList.OrderBy(n => n.Name).ToList();
                        PropertiesListView.ItemsSource = PropertyList;
                        // PLANT3D keeps the path in PropFileNamePlant and AutoCAD in
                        // PropFileNameACAD; the constructor copies these into
                        // MDCIFCoutGV.sFullPath when the window next opens.
                        if (_IFCCloudSettings.m_SourceProgram == SourceProgram.PLANT3D) _IFCCloudSettings.PropFileNamePlant = FileName;
                        else _IFCCloudSettings.PropFileNameACAD = FileName;
                    }
                    else
                    {
                        PropertiesListView.ItemsSource = null;
                    }
                }
                else if (_IFCCloudSettings.m_SourceProgram == SourceProgram.ADS)
                {
                    XmlSerializer deserializer = new XmlSerializer(typeof(List<TreeItemExport>));
                    using (StreamReader reader = new StreamReader(FileName))
                    if (reader != null)
                    {
                        treeExport = (List<TreeItemExport>)deserializer.Deserialize(reader);

                        reader.Close();

                        // The ADS path is stored right after a successful read, before the tree is
                        // built, even if the file holds no records.
                        _IFCCloudSettings.PropFileNameADS = FileName;

                        // uniqueParent collects each distinct ParentName, and iParents gets one
                        // flag for each newly seen parent: 1 when that parent's first record is
                        // selected. The loop below reads iParents by position while enumerating
                        // uniqueParent.
                        HashSet<string> uniqueParent = new HashSet<string>();
                        List<int> iParents = new List<int>();
                        foreach (TreeItemExport te in treeExport)
                        {
                            if (uniqueParent.Add(te.ParentName) == true)
                            {
                                if (te._isSelected == true)
                                {
                                    iParents.Add(1);
                                }
                                else
                                {
                                    iParents.Add(0);
                                }
                            }
                        }

                        // The previous tree is discarded, so the file's contents replace it
                        // completely.
                        _adsProperties.Clear();
                        int inum = 0;
                        foreach (string sParentName in uniqueParent)
                        {
                            TreeViewModel ParentTreeItem = new TreeViewModel();
                            ParentTreeItem.Name = sParentName;
                            // A root appears checked when the first record found for that parent
                            // is selected, whatever its other children say.
                            ParentTreeItem._isChecked = (iParents[inum]) == 1 ? true : false;
                            // Scans every record for each parent, so n records under p parents
                            // take n×p comparisons. Children keep their order from the file.
                            foreach (TreeItemExport te in treeExport)
                            {
                                if (te.ParentName.Equals(sParentName))
                                {
                                    TreeViewModel ChildTreeItem = new TreeViewModel();
                                    // Each child gets a separate object that holds only the
                                    // parent's name, not ParentTreeItem itself, so GetParent on a
                                    // child returns an object with the right Name.
                                    TreeViewModel ParentObj = new TreeViewModel();
                                    ParentObj.Name = te.ParentName;
                                    ChildTreeItem.SetParent(ParentObj);
                                    ChildTreeItem._isChecked = te._isSelected;
                                    ChildTreeItem.Name = te.Name;
                                    ParentTreeItem.Children.Add(ChildTreeItem);
                                }
                            }
                            _adsProperties.Add(ParentTreeItem);
                            inum++;
                        }
                        if ((_adsProperties != null) && (_adsProperties.Count > 0))
                        {
                            // The settings receive this same list instance, so later edits in the
                            // tree show there too. ItemsSource is cleared first so the tree
                            // rebinds even though the same list object is assigned again.
                            _IFCCloudSettings._adsProperties = _adsProperties;
                            PropertyTreeCtrl.ItemsSource = null;
                            PropertyTreeCtrl.ItemsSource = _adsProperties;
                        }
                        else
                        {
                            PropertyTreeCtrl.ItemsSource = null;
                        }
                    }
                }
            }
            catch
            {
                GeneralUtils.DisplayMessage("Invalid Type of property file. Make sure it was saved with correct format of PLANT3D, Advanced Steel or other AutoCAD verticals");
            }
        }
        /// <summary>
        /// Copies the user's choices into the settings, writes the checked count to NumProps, sets
        /// OK and closes the window. For ADS, SaveADS first flattens the tree leaves into
        /// PropertyList; for the flat sources PropertyList is already the edited list. Any
        /// exception shows an error and leaves the window open with OK unchanged.
        /// </summary>
        private void SaveProps()
        {
            try
            {
                // The tab name is trimmed, so "  Pipes " is stored as "Pipes".
                _IFCCloudSettings.GroupName = EditTabName.Text.Trim();
                if (_IFCCloudSettings.m_SourceProgram == SourceProgram.ADS)
                {
                    foreach (TreeViewModel tvb in _adsProperties)
                    {
                        SaveADS(tvb, tvb.Name);
                    }
                    // NumProps holds the count as text, for example "12" when twelve leaves are
                    // checked.
                    _IFCCloudSettings.NumProps = nCheckedProps.ToString();
                    _IFCCloudSettings.PropertyList = this.PropertyList;
                    _IFCCloudSettings._adsProperties = _adsProperties;
                }
                else if (_IFCCloudSettings.m_SourceProgram == SourceProgram.PLANT3D)
                {
                    // PLANT3D counts the checked Topics directly on the bound list.
                    foreach (Topic t in PropertyList)
                    {
                        if (t.IsChecked == true)
                        {
                            nCheckedProps++;
                        }
                    }
                    _IFCCloudSettings.NumProps = nCheckedProps.ToString();
                    _IFCCloudSettings.PropertyList = PropertyList;
                }
                else if ((_IFCCloudSettings.m_SourceProgram == SourceProgram.AutoCAD) || (_IFCCloudSettings.m_SourceProgram == SourceProgram.ADT))
                {
                    // AutoCAD and ADT are counted the same way as PLANT3D.
                    foreach (Topic t in PropertyList)
                    {
                        if (t.IsChecked == true)
                        {
                            nCheckedProps++;
                        }
                    }
                    _IFCCloudSettings.NumProps = nCheckedProps.ToString();
                    _IFCCloudSettings.PropertyList = PropertyList;
                }

                // OK is set only after the settings have been updated.
                OK = true;
                this.Close();
            }
            catch (Exception e)
            {
                GeneralUtils.DisplayMessage(Translate("Error IFCout : 135" + e.Message));
            }
        }
        private void ListViewItem_PreviewMouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
        }
        /// <summary>
        /// Loads a file written by Save As. For PLANT3D and AutoCAD it reads an XML
        /// List&lt;Topic&gt;, which replaces PropertyList and is sorted by name. For ADS it hands
        /// over to ReadImportPropFile, because both readers share the .prts tree format. Other
        /// sources, such as ADT, are left alone. Errors show the same message as
        /// ReadImportPropFile.
        /// </summary>
        private void ReadPropFile(string FileName)
        {
            try
            {
                if ((_IFCCloudSettings.m_SourceProgram == SourceProgram.PLANT3D) || (_IFCCloudSettings.m_SourceProgram == SourceProgram.AutoCAD))
                {
                    XmlSerializer deserializer = new XmlSerializer(typeof(List<Topic>));
                    using (StreamReader reader = new StreamReader(FileName))
                    if (reader != null)
                    {
                        // The deserialised list replaces PropertyList outright, so any entries
                        // held before are dropped.
                        PropertyList = (List<Topic>)deserializer.Deserialize(reader);
                        reader.Close();
                    }
                    // If the file held no entries, the view is unbound and the remembered path
                    // stays as it was.
                    if (PropertyList.Count > 0)
                    {
                        PropertyList = PropertyList.OrderBy(n => n.Name).ToList();
                        PropertiesListView.ItemsSource = PropertyList;
                        if (_IFCCloudSettings.m_SourceProgram == SourceProgram.PLANT3D) _IFCCloudSettings.PropFileNamePlant = FileName;
                        else _IFCCloudSettings.PropFileNameACAD = FileName;
                    }
                    else
                    {
                        PropertiesListView.ItemsSource = null;
                    }
                }
                else if (_IFCCloudSettings.m_SourceProgram == SourceProgram.ADS)
                {
                    ReadImportPropFile(FileName);
                }
            }
            catch
            {
                GeneralUtils.DisplayMessage("Invalid Type of property file. Make sure it was saved with correct format of PLANT3D, Advanced Steel or other AutoCAD verticals");
            }
        }

        /// <summary>
        /// Lets the user pick a saved property file and reads it with ReadPropFile. The flat list
        /// is cleared before the dialog opens. Exceptions here are swallowed without a message.
        /// </summary>
        private void OpebButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                PropertiesListView.ItemsSource = null;
                PropertyList.Clear();
                OpenFileDialog dlg = new OpenFileDialog();
                if (m_SourceProgram == SourceProgram.ADS)
                {
                    // The filter is .prts for ADS and .prtp for PLANT3D; other sources get no
                    // filter, so every file is listed.
                    dlg.Filter = "Property File(*.prts) | *.prts";
                }
                else if (m_SourceProgram == SourceProgram.PLANT3D)
                {
                    dlg.Filter = "Property File(*.prtp) | *.prtp";
                }
                dlg.FilterIndex = 2;
                dlg.RestoreDirectory = true;

                if (dlg.ShowDialog() == true)
                {
                    ReadPropFile(dlg.FileName);
                }
            }
            catch { }
        }

        /// <summary>
        /// Uses the same dialog as Open, but sends the chosen file to ReadImportPropFile, which for
        /// PLANT3D and AutoCAD reads the CustomizedProps format instead of a saved Topic list.
        /// </summary>
        private void Import_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                PropertiesListView.ItemsSource = null;
                PropertyList.Clear();
                OpenFileDialog dlg = new OpenFileDialog();
                if (m_SourceProgram == SourceProgram.ADS)
                {
                    dlg.Filter = "Property File(*.prts) | *.prts";
                }
                else if (m_SourceProgram == SourceProgram.PLANT3D)
                {
                    dlg.Filter = "Property File(*.prtp) | *.prtp";
                }
                dlg.FilterIndex = 2;
                dlg.RestoreDirectory = true;

                if (dlg.ShowDialog() == true)
                {
                    ReadImportPropFile(dlg.FileName);
                }
            }
            catch { }
        }

        /// <summary>
        /// Writes the current selection to a file the user chooses and remembers its path in the
        /// settings and the registry, where the constructor looks for it next time. Only ADS and
        /// PLANT3D are handled; other sources do nothing.
        /// </summary>
        private void SaveAs_Click(object sender, RoutedEventArgs e)
        {
            if (_IFCCloudSettings.m_SourceProgram == SourceProgram.ADS)
            {
                if (_adsProperties.Count > 0)
                {
                    SaveFileDialog saveFileDialog = new SaveFileDialog();
                    saveFileDialog.Filter = "Property File (*.prts)|*.prts";
                    saveFileDialog.FilterIndex = 2;
                    saveFileDialog.RestoreDirectory = true;
                    if (saveFileDialog.ShowDialog() == true)
                    {
                        string FileName = saveFileDialog.FileName;
                        try
                        {
                            // Writes only the roots and their direct children, as flat
                            // TreeItemExport records, which is the two-level shape
                            // ReadImportPropFile rebuilds. An empty ADS tree skips the dialog
                            // without a message.
                            treeExport = new List<TreeItemExport>();
                            foreach (TreeViewModel tItem in _adsProperties)
                            {
                                foreach (TreeViewModel tItem2 in tItem.Children)
                                {
                                    TreeItemExport teItem = new TreeItemExport();
                                    teItem.Name = tItem2.Name;
                                    teItem._isSelected = tItem2._isChecked;
                                    teItem.ParentName = tItem.Name;
                                    treeExport.Add(teItem);
                                }
                            }
                            XmlSerializer serializer = new XmlSerializer(treeExport.GetType());
                            StreamWriter Streamwriter = new StreamWriter(FileName);
                            serializer.Serialize(Streamwriter, treeExport);
                            Streamwriter.Close();
                            GeneralUtils.DisplayMessage("File: " + saveFileDialog.FileName + " has been saved");

                            _IFCCloudSettings.PropFileNameADS = saveFileDialog.FileName;
                            // This registry key is the one the constructor reads into _sADSFile.
                            GeneralUtils.WriteToRegistry("Settings", "PropFileNameADS", saveFileDialog.FileName);
                        }
                        catch
                        {
                            GeneralUtils.DisplayMessage("Error 45: Failed to save data!");
                        }
                    }
                }
            }
            else if (_IFCCloudSettings.m_SourceProgram == SourceProgram.PLANT3D)
            {
                if (PropertyList.Count > 0)
                {
                    SaveFileDialog saveFileDialog = new SaveFileDialog();
                    saveFileDialog.Filter = "Property File (*.prtp)|*.prtp";
                    saveFileDialog.FilterIndex = 2;
                    saveFileDialog.RestoreDirectory = true;
                    if (saveFileDialog.ShowDialog() == true)
                    {
                        string FileName = saveFileDialog.FileName;
                        try
                        {
                            // Serialises PropertyList as a List<Topic>, the type ReadPropFile
                            // reads back.
                            XmlSerializer serializer = new XmlSerializer(PropertyList.GetType());
                            StreamWriter Streamwriter = new StreamWriter(FileName);
                            serializer.Serialize(Streamwriter, PropertyList);
                            Streamwriter.Close();
                            GeneralUtils.DisplayMessage("File: " + saveFileDialog.FileName + " has been saved");

                            _IFCCloudSettings.PropFileNamePlant = saveFileDialog.FileName;
                            // This registry key is the one the constructor reads into _sPLNTFile.
                            GeneralUtils.WriteToRegistry("Settings", "PropFileNamePLNT", saveFileDialog.FileName);
                        }
                        catch
                        {
                            GeneralUtils.DisplayMessage("Error 45: Failed to save data!");
                        }
                    }
                }
                else
                {
                    // Only the PLANT3D branch reports an empty list; an empty ADS tree is skipped
                    // silently.
                    GeneralUtils.DisplayMessage("No data to save!");
                }
            }

        }
    }
}
