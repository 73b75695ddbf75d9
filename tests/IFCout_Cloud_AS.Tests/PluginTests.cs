/*
 * Drives the Advance Steel plug-in against in-memory model objects. ADSEntity reads an object's
 * properties into a Plant3DPartData, and GeneralUtils filters user attributes by the categories
 * saved in MDCIFCoutGV. A converted part is then handed to IFCoutCommon's EntryPoint to be written
 * as IFC.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Autodesk.AdvanceSteel.Modelling;
using Autodesk.AutoCAD.DatabaseServices;
using IFCout_Cloud_AS;
using Xunit;
using AsPoint = Autodesk.AdvanceSteel.Geometry.Point3d;
using AsVector = Autodesk.AdvanceSteel.Geometry.Vector3d;
using TreeItemExport = IFCoutScheduledJobExecuter.TreeItemExport;

// One class: the tests share MDCIFCoutGV's static state.
public class PluginTests
{
    static Plant3DPartData Read(Entity e)
    {
        var p = new Plant3DPartData();
        // Each read gets a fresh Transaction; SetEntityProps returns false for an object it does
        // not read.
        Assert.True(new ADSEntity(e.ObjectId).SetEntityProps(new Transaction(), ref p));
        return p;
    }

    /// <summary>
    /// Looks up a property by name; an absent name gives index -1, and the list access then throws.
    /// </summary>
    static string Val(Plant3DPartData p, string key) => p.PropValues[p.PropNames.IndexOf(key)];

    [Fact]
    public void AdvanceSteelObjectsGiveTheirProperties()
    {
        var beam = new Beam { ProfName = "HEA200", Material = "S355", Assembly = "A", MainPartPrefix = "B", MainPartNumber = "12" };
        beam.UserAttributes[0] = "fire 30";
        beam.UserAttributes[9] = "zone 2";
        var p = Read(beam);
        Assert.Equal("BEAM", p.PnPClassName);
        // The mark joins Assembly, MainPartPrefix and MainPartNumber: A + B + 12.
        Assert.Equal("AB12", p.Mark);
        Assert.Equal("HEA200", Val(p, "ProfName"));
        Assert.Equal("S355", Val(p, "Material"));
        // UserAttributes is zero-based, but the names are one-based with two digits, so slot 0 is
        // User Attribute 01 and slot 9 is User Attribute 10.
        Assert.Equal("fire 30", Val(p, "User Attribute 01"));
        Assert.Equal("zone 2", Val(p, "User Attribute 10"));
        Assert.Equal(p.PropNames.Count, p.propDisplayKeys.Count);

        // A numeric thickness is stored as its text, 12.
        Assert.Equal("12", Val(Read(new Plate { Thickness = 12 }), "Thickness"));
        var bolts = Read(new ScrewBoltPattern { Grade = "8.8", NumberOfScrews = 4 });
        Assert.Equal("8.8", Val(bolts, "Grade"));
        Assert.Equal("4", Val(bolts, "NumberOfScrews"));
        // A bolt pattern that is no screw bolt pattern fails the cast and is not read.
        var none = new Plant3DPartData();
        Assert.False(new ADSEntity(new BoltPattern().ObjectId).SetEntityProps(new Transaction(), ref none));
    }

    [Fact]
    public void SavedCategoriesPickUserAttributesUnderTheParentThePrtsFileWrites()
    {
        // As MyCommands copies the configuration: each entry keeps its tick.
        MDCIFCoutGV.SavedCategories = new List<TreeItemExport> {
            new TreeItemExport { Name = "User Attribute 01", ParentName = "USER ATTRIBUTES", _isSelected = true },
            new TreeItemExport { Name = "User Attribute 02", ParentName = "USER ATTRIBUTES" },
            new TreeItemExport { Name = "Grade", ParentName = "SCREWBOLTPATTERN", _isSelected = true } };
        var beam = new Beam();
        beam.UserAttributes[0] = "fire 30";
        beam.UserAttributes[1] = "not picked";
        List<string> keys = new List<string>(), values = new List<string>();
        // Only the ticked entry under USER ATTRIBUTES is kept, so the unticked User Attribute 02
        // loses its value.
        GeneralUtils.SetAttribs(ref keys, ref values, beam);
        // Grade is saved under SCREWBOLTPATTERN, so asking for it under BEAM adds nothing.
        GeneralUtils.SetCheckedProp(ref keys, ref values, "BEAM", "Grade", "8.8");
        Assert.Equal(new[] { "User Attribute 01" }, keys);
        Assert.Equal(new[] { "fire 30" }, values);
        // Empties the shared static list so the other tests start without saved categories.
        MDCIFCoutGV.SavedCategories.Clear();
    }

    [Fact]
    public void ConvertedPartIsWrittenAsTheElementItsRoleMapsToWithHolesAndProperties()
    {
        var brep = new IFCout_Cloud_AS.BrepSimpleClone();
        double[][] box = { new double[] { 0, 0, 0 }, new double[] { 100, 0, 0 }, new double[] { 100, 100, 0 }, new double[] { 0, 100, 0 } };
        // Two 100 by 100 faces, at z = 0 and z = 10.
        foreach (double z in new[] { 0.0, 10.0 })
        {
            var face = new IFCFlatPlane();
            foreach (var c in box)
                face._points.Add(new PointXYZ(c[0], c[1], z));
            brep.AddToPlanes(face);
        }
        brep._plnt.PnPClassName = "ASTBEAM";
        brep._plnt.RoleDescription = "Column";
        brep._plnt.PropNames.Add("Profile Name");
        brep._plnt.PropValues.Add("HEA200");
        // A hole of diameter 20 and depth 10 at the centre of the top face, pointing down into the
        // part.
        brep._plnt.Features.Add(new Feature { IsHole = true, Center = new AsPoint(50, 50, 10), Normal = new AsVector(0, 0, -1), HoleDimOrXDist = 20, HoleDepthOrYDist = 10 });
        // A weld fillet feature has no centre of its own.
        brep._plnt.Features.Add(new Feature { IsHole = false, HoleDimOrXDist = 5 });
        brep.AddToCylinders(new IFCCylinder { Radius = 5, bIsVoid = true });
        var hatch = new IFCExternalSurface();
        hatch._AllPoints.Add(new PointXYZ(1, 2, 3));
        brep.AddToExternalSurface(hatch);
        string file = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "column.ifc");

        // The part is written in mode 1 as IFC4, with ShowColor on.
        var entry = new IFCoutCommon.EntryPoint(1, file, IFCoutCommon.IFCVersion.IFC4, true);
        // The conversion to IFCoutCommon's type must keep the void flag and the surface points, as
        // the next two checks show.
        var clone = (IFCoutCommon.BrepSimpleClone)brep;
        Assert.True(clone._cylinders[0].bIsVoid);
        Assert.Equal(2, clone._externalSurfaces[0]._AllPoints[0].y);
        entry.GenerateIFCModel(clone, false);
        Assert.True(entry.CreateTheIFCFile());
        string ifc = File.ReadAllText(file);
        // Role Column gives IFCCOLUMN, the hole gives a boolean difference, and the Profile Name
        // value is written as a string.
        Assert.Contains("IFCCOLUMN(", ifc);
        Assert.Contains("IFCBOOLEANRESULT(.DIFFERENCE.", ifc);
        Assert.Contains("'HEA200'", ifc);
    }
}
