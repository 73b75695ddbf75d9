/*
 * AutoCAD extension entry point whose load and unload hooks both do nothing.
 */
using Autodesk.AutoCAD.Runtime;

namespace IFCout_Cloud_AS
{
    public class MDCIFCoutPlugin : IExtensionApplication
    {
        void IExtensionApplication.Initialize()
        {
        }
        void IExtensionApplication.Terminate()
        {
        }       

    }
}
