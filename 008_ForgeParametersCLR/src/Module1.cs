/*
 * Static pointer helpers that run over raw native memory, mostly by reinterpreting one storage
 * pointer as another type and handing it on. Placement routines return the address they were
 * given. Release and reset routines are empty. Assignment and construction routines pass both
 * operands, or a static tag value read from anx, any, anz, aoa or aob, to one shared helper. The
 * Destroy routines release an object and then free it only when bit 0 of their flags is set. The
 * node-list routines detach or hand over a chain head. Apart from ClearGhList and ReleaseIx, no
 * method tests any pointer it reads or receives for null.
 */
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using std;
using RawBuffer = ForgeParametersCLR.r.__l2.RawBuffer;
using RawCell = ForgeParametersCLR.p.__l2.RawCell;

internal unsafe partial class Module1
{
    /// <summary>
    /// Ignores size and tag and returns where unchanged, so the caller's memory becomes the
    /// object's address and nothing is allocated.
    /// </summary>
    internal static void* PlacementNew(ulong size, void* where, l.__clr_placement_new_t tag) => where;

    /// <summary>
    /// Empty counterpart to PlacementNew: since PlacementNew allocated nothing, there is nothing to
    /// free.
    /// </summary>
    internal static void delete(void* pointer, void* place, l.__clr_placement_new_t tag)
    {
    }

    /// <summary>
    /// Same as PlacementNew without the tag: it returns where and ignores size.
    /// </summary>
    internal static void* PlacementAllocate(ulong size, void* where) => where;

    /// <summary>
    /// Passes the exception pointer on untyped to __ExceptionPtrDestroy; nothing else is done here.
    /// </summary>
    internal static void DestroyExceptionPtr(std.exception_ptr* exception) => __ExceptionPtrDestroy((void*)exception);

    /// <summary>
    /// Forwards the byte count unchanged to AllocateMemory and returns its block as is.
    /// </summary>
    internal static void* Allocate(ulong bytes) => AllocateMemory(bytes);

    /// <summary>
    /// These container and iterator hooks have empty bodies, so constructing, moving or resetting
    /// std._Container_base0 or std._Iterator_base0 keeps no bookkeeping in this class.
    /// </summary>
    internal static void ReleaseContainerBase(std._Container_base0* container)
    {
    }

    internal static void MoveContainerBase(std._Container_base0* container, std._Container_base0* other)
    {
    }

    internal static void InitContainerAllocator(std._Container_base0* container, std._Fake_allocator* allocator)
    {
    }

    internal static void ResetIterator(std._Iterator_base0* iterator, void* container)
    {
    }

    /// <summary>
    /// Copies only the first 8 bytes of _Right into self, treated as one long. Anything past those
    /// 8 bytes in self is left as it was.
    /// </summary>
    internal static std._Iterator_base12* CopyIterator(std._Iterator_base12* self, std._Iterator_base12* _Right)
    {
        *(long*)self = *(long*)_Right;
        return self;
    }

    /// <summary>
    /// Returns proxy without writing to it; the allocator and container arguments are ignored.
    /// </summary>
    internal static std._Fake_proxy_ptr_impl* InitFakeProxyPtr(
        std._Fake_proxy_ptr_impl* proxy,
        std._Fake_allocator* allocator,
        std._Container_base0* container)
    {
        return proxy;
    }

    internal static void ReleaseFakeProxyPtr(std._Fake_proxy_ptr_impl* proxy)
    {
    }

    /// <summary>
    /// Returns self without reading other, so assigning an ea changes no memory.
    /// </summary>
    [SpecialName]
    internal static std.ea* AssignEa(std.ea* self, std.ea* other) => self;

    /// <summary>
    /// Reinterprets the ec as a std.gw and destroys it through DestroyGw.
    /// </summary>
    internal static void DestroyEc(std.ec* self) => DestroyGw((std.gw*)self);

    internal static std._Nontrivial_dummy_type* NontrivialDummyIdentity(std._Nontrivial_dummy_type* value) => value;

    /// <summary>
    /// AssignEk and AssignEl both reinterpret their operands as std.em and delegate to hbi, so both
    /// types take the same assignment path.
    /// </summary>
    [SpecialName]
    internal static std.ek* AssignEk(std.ek* self, std.ek* other)
    {
        hbi((std.em*)self, (std.em*)other);
        return self;
    }

    [SpecialName]
    internal static std.el* AssignEl(std.el* self, std.el* other)
    {
        hbi((std.em*)self, (std.em*)other);
        return self;
    }

    internal static Parameters.LegacyPrimitiveType* AsLegacyPrimitiveFromBt(std.bt* variant) => hbq(variant);

    /// <summary>
    /// The As* casts that take std.ep, along with AsBs, only reinterpret the address. The matching
    /// *FromBt forms instead go through hbq, hbt, hbw and hbz, whose results are returned
    /// unchanged.
    /// </summary>
    internal static Parameters.LegacyPrimitiveType* AsLegacyPrimitive(std.ep* storage) => (Parameters.LegacyPrimitiveType*)storage;

    internal static std.bs* AsBsFromBt(std.bt* variant) => hbt(variant);

    internal static std.bs* AsBs(std.ep* storage) => (std.bs*)storage;

    internal static Parameters.AnyOf* AsAnyOfFromBt(std.bt* variant) => hbw(variant);

    internal static Parameters.AnyOf* AsAnyOf(std.ep* storage) => (Parameters.AnyOf*)storage;

    internal static Parameters.OneOf* AsOneOfFromBt(std.bt* variant) => hbz(variant);

    internal static Parameters.OneOf* AsOneOf(std.ep* storage) => (Parameters.OneOf*)storage;

    /// <summary>
    /// Copies an AnyOf by reinterpreting both as std.bs and calling hhi. AssignOneOf below does the
    /// same through std.fw and hgm.
    /// </summary>
    [SpecialName]
    internal static Parameters.AnyOf* AssignAnyOf(Parameters.AnyOf* self, Parameters.AnyOf* other)
    {
        hhi((std.bs*)self, (std.bs*)other);
        return self;
    }

    [SpecialName]
    internal static Parameters.OneOf* AssignOneOf(Parameters.OneOf* self, Parameters.OneOf* other)
    {
        hgm((std.fw*)self, (std.fw*)other);
        return self;
    }

    /// <summary>
    /// Clears the PreRelease through the same node-list routine as std.gh, ClearGhList, so both use
    /// one layout of a head pointer at offset 0.
    /// </summary>
    internal static void DestroyPreRelease(Autodesk.Platform.Schema.Version.PreRelease* self) => ClearGhList((std.gh*)self);

    /// <summary>
    /// Moves the chain head out of other into self through MoveAssignGh, which leaves other's head
    /// null afterwards.
    /// </summary>
    internal static Autodesk.Platform.Schema.Version.PreRelease* AssignPreRelease(
        Autodesk.Platform.Schema.Version.PreRelease* self,
        Autodesk.Platform.Schema.Version.PreRelease* other)
    {
        MoveAssignGh((std.gh*)self, (std.gh*)other);
        return self;
    }

    /// <summary>
    /// The cell holds a pointer to a std.ex, not the ex itself. The stored pointer is read first
    /// and then passed to hit with tag.
    /// </summary>
    internal static void InitEvWithTag(RawCell* cell, std.ew* tag) => hit(*(std.ex**)cell, tag);

    /// <summary>
    /// Stores source into the first 8 bytes of the cell. This is the pointer that InitEvWithTag
    /// later reads back.
    /// </summary>
    internal static RawCell* AssignEvFromEx(RawCell* cell, std.ex* source)
    {
        *(std.ex**)cell = source;
        return cell;
    }

    internal static uint* AsUintPtrFromEy(std.ey* storage) => (uint*)storage;

    internal static std.bs* AsBsViaEy(std.ey* storage) => (std.bs*)storage;

    internal static void DestroyFa(std.fa* self) => hke((std.ge*)self);

    internal static void DestroyFe(std.fe* self) => hkn((std.gg*)self);

    /// <summary>
    /// AssignBt and AssignEr reinterpret both operands as std.es and share hdv.
    /// </summary>
    [SpecialName]
    internal static std.bt* AssignBt(std.bt* self, std.bt* other)
    {
        hdv((std.es*)self, (std.es*)other);
        return self;
    }

    [SpecialName]
    internal static std.er* AssignEr(std.er* self, std.er* other)
    {
        hdv((std.es*)self, (std.es*)other);
        return self;
    }

    /// <summary>
    /// The four assignments for fo, fp, fq and fr all reinterpret their operands as std.fs and
    /// delegate to hfw.
    /// </summary>
    [SpecialName]
    internal static std.fo* AssignFo(std.fo* self, std.fo* other)
    {
        hfw((std.fs*)self, (std.fs*)other);
        return self;
    }

    [SpecialName]
    internal static std.fp* AssignFp(std.fp* self, std.fp* other)
    {
        hfw((std.fs*)self, (std.fs*)other);
        return self;
    }

    [SpecialName]
    internal static std.fq* AssignFq(std.fq* self, std.fq* other)
    {
        hfw((std.fs*)self, (std.fs*)other);
        return self;
    }

    [SpecialName]
    internal static std.fr* AssignFr(std.fr* self, std.fr* other)
    {
        hfw((std.fs*)self, (std.fs*)other);
        return self;
    }

    internal static std.bs* LocateInFw(std.fw* list, std.bs* value) => hib(list, value);

    /// <summary>
    /// The tag for this value type is read from the static field anx and passed with the value to
    /// hyw. The sibling AssignBtFrom* methods differ only in the tag field (any, anz or aoa) and in
    /// the helper they call.
    /// </summary>
    internal static std.bt* AssignBtFromLegacy(std.bt* self, Parameters.LegacyPrimitiveType* value)
    {
        std.ca alternative = anx;
        hyw((std.gr*)self, alternative, value);
        return self;
    }

    /// <summary>
    /// A bs payload takes tag any and goes through hsi, with self treated as std.et.
    /// </summary>
    internal static std.bt* AssignBtFromBs(std.bt* self, std.bs* value)
    {
        std.cb alternative = any;
        hsi((std.et*)self, alternative, value);
        return self;
    }

    /// <summary>
    /// An AnyOf payload takes tag anz and goes through hwg, with self treated as std.eu.
    /// </summary>
    internal static std.bt* AssignBtFromAnyOf(std.bt* self, Parameters.AnyOf* value)
    {
        std.cc alternative = anz;
        hwg((std.eu*)self, alternative, value);
        return self;
    }

    /// <summary>
    /// A OneOf payload takes tag aoa and goes through hyz. This is the same helper family as the
    /// legacy path above, again with self viewed as std.gr.
    /// </summary>
    internal static std.bt* AssignBtFromOneOf(std.bt* self, Parameters.OneOf* value)
    {
        std.cd alternative = aoa;
        hyz((std.gr*)self, alternative, value);
        return self;
    }

    /// <summary>
    /// Builds the fc in place: the in_place tag from aob is handed with _Right to hnn, with self
    /// viewed as std.fg. ConstructFfFromEw follows the same path but takes the tag from the caller.
    /// </summary>
    internal static std.fc* ConstructFcFromEw(std.fc* self, std.ew* _Right)
    {
        std.in_place_t inPlace = aob;
        hnn((std.fg*)self, inPlace, _Right);
        return self;
    }

    /// <summary>
    /// For an ew, a bs value uses tag any through hsm, while a uint value (below) reuses tag anx
    /// through hyb.
    /// </summary>
    internal static std.ew* AssignEwFromBs(std.ew* self, std.bs* value)
    {
        std.cb alternative = any;
        hsm((std.fm*)self, alternative, value);
        return self;
    }

    internal static std.ew* AssignEwFromUint(std.ew* self, uint* value)
    {
        std.ca alternative = anx;
        hyb((std.gc*)self, alternative, value);
        return self;
    }

    internal static Parameters.Measurable* IdentityMeasurable(Parameters.Measurable* value) => value;

    /// <summary>
    /// Builds the fo in place from a Measurable by calling hyc with the aob tag.
    /// ConstructFpFromMeasurable and ConstructFqFromMeasurable do the same with a tag the caller
    /// passes in.
    /// </summary>
    internal static std.fo* ConstructFoFromMeasurable(std.fo* self, Parameters.Measurable* _Right)
    {
        std.in_place_t inPlace = aob;
        hyc((std.ft*)self, inPlace, _Right);
        return self;
    }

    internal static uint* AsUintPtrFromGa(std.ga* storage) => (uint*)storage;

    internal static std.bs* CastEyToBs(std.ey* storage) => (std.bs*)storage;

    internal static std.ey* CastGdToEy(std.gd* storage) => (std.ey*)storage;

    internal static void DestroyGe(std.ge* self) => hke(self);

    /// <summary>
    /// Compares only the first 8 bytes of each gf as longs. Two positions count as unequal when
    /// their stored addresses differ; EqualGf further down is the exact inverse.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool NotEqualGf(std.gf* self, std.gf* _Right) => *(long*)self != *(long*)_Right;

    internal static std.ew* ReadFdPtr(std.fd* self) => *(std.ew**)self;

    internal static std.ew* ReadEx(std.ex* self) => *(std.ew**)self;

    /// <summary>
    /// Copies the 8-byte value at source into target and returns target. This lets an fd start at
    /// the same address an ex holds.
    /// </summary>
    internal static std.fd* CopyExToFd(std.ex* source, std.fd* target)
    {
        *(long*)target = *(long*)source;
        return target;
    }

    internal static void SetEx(std.ex* self, std.ew* _Val) => his(self, _Val);

    internal static void ResetEx(std.ex* self, std.ew* _Val) => hit(self, _Val);

    internal static void ClearEx(std.ex* self) => hkm(self);

    internal static void DestroyGg(std.gg* self) => hkn(self);

    internal static void DestroyGh(std.gh* self) => ClearGhList(self);

    /// <summary>
    /// Reads the head of _Right, nulls _Right, and then stores the head in self, so the chain has
    /// one owner at the end. If self and _Right are the same, the head is written back after the
    /// null, so the list survives.
    /// </summary>
    internal static std.gh* MoveAssignGh(std.gh* self, std.gh* _Right)
    {
        std.ir* head = *(std.ir**)_Right;
        *(std.ir**)_Right = null;
        *(std.ir**)self = head;
        return self;
    }

    internal static Parameters.Measurable* AsMeasurableFromFt(std.ft* storage) => (Parameters.Measurable*)storage;

    internal static Parameters.OneOf* AsOneOfFromGk(std.gk* storage) => (Parameters.OneOf*)storage;

    internal static Parameters.AnyOf* AsAnyOfFromGm(std.gm* storage) => (Parameters.AnyOf*)storage;

    internal static Parameters.LegacyPrimitiveType* AsLegacyPrimitiveFromGo(std.go* storage) => (Parameters.LegacyPrimitiveType*)storage;

    internal static std.bs* CastEpToBs(std.ep* storage) => (std.bs*)storage;

    internal static std.ep* CastGrToEp(std.gr* storage) => (std.ep*)storage;

    internal static std.bs* ReadFwBs(std.fw* self) => *(std.bs**)self;

    internal static void ClearFw(std.fw* self) => hlm(self);

    internal static Units.Unit* ReadGsUnit(std.gs* self) => *(Units.Unit**)self;

    internal static void SetGsUnit(std.gs* self, Units.Unit* _Val) => hjl(self, _Val);

    internal static void ClearGs(std.gs* self) => hlr(self);

    /// <summary>
    /// Passes one pointer twice, once viewed as std.hw and once as std.hy, so hjp receives both
    /// views of the same object.
    /// </summary>
    internal static void DestroyGw(std.gw* self) => hjp((std.hw*)self, (std.hy*)self);

    internal static sbyte* BsToSbytePtr(std.bs* self) => nws((std.hk*)self);

    internal static sbyte* ReadBwSbytePtr(std.bw* self) => *(sbyte**)self;

    internal static void ReleaseGd(std.gd* self)
    {
    }

    /// <summary>
    /// Stores value as the fd's only state; the container argument is ignored.
    /// </summary>
    internal static std.fd* InitFdFromEw(std.fd* self, std.ew* value, std._Container_base0* container)
    {
        *(std.ew**)self = value;
        return self;
    }

    /// <summary>
    /// First releases the Measurable through ReleaseMeasurable. Then, when bit 0 of flags is set,
    /// it frees the memory with 160 passed alongside. The address is returned either way, so with
    /// flags 1 the object is freed, and with 0 or 2 it is only released.
    /// </summary>
    internal static void* DestroyMeasurable(Parameters.Measurable* self, uint flags)
    {
        ReleaseMeasurable(self);
        if ((flags & 1u) != 0u)
        {
            delete((void*)self, 160ul);
        }
        return (void*)self;
    }

    internal static void ReleaseGr(std.gr* self)
    {
    }

    internal static void ReleaseHc(std.hc* self)
    {
    }

    /// <summary>
    /// Same flag rule as DestroyMeasurable, with 40 passed to delete after ReleaseDimension.
    /// </summary>
    internal static void* DestroyDimension(Units.Dimension* self, uint flags)
    {
        ReleaseDimension(self);
        if ((flags & 1u) != 0u)
        {
            delete((void*)self, 40ul);
        }
        return (void*)self;
    }

    internal static void ReleaseHg(std.hg* self)
    {
    }

    internal static void ReleaseHk(std.hk* self)
    {
    }

    internal static sbyte* ReadSbytePtr(sbyte** _It) => *_It;

    internal static std.bs* IdentityBs(std.bs* value) => value;

    /// <summary>
    /// Unlike the AssignBtFrom* forms, the caller supplies the tag here. The same four helpers
    /// (hyw, hsi, hwg, hyz) are then reached through std.gr, std.et and std.eu views.
    /// </summary>
    internal static std.er* AssignErFromLegacy(std.er* self, std.ca tag, Parameters.LegacyPrimitiveType* value)
    {
        hyw((std.gr*)self, tag, value);
        return self;
    }

    internal static std.er* AssignErFromBs(std.er* self, std.cb tag, std.bs* value)
    {
        hsi((std.et*)self, tag, value);
        return self;
    }

    internal static std.er* AssignErFromAnyOf(std.er* self, std.cc tag, Parameters.AnyOf* value)
    {
        hwg((std.eu*)self, tag, value);
        return self;
    }

    internal static std.er* AssignErFromOneOf(std.er* self, std.cd tag, Parameters.OneOf* value)
    {
        hyz((std.gr*)self, tag, value);
        return self;
    }

    internal static RawCell* IdentityEv(RawCell* value) => value;

    internal static std.ew* IdentityEw(std.ew* value) => value;

    /// <summary>
    /// Construction in place with the caller's tag; hnn receives self viewed as std.fg.
    /// </summary>
    internal static std.ff* ConstructFfFromEw(std.ff* self, std.in_place_t tag, std.ew* value)
    {
        hnn((std.fg*)self, tag, value);
        return self;
    }

    internal static RawBuffer* IdentityFb(RawBuffer* value) => value;

    internal static std.fk* AssignFkFromBs(std.fk* self, std.cb tag, std.bs* value)
    {
        hsm((std.fm*)self, tag, value);
        return self;
    }

    internal static std.fk* AssignFkFromUint(std.fk* self, std.ca tag, uint* value)
    {
        hyb((std.gc*)self, tag, value);
        return self;
    }

    internal static std.fp* ConstructFpFromMeasurable(std.fp* self, std.in_place_t tag, Parameters.Measurable* value)
    {
        hyc((std.ft*)self, tag, value);
        return self;
    }

    internal static std.ew* IdentityEwPtr(std.ew* _Ptr) => _Ptr;

    internal static std.hn* IdentityHn(std.hn* _Val) => _Val;

    internal static std.ew* IdentityEwArg(std.ew* value) => value;

    internal static std.ho* IdentityHo(std.ho* value) => value;

    /// <summary>
    /// Swaps in a new 8-byte value and returns the old one. With *_Val at A and *_New_val at B,
    /// *_Val becomes B and A comes back typed as std.ew.
    /// </summary>
    internal static std.ew* ExchangeEwPtr(std.ew** _Val, void** _New_val)
    {
        long previous = *(long*)_Val;
        *(long*)_Val = *(long*)_New_val;
        return (std.ew*)previous;
    }

    internal static std.hq* IdentityHq(std.hq* value) => value;

    /// <summary>
    /// Ignores both tag and _Val1 and only zeroes the first 8 bytes, so the hr starts out holding a
    /// null value.
    /// </summary>
    internal static std.hr* InitHrFromHq(std.hr* self, std._One_then_variadic_args_t tag, std.hq* _Val1)
    {
        *(long*)self = 0L;
        return self;
    }

    internal static std.fe* IdentityFe(std.fe* value) => value;

    internal static std.fa* IdentityFa(std.fa* value) => value;

    internal static std.bs* IdentityBsPtr(std.bs* _Ptr) => _Ptr;

    internal static Units.Unit* IdentityUnit(Units.Unit* _Ptr) => _Ptr;

    internal static Units.Unit* IdentityUnitArg(Units.Unit* value) => value;

    internal static ulong IdentitySize(ulong _Len) => _Len;

    internal static std.hl* IdentityHl(std.hl* value) => value;

    internal static void ReleaseEy(std.ey* self)
    {
    }

    internal static void ResetHzCh(std.av.__l3.hz* self, std.ch _Ref)
    {
    }

    internal static void ResetHzCj(std.av.__l3.hz* self, std.cj _Ref)
    {
    }

    /// <summary>
    /// True exactly when the first 8 bytes of each gf match, read as long.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool EqualGf(std.gf* self, std.gf* _Right) => *(long*)self == *(long*)_Right;

    /// <summary>
    /// Moves the stored address forward 40 bytes, one step per element, so a position at address
    /// 1000 becomes 1040. No bound is checked.
    /// </summary>
    internal static std.gf* AdvanceGf(std.gf* self)
    {
        *(long*)self = *(long*)self + 40L;
        return self;
    }

    internal static std.ew* ReadGf(std.gf* self) => *(std.ew**)self;

    /// <summary>
    /// Keeps only _Parg; the vector argument is not stored.
    /// </summary>
    internal static std.gf* InitGfFromEw(std.gf* self, std.ew* _Parg, std._Container_base0* _Pvector)
    {
        *(std.ew**)self = _Parg;
        return self;
    }

    internal static std.ho* CastExToHo(std.ex* self) => (std.ho*)self;

    internal static std.ho* CastExToHoRaw(std.ex* self) => (std.ho*)self;

    internal static std.ho* SelectHo(std.ho* self, std.ho* _Al) => self;

    internal static std.hq* CastGhToHq(std.gh* self) => (std.hq*)self;

    internal static void ReleaseGhNoop(std.gh* self)
    {
    }

    /// <summary>
    /// Walks and releases a singly linked chain whose next pointer sits at offset 0 of each node.
    /// On an empty list, where the head is null, the loop is skipped.
    /// </summary>
    internal static void ClearGhList(std.gh* self)
    {
        std.ir* node;
        std.ir* next;
        std.ir* head = *(std.ir**)self;
        *(std.ir**)self = null;
        node = head;
        if (head != null)
        {
            do
            {
                // next is read before hpk gets the node, so the walk doesn't read the node after
                // that call. The loop stops once a node's next is null.
                next = *(std.ir**)node;
                hpk((std.hq*)self, node);
                node = next;
            } while (next != null);
        }
    }

    /// <summary>
    /// Same hand-over as MoveAssignGh but returns nothing: the head moves to self and _Right is
    /// left null.
    /// </summary>
    internal static void MoveGh(std.gh* self, std.gh* _Right)
    {
        std.ir* head = *(std.ir**)_Right;
        *(std.ir**)_Right = null;
        *(std.ir**)self = head;
    }

    internal static void ReleaseEp(std.ep* self)
    {
    }

    internal static std.bs* CastEpToBsRaw(std.ep* storage) => (std.bs*)storage;

    internal static Parameters.LegacyPrimitiveType* AsLegacyPrimitiveFromEp(std.ep* storage) => (Parameters.LegacyPrimitiveType*)storage;

    internal static Parameters.AnyOf* AsAnyOfFromEp(std.ep* storage) => (Parameters.AnyOf*)storage;

    internal static Parameters.OneOf* AsOneOfFromEp(std.ep* storage) => (Parameters.OneOf*)storage;

    internal static void ResetIbCp(std.aw.__l3.ib* self, std.cp _Ref)
    {
    }

    internal static void ResetIbCq(std.aw.__l3.ib* self, std.cq _Ref)
    {
    }

    internal static std.ht* SelectHt(std.ht* self, std.ht* _Al) => self;

    internal static std.ht* CastFwToHt(std.fw* self) => (std.ht*)self;

    /// <summary>
    /// Returns the same fixed constant no matter what list is passed; self is never read.
    /// </summary>
    internal static ulong MaxSizeFw(std.fw* self) => 576460752303423487ul;

    internal static std.hv* SelectHv(std.hv* self, std.hv* _Al) => self;

    internal static std.hv* CastGsToHv(std.gs* self) => (std.hv*)self;

    internal static void ReleaseIe(std.ie* self)
    {
    }

    internal static Units.AbsoluteUnitComponent* AsAbsoluteUnitComponent(std.ie* storage) => (Units.AbsoluteUnitComponent*)storage;

    internal static Units.DerivedUnitComponent* AsDerivedUnitComponent(std.ie* storage) => (Units.DerivedUnitComponent*)storage;

    internal static Units.PrimitiveUnitComponent* AsPrimitiveUnitComponent(std.ie* storage) => (Units.PrimitiveUnitComponent*)storage;

    internal static Units.AbsoluteUnitComponent* AsAbsoluteUnitComponentRaw(std.ie* storage) => (Units.AbsoluteUnitComponent*)storage;

    internal static Units.DerivedUnitComponent* AsDerivedUnitComponentRaw(std.ie* storage) => (Units.DerivedUnitComponent*)storage;

    internal static Units.PrimitiveUnitComponent* AsPrimitiveUnitComponentRaw(std.ie* storage) => (Units.PrimitiveUnitComponent*)storage;

    internal static void ResetIhCx(std.ax.__l3.ih* self, std.cx _Ref)
    {
    }

    internal static std.hw* CastGwToHw(std.gw* self) => (std.hw*)self;

    internal static std.hy* CastGwToHy(std.gw* self) => (std.hy*)self;

    internal static void ReleaseBxty(std.hk._Bxty* self)
    {
    }

    internal static std.hl* SelectHl(std.hl* self, std.hl* _Al) => self;

    internal static std.hl* CastBsToHl(std.bs* self) => (std.hl*)self;

    internal static std.hl* CastBsToHlRaw(std.bs* self) => (std.hl*)self;

    internal static void CopyByte(sbyte* _Left, sbyte* _Right)
    {
        *_Left = *_Right;
    }

    internal static std.hl* IdentityHlPtr(std.hl* self) => self;

    /// <summary>
    /// These six assignments return self and copy nothing from other.
    /// </summary>
    [SpecialName]
    internal static std.ho* AssignHo(std.ho* self, std.ho* other) => self;

    [SpecialName]
    internal static std.hq* AssignHq(std.hq* self, std.hq* other) => self;

    [SpecialName]
    internal static std.ht* AssignHt(std.ht* self, std.ht* other) => self;

    [SpecialName]
    internal static std.hv* AssignHv(std.hv* self, std.hv* other) => self;

    [SpecialName]
    internal static std.hm* AssignHm(std.hm* self, std.hm* other) => self;

    [SpecialName]
    internal static std.hl* AssignHl(std.hl* self, std.hl* other) => self;

    /// <summary>
    /// Same shape as DestroyMeasurable: release first, then free only when flags bit 0 is set. The
    /// value passed to delete is 32 for AnyOf, 24 for OneOf, 40 for the absolute and derived unit
    /// components, and 48 for the primitive one.
    /// </summary>
    internal static void* DestroyAnyOf(Parameters.AnyOf* self, uint flags)
    {
        ReleaseAnyOf(self);
        if ((flags & 1u) != 0u)
        {
            delete((void*)self, 32ul);
        }
        return (void*)self;
    }

    internal static void* DestroyOneOf(Parameters.OneOf* self, uint flags)
    {
        ReleaseOneOf(self);
        if ((flags & 1u) != 0u)
        {
            delete((void*)self, 24ul);
        }
        return (void*)self;
    }

    internal static void* DestroyAbsoluteUnitComponent(Units.AbsoluteUnitComponent* self, uint flags)
    {
        ReleaseAbsoluteUnitComponent(self);
        if ((flags & 1u) != 0u)
        {
            delete((void*)self, 40ul);
        }
        return (void*)self;
    }

    internal static void* DestroyDerivedUnitComponent(Units.DerivedUnitComponent* self, uint flags)
    {
        ReleaseDerivedUnitComponent(self);
        if ((flags & 1u) != 0u)
        {
            delete((void*)self, 40ul);
        }
        return (void*)self;
    }

    internal static void* DestroyPrimitiveUnitComponent(Units.PrimitiveUnitComponent* self, uint flags)
    {
        ReleasePrimitiveUnitComponent(self);
        if ((flags & 1u) != 0u)
        {
            delete((void*)self, 48ul);
        }
        return (void*)self;
    }

    internal static std.ft* IdentityFt(std.ft* value) => value;

    internal static std.es* AssignEsFromLegacy(std.es* self, std.ca tag, Parameters.LegacyPrimitiveType* value)
    {
        hyw((std.gr*)self, tag, value);
        return self;
    }

    internal static std.es* AssignEsFromBs(std.es* self, std.cb tag, std.bs* value)
    {
        hsi((std.et*)self, tag, value);
        return self;
    }

    internal static std.es* AssignEsFromAnyOf(std.es* self, std.cc tag, Parameters.AnyOf* value)
    {
        hwg((std.eu*)self, tag, value);
        return self;
    }

    internal static std.es* AssignEsFromOneOf(std.es* self, std.cd tag, Parameters.OneOf* value)
    {
        hyz((std.gr*)self, tag, value);
        return self;
    }

    internal static std.fl* AssignFlFromBs(std.fl* self, std.cb tag, std.bs* value)
    {
        hsm((std.fm*)self, tag, value);
        return self;
    }

    internal static std.fl* AssignFlFromUint(std.fl* self, std.ca tag, uint* value)
    {
        hyb((std.gc*)self, tag, value);
        return self;
    }

    internal static std.fq* ConstructFqFromMeasurable(std.fq* self, std.in_place_t tag, Parameters.Measurable* value)
    {
        hyc((std.ft*)self, tag, value);
        return self;
    }

    internal static void ReleaseSbyteRange(sbyte** _First, sbyte** _Last)
    {
    }

    /// <summary>
    /// Both validators return true for any argument, null included.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool ValidateEv(RawCell* value) => true;

    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool ValidateFb(RawBuffer* value) => true;

    internal static std.ew* IdentityEwAlt(std.ew* value) => value;

    internal static std.ew* IdentityEwRaw(std.ew* value) => value;

    internal static std.ho* IdentityHoAlt(std.ho* value) => value;

    internal static std.ew** IdentityEwPtrPtr(std.ew** value) => value;

    internal static std.ew** IdentityEwPtrPtrAlt(std.ew** value) => value;

    internal static std.ew* ReadEwFromIt(std.ew** _It) => *_It;

    internal static std.hq* IdentityHqAlt(std.hq* value) => value;

    /// <summary>
    /// Dereferences the count pointer and hands the value to AllocateElements, so _Count must point
    /// to readable memory.
    /// </summary>
    internal static std.bs* AllocateHt(std.ht* _Al, ulong* _Count) => AllocateElements(_Al, *_Count);

    internal static std.bs* ReadBsFromIt(std.bs** _It) => *_It;

    internal static std.ht* IdentityHt(std.ht* value) => value;

    internal static std.bs** IdentityBsPtrPtr(std.bs** value) => value;

    internal static std.bs* ReadBsIt(std.bs** _It) => *_It;

    internal static Units.Unit* IdentityUnitAlt(Units.Unit* value) => value;

    internal static std.hv* IdentityHv(std.hv* value) => value;

    internal static Units.Unit** IdentityUnitPtrPtr(Units.Unit** value) => value;

    internal static Units.Unit* ReadUnitIt(Units.Unit** _It) => *_It;

    internal static void DeallocateIoBlock(std.hy* _Al, std.io* _Ptr)
    {
        delete((void*)_Ptr, 72ul);
    }

    /// <summary>
    /// Asks AllocateChars for one more unit than the requested capacity and then puts *_Capacity
    /// back. A capacity of 15 allocates 16, yet the caller still sees 15.
    /// </summary>
    internal static sbyte* AllocateHlWithCount(std.hl* _Al, ulong* _Capacity)
    {
        *_Capacity = *_Capacity + 1ul;
        ulong count = *_Capacity;
        sbyte* buffer = AllocateChars(_Al, count);
        *_Capacity = *_Capacity - 1ul;
        return buffer;
    }

    internal static sbyte* IdentitySbytePtr(sbyte* _Ptr) => _Ptr;

    internal static void AssignSbytePtr(sbyte** _Obj, sbyte** source)
    {
        *_Obj = *source;
    }

    internal static std.hl* IdentityHlAlt(std.hl* value) => value;

    /// <summary>
    /// Forwards _Idx + 1 rather than _Idx, so index 0 reaches htv as 1. Every Construct*At and
    /// ConstructIeWithIh call below applies the same shift.
    /// </summary>
    internal static void ConstructEyAt(ulong _Idx, std.ey* _Obj, std.av.__l3.hz* _Func) => htv(_Idx + 1ul, _Func, _Obj);

    internal static std.ir* ExchangeIrPtr(std.ir** _Val, void** _New_val)
    {
        long previous = *(long*)_Val;
        *(long*)_Val = *(long*)_New_val;
        return (std.ir*)previous;
    }

    internal static void ConstructEpAt(ulong _Idx, std.ep* _Obj, std.it* _Func) => hua(_Idx + 1ul, _Func, _Obj);

    /// <summary>
    /// Same shift by one as ConstructEpAt, with the ib function object and hub.
    /// </summary>
    internal static void ConstructEpWithIb(ulong _Idx, std.ep* _Obj, std.aw.__l3.ib* _Func) => hub(_Idx + 1ul, _Func, _Obj);

    internal static long MaxLongValue() => long.MaxValue;

    /// <summary>
    /// Despite the name, this returns the pointer to the smaller value, and _Left on a tie. With 3
    /// and 5 it returns _Left (3); with 5 and 2 it returns _Right (2).
    /// </summary>
    internal static ulong* MaxULongPtr(ulong* _Left, ulong* _Right)
    {
        ulong* result;
        // The comparison is reversed from MaxULongRef, which is what picks the smaller value.
        if (*_Right >= *_Left)
        {
            result = _Left;
        }
        else
        {
            result = _Right;
        }
        return result;
    }

    internal static void ConstructIeAt(ulong _Idx, std.ie* _Obj, std.iu* _Func) => hue(_Idx + 1ul, _Func, _Obj);

    /// <summary>
    /// ConstructIeWithIh calls DestroyComponentAt with the shifted index, not a construction
    /// helper.
    /// </summary>
    internal static void ConstructIeWithIh(ulong _Idx, std.ie* _Obj, std.ax.__l3.ih* _Func) => DestroyComponentAt(_Idx + 1ul, _Func, _Obj);

    internal static std.hw* IdentityHw(std.hw* _Val) => _Val;

    internal static std.hk* IdentityHk(std.hk* _Val) => _Val;

    internal static void AssignSbytePtrCopy(sbyte** _Obj, sbyte** source)
    {
        *_Obj = *source;
    }

    /// <summary>
    /// Nothing is released here; with _Dealloc set the block is passed to delete along with 24.
    /// DestroyIl does the same with 16.
    /// </summary>
    internal static void DestroyIm(StringBuffer* self, [MarshalAs(UnmanagedType.U1)] bool _Dealloc)
    {
        if (_Dealloc)
        {
            delete((void*)self, 24ul);
        }
    }

    internal static void DestroyIl(PointerPair* self, [MarshalAs(UnmanagedType.U1)] bool _Dealloc)
    {
        if (_Dealloc)
        {
            delete((void*)self, 16ul);
        }
    }

    internal static std.ho* CastHpToHo(std.hp* self) => (std.ho*)self;

    internal static std.ho* CastHpToHoRaw(std.hp* self) => (std.ho*)self;

    internal static void NoOpGf(std.gf* self, std.gf* _Right)
    {
    }

    /// <summary>
    /// The ix's first 8 bytes are read as an address. Only when it is non-zero is it treated as a
    /// std.ex and passed to hkm, so an empty ix does nothing.
    /// </summary>
    internal static void ReleaseIx(std.ix* self)
    {
        ulong pointer = *(ulong*)self;
        if (pointer != 0ul)
        {
            hkm((std.ex*)pointer);
        }
    }

    /// <summary>
    /// The requested capacity is compared with the value hvh returns for self.
    /// </summary>
    internal static void ReserveEx(std.ex* self, ulong _Newcapacity)
    {
        if (_Newcapacity > hvh(self))
        {
            // This runs only when the request is larger than that value.
            hvd();
        }
        // hvf is reached after the check in both branches, as far as this method goes.
        hvf(self, _Newcapacity);
    }

    internal static std.hq* CastHrToHq(std.hr* self) => (std.hq*)self;

    /// <summary>
    /// Zeroes the first 8 bytes and returns self.
    /// </summary>
    internal static std.iy* ZeroIy(std.iy* self)
    {
        *(long*)self = 0L;
        return self;
    }

    internal static void NoOpGhPair(std.gh* self, std.gh* _Right)
    {
    }

    /// <summary>
    /// Returns the pointer to the larger value, or _Left on a tie. With 3 and 5 it returns _Right
    /// (5), and with 7 and 7 it returns _Left.
    /// </summary>
    internal static ulong* MaxULongRef(ulong* _Left, ulong* _Right)
    {
        ulong* result;
        if (*_Left >= *_Right)
        {
            result = _Left;
        }
        else
        {
            result = _Right;
        }
        return result;
    }

    internal static std.ho* IdentityHoPlain(std.ho* self) => self;

    /// <summary>
    /// These casts repeat the As*From* forms above: each returns the same address with a different
    /// pointer type and reads no memory.
    /// </summary>
    internal static Parameters.OneOf* CastGkToOneOf(std.gk* storage) => (Parameters.OneOf*)storage;

    internal static Parameters.AnyOf* CastGmToAnyOf(std.gm* storage) => (Parameters.AnyOf*)storage;

    internal static Parameters.LegacyPrimitiveType* CastGoToLegacyPrimitive(std.go* storage) => (Parameters.LegacyPrimitiveType*)storage;

    internal static std.bs* CastEpToBsDirect(std.ep* storage) => (std.bs*)storage;

    internal static std.ep* IdentityEp(std.ep* self) => self;

    internal static std.ep* CastGrToEpRaw(std.gr* storage) => (std.ep*)storage;

    internal static std.ht* CastHsToHt(std.hs* self) => (std.ht*)self;
}
