using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Globalization;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.ApplicationServices.Core;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Runtime;
using Autodesk.ProcessPower.PnP3dObjects;

namespace MDCIFCoutDBX.ExplodedSolids
{
    /// <summary>
    /// Turns AutoCAD entities into the text records that AddToAllBreps parses: the first token
    /// names the record, points are "x,y,z" in invariant culture. Everything is written in drawing
    /// units; the parsers apply the unit multiplier. Each exploded entity gives one group of
    /// records, held until ConvertFromMgdClass5 hands them over.
    /// </summary>
    public class MgExplodedSolids : IDisposable
    {
        private readonly List<List<StringCollection>> _groups = new List<List<StringCollection>>();
        // Placements of the block references being exploded, innermost first.
        private readonly List<Matrix3d> _blocks = new List<Matrix3d>();
        private DocumentLock _lock;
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
        /// Explodes one entity into groups of records and adds the class name of each group's
        /// entity to entNames. A solid gives PLANE records, or one TESSELLATE record with
        /// exportMesh; a pipe gives its CYLINDER and, with an insulation diameter, the insulation's.
        /// A block reference gives its block's entities placed by it; any other entity gives those
        /// it explodes into, each as its own group. A part of a block is moved by the block's
        /// translation. The unit multiplier is left to the parsers.
        /// </summary>
        public void ExplodeSolid(ObjectId id, double unitMult, string className, int maxNumber, double minArea,
            ref StringCollection entNames, bool exportMesh, bool includeAcad, int importingProgram, bool explodeBlocks,
            bool isBlock, Vector3d translation, ref StringCollection entNamesSub, bool exportNested,
            int hatchPatternOptions, double insulationDiameter, ref List<int> insulationIdx)
        {
            _move = isBlock ? translation : new Vector3d(0, 0, 0);
            using (Transaction tr = Application.DocumentManager.MdiActiveDocument.Database.TransactionManager.StartTransaction())
                Explode(tr, tr.GetObject(id, OpenMode.ForRead), entNames, exportMesh, insulationDiameter);
        }

        private void Explode(Transaction tr, DBObject obj, StringCollection entNames, bool exportMesh, double insulationDiameter)
        {
            List<StringCollection> group = new List<StringCollection>();
            if (obj is Solid3d solid && !exportMesh)
            {
                foreach (Point3d[] face in solid.Faces)
                {
                    StringCollection rec = Record("PLANE");
                    foreach (Point3d p in face)
                        rec.Add(Pt(p));
                    group.Add(rec);
                }
            }
            else if (obj is Solid3d meshed)
                group.Add(Tessellation(meshed.Faces));
            else if (obj is SubDMesh mesh)
                group.Add(Tessellation(mesh.Faces));
            else if (obj is Line line)
                group.Add(Record("LINE", Pt(line.StartPoint), Pt(line.EndPoint)));
            else if (obj is Arc arc)
                group.Add(Record(ArcFields(arc.Center, arc.Normal, arc.Radius, arc.StartPoint, arc.EndPoint)));
            else if (obj is Circle circle)
                group.Add(Record("CIRCLE", Pt(circle.Center), Vec(circle.Normal), Num(circle.Radius)));
            else if (obj is Polyline pline)
                group.Add(PolylineRecord(pline));
            else if (obj is DBText text)
                group.Add(Record("TEXT", Pt(text.Position), Vec(text.Normal), Num(text.Rotation), text.TextString, Num(text.Height)));
            else if (obj is Pipe pipe)
            {
                // The pipe wall, then its insulation: the two records DoPipe compares by radius.
                group.Add(Cylinder(pipe, pipe.OuterDiameter));
                if (insulationDiameter > 0)
                    group.Add(Cylinder(pipe, insulationDiameter));
            }
            else if (obj is BlockReference bref)
            {
                _blocks.Insert(0, bref.BlockTransform);
                foreach (ObjectId sub in (BlockTableRecord)tr.GetObject(bref.BlockTableRecord, OpenMode.ForRead))
                    Explode(tr, tr.GetObject(sub, OpenMode.ForRead), entNames, exportMesh, insulationDiameter);
                _blocks.RemoveAt(0);
            }
            else if (obj is Entity ent)
            {
                DBObjectCollection subs = new DBObjectCollection();
                ent.Explode(subs);
                foreach (DBObject sub in subs)
                    Explode(tr, sub, entNames, exportMesh, insulationDiameter);
            }
            if (group.Count == 0)
                return;
            _groups.Add(group);
            entNames.Add(RXObject.GetClass(obj.GetType()).Name);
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

        // Base point, start and end offsets along the axis, radius, axis, void flag.
        private StringCollection Cylinder(Pipe pipe, double diameter)
        {
            return Record("CYLINDER", Pt(pipe.StartPoint), "0", Num(pipe.StartPoint.DistanceTo(pipe.EndPoint)), Num(diameter / 2), Vec(pipe.EndPoint - pipe.StartPoint), "0");
        }

        // Each face's points are closed by a "FACE=n" token.
        private StringCollection Tessellation(List<Point3d[]> faces)
        {
            StringCollection rec = Record("TESSELLATE");
            for (int i = 0; i < faces.Count; i++)
            {
                foreach (Point3d p in faces[i])
                    rec.Add(Pt(p));
                rec.Add("FACE=" + i);
            }
            return rec;
        }

        private string[] ArcFields(Point3d center, Vector3d normal, double radius, Point3d start, Point3d end)
        {
            return new[] { "ARC", Pt(center), Vec(normal), Num(radius), Pt(start), Pt(end) };
        }

        private static StringCollection Record(params string[] fields)
        {
            StringCollection rec = new StringCollection();
            rec.AddRange(fields);
            return rec;
        }

        private string Pt(Point3d p)
        {
            foreach (Matrix3d m in _blocks)
                p = p.TransformBy(m);
            p += _move;
            return Num(p.X) + "," + Num(p.Y) + "," + Num(p.Z);
        }

        private string Vec(Vector3d v)
        {
            foreach (Matrix3d m in _blocks)
                v = v.TransformBy(m);
            return Num(v.X) + "," + Num(v.Y) + "," + Num(v.Z);
        }

        private static string Num(double d) => d.ToString("R", CultureInfo.InvariantCulture);
    }
}
