// STAND-IN: declarations of the records of the native parameters engine and C++ library under 008.
// 008 is the .NET face of a native parameter/unit engine that is not in the tree and not on this
// machine. Its records are declared here as empty structs, only as far as 008 names them, so that
// Module1 (glue over pointers to those records) compiles. They hold no data: no managed path reads
// them, and every native function in NativeFunctions.cs fails when called.

// The engine's own short record names are kept.
#pragma warning disable CS8981

// Native C++ standard-library records that Module1 points to; their layout is the engine's.
namespace std
{
    internal struct _Container_base0 { }
    internal struct _Fake_allocator { }
    internal struct _Fake_proxy_ptr_impl { }
    internal struct _Iterator_base0 { }
    internal struct _Iterator_base12 { }
    internal struct _Nontrivial_dummy_type { }
    internal struct _One_then_variadic_args_t { }
    internal struct aaa { }
    internal struct aad { }
    internal struct aaz { }
    internal struct aea { }
    internal struct afu { }
    internal struct afw { }
    internal struct agc { }
    internal struct agi { }
    internal struct bs { }
    internal struct bt { }
    internal struct bw { }
    internal struct ca { }
    internal struct cb { }
    internal struct cc { }
    internal struct cd { }
    internal struct ch { }
    internal struct cj { }
    internal struct ck { }
    internal struct cp { }
    internal struct cq { }
    internal struct ct { }
    internal struct cx { }
    internal struct db { }
    internal struct dc { }
    internal struct dd { }
    internal struct de { }
    internal struct df { }
    internal struct ea { }
    internal struct ec { }
    internal struct ed { }
    internal struct ef { }
    internal struct ej { }
    internal struct ek { }
    internal struct el { }
    internal struct em { }
    internal struct ep { }
    internal struct er { }
    internal struct es { }
    internal struct et { }
    internal struct eu { }
    internal struct ew { }
    internal struct ex { }
    internal struct exception_ptr { }
    internal struct ey { }
    internal struct fa { }
    internal struct fc { }
    internal struct fd { }
    internal struct fe { }
    internal struct ff { }
    internal struct fg { }
    internal struct fk { }
    internal struct fl { }
    internal struct fm { }
    internal struct fn { }
    internal struct fo { }
    internal struct fp { }
    internal struct fq { }
    internal struct fr { }
    internal struct fs { }
    internal struct ft { }
    internal struct fw { }
    internal struct ga { }
    internal struct gc { }
    internal struct gd { }
    internal struct ge { }
    internal struct gf { }
    internal struct gg { }
    internal struct gh { }
    internal struct gk { }
    internal struct gm { }
    internal struct go { }
    internal struct gq { }
    internal struct gr { }
    internal struct gs { }
    internal struct gw { }
    internal struct hc { }
    internal struct hg { }
    internal struct hk
    {
        internal struct _Bxty { }
    }
    internal struct hl { }
    internal struct hm { }
    internal struct hn { }
    internal struct ho { }
    internal struct hp { }
    internal struct hq { }
    internal struct hr { }
    internal struct hs { }
    internal struct ht { }
    internal struct hu { }
    internal struct hv { }
    internal struct hw { }
    internal struct hy { }
    internal struct ie { }
    internal struct in_place_t { }
    internal struct io { }
    internal struct ir { }
    internal struct it { }
    internal struct iu { }
    internal struct iv { }
    internal struct iw { }
    internal struct ix { }
    internal struct iy { }
    internal struct ja { }
    internal struct jc { }
    internal struct jd { }
    internal struct jf { }
    internal struct jh { }
    internal struct jw { }
    internal struct jx { }
    internal struct jz { }
    internal struct kb { }
    internal struct kc { }
    internal struct nd { }
    internal struct ne { }
    internal struct ot { }
    internal struct sx { }
    internal struct xo { }
    internal struct yb { }
    internal struct yd { }
    internal struct yf { }
    internal struct yh { }
    internal struct yj { }
    internal struct zy { }

    namespace av.__l3
    {
        internal struct hz { }
    }

    namespace aw.__l3
    {
        internal struct ib { }
    }

    namespace ax.__l3
    {
        internal struct ih { }
    }
}

// Native parameter-engine records.
namespace Parameters
{
    internal struct AnyOf { }
    internal struct Category { }
    internal struct Enumeration { }
    internal struct FloatRange { }
    internal struct IntRange { }
    internal struct LegacyPrimitiveType { }
    internal struct Measurable { }
    internal struct OneOf { }
    internal struct ParametersEngine { }
    internal struct RegexStringRangeComponent { }
    internal struct StringRange { }
}

// Native unit-engine records.
namespace Units
{
    internal struct AbsoluteUnitComponent { }
    internal struct DerivedUnitComponent { }
    internal struct Dimension { }
    internal struct PrimitiveUnitComponent { }
    internal struct Unit { }
}

// The schema records of the engine. Version.Criteria is the one value 008 reads by name.
namespace Autodesk.Platform.Schema
{
    public static class Type
    {
        /// <summary>
        /// The engine's schema type id.
        /// </summary>
        public struct Id { }
    }

    public static class Version
    {
        public struct PreRelease { }

        public struct Range { }

        /// <summary>
        /// How a version range matches: the exact version, or this version and later ones, or
        /// later ones within the same major (minor) or major.minor (patch).
        /// </summary>
        public enum Criteria
        {
            Exact,
            GreaterThanOrEqual,
            GreaterThanOrEqualToMinor,
            GreaterThanOrEqualToPatch
        }
    }
}

// The unit library's managed types that 008 names; 008 uses none of their members.
namespace ForgeUnitsCLR
{
    public class Unit { }

    public class SchemaFormat { }
}

// Imported by ParametersCLR.cs; 008 names nothing in it.
namespace d
{
}

namespace l
{
    internal struct __clr_placement_new_t { }
}

// Function-local native records: Module1.cs writes them unqualified, through aliases.
namespace ForgeParametersCLR.p.__l2
{
    internal struct RawCell { }
}

namespace ForgeParametersCLR.r.__l2
{
    internal struct RawBuffer { }
}

internal struct StringBuffer { }

internal struct PointerPair { }
