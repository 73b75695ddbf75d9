/*
 * Builds small parts in memory, writes them through EntryPoint to IFC files and checks the STEP
 * text that comes out. Each test fills a BrepSimpleClone whose PnPClassName picks the element, or
 * gives grid features to SetFeatures. It then calls CreateTheIFCFile and reads the file back with
 * ReadStep, which also checks that the file is well formed. Assertions match entity lines by
 * regular expression and compare points, parsed by Points, within a small tolerance. Tests of
 * steel parts pass mode 1 to EntryPoint and the others pass 0.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using IFCoutCommon;
using Xunit;

namespace IFCoutCommon.Tests
{
    public class EntryPointTests
    {
        /// <summary>
        /// Output files go to an out folder beside the test assembly, created on demand; the file
        /// itself is not created here.
        /// </summary>
        static string NewPath(string name)
        {
            string dir = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "out");
            Directory.CreateDirectory(dir);
            return Path.Combine(dir, name);
        }

        static BrepSimpleClone Part(string className)
        {
            // Only the class name is set; each test fills the geometry lists it needs.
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
            // DATA is the lines after DATA; up to the first ENDSEC;, so the header section is left
            // out.
            string[] data = lines.SkipWhile(l => l != "DATA;").Skip(1).TakeWhile(l => l != "ENDSEC;").ToArray();
            HashSet<string> ids = new HashSet<string>();
            foreach (string line in data)
            {
                // Every data line must be exactly one entity of the form #id=IFCNAME(...);, and
                // HashSet.Add returning false catches an id that is defined twice.
                Match m = Regex.Match(line, @"^(#\d+)=IFC[A-Z0-9]+\((.*)\);$");
                Assert.True(m.Success, line);
                Assert.True(ids.Add(m.Groups[1].Value), line);
            }
            foreach (string line in data)
                foreach (Match r in Regex.Matches(Regex.Replace(line.Substring(line.IndexOf('=')), "'([^']|'')*'", "''"), @"#\d+"))
                    Assert.Contains(r.Value, ids);
            return data;
        }

        static List<double[]> Points(string[] data)
        {
            // Only IFCCARTESIANPOINT lines count. The coordinates are split on commas and parsed
            // with the invariant culture, so 6000. reads as 6000 on any locale, and a 2D point
            // gives two values.
            return data.Select(l => Regex.Match(l, @"=IFCCARTESIANPOINT\(\((.*)\)\);$")).Where(m => m.Success)
                .Select(m => m.Groups[1].Value.Split(',').Select(v => double.Parse(v, CultureInfo.InvariantCulture)).ToArray()).ToList();
        }

        /// <summary>
        /// Runs GenerateIFCModel without its second flag, then CreateTheIFCFile, failing with
        /// csMessage, then ReadStep. The schema checked is IFC2X3 for IFC2x3 and IFC4 for every
        /// other release, so IFC4x3 files are read with ReadStep directly.
        /// </summary>
        static string[] Write(int mode, string name, BrepSimpleClone part, bool showColor = false, IFCVersion release = IFCVersion.IFC4)
        {
            string path = NewPath(name);
            EntryPoint p = new EntryPoint(mode, path, release, showColor);
            p.GenerateIFCModel(part, false);
            Assert.True(p.CreateTheIFCFile(), p.csMessage);
            return ReadStep(path, release == IFCVersion.IFC2x3 ? "IFC2X3" : "IFC4");
        }

        [Fact]
        public void ElbowLiesWithinItsAngles()
        {
            BrepSimpleClone part = Part("Elbow");
            // A quarter torus: major radius 100 and minor radius 10, swept from 0 to pi/2,
            // starting at reference axis x and turning about z.
            part._toruses.Add(new IFCTorus { MajorRadius = 100, MinorRadius = 10, ds21 = 0, ds22 = Math.PI / 2, Center = new PointXYZ(0, 0, 0),
                AxisOfSymmetry = new VectorXYZ(0, 0, 1), ReferenceAxis = new VectorXYZ(1, 0, 0) });
            List<double[]> pts = Points(Write(0, "elbow.ifc", part));
            // Every point has x and y at least zero, within 1e-9. At the end angle the outer rim
            // reaches x = 0 and y = 100 + 10 = 110.
            Assert.All(pts, c => Assert.True(c[0] > -1e-9 && c[1] > -1e-9, string.Join(",", c)));
            Assert.Contains(pts, c => Math.Abs(c[0]) < 1e-9 && Math.Abs(c[1] - 110) < 1e-9);
        }

        [Fact]
        public void SphereWithoutPolesGivesABrep()
        {
            BrepSimpleClone part = Part("ASTBEAM");
            // Both poles are default points, yet the sphere must still give one faceted brep with
            // no NaN.
            part._spheres.Add(new IFCSphere { Radius = 5, Center = new PointXYZ(10, 0, 0), northPole = new PointXYZ(), southPole = new PointXYZ() });
            string[] data = Write(1, "sphere.ifc", part);
            Assert.Single(data, l => l.Contains("=IFCFACETEDBREP("));
            Assert.DoesNotContain(data, l => l.Contains("NaN"));
            // Radius 5 about x = 10 puts the extreme points at x = 15 and x = 5.
            Assert.Contains(Points(data), c => Math.Abs(c[0] - 15) < 1e-9 || Math.Abs(c[0] - 5) < 1e-9);
        }

        [Fact]
        public void HalfCylinderTurnsFromItsStartDirectionAndReducerSpansItsTwoCircles()
        {
            BrepSimpleClone part = Part("Reducer");
            // Turning from StartDir x about Normal z keeps this half cylinder on the +y side of
            // its axis up z.
            part._halfCylinders.Add(new IFCHalfCylinder { Radius = 10, startPt = new PointXYZ(0, 0, 0), endPt = new PointXYZ(0, 0, 50),
                StartDir = new VectorXYZ(1, 0, 0), Normal = new VectorXYZ(0, 0, 1) });
            // The reducer goes from radius 20 about (100,0,0) to radius 12 about (100,8,40).
            part._halfCylinders.Add(new IFCHalfCylinder { IsReducer = true, Radius = 20, Radius2 = 12, startPt = new PointXYZ(100, 0, 0),
                endPt = new PointXYZ(100, 8, 40), StartDir = new VectorXYZ(1, 0, 0), Normal = new VectorXYZ(0, 0, 1) });
            string[] data = Write(0, "halfcylinder.ifc", part);
            Assert.Equal(2, data.Count(l => l.Contains("=IFCFACETEDBREP(")));
            List<double[]> pts = Points(data);
            // Points with x < 50 belong to the first half cylinder; at its top, radius 10 reaches
            // y = 10 at z = 50.
            Assert.All(pts.Where(c => c[0] < 50), c => Assert.True(c[1] > -1e-9, string.Join(",", c)));
            Assert.Contains(pts, c => Math.Abs(c[1] - 10) < 1e-9 && c[2] == 50);
            // The reducer's ends are circles of its two radii about its two (offset) centres.
            Assert.Equal(48, pts.Count(c => c[0] > 50));
            // Points at z = 0 must lie 20 from (100,0), and the others 12 from (100,8), to six
            // places. For example, (120,0,0) gives sqrt(20² + 0²) = 20.
            Assert.All(pts.Where(c => c[0] > 50), c => Assert.Equal(c[2] == 0 ? 20 : 12, Math.Sqrt(Math.Pow(c[0] - 100, 2) + Math.Pow(c[1] - (c[2] == 0 ? 0 : 8), 2)), 6));
        }

        [Fact]
        public void ShowColorStylesEachShapeOfThePart()
        {
            foreach (bool show in new[] { true, false })
            {
                BrepSimpleClone part = new BrepSimpleClone(new StringCollection(), 0, "part", 255, 51, 0, 0);
                part._plnt.PnPClassName = "ASTBEAM";
                part._plnt.Transparency = 0.4;
                part._cylinders.Add(new IFCCylinder { Radius = 5, startPt = new PointXYZ(0, 0, 0), endPt = new PointXYZ(0, 0, 100) });
                part._spheres.Add(new IFCSphere { Radius = 5, Center = new PointXYZ(0, 0, 0) });
                string[] data = Write(1, "colour" + show + ".ifc", part, show, IFCVersion.IFC2x3);
                // With colour on, the cylinder and the sphere get one styled item and one style
                // assignment each, while the colour and the 0.4 transparency rendering are written
                // once. With colour off, none of these appear.
                Assert.Equal(show ? 2 : 0, data.Count(l => Regex.IsMatch(l, @"=IFCSTYLEDITEM\(#\d+,\(#\d+\),\$\);")));
                Assert.Equal(show ? 2 : 0, data.Count(l => Regex.IsMatch(l, @"=IFCPRESENTATIONSTYLEASSIGNMENT\(\(#\d+\)\);")));
                Assert.Equal(show ? 1 : 0, data.Count(l => l.EndsWith("=IFCCOLOURRGB($,1.,0.,0.2);")));
                Assert.Equal(show ? 1 : 0, data.Count(l => Regex.IsMatch(l, @"=IFCSURFACESTYLERENDERING\(#\d+,0\.4,\$,\$,\$,\$,\$,\$,\.NOTDEFINED\.\);")));
            }
        }

        [Fact]
        public void SetFeaturesWritesGridWithTaggedAxes()
        {
            string path = NewPath("grid.ifc");
            EntryPoint p = new EntryPoint(1, path, IFCVersion.IFC4, false);
            // The first list (A, B) fills the grid's first axis list of two references, and the
            // second list (1) fills its second; feature A sets only EndPt.
            p.SetFeatures(new List<Feature> { new Feature { Tag1 = "A", EndPt = new PointXYZ(6000, 0, 0) }, new Feature { Tag1 = "B", StartPt = new PointXYZ(0, 5000, 0), EndPt = new PointXYZ(6000, 5000, 0) } },
                new List<Feature> { new Feature { Tag1 = "1", EndPt = new PointXYZ(0, 5000, 0) } });
            Assert.True(p.CreateTheIFCFile(), p.csMessage);

            string[] data = ReadStep(path, "IFC4");
            // The first field is the 22-character IFC GlobalId.
            Assert.Contains(data, l => Regex.IsMatch(l, @"=IFCGRID\('[^']{22}',#\d+,'Grid',\$,\$,#\d+,\$,\(#\d+,#\d+\),\(#\d+\),\$,\$\);"));
            foreach (string tag in new[] { "A", "B", "1" })
                Assert.Contains(data, l => Regex.IsMatch(l, @"=IFCGRIDAXIS\('" + tag + @"',#\d+,\.T\.\);"));
            // Axis B's end, (6000,5000,0), is written as a 2D point.
            Assert.Contains(data, l => l.EndsWith("=IFCCARTESIANPOINT((6000.,5000.));"));
        }

        [Fact]
        public void SteelModelTessellationWritesItsFaces()
        {
            BrepSimpleClone part = Part("3DSOLID");
            PointXYZ a = new PointXYZ(0, 0, 0), b = new PointXYZ(10, 0, 0), c = new PointXYZ(0, 10, 0), d = new PointXYZ(0, 0, 10);
            // Four triangles over the corners a, b, c and d close a tetrahedron, one list per
            // face.
            part._tesselates.Add(new IFCTessellate { _AllPoints = new List<List<PointXYZ>> { new List<PointXYZ> { a, c, b }, new List<PointXYZ> { a, b, d }, new List<PointXYZ> { a, d, c }, new List<PointXYZ> { b, c, d } } });
            string[] data = Write(1, "mesh.ifc", part);
            Assert.Single(data, l => l.Contains("=IFCFACETEDBREP("));
            Assert.Equal(4, data.Count(l => l.Contains("=IFCFACE(")));
            Assert.Contains(data, l => l.EndsWith("=IFCCARTESIANPOINT((0.,0.,10.));"));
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
            // A Valve part becomes an IFCVALVE named and typed Valve, with predefined type CHECK.
            Assert.Contains(data, l => Regex.IsMatch(l, @"=IFCVALVE\('[^']{22}',#\d+,'Valve',\$,'Valve',\$,#\d+,\$,\.CHECK\.\);"));
            // A double quote needs no escaping inside a STEP string, so 2" appears unchanged as an
            // IFCLABEL.
            Assert.Contains(data, l => l.Contains("=IFCPROPERTYSINGLEVALUE('Size',$,IFCLABEL('2\"'),$);"));
            Assert.Contains(data, l => l.Contains("=IFCPROPERTYSINGLEVALUE('Tag',$,IFCLABEL('V-101'),$);"));
            Assert.Contains(data, l => l.EndsWith("=IFCCARTESIANPOINT((10.,10.,0.));"));
            // The plane and the cylinder are one faceted brep each; the cylinder's top lies at z = 100 on radius 5.
            Assert.Equal(2, data.Count(l => l.Contains("=IFCFACETEDBREP(")));
            // Either rim point on an axis direction satisfies the check, so the direction where
            // the circle starts is left open.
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
            // Each of the two segments becomes its own IFCPOLYLINE, and the curve-only part is
            // written as an IFCVIRTUALELEMENT.
            Assert.Equal(2, data.Count(l => l.Contains("=IFCPOLYLINE(")));
            Assert.Contains(data, l => l.EndsWith("=IFCCARTESIANPOINT((7.,3.,0.));"));
            Assert.Contains(data, l => Regex.IsMatch(l, @"=IFCVIRTUALELEMENT\('[^']{22}',#\d+,'LWPOLYLINE',\$,'LWPOLYLINE',\$,#\d+,\$,\$\);"));
        }

        [Fact]
        public void SteelPolylineWritesItsArcs()
        {
            BrepSimpleClone part = Part("LWPOLYLINE");
            CEPolyline pl = new CEPolyline();
            pl.Lines.Add(new CELine { StartPt = new PointXYZ(0, 0, 0), EndPt = new PointXYZ(7, 0, 0) });
            pl.Arcs.Add(new CEArc { Pt1 = new PointXYZ(7, 2, 0), Pt2 = new PointXYZ(7, 0, 0), Pt3 = new PointXYZ(7, 4, 0), CalculatedRadius = 2 });
            part._curves.Add(pl);
            // In mode 1 the line gives one IFCPOLYLINE and the arc gives one IFCTRIMMEDCURVE
            // trimmed at two cartesian points.
            string[] data = Write(1, "steelpolyline.ifc", part);
            Assert.Single(data, l => l.Contains("=IFCPOLYLINE("));
            Assert.Single(data, l => Regex.IsMatch(l, @"=IFCTRIMMEDCURVE\(#\d+,\(#\d+\),\(#\d+\),\.T\.,\.CARTESIAN\.\);"));
        }

        [Fact]
        public void WeldGetsItsOwnShape()
        {
            string path = NewPath("weld.ifc");
            EntryPoint p = new EntryPoint(1, path, IFCVersion.IFC4, false);
            BrepSimpleClone beam = Part("ASTBEAM"), weld = Part("ASTWELD");
            beam._cylinders.Add(new IFCCylinder { Radius = 5, startPt = new PointXYZ(0, 0, 0), endPt = new PointXYZ(0, 0, 100) });
            weld._spheres.Add(new IFCSphere { Radius = 3, Center = new PointXYZ(0, 0, 100) });
            p.GenerateIFCModel(beam, false);
            p.GenerateIFCModel(weld, false);
            Assert.True(p.CreateTheIFCFile(), p.csMessage);

            string[] data = ReadStep(path, "IFC4");
            // The capture is the representation reference before $ and the WELD type, so it can be
            // compared with the beam's and found as a product definition shape.
            string shape = Regex.Match(data.Single(l => l.Contains("=IFCFASTENER(")), @",(#\d+),\$,\.WELD\.\);$").Groups[1].Value;
            string beamShape = Regex.Match(data.Single(l => l.Contains("=IFCBEAM(")), @",(#\d+),\$,\.BEAM\.\);$").Groups[1].Value;
            Assert.NotEqual(beamShape, shape);
            Assert.Contains(data, l => l.StartsWith(shape + "=IFCPRODUCTDEFINITIONSHAPE("));
        }

        [Fact]
        public void SteelPartGetsElementOfItsRoleWithHolesCut()
        {
            string path = NewPath("steel.ifc");
            BrepSimpleClone part = Part("ASTBEAM");
            // Role Column turns the ASTBEAM part into an IFCCOLUMN with object type COLUMN.
            part._plnt.RoleDescription = "Column";
            part._plnt.Features.Add(new Feature { IsHole = true, HoleDimOrXDist = 22, HoleDepthOrYDist = 10, Center = new PointXYZ(5, 5, 0) });
            part._AllPoints.Add(new List<PointXYZ> { new PointXYZ(0, 0, 0), new PointXYZ(10, 0, 0), new PointXYZ(10, 10, 0), new PointXYZ(0, 10, 0) });
            // The face is given by indexes into _AllPoints rather than by its own points.
            part._planes.Add(new IFCFlatPlane { _indexes = new List<int> { 0, 1, 2, 3 } });

            EntryPoint p = new EntryPoint(1, path, IFCVersion.IFC2x3, false);
            p.GenerateIFCModel(part, false);
            Assert.True(p.CreateTheIFCFile(), p.csMessage);

            string[] data = ReadStep(path, "IFC2X3");
            Assert.Contains(data, l => Regex.IsMatch(l, @"=IFCCOLUMN\('[^']{22}',#\d+,'part',\$,'COLUMN',\$,#\d+,\$\);"));
            Assert.Contains(data, l => l.Contains("=IFCBOOLEANRESULT(.DIFFERENCE.,"));
            // The hole of diameter 22 is cut as a boolean difference whose profile circle has
            // radius 22 / 2 = 11.
            Assert.Contains(data, l => l.Contains("=IFCCIRCLE(#") && l.EndsWith(",11.);"));
        }

        [Fact]
        public void UnwritablePathGivesFalseAndMessage()
        {
            // NewPath creates only the out folder, so out/missing/none does not exist and the file
            // cannot be written.
            EntryPoint p = new EntryPoint(0, Path.Combine(NewPath("missing"), "none", "x.ifc"), IFCVersion.IFC4x3, false);
            Assert.False(p.CreateTheIFCFile());
            Assert.False(string.IsNullOrEmpty(p.csMessage));
        }

        [Fact]
        public void TranslateReadsCacheAndKeepsEnglish()
        {
            string appData = NewPath("appdata");
            // On Unix, ApplicationData follows XDG_CONFIG_HOME, so the cache folder lands under
            // this test's folder; the StartsWith check confirms it.
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", appData);
            string cache = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "CyleNor");
            Assert.StartsWith(appData, cache);
            Directory.CreateDirectory(cache);
            // The first line names the language; each later line pairs an English text with its
            // translation, split by ]!![.
            File.WriteAllLines(Path.Combine(cache, "LanguageUpdate.txt"), new[] { "fr", "Save]!![Enregistrer" });
            MDCIFCoutGV.DeleteRegistry("Language");

            EntryPoint ep = new EntryPoint();
            // SAVE finds the entry for Save, and a text with no entry comes back in English.
            Assert.Equal("Enregistrer", ep.Translate("SAVE"));
            Assert.Equal("Cancel", ep.Translate("Cancel"));
        }
    }
}
