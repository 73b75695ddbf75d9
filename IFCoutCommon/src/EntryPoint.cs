/*
 * Wraps an IFC generator behind a small facade chosen by a mode number, and also forwards licence
 * and sign-in calls to IFCExact. The constructor maps the requested IFCVersion to a GeometryGym
 * release and builds one IFCGenerator. It passes that generator the mode, release, file path and
 * colour flag. Every later call picks IfcUtils when the mode is 0 and IfcUtils_ADVS otherwise. A
 * caller constructs it, feeds solids through GenerateIFCModel, then calls CreateTheIFCFile, whose
 * outcome text is left in csMessage. The licence calls share a lazily built string from
 * IsPointInBoundary and leave their outcome in m_bExactPoint and retCode.
 */
using GeometryGym.Ifc;
using System;
using System.Collections.Generic;
using System.Security.Cryptography;

namespace IFCoutCommon
{
    public class EntryPoint
    {
        /// <summary>
        /// Selects the generator: 0 uses IfcUtils, and any other value uses IfcUtils_ADVS.
        /// </summary>
        private int _imode;
        /// <summary>
        /// Stays IFC4X3 when the constructor's IFCVersion matches none of its three branches.
        /// </summary>
        private GeometryGym.Ifc.ReleaseVersion _ReleaseVersion = ReleaseVersion.IFC4X3;
        private string _sFile = "";
        private IFCGenerator _IFCGenerator;
        private bool _bShowColor;

        /// <summary>
        /// Returns 0 when the generator or the mode's utility object is null, for example after the
        /// parameterless constructor.
        /// </summary>
        public int Count()
        {
            int ict = 0;
            if (_imode == 0)
            {
                if (this._IFCGenerator != null)
                    if (_IFCGenerator.IfcUtils != null)
                        ict = _IFCGenerator.IfcUtils.GetCount();
            }
            else if (this._IFCGenerator != null)
                if (_IFCGenerator.IfcUtils_ADVS != null)
                    ict = _IFCGenerator.IfcUtils_ADVS.GetCount();
            return ict;
        }


        /// <summary>
        /// Set by SetIFCExact and SignInAsync, and read through ExactPoint.
        /// </summary>
        private bool m_bExactPoint
        { get; set; }

        public bool ExactPoint()
        {
            return m_bExactPoint; 
        }

        /// <summary>
        /// Cache for IsPointInBoundary; empty means it has not been computed yet or the last
        /// attempt failed.
        /// </summary>
        private string _IsPointInBoundary = "";

        public EntryPoint(int imode, string sFile, IFCVersion release, bool bShowColor)
        {
            if (release == IFCVersion.IFC2x3)
            {
                _ReleaseVersion = ReleaseVersion.IFC2x3;
            }
            else if (release == IFCVersion.IFC4)
            {
                _ReleaseVersion = ReleaseVersion.IFC4;
            }
            else if (release == IFCVersion.IFC4x3)
            {
                _ReleaseVersion = ReleaseVersion.IFC4X3;
            }
            _imode = imode;
            _sFile = sFile;
            this._bShowColor = bShowColor;

            // The path is passed through SetFilePath and again to Set together with the other
            // options.
            this._IFCGenerator = new IFCGenerator();
            _IFCGenerator.SetFilePath(this._sFile);
            this._IFCGenerator.Set(_imode, _ReleaseVersion, this._sFile, this._bShowColor);
        }

        /// <summary>
        /// Leaves _IFCGenerator null, so generation calls do nothing, Count returns 0 and
        /// CreateTheIFCFile returns false. The licence calls still work because they only use
        /// IFCExact and IsPointInBoundary; MDCIFCoutGV.DisplayMessage relies on this for
        /// ReportError.
        /// </summary>
        public EntryPoint()
        {
        }

        private string IsPointInBoundary()
        {
            // Built once and cached. On an exception the cache stays empty, so this call returns
            // the empty string and the next call tries again.
            if (_IsPointInBoundary.Length == 0)
            {
                try
                {
                    string sss = SteelMemberCode.Concrete() + SteelMemberCode.Steel() + SteelMemberCode.Roof().Trim();
                    _IsPointInBoundary = SteelMemberCode.Ceiling(sss).Trim();
                }
                catch (Exception ex)
                {
                    return _IsPointInBoundary;
                }
            }
            return _IsPointInBoundary;
        }

        public void GenerateIFCModel(BrepSimpleClone brepSimpleClone)
        {
            if (_imode == 0)
            {
                _IFCGenerator?.IfcUtils?.GenerateIFCModel(brepSimpleClone);
            }
            else
            {
                _IFCGenerator?.IfcUtils_ADVS?.GenerateIFCModel(brepSimpleClone);
            }
        }

        /// <summary>
        /// isQuazi is not used, so this behaves exactly like the one-argument overload.
        /// </summary>
        public void GenerateIFCModel(BrepSimpleClone brepSimpleClone, bool isQuazi)
        {
            GenerateIFCModel(brepSimpleClone);
        }

        public void GenerateIFCModelAll(List<Point3D> points, bool isQuazi) { }

        public void SetNumOFEntities(int iCount) { }

        public void SetExportLayer(bool bExportLayer) { }

        public void SetExportedPropertyMode(ExportedPropertyMode mode) { }

        public void SetFeatures(List<Feature> xAxisGrid, List<Feature> yAxisGrid)
        {
            // Both utility objects are taken as IFCGenerator; a null generator or utility object
            // makes the call a no-op.
            IFCGenerator generator = _imode == 0 ? _IFCGenerator?.IfcUtils : (IFCGenerator)_IFCGenerator?.IfcUtils_ADVS;
            generator?.AddGrid(xAxisGrid, yAxisGrid);
        }

        public void SetExportWithValueOnly(bool bValueOnly)
        {
            IFCGenerator generator = _imode == 0 ? _IFCGenerator?.IfcUtils : (IFCGenerator)_IFCGenerator?.IfcUtils_ADVS;
            if (generator != null)
                generator.bExportWithValueOnly = bValueOnly;
        }

        public void SetLanguage()
        {
            LanguageView languageView = new LanguageView();
            languageView.ShowDialog();
        }

        public string Translate(string s)
        {
            // Turns translation on for the whole process. MDCIFCoutGV.Translate returns its input
            // unchanged while bTranslate is false, and nothing here turns it off again.
            MDCIFCoutGV.bTranslate = true;
            return MDCIFCoutGV.Translate(s);
        }

        /// <summary>
        /// Message from the last CreateTheIFCFile or SignInAsync; CreateTheIFCFile resets it to
        /// empty before it starts.
        /// </summary>
        public string csMessage = "";
        public bool CreateTheIFCFile()
        {
            bool returnVal = false;
            csMessage = "";
            if (_imode == 0)
            {
                if (this._IFCGenerator != null)
                {
                    try
                    {
                        // Comparing with true turns a null result from a missing utility object
                        // into false.
                        returnVal = this._IFCGenerator?.IfcUtils?.CreateTheIFCFile() == true;
                        csMessage = _IFCGenerator?.IfcUtils?.csMessage;
                    }
                    catch (Exception ex)
                    {
                        // An exception gives false with its message in csMessage instead of
                        // propagating.
                        csMessage = ex.Message;
                    }
                }
            }
            else
            {
                if (this._IFCGenerator != null)
                {
                    try
                    {
                        returnVal = this._IFCGenerator?.IfcUtils_ADVS?.CreateTheIFCFile() == true;
                        csMessage = _IFCGenerator?.IfcUtils_ADVS?.csMessage;
                    }
                    catch (Exception ex)
                    {
                        csMessage = ex.Message;
                    }
                }
            }
            return returnVal;
        }

        /// <summary>
        /// Code from the last successful SetIFCExact or from SignInAsync; empty otherwise.
        /// </summary>
        private string retCode = "";
        public string GetIFCCode()
        {
            return retCode;
        }

        /// <summary>
        /// Being async void, it cannot be awaited by callers. retCode and m_bExactPoint are cleared
        /// before the await, so ExactPoint and GetIFCCode read false and empty until
        /// ExactPointAsync completes and reports success.
        /// </summary>
        public async void SetIFCExact(string sProd, bool bAdeskAppVersion, string _UserId)
        {
            if (_IsPointInBoundary.Length == 0)
            {
                _IsPointInBoundary = IsPointInBoundary();
            }

            retCode = "";
            m_bExactPoint = false;
            IFCExact mw = new IFCExact();
            await mw.ExactPointAsync(sProd, _IsPointInBoundary, bAdeskAppVersion, _UserId);
            if (mw.ExactPoint())
            {
                retCode = mw.GetIFCCode();
                m_bExactPoint = true;
            }
        }

        /// <summary>
        /// The licence saved by an earlier sign-in, for the product sProd (",IFCout-Cloud", ...).
        /// </summary>
        public bool IsTerrain(string sProd)
        {
            return new IFCExact().IsTerrain(sProd);
        }

        /// <summary>
        /// Signs in through IFCExact with the given email and password; the reason of a refusal
        /// goes to csMessage.
        /// </summary>
        public async System.Threading.Tasks.Task<bool> SignInAsync(string sProd, string sEmail, string sPassword)
        {
            IFCExact mw = new IFCExact();
            // The sign-in result is stored in m_bExactPoint, so ExactPoint reflects it afterwards.
            m_bExactPoint = await mw.SignInAsync(sProd, IsPointInBoundary(), sEmail, sPassword);
            retCode = mw.GetIFCCode();
            csMessage = mw.ErrorMessageLabel.Text;
            return m_bExactPoint;
        }

        /// <summary>
        /// Any exception, including one from IsPointInBoundary or IFCExact.Pingal, gives an empty
        /// string.
        /// </summary>
        public string Pingal(bool _AdskCustomer, string CurrentVersion, int numCmd, string AcadVer, string sProd)
        {
            try
            {
                string sss = IsPointInBoundary();

                IFCExact e = new IFCExact();
                string result = e.Pingal(sss, _AdskCustomer, CurrentVersion, numCmd, AcadVer, sProd);
                return result;
            }
            catch (Exception ex)
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// Errors are swallowed, so reporting never disturbs the caller.
        /// </summary>
        public void ReportError(string sprod, string smsg)
        {
            try
            {
                string sss = IsPointInBoundary();

                IFCExact e = new IFCExact();
                e.ReportError(sprod, smsg, sss);
            }
            catch
            {
            }
        }

    }
}
