/*
 * Turns individual Advance Steel object properties into strings, with one static accessor per
 * property. Each method reads one property or getter from the object passed in and returns its
 * ToString() result. Because every accessor has the same shape, any of them can be bound to a Func
 * from that object type to string. The methods fall into three groups by parameter type:
 * AtomicElement, AnchorPattern and WeldPoint. Nothing is cached or shared between calls, so each
 * call reads the object's current value.
 */
using Autodesk.AdvanceSteel.CADAccess;
using Autodesk.AdvanceSteel.ConstructionTypes;
using Autodesk.AdvanceSteel.DotNetRuntime.Geometry;
using Autodesk.AdvanceSteel.DotNetRuntime;
using Autodesk.AdvanceSteel.Geometry;
using Autodesk.AdvanceSteel.Modelling;
namespace IFCout_Cloud_AS
{
    /// <summary>
    /// There is no state and no null check. A null argument throws NullReferenceException at the
    /// first member access, and so does a null string property, since ToString is called on it.
    /// </summary>
    public static class SetProperty
    {
        /// <summary>
        /// SinglePartPrefix and SinglePartNumber read single-part numbering. MainPartPrefix and
        /// MainPartNumber below read main-part numbering, which ADSEntity joins with Assembly into
        /// the mark.
        /// </summary>
        public static string SinglePartPrefix(Autodesk.AdvanceSteel.ConstructionTypes.AtomicElement beam) { return beam.SinglePartPrefix.ToString(); }
        public static string SinglePartNumber(Autodesk.AdvanceSteel.ConstructionTypes.AtomicElement beam) { return beam.SinglePartNumber.ToString(); }
        /// <summary>
        /// GetName returns the name as its result and an int through an out parameter, which is
        /// discarded. Name further down makes the same call, so both accessors return identical
        /// text.
        /// </summary>
        public static string GetName(Autodesk.AdvanceSteel.ConstructionTypes.AtomicElement beam) { int zero; return beam.GetName(out zero).ToString(); }
        /// <summary>
        /// The handle's text form comes from its own type's ToString; no formatting is applied
        /// here.
        /// </summary>
        public static string Handle(Autodesk.AdvanceSteel.ConstructionTypes.AtomicElement beam) { return beam.Handle.ToString(); }
        /// <summary>
        /// If a property such as this one or the other UsedFor flags is a bool, ToString yields
        /// "True" or "False" with a capital first letter.
        /// </summary>
        public static string MainPartUsedForBOM(Autodesk.AdvanceSteel.ConstructionTypes.AtomicElement beam) { return beam.MainPartUsedForBOM.ToString(); }
        public static string MainPartPrefix(Autodesk.AdvanceSteel.ConstructionTypes.AtomicElement beam) { return beam.MainPartPrefix.ToString(); }
        public static string MainPartNumber(Autodesk.AdvanceSteel.ConstructionTypes.AtomicElement beam) { return beam.MainPartNumber.ToString(); }
        /// <summary>
        /// If Volume is a double, ToString uses the current culture, so 12.5 prints as "12,5" under
        /// a comma-decimal culture. Anything parsing these strings has to use the same culture.
        /// </summary>
        public static string Volume(Autodesk.AdvanceSteel.ConstructionTypes.AtomicElement beam) { return beam.Volume.ToString(); }
        public static string PreliminaryPartPositionNumber(Autodesk.AdvanceSteel.ConstructionTypes.AtomicElement beam) { return beam.PreliminaryPartPositionNumber.ToString(); }
        public static string PreliminaryPartNumber(Autodesk.AdvanceSteel.ConstructionTypes.AtomicElement beam) { return beam.PreliminaryPartNumber.ToString(); }
        public static string PreliminaryPartPrefix(Autodesk.AdvanceSteel.ConstructionTypes.AtomicElement beam) { return beam.PreliminaryPartPrefix.ToString(); }
        public static string HolesUsedForNumbering(Autodesk.AdvanceSteel.ConstructionTypes.AtomicElement beam) { return beam.HolesUsedForNumbering.ToString(); }
        public static string StructuralMember(Autodesk.AdvanceSteel.ConstructionTypes.AtomicElement beam) { return beam.StructuralMember.ToString(); }
        public static string MainPartUsedForCollisionCheck(Autodesk.AdvanceSteel.ConstructionTypes.AtomicElement beam) { return beam.MainPartUsedForCollisionCheck.ToString(); }
        public static string SinglePartUsedForCollisionCheck(Autodesk.AdvanceSteel.ConstructionTypes.AtomicElement beam) { return beam.SinglePartUsedForCollisionCheck.ToString(); }
        public static string SinglePartUsedForBOM(Autodesk.AdvanceSteel.ConstructionTypes.AtomicElement beam) { return beam.SinglePartUsedForBOM.ToString(); }
        public static string RoleUsedForNumbering(Autodesk.AdvanceSteel.ConstructionTypes.AtomicElement beam) { return beam.RoleUsedForNumbering.ToString(); }
        public static string NoteUsedForNumbering(Autodesk.AdvanceSteel.ConstructionTypes.AtomicElement beam) { return beam.NoteUsedForNumbering.ToString(); }
        public static string AssemblyUsedForNumbering(Autodesk.AdvanceSteel.ConstructionTypes.AtomicElement beam) { return beam.AssemblyUsedForNumbering.ToString(); }
        public static string ItemNumberUsedForNumbering(Autodesk.AdvanceSteel.ConstructionTypes.AtomicElement beam) { return beam.ItemNumberUsedForNumbering.ToString(); }
        /// <summary>
        /// DennotationUsedForNumbering and Denotation further down read two different properties
        /// and must not be swapped.
        /// </summary>
        public static string DennotationUsedForNumbering(Autodesk.AdvanceSteel.ConstructionTypes.AtomicElement beam) { return beam.DennotationUsedForNumbering.ToString(); }
        public static string CoatingUsedForNumbering(Autodesk.AdvanceSteel.ConstructionTypes.AtomicElement beam) { return beam.CoatingUsedForNumbering.ToString(); }
        public static string MaterialUsedForNumbering(Autodesk.AdvanceSteel.ConstructionTypes.AtomicElement beam) { return beam.MaterialUsedForNumbering.ToString(); }
        public static string MainPartUsedForNumbering(Autodesk.AdvanceSteel.ConstructionTypes.AtomicElement beam) { return beam.MainPartUsedForNumbering.ToString(); }
        public static string SinglePartUsedForNumbering(Autodesk.AdvanceSteel.ConstructionTypes.AtomicElement beam) { return beam.SinglePartUsedForNumbering.ToString(); }
        /// <summary>
        /// If ExplicitQuantity and NumberOfHoles are integers, they print without digit grouping,
        /// so 1200 becomes "1200".
        /// </summary>
        public static string ExplicitQuantity(Autodesk.AdvanceSteel.ConstructionTypes.AtomicElement beam) { return beam.ExplicitQuantity.ToString(); }
        public static string NumberOfHoles(Autodesk.AdvanceSteel.ConstructionTypes.AtomicElement beam) { return beam.NumberOfHoles.ToString(); }
        public static string SpecificGravity(Autodesk.AdvanceSteel.ConstructionTypes.AtomicElement beam) { return beam.SpecificGravity.ToString(); }
        public static string ItemNumber(Autodesk.AdvanceSteel.ConstructionTypes.AtomicElement beam) { return beam.ItemNumber.ToString(); }
        /// <summary>
        /// For string properties such as Note, Assembly and Material, ToString returns the same
        /// text. An empty value gives an empty string, while a null one throws.
        /// </summary>
        public static string Note(Autodesk.AdvanceSteel.ConstructionTypes.AtomicElement beam) { return beam.Note.ToString(); }
        public static string Assembly(Autodesk.AdvanceSteel.ConstructionTypes.AtomicElement beam) { return beam.Assembly.ToString(); }
        public static string Denotation(Autodesk.AdvanceSteel.ConstructionTypes.AtomicElement beam) { return beam.Denotation.ToString(); }
        public static string UnwindStartFactor(Autodesk.AdvanceSteel.ConstructionTypes.AtomicElement beam) { return beam.UnwindStartFactor.ToString(); }
        public static string CoatingDescription(Autodesk.AdvanceSteel.ConstructionTypes.AtomicElement beam) { return beam.CoatingDescription.ToString(); }
        public static string Coating(Autodesk.AdvanceSteel.ConstructionTypes.AtomicElement beam) { return beam.Coating.ToString(); }
        public static string MaterialDescription(Autodesk.AdvanceSteel.ConstructionTypes.AtomicElement beam) { return beam.MaterialDescription.ToString(); }
        public static string Material(Autodesk.AdvanceSteel.ConstructionTypes.AtomicElement beam) { return beam.Material.ToString(); }
        /// <summary>
        /// Makes the same GetName call as the GetName accessor above.
        /// </summary>
        public static string Name(Autodesk.AdvanceSteel.ConstructionTypes.AtomicElement beam) { int zero; return beam.GetName(out zero).ToString(); }
        /// <summary>
        /// GetDSTVName follows the GetName pattern: its out int is discarded and only the returned
        /// name is converted.
        /// </summary>
        public static string DSTVName(Autodesk.AdvanceSteel.ConstructionTypes.AtomicElement beam) { int zero; return beam.GetDSTVName(out zero).ToString(); }
        /// <summary>
        /// The AnchorPattern accessors start here. They take AnchorPattern, so an argument typed
        /// only as AtomicElement cannot be passed without a cast.
        /// </summary>
        public static string MaxBottomDiameter(Autodesk.AdvanceSteel.Modelling.AnchorPattern beam) { return beam.MaxBottomDiameter.ToString(); }
        public static string MaxTopDiameter(Autodesk.AdvanceSteel.Modelling.AnchorPattern beam) { return beam.MaxTopDiameter.ToString(); }
        public static string AnchorPartName(Autodesk.AdvanceSteel.Modelling.AnchorPattern beam) { return beam.AnchorPartName.ToString(); }
        public static string Wy(Autodesk.AdvanceSteel.Modelling.AnchorPattern beam) { return beam.Wy.ToString(); }
        public static string Wx(Autodesk.AdvanceSteel.Modelling.AnchorPattern beam) { return beam.Wx.ToString(); }
        public static string AnchorUnfoldedLength(Autodesk.AdvanceSteel.Modelling.AnchorPattern beam) { return beam.AnchorUnfoldedLength.ToString(); }
        public static string ThreadLength(Autodesk.AdvanceSteel.Modelling.AnchorPattern beam) { return beam.ThreadLength.ToString(); }
        public static string Radius(Autodesk.AdvanceSteel.Modelling.AnchorPattern beam) { return beam.Radius.ToString(); }
        public static string NumberOfScrews(Autodesk.AdvanceSteel.Modelling.AnchorPattern beam) { return beam.NumberOfScrews.ToString(); }
        public static string Dy(Autodesk.AdvanceSteel.Modelling.AnchorPattern beam) { return beam.Dy.ToString(); }
        public static string Dx(Autodesk.AdvanceSteel.Modelling.AnchorPattern beam) { return beam.Dx.ToString(); }
        public static string Height(Autodesk.AdvanceSteel.Modelling.AnchorPattern beam) { return beam.Height.ToString(); }
        /// <summary>
        /// Length is overloaded. This version is chosen when the argument's static type is
        /// AnchorPattern, and the WeldPoint version further down when it is WeldPoint; an argument
        /// typed as AtomicElement matches neither.
        /// </summary>
        public static string Length(Autodesk.AdvanceSteel.Modelling.AnchorPattern beam) { return beam.Length.ToString(); }
        public static string Ny(Autodesk.AdvanceSteel.Modelling.AnchorPattern beam) { return beam.Ny.ToString(); }
        public static string Nx(Autodesk.AdvanceSteel.Modelling.AnchorPattern beam) { return beam.Nx.ToString(); }
        /// <summary>
        /// Weight is read through the GetWeight() method rather than a property, so the method runs
        /// on every call.
        /// </summary>
        public static string Weight(Autodesk.AdvanceSteel.Modelling.AnchorPattern beam) { return beam.GetWeight().ToString(); }
        /// <summary>
        /// The WeldPoint accessors start here. Most come in Main and Double pairs, each member of a
        /// pair reading its own property.
        /// </summary>
        public static string Prefix(Autodesk.AdvanceSteel.Modelling.WeldPoint beam) { return beam.Prefix.ToString(); }
        public static string DoublePreparationDepth(Autodesk.AdvanceSteel.Modelling.WeldPoint beam) { return beam.DoublePreparationDepth.ToString(); }
        public static string MainPreparationDepth(Autodesk.AdvanceSteel.Modelling.WeldPoint beam) { return beam.MainPreparationDepth.ToString(); }
        public static string DoubleEffectiveThroat(Autodesk.AdvanceSteel.Modelling.WeldPoint beam) { return beam.DoubleEffectiveThroat.ToString(); }
        public static string MainEffectiveThroat(Autodesk.AdvanceSteel.Modelling.WeldPoint beam) { return beam.MainEffectiveThroat.ToString(); }
        public static string DoubleRootOpening(Autodesk.AdvanceSteel.Modelling.WeldPoint beam) { return beam.DoubleRootOpening.ToString(); }
        public static string MainRootOpening(Autodesk.AdvanceSteel.Modelling.WeldPoint beam) { return beam.MainRootOpening.ToString(); }
        public static string DoubleWeldText(Autodesk.AdvanceSteel.Modelling.WeldPoint beam) { return beam.DoubleWeldText.ToString(); }
        public static string MainWeldText(Autodesk.AdvanceSteel.Modelling.WeldPoint beam) { return beam.MainWeldText.ToString(); }
        public static string Pitch(Autodesk.AdvanceSteel.Modelling.WeldPoint beam) { return beam.Pitch.ToString(); }
        public static string AdditionalData(Autodesk.AdvanceSteel.Modelling.WeldPoint beam) { return beam.AdditionalData.ToString(); }
        public static string SingleSeamLength(Autodesk.AdvanceSteel.Modelling.WeldPoint beam) { return beam.SingleSeamLength.ToString(); }
        public static string SeamDistance(Autodesk.AdvanceSteel.Modelling.WeldPoint beam) { return beam.SeamDistance.ToString(); }
        /// <summary>
        /// The WeldPoint overload of Length, resolved by the argument's static type as described at
        /// the AnchorPattern version.
        /// </summary>
        public static string Length(Autodesk.AdvanceSteel.Modelling.WeldPoint beam) { return beam.Length.ToString(); }
        public static string Thickness(Autodesk.AdvanceSteel.Modelling.WeldPoint beam) { return beam.Thickness.ToString(); }
    }
}
