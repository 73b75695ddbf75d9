/*
 * Explodes AutoCAD and Plant 3D entities with MgExplodedSolids and checks the text records that
 * come back. Each ExplodeSolid call adds an entity's records and appends its class name to _names.
 * ConvertFromMgdClass5 then hands over one group per exploded entity. Each record is a
 * StringCollection whose first field names the shape, followed by comma-joined coordinates and
 * numbers. Tests set _mesh and _insulation before exploding; xUnit makes a new instance per test,
 * so these start fresh.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Globalization;
using System.Linq;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.ProcessPower.PnP3dObjects;
using MDCIFCoutDBX.ExplodedSolids;
using Xunit;

public class MgExplodedSolidsTests
{
    private readonly MgExplodedSolids _ex = new MgExplodedSolids();
    private StringCollection _names = new StringCollection();
    private bool _mesh;
    private double _insulation;

    /// <summary>
    /// Every entity gets the same fixed arguments apart from mult, _mesh and _insulation; with no
    /// entities, only the conversion runs.
    /// </summary>
    private List<List<StringCollection>> Explode(double mult, params Entity[] ents)
    {
        StringCollection sub = new StringCollection();
        List<int> idx = new List<int>();
        foreach (Entity e in ents)
            _ex.ExplodeSolid(e.ObjectId, mult, "", 1000, 0, ref _names, _mesh, true, 1, false, false, new Vector3d(0, 0, 0), ref sub, false, -1, _insulation, ref idx);
        List<List<StringCollection>> data = new List<List<StringCollection>>();
        _ex.ConvertFromMgdClass5(ref data);
        return data;
    }

    // Rounds every number in a record field, so float noise does not count.
    private static string Round(string field) => string.Join(",", field.Split(',').Select(t =>
        double.TryParse(t, NumberStyles.Float, CultureInfo.InvariantCulture, out double d) ? (Math.Round(d, 9) + 0.0).ToString(CultureInfo.InvariantCulture) : t));

    private static Point3d P(double x, double y, double z) => new Point3d(x, y, z);

    private static Solid3d Box()
    {
        Solid3d box = new Solid3d();
        for (int axis = 0; axis < 3; axis++)
            for (int side = 0; side < 2; side++)
                box.Faces.Add(Enumerable.Range(0, 4).Select(k =>
                {
                    double[] c = new double[3];
                    c[axis] = side;
                    c[(axis + 1) % 3] = k == 1 || k == 2 ? 1 : 0;
                    c[(axis + 2) % 3] = k >= 2 ? 1 : 0;
                    return P(c[0], c[1], c[2]);
                }).ToArray());
        return box;
    }

    [Fact]
    public void SolidOfSixFacesGivesSixUnscaledPlanes()
    {
        // With multiplier 1000 the corners stay at 0 and 1, so the planes are not scaled.
        List<StringCollection> group = Explode(1000, Box()).Single();

        Assert.Equal(6, group.Count);
        Assert.All(group, r => Assert.Equal("PLANE", r[0]));
        Assert.Equal(new[] { "0,0,0", "0,1,0", "0,1,1", "0,0,1" }, group[0].Cast<string>().Skip(1));
        Assert.Equal("AcDbSolid3d", _names.Cast<string>().Single());
    }

    [Fact]
    public void SolidWithExportMeshGivesOneTessellateRecordOfClosedFaces()
    {
        _mesh = true;

        StringCollection rec = Explode(1, Box()).Single().Single();

        Assert.Equal("TESSELLATE", rec[0]);
        // One tag field, then for each face four corners and a FACE=n marker: 1 + 6 × 5 = 31.
        Assert.Equal(1 + 6 * 5, rec.Count);
        Assert.Equal(new[] { "0,0,0", "0,1,0", "0,1,1", "0,0,1", "FACE=0" }, rec.Cast<string>().Skip(1).Take(5));
        Assert.Equal("FACE=5", rec[rec.Count - 1]);
    }

    [Fact]
    public void PipeWithInsulationGivesWallAndInsulationCylindersUnscaled()
    {
        _insulation = 214;
        Pipe pipe = new Pipe { StartPoint = P(10, 0, 0), EndPoint = P(10, 0, 500), OuterDiameter = 114, InsulationDiameter = 214 };

        List<StringCollection> recs = Explode(1000, pipe).Single();

        // The radii are half the diameters: 114 / 2 = 57 for the wall and 214 / 2 = 107 for the
        // insulation, in the second record.
        Assert.Equal(new[] { "CYLINDER", "10,0,0", "0", "500", "57", "0,0,500", "0" }, recs[0].Cast<string>());
        Assert.Equal(new[] { "CYLINDER", "10,0,0", "0", "500", "107", "0,0,500", "0" }, recs[1].Cast<string>());
        Assert.Equal(2, recs.Count);
    }

    [Fact]
    public void InlineAssetAndBlockReferenceGiveTheirEntitiesRecords()
    {
        PipeInlineAsset asset = new PipeInlineAsset();
        asset.ExplodedEntities.Add(Box());
        asset.ExplodedEntities.Add(Box());
        BlockTableRecord btr = new BlockTableRecord();
        btr.AppendEntity(new Line(P(1, 2, 3), P(4, 5, 6)));
        btr.AppendEntity(new Circle(P(0, 0, 0), Vector3d.ZAxis, 2));
        // Position (10,20,30) moves the block's entities, so (1,2,3)-(4,5,6) becomes
        // (11,22,33)-(14,25,36).
        BlockReference block = new BlockReference { BlockTableRecord = btr.ObjectId, Position = P(10, 20, 30) };

        List<List<StringCollection>> data = Explode(1000, asset, block);

        Assert.Equal(4, data.Count);
        Assert.All(data.Take(2), g => Assert.Equal(6, g.Count(r => r[0] == "PLANE")));
        Assert.Equal(new[] { "LINE", "11,22,33", "14,25,36" }, data[2].Single().Cast<string>());
        Assert.Equal(new[] { "CIRCLE", "10,20,30", "0,0,1", "2" }, data[3].Single().Cast<string>());
        Assert.Equal(new[] { "AcDbSolid3d", "AcDbSolid3d", "AcDbLine", "AcDbCircle" }, _names.Cast<string>());
    }

    [Fact]
    public void LineArcAndTextGiveParsableRecordsEachHandedOverOnce()
    {
        Line line = new Line(P(1, 2, 3), P(4, 5, 6));
        Arc arc = new Arc(P(0, 0, 0), Vector3d.ZAxis, 1, 0, Math.PI / 2);
        DBText text = new DBText { Position = P(1, 1, 0), Rotation = 0.5, Height = 0.25, TextString = "A,B" };

        List<List<StringCollection>> data = Explode(2, line, arc, text);

        Assert.Equal(3, data.Count);
        Assert.Equal(3, _names.Count);
        Assert.Equal(new[] { "LINE", "1,2,3", "4,5,6" }, data[0].Single().Cast<string>());
        StringCollection a = data[1].Single();
        Assert.Equal(6, a.Count);
        Assert.Equal(new[] { "ARC", "0,0,0", "0,0,1", "1" }, a.Cast<string>().Take(4));
        // The text A,B stays one field although it holds a comma.
        Assert.Equal(new[] { "TEXT", "1,1,0", "0,0,1", "0.5", "A,B", "0.25" }, data[2].Single().Cast<string>());
        // Exploding nothing afterwards gives nothing, so records already handed over are not
        // returned again.
        Assert.Empty(Explode(2));
    }

    [Fact]
    public void BulgedPolylineSegmentBecomesArcAboutItsCentre()
    {
        Polyline pl = new Polyline();
        // Bulge is the tangent of a quarter of the included angle, so tan(pi/8) makes the segment
        // from (1,0,0) to (0,1,0) a quarter arc of radius 1 about the origin.
        pl.AddVertexAt(0, P(1, 0, 0), Math.Tan(Math.PI / 8));
        pl.AddVertexAt(1, P(0, 1, 0), 0);
        pl.AddVertexAt(2, P(0, 2, 0), 0);

        string[] rec = Explode(1, pl).Single().Single().Cast<string>().ToArray();

        Assert.Equal(10, rec.Length);
        Assert.Equal(new[] { "POLYLINE", "ARC", "0,0,0", "0,0,1", "1", "1,0,0", "0,1,0", "LINE", "0,1,0", "0,2,0" }, rec.Select(Round).ToArray());
    }
}
