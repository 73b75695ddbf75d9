using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using IFCoutCommon;
using Xunit;

namespace IFCoutCommon.Tests
{
    public class EntryPointTests
    {
        static string NewPath(string name)
        {
            string dir = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "out");
            Directory.CreateDirectory(dir);
            return Path.Combine(dir, name);
        }

        static BrepSimpleClone Part(string className)
        {
            BrepSimpleClone part = new BrepSimpleClone(new StringCollection(), 0, "part", 0, 0, 0, 0);
            part._plnt.PnPClassName = className;
            return part;
        }

        /// <summary>Checks the file is ISO 10303-21 text whose every #reference is an entity of its DATA section, and returns DATA.</summary>
        static string[] ReadStep(string path, string schema)
        {
            string[] lines = File.ReadAllLines(path);
            Assert.Equal("ISO-10303-21;", lines[0]);
            Assert.Contains("FILE_SCHEMA(('" + schema + "'));", lines);
            Assert.Equal("END-ISO-10303-21;", lines.Last());
            string[] data = lines.SkipWhile(l => l != "DATA;").Skip(1).TakeWhile(l => l != "ENDSEC;").ToArray();
            HashSet<string> ids = new HashSet<string>();
            foreach (string line in data)
            {
                Match m = Regex.Match(line, @"^(#\d+)=IFC[A-Z0-9]+\((.*)\);$");
                Assert.True(m.Success, line);
                Assert.True(ids.Add(m.Groups[1].Value), line);
            }
            foreach (string line in data)
                foreach (Match r in Regex.Matches(Regex.Replace(line.Substring(line.IndexOf('=')), "'([^']|'')*'", "''"), @"#\d+"))
                    Assert.Contains(r.Value, ids);
            return data;
        }

        [Fact]
        public void PlantPartWritesTypedElementGeometryAndProperties()
        {
            string path = NewPath("plant.ifc");
            BrepSimpleClone part = Part("Valve");
            part._planes.Add(new IFCFlatPlane { _points = new List<PointXYZ> { new PointXYZ(0, 0, 0), new PointXYZ(10, 0, 0), new PointXYZ(10, 10, 0) } });
            part._cylinders.Add(new IFCCylinder { Radius = 5, startPt = new PointXYZ(0, 0, 0), endPt = new PointXYZ(0, 0, 100) });
            part._plnt.PropNames = new List<string> { "Size", "Tag" };
            part._plnt.PropValues = new List<string> { "2\"", "V-101" };

            EntryPoint p = new EntryPoint(0, path, IFCVersion.IFC4, false);
            p.GenerateIFCModel(part, false);
            Assert.True(p.CreateTheIFCFile(), p.csMessage);
            Assert.Equal(1, p.Count());

            string[] data = ReadStep(path, "IFC4");
            Assert.Contains(data, l => Regex.IsMatch(l, @"=IFCVALVE\('[^']{22}',#\d+,'Valve',\$,'Valve',\$,#\d+,\$,\.CHECK\.\);"));
            Assert.Contains(data, l => l.Contains("=IFCPROPERTYSINGLEVALUE('Size',$,IFCLABEL('2\"'),$);"));
            Assert.Contains(data, l => l.Contains("=IFCPROPERTYSINGLEVALUE('Tag',$,IFCLABEL('V-101'),$);"));
            Assert.Contains(data, l => l.EndsWith("=IFCCARTESIANPOINT((10.,10.,0.));"));
            // The plane and the cylinder are one faceted brep each; the cylinder's top lies at z = 100 on radius 5.
            Assert.Equal(2, data.Count(l => l.Contains("=IFCFACETEDBREP(")));
            Assert.Contains(data, l => l.EndsWith("=IFCCARTESIANPOINT((5.,0.,100.));") || l.EndsWith("=IFCCARTESIANPOINT((0.,5.,100.));"));
            Assert.Contains(data, l => l.EndsWith("=IFCCARTESIANPOINT((0.,0.,100.));"));
        }

        [Fact]
        public void PolylineWritesEachSegment()
        {
            string path = NewPath("polyline.ifc");
            BrepSimpleClone part = Part("LWPOLYLINE");
            CEPolyline pl = new CEPolyline();
            pl.Lines.Add(new CELine { StartPt = new PointXYZ(0, 0, 0), EndPt = new PointXYZ(7, 0, 0) });
            pl.Lines.Add(new CELine { StartPt = new PointXYZ(7, 0, 0), EndPt = new PointXYZ(7, 3, 0) });
            part._curves.Add(pl);

            EntryPoint p = new EntryPoint(0, path, IFCVersion.IFC4x3, false);
            p.GenerateIFCModel(part);
            Assert.True(p.CreateTheIFCFile(), p.csMessage);

            string[] data = ReadStep(path, "IFC4X3_ADD2");
            Assert.Equal(2, data.Count(l => l.Contains("=IFCPOLYLINE(")));
            Assert.Contains(data, l => l.EndsWith("=IFCCARTESIANPOINT((7.,3.,0.));"));
            Assert.Contains(data, l => Regex.IsMatch(l, @"=IFCVIRTUALELEMENT\('[^']{22}',#\d+,'LWPOLYLINE',\$,'LWPOLYLINE',\$,#\d+,\$,\$\);"));
        }

        [Fact]
        public void SteelPartGetsElementOfItsRoleWithHolesCut()
        {
            string path = NewPath("steel.ifc");
            BrepSimpleClone part = Part("ASTBEAM");
            part._plnt.RoleDescription = "Column";
            part._plnt.Features.Add(new Feature { IsHole = true, HoleDimOrXDist = 22, HoleDepthOrYDist = 10, Center = new PointXYZ(5, 5, 0) });
            part._AllPoints.Add(new List<PointXYZ> { new PointXYZ(0, 0, 0), new PointXYZ(10, 0, 0), new PointXYZ(10, 10, 0), new PointXYZ(0, 10, 0) });
            part._planes.Add(new IFCFlatPlane { _indexes = new List<int> { 0, 1, 2, 3 } });

            EntryPoint p = new EntryPoint(1, path, IFCVersion.IFC2x3, false);
            p.GenerateIFCModel(part, false);
            Assert.True(p.CreateTheIFCFile(), p.csMessage);

            string[] data = ReadStep(path, "IFC2X3");
            Assert.Contains(data, l => Regex.IsMatch(l, @"=IFCCOLUMN\('[^']{22}',#\d+,'part',\$,'COLUMN',\$,#\d+,\$\);"));
            Assert.Contains(data, l => l.Contains("=IFCBOOLEANRESULT(.DIFFERENCE.,"));
            Assert.Contains(data, l => l.Contains("=IFCCIRCLE(#") && l.EndsWith(",11.);"));
        }

        [Fact]
        public void UnwritablePathGivesFalseAndMessage()
        {
            EntryPoint p = new EntryPoint(0, Path.Combine(NewPath("missing"), "none", "x.ifc"), IFCVersion.IFC4x3, false);
            Assert.False(p.CreateTheIFCFile());
            Assert.False(string.IsNullOrEmpty(p.csMessage));
        }

        [Fact]
        public void TranslateReadsCacheAndKeepsEnglish()
        {
            string appData = NewPath("appdata");
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", appData);
            string cache = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "CyleNor");
            Assert.StartsWith(appData, cache);
            Directory.CreateDirectory(cache);
            File.WriteAllLines(Path.Combine(cache, "LanguageUpdate.txt"), new[] { "fr", "Save]!![Enregistrer" });
            MDCIFCoutGV.DeleteRegistry("Language");

            EntryPoint ep = new EntryPoint();
            Assert.Equal("Enregistrer", ep.Translate("SAVE"));
            Assert.Equal("Cancel", ep.Translate("Cancel"));
        }
    }
}
