// Stand-in for Autodesk.AutoCAD.Colors (AutoCAD's entity and layer colours).
namespace Autodesk.AutoCAD.Colors
{
    public enum ColorMethod
    {
        ByLayer,
        ByColor
    }

    public class Color
    {
        public ColorMethod ColorMethod { get; set; } = ColorMethod.ByLayer;
        public System.Drawing.Color ColorValue { get; set; } = System.Drawing.Color.White;
    }
}
