// Stand-in for Autodesk.AutoCAD.Geometry (AutoCAD's 3D points, vectors, matrices, arcs and planes).
using System;

namespace Autodesk.AutoCAD.Geometry
{
    public struct Point3d
    {
        public double X { get; }
        public double Y { get; }
        public double Z { get; }
        public Point3d(double x, double y, double z) { X = x; Y = y; Z = z; }
        public static Point3d Origin => new Point3d(0, 0, 0);
        public double DistanceTo(Point3d p) => (p - this).Length;
        public Point3d TransformBy(Matrix3d m) => m.Apply(X, Y, Z, 1);
        public static Point3d operator +(Point3d p, Vector3d v) => new Point3d(p.X + v.X, p.Y + v.Y, p.Z + v.Z);
        public static Vector3d operator -(Point3d a, Point3d b) => new Vector3d(a.X - b.X, a.Y - b.Y, a.Z - b.Z);
    }

    public struct Vector3d
    {
        public double X { get; }
        public double Y { get; }
        public double Z { get; }
        public Vector3d(double x, double y, double z) { X = x; Y = y; Z = z; }
        public static Vector3d XAxis => new Vector3d(1, 0, 0);
        public static Vector3d YAxis => new Vector3d(0, 1, 0);
        public static Vector3d ZAxis => new Vector3d(0, 0, 1);
        /// <summary>
        /// Length and DotProduct are public in AutoCAD but internal in this stub, so code outside
        /// the stub cannot call them here.
        /// </summary>
        internal double Length => Math.Sqrt(X * X + Y * Y + Z * Z);
        public Vector3d GetNormal() => Length == 0 ? this : this * (1 / Length);
        internal double DotProduct(Vector3d v) => X * v.X + Y * v.Y + Z * v.Z;
        public Vector3d CrossProduct(Vector3d v) => new Vector3d(Y * v.Z - Z * v.Y, Z * v.X - X * v.Z, X * v.Y - Y * v.X);
        // Any unit vector at right angles to this one.
        public Vector3d GetPerpendicularVector()
        {
            Vector3d a = Math.Abs(X) < 1.0 / 64 && Math.Abs(Y) < 1.0 / 64 ? YAxis : ZAxis;
            return a.CrossProduct(this).GetNormal();
        }
        // Rodrigues' rotation by angle (radians, counter-clockwise) about axis.
        public Vector3d RotateBy(double angle, Vector3d axis)
        {
            Vector3d k = axis.GetNormal();
            double c = Math.Cos(angle), s = Math.Sin(angle);
            return (this * c).Add(k.CrossProduct(this) * s).Add(k * (k.DotProduct(this) * (1 - c)));
        }
        public static Vector3d operator *(Vector3d v, double d) => new Vector3d(v.X * d, v.Y * d, v.Z * d);
        internal Vector3d Add(Vector3d v) => new Vector3d(X + v.X, Y + v.Y, Z + v.Z);
        public Vector3d TransformBy(Matrix3d m) => m.Apply(X, Y, Z, 0) - Point3d.Origin;
    }

    // Affine 4x4 matrix, row-major; only the top three rows are stored.
    public struct Matrix3d
    {
        private readonly double[] m;
        private Matrix3d(double[] values) { m = values; }
        public static Matrix3d Identity => new Matrix3d(new double[] { 1, 0, 0, 0, 0, 1, 0, 0, 0, 0, 1, 0 });
        public static Matrix3d Displacement(Vector3d v) => new Matrix3d(new double[] { 1, 0, 0, v.X, 0, 1, 0, v.Y, 0, 0, 1, v.Z });
        private double[] M => m ?? Identity.m;
        public Vector3d Translation => new Vector3d(M[3], M[7], M[11]);
        internal Point3d Apply(double x, double y, double z, double w)
        {
            double[] a = M;
            return new Point3d(a[0] * x + a[1] * y + a[2] * z + a[3] * w, a[4] * x + a[5] * y + a[6] * z + a[7] * w, a[8] * x + a[9] * y + a[10] * z + a[11] * w);
        }
    }

    public abstract class Curve3d
    {
    }

    public class PointOnCurve3d
    {
        public Point3d Point { get; }
        internal PointOnCurve3d(Point3d p) { Point = p; }
    }

    // An arc of a circle: centre, normal, a reference direction in its plane and the angles
    // (radians, counter-clockwise about the normal) where it starts and ends.
    public class CircularArc3d : Curve3d
    {
        public Point3d Center { get; }
        public double Radius { get; }
        public Vector3d Normal { get; }
        private readonly Vector3d ReferenceVector;
        private readonly double StartAngle, EndAngle;

        public CircularArc3d(Point3d center, Vector3d normal, Vector3d refVec, double radius, double startAngle, double endAngle)
        {
            Center = center;
            Normal = normal.GetNormal();
            // The reference direction is projected into the arc's plane.
            ReferenceVector = refVec.Add(Normal * -Normal.DotProduct(refVec)).GetNormal();
            Radius = radius;
            StartAngle = startAngle;
            EndAngle = endAngle;
        }

        public CircularArc3d(Point3d center, Vector3d normal, double radius)
            : this(center, normal, normal.GetPerpendicularVector(), radius, 0, 2 * Math.PI)
        {
        }

        // The arc from p1 through p2 to p3.
        public CircularArc3d(Point3d p1, Point3d p2, Point3d p3)
        {
            Vector3d a = p1 - p3, b = p2 - p3, axb = a.CrossProduct(b);
            double d = 2 * axb.DotProduct(axb);
            if (d == 0)
                throw new ArgumentException("The three points lie on one line.");
            Center = p3 + (b * a.DotProduct(a)).Add(a * -b.DotProduct(b)).CrossProduct(axb) * (1 / d);
            Normal = (p2 - p1).CrossProduct(p3 - p1).GetNormal();
            ReferenceVector = (p1 - Center).GetNormal();
            Radius = p1.DistanceTo(Center);
            StartAngle = 0;
            EndAngle = AngleOf(p3);
        }

        public Point3d StartPoint => PointAt(StartAngle);
        public Point3d EndPoint => PointAt(EndAngle);

        // numSample points spread evenly from the start to the end of the arc, both included.
        public PointOnCurve3d[] GetSamplePoints(int numSample)
        {
            PointOnCurve3d[] pts = new PointOnCurve3d[numSample];
            for (int i = 0; i < numSample; i++)
                pts[i] = new PointOnCurve3d(PointAt(StartAngle + (EndAngle - StartAngle) * i / Math.Max(1, numSample - 1)));
            return pts;
        }

        private Point3d PointAt(double angle)
        {
            Vector3d y = Normal.CrossProduct(ReferenceVector);
            return Center + (ReferenceVector * (Radius * Math.Cos(angle))).Add(y * (Radius * Math.Sin(angle)));
        }

        private double AngleOf(Point3d p)
        {
            Vector3d v = p - Center;
            double ang = Math.Atan2(Normal.CrossProduct(ReferenceVector).DotProduct(v), ReferenceVector.DotProduct(v));
            return ang < 0 ? ang + 2 * Math.PI : ang;
        }
    }

    public class Plane
    {
        public Vector3d Normal { get; }
        public Plane(Point3d p1, Point3d p2, Point3d p3) { Normal = (p2 - p1).CrossProduct(p3 - p1).GetNormal(); }
    }
}
