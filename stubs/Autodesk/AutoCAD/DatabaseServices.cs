// Stand-in for Autodesk.AutoCAD.DatabaseServices (AutoCAD's drawing database, its tables, transactions and entities).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Runtime;

namespace Autodesk.AutoCAD.DatabaseServices
{
    public enum OpenMode
    {
        ForRead
    }

    public enum FileOpenMode
    {
        OpenForReadAndAllShare
    }

    // Refers to one database object; the null id refers to none.
    public struct ObjectId
    {
        internal readonly DBObject Target;
        internal ObjectId(DBObject target) { Target = target; }
        public static ObjectId Null => new ObjectId();
        public bool IsNull => Target == null;
        public bool IsValid => Target != null;
        public bool IsResident => Target != null;
        public bool IsWellBehaved => Target != null;
        public bool IsErased => Target != null && Target.IsErased;
        public bool IsEffectivelyErased => IsErased;
        public RXClass ObjectClass => Target == null ? null : RXObject.GetClass(Target.GetType());
        public IntPtr OldIdPtr => Target == null ? IntPtr.Zero : Target.Pointer;
    }

    public class ObjectIdCollection : Collection<ObjectId>
    {
    }

    public abstract class DBObject : RXObject
    {
        /// <summary>
        /// Any object gives a non-null id here, even before it is appended to a database, whereas
        /// in AutoCAD a new object's ObjectId is null until it is added.
        /// </summary>
        public ObjectId ObjectId => new ObjectId(this);
        public bool IsErased { get; set; }
    }

    public class DBObjectCollection : Collection<DBObject>
    {
    }

    public abstract class Entity : DBObject
    {
        public Colors.Color Color { get; set; } = new Colors.Color();
        public string Layer { get; set; } = "0";
        public ObjectId LayerId { get; set; }
        // The sub-entities Explode gives: those code or a test put in.
        public DBObjectCollection ExplodedEntities { get; } = new DBObjectCollection();
        public void Explode(DBObjectCollection entitySet)
        {
            foreach (DBObject obj in ExplodedEntities)
                entitySet.Add(obj);
        }
    }

    public class LayerTableRecord : DBObject
    {
        public Colors.Color Color { get; set; } = new Colors.Color { ColorMethod = Colors.ColorMethod.ByColor };
    }

    public class BlockTableRecord : DBObject, IEnumerable<ObjectId>
    {
        public const string ModelSpace = "*Model_Space";
        private readonly List<ObjectId> ids = new List<ObjectId>();
        public bool IsFromExternalReference { get; set; }
        public ObjectId AppendEntity(Entity entity)
        {
            // Appending the same entity twice stores its id twice here, whereas AutoCAD throws
            // eAlreadyInDb; no open for write or transaction is needed in this stub.
            ids.Add(entity.ObjectId);
            return entity.ObjectId;
        }
        public IEnumerator<ObjectId> GetEnumerator() => ids.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public class BlockTable : DBObject
    {
        private readonly Dictionary<string, ObjectId> records = new Dictionary<string, ObjectId>(StringComparer.OrdinalIgnoreCase);
        public ObjectId this[string name]
        {
            get { return records[name]; }
            internal set { records[name] = value; }
        }
    }

    // Placed by its insertion point only (no rotation or scale).
    public class BlockReference : Entity
    {
        public ObjectId BlockTableRecord { get; set; }
        public Point3d Position { get; set; }
        public Matrix3d BlockTransform => Matrix3d.Displacement(Position - Point3d.Origin);
    }

    public class Transaction : IDisposable
    {
        public DBObject GetObject(ObjectId id, OpenMode mode) => GetObject(id, mode, false, false);
        public DBObject GetObject(ObjectId id, OpenMode mode, bool openErased, bool forceOpenOnLockedLayer)
        {
            // A null id throws InvalidOperationException here, not AutoCAD's Runtime.Exception;
            // mode and flags are ignored, so an erased object comes back where AutoCAD throws
            // eWasErased unless openErased is set.
            if (id.IsNull)
                throw new InvalidOperationException("eNullObjectId");
            return id.Target;
        }
        /// <summary>
        /// Disposing does nothing here, whereas AutoCAD aborts a transaction that was not
        /// committed.
        /// </summary>
        public void Dispose() { }
    }

    public class TransactionManager
    {
        public Transaction StartTransaction() => new Transaction();
    }

    // A drawing: a block table whose model space holds the entities code or a test appends.
    public class Database : RXObject
    {
        private readonly BlockTable blockTable = new BlockTable();
        /// <summary>
        /// Model space is built whatever buildDefaultDrawing says, whereas AutoCAD gives an empty
        /// database when it is false.
        /// </summary>
        public Database(bool buildDefaultDrawing, bool noDocument)
        {
            blockTable[BlockTableRecord.ModelSpace] = new BlockTableRecord().ObjectId;
        }
        public TransactionManager TransactionManager { get; } = new TransactionManager();
        public ObjectId BlockTableId => blockTable.ObjectId;
        public string Filename { get; private set; } = "";
        internal BlockTableRecord ModelSpace => (BlockTableRecord)blockTable[BlockTableRecord.ModelSpace].Target;
        public long ApproxNumObjects => ModelSpace.Count();
        // Records the file; the model stays as it is.
        public void ReadDwgFile(string fileName, FileOpenMode mode, bool allowCPConversion, string password) { Filename = fileName; }
        public void CloseInput(bool closeFile) { }
    }

    public class Line : Entity
    {
        public Point3d StartPoint { get; }
        public Point3d EndPoint { get; }
        public Line(Point3d startPoint, Point3d endPoint) { StartPoint = startPoint; EndPoint = endPoint; }
    }

    public class Circle : Entity
    {
        public Point3d Center { get; }
        public Vector3d Normal { get; }
        public double Radius { get; }
        public Circle(Point3d center, Vector3d normal, double radius) { Center = center; Normal = normal.GetNormal(); Radius = radius; }
    }

    // Angles are in radians, counter-clockwise about the normal from the plane's own X direction.
    public class Arc : Entity
    {
        private readonly CircularArc3d geometry;
        public Point3d Center { get; }
        public Vector3d Normal { get; }
        public double Radius { get; }
        public Arc(Point3d center, Vector3d normal, double radius, double startAngle, double endAngle)
        {
            Center = center;
            Normal = normal.GetNormal();
            Radius = radius;
            geometry = new CircularArc3d(center, Normal, Normal.GetPerpendicularVector(), radius, startAngle, endAngle);
        }
        public Point3d StartPoint => geometry.StartPoint;
        public Point3d EndPoint => geometry.EndPoint;
    }

    // Vertices with the bulge (tangent of a quarter of the included angle) of the segment that
    // starts at each.
    public class Polyline : Entity
    {
        private readonly List<Point3d> points = new List<Point3d>();
        private readonly List<double> bulges = new List<double>();
        public bool Closed { get; set; }
        public Vector3d Normal { get; set; } = Vector3d.ZAxis;
        public int NumberOfVertices => points.Count;
        public void AddVertexAt(int index, Point3d point, double bulge) { points.Insert(index, point); bulges.Insert(index, bulge); }
        public Point3d GetPoint3dAt(int index) => points[index];
        public double GetBulgeAt(int index) => bulges[index];
    }

    public class DBText : Entity
    {
        public Point3d Position { get; set; }
        public Vector3d Normal { get; set; } = Vector3d.ZAxis;
        public double Rotation { get; set; }
        public double Height { get; set; }
        public string TextString { get; set; } = "";
    }

    // A solid bounded by planar faces, each an outline of points.
    public class Solid3d : Entity
    {
        public List<Point3d[]> Faces { get; } = new List<Point3d[]>();
    }

    // A mesh of polygonal faces, each an outline of points.
    public class SubDMesh : Entity
    {
        public List<Point3d[]> Faces { get; } = new List<Point3d[]>();
    }
}
