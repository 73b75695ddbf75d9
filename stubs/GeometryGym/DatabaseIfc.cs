// Stand-in for GeometryGym.Ifc (database, STEP writer and resource entities): only what IFCoutCommon calls.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Numerics;
using System.Text;

namespace GeometryGym.Ifc
{
    public enum ReleaseVersion { IFC2x3, IFC4, IFC4X3 }

    public class FactoryIfc
    {
        public string ApplicationVersion { get; set; } = "";
        public string ApplicationFullName { get; set; } = "";
        public IfcOrganization Organization { get; set; }
    }

    public class DatabaseIfc
    {
        internal readonly List<BaseClassIfc> Entities = new List<BaseClassIfc>();
        internal readonly ReleaseVersion Release;
        internal BaseClassIfc OwnerHistory, Context;
        public double Tolerance { get; set; } = 0.0001;
        public FactoryIfc Factory { get; } = new FactoryIfc();

        public DatabaseIfc(bool generate, ReleaseVersion release) { Release = release; }

        internal BaseClassIfc Ent(string name, params object[] args) { return new StepEntity(this, name, args); }

        internal BaseClassIfc GetContext()
        {
            if (Context == null)
                Context = Ent("IfcGeometricRepresentationContext", null, "Model", 3, Tolerance,
                    new IfcAxis2Placement3D(new IfcCartesianPoint(this, 0, 0, 0)), null);
            return Context;
        }

        /// <summary>Writes the model as ISO 10303-21 text; the owner history is made from Factory here.</summary>
        public bool WriteFile(string path)
        {
            IfcOrganization org = Factory.Organization ?? new IfcOrganization(this, Factory.ApplicationFullName);
            BaseClassIfc user = Ent("IfcPersonAndOrganization", Ent("IfcPerson", null, Environment.UserName, null, null, null, null, null, null), org, null);
            BaseClassIfc app = Ent("IfcApplication", org, Factory.ApplicationVersion, Factory.ApplicationFullName, Factory.ApplicationFullName);
            OwnerHistory = Ent("IfcOwnerHistory", user, app, null, new Raw(".ADDED."), null, null, null,
                (int)(DateTime.UtcNow - new DateTime(1970, 1, 1)).TotalSeconds);
            string schema = Release == ReleaseVersion.IFC2x3 ? "IFC2X3" : Release == ReleaseVersion.IFC4 ? "IFC4" : "IFC4X3_ADD2";
            // The output is always STEP text, whatever the path's extension. GeometryGym's
            // WriteFile picks STEP, ifcXML, JSON or zipped output from the extension.
            StringBuilder sb = new StringBuilder("ISO-10303-21;\nHEADER;\nFILE_DESCRIPTION(('ViewDefinition [CoordinationView]'),'2;1');\n");
            sb.Append("FILE_NAME(").Append(Str(Path.GetFileName(path))).Append(",'").Append(DateTime.Now.ToString("yyyy-MM-ddTHH:mm:ss"))
                .Append("',(").Append(Str(Environment.UserName)).Append("),(").Append(Str(org.Name)).Append("),'',")
                .Append(Str(Factory.ApplicationFullName + " " + Factory.ApplicationVersion)).Append(",'');\n");
            sb.Append("FILE_SCHEMA(('").Append(schema).Append("'));\nENDSEC;\nDATA;\n");
            foreach (BaseClassIfc e in Entities)
                sb.Append('#').Append(e.Id).Append('=').Append(e.StepName(Release).ToUpperInvariant()).Append('(')
                    .Append(string.Join(",", e.Args(Release).Select(Format))).Append(");\n");
            sb.Append("ENDSEC;\nEND-ISO-10303-21;\n");
            File.WriteAllText(path, sb.ToString(), Encoding.ASCII);
            return true;
        }

        static string Format(object o)
        {
            switch (o)
            {
                case null: return "$";
                case string s: return Str(s);
                case bool b: return b ? ".T." : ".F.";
                case double d:
                    string r = d.ToString("R", CultureInfo.InvariantCulture);
                    int e = r.IndexOf('E');
                    return r.Contains('.') ? r : e < 0 ? r + "." : r.Insert(e, ".");
                case int i: return i.ToString(CultureInfo.InvariantCulture);
                case Enum en: return "." + en + ".";
                case BaseClassIfc ent: return "#" + ent.Id;
                case Raw raw: return raw.Text;
                case IEnumerable list: return "(" + string.Join(",", list.Cast<object>().Select(Format)) + ")";
                default: throw new ArgumentException(o.GetType().Name);
            }
        }

        internal static string Str(string s)
        {
            StringBuilder sb = new StringBuilder("'");
            foreach (char c in s ?? "")
                sb.Append(c == '\'' ? "''" : c == '\\' ? "\\\\" : c < 32 || c > 126 ? "\\X2\\" + ((int)c).ToString("X4") + "\\X0\\" : c.ToString());
            return sb.Append('\'').ToString();
        }

        const string GuidChars = "0123456789ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz_$";
        internal static string NewGlobalId()
        {
            BigInteger n = new BigInteger(Guid.NewGuid().ToByteArray().Concat(new byte[] { 0 }).ToArray());
            char[] c = new char[22];
            for (int i = 21; i >= 0; i--, n /= 64)
                c[i] = GuidChars[(int)(n % 64)];
            return new string(c);
        }
    }

    /// <summary>Text written as it is, e.g. a typed value IFCLABEL('x') or '*'.</summary>
    internal class Raw
    {
        internal readonly string Text;
        internal Raw(string text) { Text = text; }
    }

    public abstract class BaseClassIfc
    {
        internal readonly DatabaseIfc Database;
        internal readonly int Id;
        protected BaseClassIfc(DatabaseIfc db)
        {
            Database = db;
            db.Entities.Add(this);
            Id = db.Entities.Count;
        }
        internal virtual string StepName(ReleaseVersion release) { return GetType().Name; }
        internal abstract IEnumerable<object> Args(ReleaseVersion release);
    }

    /// <summary>An entity the stand-in makes for itself (units, context, owner history, relationships).</summary>
    internal class StepEntity : BaseClassIfc
    {
        readonly string _name;
        readonly object[] _args;
        internal StepEntity(DatabaseIfc db, string name, object[] args) : base(db) { _name = name; _args = args; }
        internal override string StepName(ReleaseVersion release) { return _name; }
        internal override IEnumerable<object> Args(ReleaseVersion release) { return _args; }
    }

    public class IfcOrganization : BaseClassIfc
    {
        internal readonly string Name;
        public IfcOrganization(DatabaseIfc db, string name) : base(db) { Name = name; }
        internal override IEnumerable<object> Args(ReleaseVersion release) { return new object[] { null, Name, null, null, null }; }
    }

    public class IfcUnitAssignment : BaseClassIfc
    {
        public enum Length { Millimetre, Centimetre, Metre, Foot, Inch }
        readonly List<BaseClassIfc> _units = new List<BaseClassIfc>();

        internal IfcUnitAssignment(DatabaseIfc db, Length length) : base(db)
        {
            BaseClassIfc metre = db.Ent("IfcSIUnit", new Raw("*"), new Raw(".LENGTHUNIT."), length == Length.Millimetre ? new Raw(".MILLI.") : length == Length.Centimetre ? new Raw(".CENTI.") : null, new Raw(".METRE."));
            if (length == Length.Foot || length == Length.Inch)
                _units.Add(db.Ent("IfcConversionBasedUnit", db.Ent("IfcDimensionalExponents", 1, 0, 0, 0, 0, 0, 0), new Raw(".LENGTHUNIT."), length == Length.Foot ? "FOOT" : "INCH",
                    db.Ent("IfcMeasureWithUnit", new Raw(length == Length.Foot ? "IFCLENGTHMEASURE(0.3048)" : "IFCLENGTHMEASURE(0.0254)"), metre)));
            else
                _units.Add(metre);
            _units.Add(db.Ent("IfcSIUnit", new Raw("*"), new Raw(".PLANEANGLEUNIT."), null, new Raw(".RADIAN.")));
        }
        internal override IEnumerable<object> Args(ReleaseVersion release) { return new object[] { _units }; }
    }

    public class IfcPropertySingleValue : BaseClassIfc
    {
        readonly string _name, _value;
        public IfcPropertySingleValue(DatabaseIfc db, string name, string value) : base(db) { _name = name; _value = value; }
        internal override IEnumerable<object> Args(ReleaseVersion release)
        {
            return new object[] { _name, null, new Raw("IFCLABEL(" + DatabaseIfc.Str(_value) + ")"), null };
        }
    }
}
