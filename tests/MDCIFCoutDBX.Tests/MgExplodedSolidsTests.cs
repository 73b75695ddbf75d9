using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Globalization;
using System.Linq;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using MDCIFCoutDBX.ExplodedSolids;
using Xunit;

public class MgExplodedSolidsTests
{
    private readonly MgExplodedSolids _ex = new MgExplodedSolids();
    private StringCollection _names = new StringCollection();

    private List<List<StringCollection>> Explode(double mult, params Entity[] ents)
    {
        StringCollection sub = new StringCollection();
        List<int> idx = new List<int>();
        foreach (Entity e in ents)
            _ex.ExplodeSolid(e.ObjectId, mult, "", 1000, 0, ref _names, true, true, 1, false, false, new Vector3d(0, 0, 0), ref sub, false, -1, 0, ref idx);
        List<List<StringCollection>> data = new List<List<StringCollection>>();
        _ex.ConvertFromMgdClass5(ref data);
        return data;
    }

    // Rounds every number in a record field, so float noise does not count.
    private static string Round(string field) => string.Join(",", field.Split(',').Select(t =>
        double.TryParse(t, NumberStyles.Float, CultureInfo.InvariantCulture, out double d) ? (Math.Round(d, 9) + 0.0).ToString(CultureInfo.InvariantCulture) : t));

    private static Point3d P(double x, double y, double z) => new Point3d(x, y, z);

    [Fact]
    public void SolidOfSixFacesGivesSixScaledPlanes()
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

        List<StringCollection> group = Explode(1000, box).Single();

        Assert.Equal(6, group.Count);
        Assert.All(group, r => Assert.Equal("PLANE", r[0]));
        Assert.Equal(new[] { "0,0,0", "0,1000,0", "0,1000,1000", "0,0,1000" }, group[0].Cast<string>().Skip(1));
        Assert.Equal("AcDbSolid3d", _names.Cast<string>().Single());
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
        Assert.Equal(new[] { "LINE", "2,4,6", "8,10,12" }, data[0].Single().Cast<string>());
        StringCollection a = data[1].Single();
        Assert.Equal(6, a.Count);
        Assert.Equal(new[] { "ARC", "0,0,0", "0,0,1", "2" }, a.Cast<string>().Take(4));
        Assert.Equal(new[] { "TEXT", "2,2,0", "0,0,1", "0.5", "A,B", "0.5" }, data[2].Single().Cast<string>());
        Assert.Empty(Explode(2));
    }

    [Fact]
    public void BulgedPolylineSegmentBecomesArcAboutItsCentre()
    {
        Polyline pl = new Polyline();
        pl.AddVertexAt(0, P(1, 0, 0), Math.Tan(Math.PI / 8));
        pl.AddVertexAt(1, P(0, 1, 0), 0);
        pl.AddVertexAt(2, P(0, 2, 0), 0);

        string[] rec = Explode(1, pl).Single().Single().Cast<string>().ToArray();

        Assert.Equal(10, rec.Length);
        Assert.Equal(new[] { "POLYLINE", "ARC", "0,0,0", "0,0,1", "1", "1,0,0", "0,1,0", "LINE", "0,1,0", "0,2,0" }, rec.Select(Round).ToArray());
    }
}
