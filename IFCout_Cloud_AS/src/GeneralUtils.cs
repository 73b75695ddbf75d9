/*
 * Shared static helpers for the IFC export: scaling and rounding lengths, reading embedded images,
 * turning entity and weld data into aligned key/value property lists, sorting points by distance,
 * a connectivity check, and settings kept under the current user's registry hive. Weld and
 * attribute data flows from SetWeldProperties and SetAttribs into SetCheckedProp, which tests each
 * candidate against the ticked categories in MDCIFCoutGV.SavedCategories; SetAcadProp filters by
 * checked Topic items instead. Several helpers read global state from MDCIFCoutGV, such as
 * UnitMultiplier, RoundVal and SavedCategories, so those must be set before the helpers run.
 * Failures in the image, registry and network code are caught and become null, false or a warning.
 */
using Autodesk.AdvanceSteel.Modelling;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net.NetworkInformation;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.DatabaseServices;

namespace IFCout_Cloud_AS
{
    public static class GeneralUtils
    {
        /// <summary>
        /// Scales a length by MDCIFCoutGV.UnitMultiplier, not by the factor in
        /// MDCIFCoutCurrentGlobalVars. It then rounds to RoundVal decimals (5 by default) using
        /// Math.Round's default to-even rule for midpoints. For example, 12.3456789 with a factor
        /// of 1 gives 12.34568, and with a factor of 1000 gives 12345.6789.
        /// </summary>
        public static double MultBy(double val)
        {
            return Math.Round(val * MDCIFCoutGV.UnitMultiplier, MDCIFCoutGV.RoundVal);
        }

        /// <summary>
        /// Reads the named image from the calling plug-in's own resources; null when it is missing.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static System.Windows.Media.Imaging.BitmapSource GetEmbeddedImage(string name)
        {
            try
            {
                // GetCallingAssembly names the assembly whose code called this method, so the
                // method is marked NoInlining; if it were inlined, the lookup could land on the
                // caller's caller. A null name or a missing resource makes this line throw, and
                // the catch turns that into null.
                return System.Windows.Media.Imaging.BitmapFrame.Create(System.Reflection.Assembly.GetCallingAssembly().GetManifestResourceStream(name));
            }
            catch { return null; }
        }

        /// <summary>
        /// Adds each checked topic that names a property of the entity, with the value as text.
        /// </summary>
        public static void SetAcadProp(ref Plant3DPartData part, Autodesk.AutoCAD.DatabaseServices.Entity ent, List<Topic> props)
        {
            // Each topic is looked up by its exact public property name on the entity's runtime
            // type, so a name that differs in case adds nothing. Unchecked topics skip reflection
            // entirely. Names and values are appended in pairs, keeping PropNames and PropValues
            // aligned by index, and a null property value becomes an empty string through
            // Convert.ToString.
            foreach (Topic t in props)
            {
                System.Reflection.PropertyInfo pi = t.IsChecked ? ent.GetType().GetProperty(t.Name) : null;
                if (pi != null)
                {
                    part.PropNames.Add(t.Name);
                    part.PropValues.Add(Convert.ToString(pi.GetValue(ent, null), CultureInfo.InvariantCulture));
                }
            }
        }

        /// <summary>
        /// Parses with the invariant culture and NumberStyles.Any, so "1,234.5" gives 1234.5. A
        /// null input and a parsed NaN or infinity both give 1. Text that fails to parse, such as
        /// "abc", gives 0, because TryParse leaves d at 0 on failure.
        /// </summary>
        public static double ConvertToDouble(string Value)
        {
            if (Value == null) return 1;
            double d = 0;
            double.TryParse(Value, NumberStyles.Any, CultureInfo.InvariantCulture, out d);
            if (double.IsNaN(d) || double.IsInfinity(d))
                return 1;
            else
                return d;
        }

        /// <summary>
        /// Adds at most one key/value pair, for the first ticked category that matches, so propKeys
        /// and propValues stay the same length and aligned by index. Nothing is added when no
        /// categories are saved.
        /// </summary>
        public static void SetCheckedProp(ref List<string> propKeys, ref List<string> propValues, string parent, string key, string val)
        {
            // With no saved categories nothing is written, so callers get their lists back
            // unchanged.
            if (MDCIFCoutGV.SavedCategories.Count <= 0)
                return;

            foreach (TreeItemExport item in MDCIFCoutGV.SavedCategories)
            {
                if (!item._isSelected)
                    continue;
                // A category with a parent matches only when both its parent and its name equal
                // the arguments exactly (ordinal, case-sensitive). Otherwise it is skipped with no
                // name-only test. A category with an empty parent matches by name alone, whatever
                // parent the caller passes.
                if (item.ParentName.Length > 0)
                {
                    if (item.ParentName.Equals(parent) && item.Name.Equals(key))
                    {
                        propKeys.Add(key); propValues.Add(val);
                        // Returning on the first match keeps the pair from being added twice when
                        // several ticked categories share this parent and name.
                        return;
                    }
                    else
                        continue;
                }

                if (item.Name.Equals(key))
                {
                    propKeys.Add(key); propValues.Add(val);
                    return;
                }
            }
        }

        /// <summary>
        /// Casts the filer to WeldPoint, so any other object type throws InvalidCastException here.
        /// Each key is written only when it equals a saved category name character for character.
        /// Paired values are written as "main seam | double seam", and the centre point as x,y,z.
        /// </summary>
        private static void SetWeldProperties(Autodesk.AdvanceSteel.CADAccess.FilerObject partFiler, ref List<string> propKeys, ref List<string> propValues, string Handle)
        {
            var item = (WeldPoint)partFiler;
            SetCheckedProp(ref propKeys, ref propValues, "Common", "Name", ("ASTWELD | " + item.Prefix + " | " + item.MainWeldText));
            SetCheckedProp(ref propKeys, ref propValues, "Common", "Handle", Handle);

            SetCheckedProp(ref propKeys, ref propValues, "Welds", "Point", item.GetCenterPoint().x.ToString() + "," + item.GetCenterPoint().y.ToString() + "," + item.GetCenterPoint().z.ToString());
            SetCheckedProp(ref propKeys, ref propValues, "Welds", "Weld Type", item.GetWeldType(WeldPattern.eSeamPosition.kMainSeam).ToString() + " | " + item.GetWeldType(WeldPattern.eSeamPosition.kDoubleSeam).ToString());
            SetCheckedProp(ref propKeys, ref propValues, "Welds", "Length", item.Length.ToString());
            SetCheckedProp(ref propKeys, ref propValues, "Welds", "Weld Thickness", item.Thickness.ToString());
            SetCheckedProp(ref propKeys, ref propValues, "Welds", "Surfcae Shape", item.GetFaceShape(WeldPattern.eSeamPosition.kMainSeam).ToString() + " | " + item.GetFaceShape(WeldPattern.eSeamPosition.kDoubleSeam).ToString());
            SetCheckedProp(ref propKeys, ref propValues, "Welds", "Weld Preparation", item.MainPreparationDepth.ToString() + " | " + item.DoublePreparationDepth.ToString());
            SetCheckedProp(ref propKeys, ref propValues, "Welds", "Additional data", item.AdditionalData);
            SetCheckedProp(ref propKeys, ref propValues, "Welds", "Model Role", item.PureRole + " | " + item.Role + " | " + item.RoleDescription);
        }

        /// <summary>
        /// Checks the ten user attribute slots 0 to 9 and skips any that are blank after trimming;
        /// the value written is the untrimmed text. Keys are numbered from 1 with two digits, so
        /// slot 0 gives "User Attribute 01" and slot 9 gives "User Attribute 10", which is why slot
        /// 9 takes the second branch.
        /// </summary>
        internal static void SetAttribs(ref List<string> propKeys, ref List<string> propValues, Autodesk.AdvanceSteel.ConstructionTypes.AtomicElement atomic)
        {
            for (int i = 0; i < 10; i++)
            {
                if (atomic.GetUserAttribute(i).Trim().Length > 0)
                {
                    if (i != 9)
                        SetCheckedProp(ref propKeys, ref propValues, "USER ATTRIBUTES", "User Attribute 0" + (i + 1).ToString(), atomic.GetUserAttribute(i));
                    else
                        SetCheckedProp(ref propKeys, ref propValues, "USER ATTRIBUTES", "User Attribute " + (i + 1).ToString(), atomic.GetUserAttribute(i));
                }
            }
        }

        /// <summary>
        /// With snum "12" and a factor of 1000, the message reads "12 Entities have been added to
        /// IFC file", then on a new line "Units multiplication factor 1000". This factor comes from
        /// MDCIFCoutCurrentGlobalVars and reads -1 until SetUnitMultiplier has set it.
        /// </summary>
        public static string GetUnitsUsed(string snum)
        {
            return snum + " Entities have been added to IFC file \nUnits multiplication factor " + MDCIFCoutCurrentGlobalVars.UnitMultiplier().ToString();
        }

        #region Planar Logics        
        /// <summary>
        /// True only when tempPt1 is strictly nearer to startPt, so equal distances give false.
        /// </summary>
        private static bool ClosestPtToOrigin(Point3d startPt, Point3d tempPt1, Point3d tempPt2)
        {
            return startPt.DistanceTo(tempPt1) < startPt.DistanceTo(tempPt2);
        }

        /// <summary>
        /// Sorts the list in place by distance from ptOr, as a selection sort. With flg 0 the
        /// nearest point comes first; with any other value the farthest comes first. For each slot
        /// it scans the remaining points for a better one and swaps it in, and ties keep the
        /// earlier candidate. For example, with ptOr at the origin and distances 5, 1, 3, flg 0
        /// yields 1, 3, 5 and flg 1 yields 5, 3, 1. An exception stops the sort and leaves the list
        /// partly ordered.
        /// </summary>
        public static void SortPointsFromByPoint(ref List<Point3d> ptArray, Point3d ptOr, int flg)
        {
            if (ptArray.Count < 2) return;

            int sec, first, ind;
            Point3d temp1 = Point3d.Origin;
            Point3d temp2 = Point3d.Origin;
            Point3d temp = Point3d.Origin;
            int Length = ptArray.Count;
            for (first = 0; first < (Length - 1); first++)
            {
                try
                {
                    ind = first;
                    for (sec = first + 1; sec < Length; sec++)
                    {
                        if (ptArray.Count <= ind) continue;
                        if (ptArray.Count <= sec) continue;
                        if (ptArray.Count <= first) continue;

                        temp1 = ptArray[sec];
                        temp2 = ptArray[ind];

                        if (flg == 0)
                        {
                            if (ClosestPtToOrigin(ptOr, temp1, temp2))
                                ind = sec;
                        }
                        else
                        {

                            // The arguments are swapped here, so the candidate wins when it is
                            // farther than the current best.
                            if (ClosestPtToOrigin(ptOr, temp2, temp1))
                                ind = sec;
                        }

                    }
                    temp = ptArray[ind];
                    ptArray[ind] = ptArray[first];
                    ptArray[first] = temp;
                }
                catch
                {
                    break;
                }
            }
        }
        #endregion
        /// <summary>
        /// Describes one face as a vertex count plus vertex indices; Indices starts as an empty
        /// list.
        /// </summary>
        public class PolyFaces
        {
            public int NumVertices { get; set; }
            public List<int> Indices { get; set; } = new List<int>();
        }

        /// <summary>
        /// Treats connectivity as a warning only. If the network is reported available, it returns
        /// at once. Otherwise it sends a 32-byte ping to a public host with a one-second timeout.
        /// If that ping fails or anything throws, a modal warning is shown. Every path returns
        /// true, so the outcome never blocks the caller.
        /// </summary>
        internal static bool IsConnected()
        {
            try
            {
                try
                {
                    if (NetworkInterface.GetIsNetworkAvailable())
                        return true;
                }
                catch { }

                using (Ping ping = new Ping())
                {
                    string host = "google.com";
                    byte[] buffer = new byte[32];
                    int timeout = 1000;
                    PingOptions pingOptions = new PingOptions();
                    PingReply reply = ping.Send(host, timeout, buffer, pingOptions);

                    if (reply.Status == IPStatus.Success)
                        return true;
                }

                DisplayMessage("WARNING : No Internet connection was detected");
                return true;
            }
            catch (Exception)
            {
                DisplayMessage("WARNING : No Internet connection was detected");
                return true;
            }
        }

        /// <summary>
        /// Reads a string value from HKEY_CURRENT_USER under the plug-in's Settings key, with
        /// csSection as the subkey. Registry.GetValue returns null when the key is missing, and the
        /// supplied empty default when only the value is missing; both give false with csValue
        /// empty. A non-string value fails the cast and also gives false, leaving csValue as it was
        /// passed in.
        /// </summary>
        public static bool ReadFromRegistry(string csSection, string csKey, ref string csValue)
        {
            try
            {
                const string csRoot = @"HKEY_CURRENT_USER\";
                string csRegPath = csRoot + @"SOFTWARE\Northwind Tools Inc\MDCIFCout_Cloud\Settings\" + csSection;
                csValue = (string)Microsoft.Win32.Registry.GetValue(csRegPath, csKey, "");

                if (csValue == null) { csValue = ""; return false; }
                if (csValue.Length == 0) return false;

                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Shows the text in a modal MessageView and waits for it to close. Text containing "Error
        /// IFCout" (case-sensitive) is then also passed to ReportError. A failure while reporting
        /// is ignored, so it does not reach the caller.
        /// </summary>
        public static void DisplayMessage(string s)
        {
            MessageView msg = new MessageView(s);
            msg.ShowDialog();

            if (s.Contains("Error IFCout"))
            {
                try
                {
                    new IFCoutCommon.EntryPoint().ReportError("IFCout", s);
                }
                catch
                { }
            }
        }

        /// <summary>
        /// Writes under the same path that ReadFromRegistry reads, creating the section subkey if
        /// it does not exist, and stores csValue as a registry string. Any failure is swallowed, so
        /// the caller cannot tell whether the write took place.
        /// </summary>
        public static void WriteToRegistry(string csSection, string csKey, string csValue)
        {
            try
            {
                const string csRoot = @"SOFTWARE\";
                Microsoft.Win32.RegistryKey oBaseRegistryKey = Microsoft.Win32.Registry.CurrentUser;
                using (Microsoft.Win32.RegistryKey oKey = oBaseRegistryKey.CreateSubKey(csRoot + @"Northwind Tools Inc\MDCIFCout_Cloud\Settings\" + csSection))
                {
                    oKey.SetValue(csKey, Microsoft.Win32.RegistryValueKind.String);
                    oKey.SetValue(csKey, csValue, Microsoft.Win32.RegistryValueKind.String);
                }
            }
            catch { }
        }
    }
}
