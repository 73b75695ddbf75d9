using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Globalization;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.ApplicationServices.Core;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;

namespace MDCIFCoutDBX.ExplodedSolids
{
    /// <summary>
    /// Turns AutoCAD entities into the text records that AddToAllBreps parses: the first token
    /// names the record, points are "x,y,z" in invariant culture. Points and lengths are scaled by
    /// the unit multiplier; normals and angles are not. Each exploded entity gives one group of
    /// records, held until ConvertFromMgdClass5 hands them over.
    /// </summary>
    public class MgExplodedSolids : IDisposable
    {
        private readonly List<List<StringCollection>> _groups = new List<List<StringCollection>>();
        private DocumentLock _lock;
        private double _mult = 1;
        private Vector3d _move;

        public void LockDocument()
        {
            if (_lock == null)
                _lock = Application.DocumentManager.MdiActiveDocument.LockDocument();
        }

        public void UnlockDocument()
        {
            _lock?.Dispose();
            _lock = null;
        }

        public void Dispose()
        {
            UnlockDocument();
        }

        /// <summary>
        /// Explodes one entity into a group of records and adds its class name to entNames. A part
        /// of a block is moved by the block's translation. Entities of other kinds add nothing.
        /// </summary>
        public void ExplodeSolid(ObjectId id, double unitMult, string className, int maxNumber, double minArea,
            ref StringCollection entNames, bool exportMesh, bool includeAcad, int importingProgram, bool explodeBlocks,
            bool isBlock, Vector3d translation, ref StringCollection entNamesSub, bool exportNested,
            int hatchPatternOptions, double insulationDiameter, ref List<int> insulationIdx)
        {
            _mult = unitMult;
            _move = isBlock ? translation : new Vector3d(0, 0, 0);
            List<StringCollection> group = new List<StringCollection>();
            using (Transaction tr = Application.DocumentManager.MdiActiveDocument.Database.TransactionManager.StartTransaction())
            {
                DBObject obj = tr.GetObject(id, OpenMode.ForRead);
                if (obj is Solid3d solid)
                {
                    foreach (Point3d[] face in solid.Faces)
                    {
                        StringCollection rec = Record("PLANE");
                        foreach (Point3d p in face)
                            rec.Add(Pt(p));
                        group.Add(rec);
                    }
                }
                else if (obj is SubDMesh mesh)
                {
                    // Each face's points are closed by a "FACE=n" token.
                    StringCollection rec = Record("TESSELLATE");
                    for (int i = 0; i < mesh.Faces.Count; i++)
                    {
                        foreach (Point3d p in mesh.Faces[i])
                            rec.Add(Pt(p));
                        rec.Add("FACE=" + i);
                    }
                    group.Add(rec);
                }
                else if (obj is Line line)
                    group.Add(Record("LINE", Pt(line.StartPoint), Pt(line.EndPoint)));
                else if (obj is Arc arc)
                    group.Add(Record(ArcFields(arc.Center, arc.Normal, arc.Radius, arc.StartPoint, arc.EndPoint)));
                else if (obj is Circle circle)
                    group.Add(Record("CIRCLE", Pt(circle.Center), Vec(circle.Normal), Len(circle.Radius)));
                else if (obj is Polyline pline)
                    group.Add(PolylineRecord(pline));
                else if (obj is DBText text)
                    group.Add(Record("TEXT", Pt(text.Position), Vec(text.Normal), Num(text.Rotation), text.TextString, Len(text.Height)));
            }
            if (group.Count == 0)
                return;
            _groups.Add(group);
            entNames.Add(id.ObjectClass.Name);
        }

        /// <summary>
        /// Hands over every group collected since the last call, in the order exploded.
        /// </summary>
        public void ConvertFromMgdClass5(ref List<List<StringCollection>> objData)
        {
            objData.AddRange(_groups);
            _groups.Clear();
        }

        // Segments "LINE,start,end" and "ARC,centre,normal,radius,start,end"; a bulge turns the
        // segment into an arc counter-clockwise about the normal (clockwise when negative).
        private StringCollection PolylineRecord(Polyline pline)
        {
            StringCollection rec = Record("POLYLINE");
            int n = pline.NumberOfVertices;
            for (int i = 0; i < (pline.Closed ? n : n - 1); i++)
            {
                Point3d p1 = pline.GetPoint3dAt(i), p2 = pline.GetPoint3dAt((i + 1) % n);
                double b = pline.GetBulgeAt(i);
                if (b == 0)
                {
                    rec.AddRange(new[] { "LINE", Pt(p1), Pt(p2) });
                    continue;
                }
                Vector3d normal = b < 0 ? pline.Normal * -1 : pline.Normal;
                Vector3d chord = p2 - p1;
                Point3d center = p1 + chord * 0.5 + normal.CrossProduct(chord) * ((1 - b * b) / (4 * Math.Abs(b)));
                rec.AddRange(ArcFields(center, normal, center.DistanceTo(p1), p1, p2));
            }
            return rec;
        }

        private string[] ArcFields(Point3d center, Vector3d normal, double radius, Point3d start, Point3d end)
        {
            return new[] { "ARC", Pt(center), Vec(normal), Len(radius), Pt(start), Pt(end) };
        }

        private static StringCollection Record(params string[] fields)
        {
            StringCollection rec = new StringCollection();
            rec.AddRange(fields);
            return rec;
        }

        private string Pt(Point3d p)
        {
            p += _move;
            return Num(p.X * _mult) + "," + Num(p.Y * _mult) + "," + Num(p.Z * _mult);
        }

        private static string Vec(Vector3d v) => Num(v.X) + "," + Num(v.Y) + "," + Num(v.Z);

        private string Len(double d) => Num(d * _mult);

        private static string Num(double d) => d.ToString("R", CultureInfo.InvariantCulture);
    }
}
