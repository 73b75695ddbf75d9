// Stand-in for Autodesk.AdvanceSteel.Geometry (Advance Steel's points, vectors and curves).
using System;
using System.Collections.Generic;

namespace Autodesk.AdvanceSteel.Geometry
{
    public class Point3d
    {
        public double x { get; set; }
        public double y { get; set; }
        public double z { get; set; }
        public Point3d() { }
        public Point3d(double x, double y, double z) { this.x = x; this.y = y; this.z = z; }
        public static Vector3d operator -(Point3d a, Point3d b) => new Vector3d(a.x - b.x, a.y - b.y, a.z - b.z);
        public static Point3d operator +(Point3d p, Vector3d v) => new Point3d(p.x + v.x, p.y + v.y, p.z + v.z);
        public static Point3d operator -(Point3d p, Vector3d v) => new Point3d(p.x - v.x, p.y - v.y, p.z - v.z);
    }

    public class Vector3d
    {
        public double x { get; set; }
        public double y { get; set; }
        public double z { get; set; }
        public Vector3d() { }
        public Vector3d(double x, double y, double z) { this.x = x; this.y = y; this.z = z; }
        public static Vector3d kXAxis => new Vector3d(1, 0, 0);
        public static Vector3d kZAxis => new Vector3d(0, 0, 1);
        private double Length => Math.Sqrt(x * x + y * y + z * z);
        public Vector3d GetNormal()
        {
            double l = Length;
            return l == 0 ? new Vector3d(x, y, z) : this * (1 / l);
        }
        // True when the vectors point the same or opposite ways (cross product near zero).
        public bool IsParallelTo(Vector3d v)
        {
            Vector3d a = GetNormal(), b = v.GetNormal();
            double cx = a.y * b.z - a.z * b.y, cy = a.z * b.x - a.x * b.z, cz = a.x * b.y - a.y * b.x;
            return Math.Sqrt(cx * cx + cy * cy + cz * cz) < 1e-10 && a.Length > 0 && b.Length > 0;
        }
        public static Vector3d operator *(Vector3d v, double d) => new Vector3d(v.x * d, v.y * d, v.z * d);
    }

    public abstract class Curve3d
    {
    }

    public class LineSeg3d : Curve3d
    {
        public Point3d StartPoint { get; }
        public Point3d EndPoint { get; }
        public LineSeg3d(Point3d start, Point3d end) { StartPoint = start; EndPoint = end; }
    }

    public class Point
    {
    }

    // A closed outline given by its corner points.
    public class Polyline3d
    {
        public List<Point3d> Vertices { get; } = new List<Point3d>();
    }
}
