/*
 * Raw-pointer helpers for the parameter and unit types: element allocators, variant construction
 * and assignment, copy and move of entries and units, and swapping node pointers. Every Allocate*
 * method works the same way. It sends a count above a per-type bound to hag so the byte product
 * stays inside a ulong. It returns null for zero bytes, sends requests of 4096 bytes or more to
 * hyk, and sends smaller ones to AllocateMemory. Most other members either reinterpret a pointer
 * as a view at the same address, or pass target and source to a routine (hhi, nwm, hwb, nxf,
 * Combine*) that does the copy or move. Several methods have empty bodies.
 */
using System.Runtime.InteropServices.ComTypes;
using Microsoft.VisualBasic;
using System.Diagnostics.CodeAnalysis;
using System.Dynamic;
using System.Linq.Expressions;
using System.Runtime.CompilerServices;

internal partial class Module1
{
    /// <summary>
    /// This bound matches the one AllocateElements checks: 576460752303423487 × 32 =
    /// 18446744073709551584, which still fits in a ulong. The allocator argument is not read.
    /// </summary>
    internal static unsafe ulong MaxElementCount(std.ht* allocator)
    {
        return 576460752303423487UL;
    }

    /// <summary>
    /// The first 8 bytes of the block are read as an address. Zero means the block holds nothing,
    /// so hlm is skipped and an empty block is left untouched.
    /// </summary>
    internal static unsafe void FreeBlock(std.ja* block)
    {
        var addr = ((ulong)(*(long*)block));
        if (addr != 0UL)
            hlm(addr);
    }

    /// <summary>
    /// The allocator view starts at offset 0 of self, so the cast returns the same address and
    /// nothing is copied.
    /// </summary>
    internal static unsafe std.ht* GetFwAllocator(std.fw* self)
    {
        return ((std.ht*)self);
    }

    /// <summary>
    /// The requested capacity is compared with MaxSizeFw first, and a larger request is sent to
    /// hll. After that check, hvl is called with the requested capacity.
    /// </summary>
    internal static unsafe void ReserveCapacity(std.fw* self, ulong _Newcapacity)
    {
        if (_Newcapacity > MaxSizeFw(self))
            hll();
        hvl(self, _Newcapacity);
    }

    internal static unsafe std.ht* ForwardHt(std.ht* self)
    {
        return self;
    }

    internal static unsafe std.hv* AsHuAllocator(std.hu* self)
    {
        return ((std.hv*)self);
    }

    /// <summary>
    /// Works like FreeBlock: the leading 8 bytes are the address, and zero skips the release. A
    /// non-zero address is released through hlr instead of hlm.
    /// </summary>
    internal static unsafe void FreeUnitBlock(std.jc* block)
    {
        var addr = ((ulong)(*(long*)block));
        if (addr != 0UL)
            hlr(addr);
    }

    internal static unsafe std.hv* GetGsAllocator(std.gs* self)
    {
        return ((std.hv*)self);
    }

    /// <summary>
    /// The limit here is MaxUnitCount, 135637824071393761, the same bound AllocateUnits uses. A
    /// larger request goes to hvq, and then hvs is called.
    /// </summary>
    internal static unsafe void ReserveUnitCapacity(std.gs* self, ulong _Newcapacity)
    {
        if (_Newcapacity > MaxUnitCount(self))
            hvq();
        hvs(self, _Newcapacity);
    }

    internal static unsafe std.hv* ForwardHv(std.hv* self)
    {
        return self;
    }

    /// <summary>
    /// Reinterprets the storage as this component type without checking which alternative it
    /// currently holds. The caller must already know the active alternative, and the As/Get pairs
    /// below behave the same way.
    /// </summary>
    internal static unsafe Units.PrimitiveUnitComponent* AsPrimitiveComponent(std.jd* self)
    {
        return ((Units.PrimitiveUnitComponent*)self);
    }

    internal static unsafe Units.PrimitiveUnitComponent* GetPrimitiveComponent(std.jd* self)
    {
        return ((Units.PrimitiveUnitComponent*)self);
    }

    internal static unsafe Units.DerivedUnitComponent* AsDerivedComponent(std.jf* self)
    {
        return ((Units.DerivedUnitComponent*)self);
    }

    internal static unsafe Units.DerivedUnitComponent* GetDerivedComponent(std.jf* self)
    {
        return ((Units.DerivedUnitComponent*)self);
    }

    internal static unsafe Units.AbsoluteUnitComponent* AsAbsoluteComponent(std.ie* self)
    {
        return ((Units.AbsoluteUnitComponent*)self);
    }

    internal static unsafe Units.AbsoluteUnitComponent* GetAbsoluteComponent(std.ie* self)
    {
        return ((Units.AbsoluteUnitComponent*)self);
    }

    internal static unsafe std.ie* ForwardIe(std.ie* self)
    {
        return self;
    }

    /// <summary>
    /// The component variant sits at offset 0 of hc, so both accessors return the same address
    /// under a different type.
    /// </summary>
    internal static unsafe std.ie* AsComponentVariant(std.hc* self)
    {
        return ((std.ie*)self);
    }

    internal static unsafe std.ie* GetComponentVariant(std.hc* self)
    {
        return ((std.ie*)self);
    }

    internal static unsafe std.hy* AsJhAllocator(std.jh* self)
    {
        return ((std.hy*)self);
    }

    internal static unsafe std.hl* AsHgAllocator(std.hg* self)
    {
        return ((std.hl*)self);
    }

    internal static unsafe std.hl* GetHgAllocator(std.hg* self)
    {
        return ((std.hl*)self);
    }

    /// <summary>
    /// Empty body: nothing is released when this runs, and the same is true of DestroyHk below.
    /// </summary>
    internal static unsafe void DestroyBxty(std.hk._Bxty* self)
    {
    }

    internal static unsafe void DestroyHk(std.hk* self)
    {
    }

    internal static unsafe void NoOpPointerPair(std.bs* self, std.bs* _Right)
    {
    }

    /// <summary>
    /// Returns long.MaxValue, 9223372036854775807, as the element limit. The arguments are not
    /// read.
    /// </summary>
    internal static unsafe ulong MaxPointerElementCount(std.bs* self)
    {
        return 9223372036854775807UL;
    }

    /// <summary>
    /// memmove copies correctly even when the source and destination ranges overlap. The method
    /// returns the destination pointer, not the end of the copied range.
    /// </summary>
    internal static unsafe sbyte* CopyMemory(sbyte* _First1, sbyte* _First2, ulong _Count)
    {
        memmove((void*)_First1, (void*)_First2, _Count);
        return _First1;
    }

    internal static unsafe std.iw* ForwardIw(std.iw* self)
    {
        return self;
    }

    internal static unsafe std.iv* ForwardIv(std.iv* self)
    {
        return self;
    }

    /// <summary>
    /// The tag is copied into a local and passed by value with the value pointer to hyw, which sees
    /// self through the gr view. Returning self lets calls be nested.
    /// </summary>
    internal static unsafe std.et* AssignLegacyPrimitive(std.et* self, std.ca tag, Parameters.LegacyPrimitiveType* value)
    {
        var tagCopy = tag;
        hyw(((std.gr*)self), tagCopy, value);
        return self;
    }

    /// <summary>
    /// Unlike its neighbours, this one goes through the eu view and hwg, and it passes the tag
    /// without a local copy.
    /// </summary>
    internal static unsafe std.et* AssignAnyOf(std.et* self, std.cc tag, Parameters.AnyOf* value)
    {
        hwg(((std.eu*)self), tag, value);
        return self;
    }

    internal static unsafe std.et* AssignOneOf(std.et* self, std.cd tag, Parameters.OneOf* value)
    {
        var tagCopy = tag;
        hyz(((std.gr*)self), tagCopy, value);
        return self;
    }

    internal static unsafe std.fm* AssignUInt(std.fm* self, std.ca tag, uint* value)
    {
        var tagCopy = tag;
        hyb(((std.gc*)self), tagCopy, value);
        return self;
    }

    internal static unsafe std.fr* AssignMeasurable(std.fr* self, std.in_place_t tag, Parameters.Measurable* value)
    {
        var tagCopy = tag;
        hyc(((std.ft*)self), tagCopy, value);
        return self;
    }

    internal static unsafe Parameters.Measurable* ForwardMeasurable(Parameters.Measurable* _Arg)
    {
        return _Arg;
    }

    internal static unsafe std.hl* ForwardHl(std.hl* _Arg)
    {
        return _Arg;
    }

    /// <summary>
    /// Copy-constructs the pointer at _Obj from source through nwm. ConstructPointerWith does the
    /// same and ignores its allocator.
    /// </summary>
    internal static unsafe void ConstructPointer(std.bs* _Obj, std.bs* source)
    {
        nwm(_Obj, source);
    }

    internal static unsafe std.bs* AddressOfPointer(std.bs* _Ptr)
    {
        return _Ptr;
    }

    internal static unsafe void ConstructPointerWith(std.ht* allocator, std.bs* _Ptr, std.bs* source)
    {
        nwm(_Ptr, source);
    }

    /// <summary>
    /// Copies through nxf on the fl view, while MoveConstructEntryWith and MoveEntryWith use hwb.
    /// Keep this copy/move split when adding callers.
    /// </summary>
    internal static unsafe void ConstructEntry(std.ew* _Obj, std.ew* source)
    {
        nxf(((std.fl*)_Obj), ((std.fl*)source));
    }

    /// <summary>
    /// The count is passed by pointer and dereferenced once before the call. The null, zero and
    /// size-limit handling all come from AllocateEntries.
    /// </summary>
    internal static unsafe std.ew* AllocateEntriesFromPointer(std.ho* _Al, ulong* _Count)
    {
        return AllocateEntries(_Al, ((ulong)(*_Count)));
    }

    internal static unsafe std.ew* AddressOfEntry(std.ew* _Ptr)
    {
        return _Ptr;
    }

    internal static unsafe void ConstructEntryWith(std.ho* allocator, std.ew* _Ptr, std.ew* source)
    {
        nxf(((std.fl*)_Ptr), ((std.fl*)source));
    }

    internal static unsafe std.ew* DerefEntry(std.ew** _It)
    {
        return *_It;
    }

    internal static unsafe void MoveConstructEntryWith(std.ho* allocator, std.ew* _Ptr, std.ew* source)
    {
        hwb(((std.fl*)_Ptr), ((std.fl*)source));
    }

    internal static unsafe std.ew** ForwardEntryPointer(std.ew** _Arg)
    {
        return _Arg;
    }

    internal static unsafe std.bs* ForwardPointer(std.bs* _Arg)
    {
        return _Arg;
    }

    internal static unsafe std.bs** ForwardPointerPointer(std.bs** _Arg)
    {
        return _Arg;
    }

    internal static unsafe Units.Unit* AddressOfUnit(Units.Unit* _Ptr)
    {
        return _Ptr;
    }

    /// <summary>
    /// Passes target and source to DivideUnits. The allocator argument is not used.
    /// </summary>
    internal static unsafe void ConstructUnitWith(std.hv* allocator, Units.Unit* _Ptr, Units.Unit* source)
    {
        DivideUnits(_Ptr, source);
    }

    internal static unsafe Units.Unit* AllocateUnitsFromPointer(std.hv* _Al, ulong* _Count)
    {
        return AllocateUnits(_Al, ((ulong)(*_Count)));
    }

    internal static unsafe Units.Unit* DerefUnit(Units.Unit** _It)
    {
        return *_It;
    }

    internal static unsafe Units.Unit** ForwardUnitPointer(Units.Unit** _Arg)
    {
        return _Arg;
    }

    /// <summary>
    /// Swaps in a new value and hands back the old one. For example, if *_Val is A and *_New_val is
    /// B, *_Val becomes B and A is returned. The slot _New_val points to is left unchanged.
    /// </summary>
    internal static unsafe std.io* ExchangeNode(std.io** _Val, std.io** _New_val)
    {
        var _Result = *_Val;
        *_Val = *_New_val;
        return _Result;
    }

    internal static unsafe void DestroyNodePointer(std.io** _Obj)
    {
    }

    /// <summary>
    /// Dereferences the count and passes it to AllocateChars, which applies no upper bound because
    /// the stride is one byte.
    /// </summary>
    internal static unsafe sbyte* AllocateCharsFromPointer(std.hl* _Al, ulong* _Count)
    {
        return AllocateChars(_Al, ((ulong)(*_Count)));
    }

    internal static unsafe sbyte** AddressOfChars(sbyte** _Val)
    {
        return _Val;
    }

    internal static unsafe sbyte** ForwardChars(sbyte** _Arg)
    {
        return _Arg;
    }

    internal static unsafe void DestroyIrPointer(std.ir** _Obj)
    {
    }

    internal static unsafe std.ew* ForwardEntry(std.ew* _Val)
    {
        return _Val;
    }

    /// <summary>
    /// Releases the unit's contents through ReleaseUnit but does not free its memory. Freeing is
    /// left to whoever owns the block.
    /// </summary>
    internal static unsafe void DestroyUnit(std.hv* allocator, Units.Unit* _Ptr)
    {
        ReleaseUnit(_Ptr);
    }

    /// <summary>
    /// The index selects which alternative to release. 1 releases an absolute component, 2 a
    /// derived one, and any other non-zero index a primitive one. Index 0 releases nothing: for
    /// example, _Idx = 0 falls through every branch. _Func is not read.
    /// </summary>
    internal static unsafe void DestroyComponentAt(ulong _Idx, std.ax.__l3.ih* _Func, std.ie* _Obj)
    {
        if (_Idx == 1UL)
            ReleaseAbsoluteUnitComponent(((Units.AbsoluteUnitComponent*)_Obj));
        else if (_Idx == 2UL)
            ReleaseDerivedUnitComponent(((Units.DerivedUnitComponent*)_Obj));
        else if (_Idx != 0UL)
            ReleasePrimitiveUnitComponent(((Units.PrimitiveUnitComponent*)_Obj));
    }

    internal static unsafe sbyte** ForwardCharsArg(sbyte** _Arg)
    {
        return _Arg;
    }

    internal static unsafe ForgeParametersCLR.r.__l2.RawBuffer* AddressOfRawBuffer(ForgeParametersCLR.r.__l2.RawBuffer* _Val)
    {
        return _Val;
    }

    internal static unsafe ForgeParametersCLR.r.__l2.RawBuffer* ForwardRawBuffer(ForgeParametersCLR.r.__l2.RawBuffer* _Arg)
    {
        return _Arg;
    }

    internal static unsafe ForgeParametersCLR.p.__l2.RawCell* AddressOfRawCell(ForgeParametersCLR.p.__l2.RawCell* _Val)
    {
        return _Val;
    }

    /// <summary>
    /// The first 8 bytes of the cell are read as a long and passed to hit together with the entry
    /// argument.
    /// </summary>
    internal static unsafe void InvokeRawCell(ForgeParametersCLR.p.__l2.RawCell* _Obj, std.ew* _Arg1)
    {
        hit(*(long*)_Obj, _Arg1);
    }

    internal static unsafe ForgeParametersCLR.p.__l2.RawCell* ForwardRawCell(ForgeParametersCLR.p.__l2.RawCell* _Arg)
    {
        return _Arg;
    }

    internal static unsafe void DestroyChars(sbyte** _Obj)
    {
    }

    internal static unsafe void NoOpEntryRange(std.ex* self, std.ew* first, std.ew* last)
    {
    }

    /// <summary>
    /// Matches the bound in AllocateEntries: 461168601842738790 × 40 = 18446744073709551600, which
    /// fits in a ulong.
    /// </summary>
    internal static unsafe ulong MaxEntryCount(std.ex* self)
    {
        return 461168601842738790UL;
    }

    internal static unsafe std.ht* GetHsAllocator(std.hs* self)
    {
        return ((std.ht*)self);
    }

    /// <summary>
    /// Empty body, so no elements in the range are destroyed; NoOpUnitRange below is empty as well.
    /// </summary>
    internal static unsafe void NoOpPointerRange(std.fw* self, std.bs* first, std.bs* last)
    {
    }

    /// <summary>
    /// 32 bytes per element. For example, 100 elements make 3200 bytes and go to AllocateMemory,
    /// 128 elements make exactly 4096 bytes and go to hyk, and 0 elements give null without any
    /// call. The bound check comes before the multiply so the product cannot wrap.
    /// </summary>
    internal static unsafe std.bs* AllocateElements(std.ht* allocator, ulong _Count)
    {
        if (_Count > 576460752303423487UL)
            hag();
        var _Count_container_bytes = (_Count * 32UL);
        void* memory;
        if (_Count_container_bytes == 0UL)
            memory = null;
        else if (_Count_container_bytes >= 4096UL)
            memory = hyk(_Count_container_bytes);
        else memory = AllocateMemory(_Count_container_bytes);
        return ((std.bs*)memory);
    }

    internal static unsafe std.hv* GetHuAllocator(std.hu* self)
    {
        return ((std.hv*)self);
    }

    internal static unsafe void NoOpUnitRange(std.gs* self, Units.Unit* first, Units.Unit* last)
    {
    }

    /// <summary>
    /// 135637824071393761 × 136 = 18446744073709551496, which is the largest count whose byte size
    /// in AllocateUnits still fits in a ulong.
    /// </summary>
    internal static unsafe ulong MaxUnitCount(std.gs* self)
    {
        return 135637824071393761UL;
    }

    /// <summary>
    /// With a stride of one byte, the whole ulong range is reported as the limit.
    /// </summary>
    internal static unsafe ulong MaxByteCount(std.hl* allocator)
    {
        return ulong.MaxValue;
    }

    /// <summary>
    /// The copy-assign methods go through nxf, and the move-assign methods below go through hwb.
    /// Both view the object as fl and return self.
    /// </summary>
    internal static unsafe std.ew* CopyAssignEntry(std.ew* self, std.ew* source)
    {
        nxf(((std.fl*)self), ((std.fl*)source));
        return self;
    }

    internal static unsafe std.fk* CopyAssignKey(std.fk* self, std.fk* source)
    {
        nxf(((std.fl*)self), ((std.fl*)source));
        return self;
    }

    [SpecialName]
    internal static unsafe std.ew* MoveAssignEntry(std.ew* self, std.ew* source)
    {
        hwb(((std.fl*)self), ((std.fl*)source));
        return self;
    }

    [SpecialName]
    internal static unsafe std.fk* MoveAssignKey(std.fk* self, std.fk* source)
    {
        hwb(((std.fl*)self), ((std.fl*)source));
        return self;
    }

    /// <summary>
    /// The one-argument ReleaseUnit always runs first. Memory is freed only when bit 0 of flags is
    /// set, and then 0x88 (136) bytes are passed to delete, the same stride AllocateUnits uses.
    /// With flags 0 the contents are released but the memory stays. The original pointer is
    /// returned in both cases.
    /// </summary>
    internal static unsafe void* ReleaseUnit(Units.Unit* self, uint flags)
    {
        ReleaseUnit(self);
        if ((flags & 1u) != 0u)
            delete((void*)self, 0x88UL);
        return (void*)self;
    }

    /// <summary>
    /// Copies only the leading 8-byte value from source into self and returns self.
    /// </summary>
    [SpecialName]
    internal static unsafe ForgeParametersCLR.p.__l2.RawCell* CopyEventHandle(ForgeParametersCLR.p.__l2.RawCell* self,
        ForgeParametersCLR.p.__l2.RawCell* source)
    {
        *(long*)self = *(long*)source;
        return self;
    }

    internal static unsafe std.eu* AssignLegacyPrimitiveValue(std.eu* self, std.ca tag, Parameters.LegacyPrimitiveType* value)
    {
        var tagCopy = tag;
        hyw(((std.gr*)self), tagCopy, value);
        return self;
    }

    internal static unsafe std.eu* AssignOneOfValue(std.eu* self, std.cd tag, Parameters.OneOf* value)
    {
        var tagCopy = tag;
        hyz(((std.gr*)self), tagCopy, value);
        return self;
    }

    /// <summary>
    /// Goes through hyb on the gc view. The tag is passed straight through rather than copied into
    /// a local first.
    /// </summary>
    internal static unsafe std.fn* AssignUIntValue(std.fn* self, std.ca tag, uint* value)
    {
        hyb(((std.gc*)self), tag, value);
        return self;
    }

    /// <summary>
    /// Same pattern as AssignMeasurable, but with the fs type: hyc is called on the ft view.
    /// </summary>
    internal static unsafe std.fs* AssignMeasurableValue(std.fs* self, std.in_place_t tag, Parameters.Measurable* value)
    {
        hyc(((std.ft*)self), tag, value);
        return self;
    }

    /// <summary>
    /// Empty body: the source argument is ignored, and NoOpIu below behaves the same way.
    /// </summary>
    internal static unsafe void NoOpIt(std.it* self, std.ck _Source)
    {
    }

    internal static unsafe void NoOpIu(std.iu* self, std.ct _Source)
    {
    }

    internal static unsafe Parameters.Measurable* AddressOfMeasurable(Parameters.Measurable* _Val)
    {
        return _Val;
    }

    internal static unsafe std.bs* PassPointer(std.bs* _Val)
    {
        return _Val;
    }

    /// <summary>
    /// Moves through hwb. The allocator argument is not used.
    /// </summary>
    internal static unsafe void MoveEntryWith(std.ho* allocator, std.ew* _Ptr, std.ew* source)
    {
        hwb(((std.fl*)_Ptr), ((std.fl*)source));
    }

    internal static unsafe std.bs* ForwardPointerArg(std.bs* _Arg)
    {
        return _Arg;
    }

    /// <summary>
    /// Uses hhi, whereas ConstructPointerWith uses nwm, so these two are not interchangeable.
    /// </summary>
    internal static unsafe void CopyConstructPointerWith(std.ht* allocator, std.bs* _Ptr, std.bs* source)
    {
        hhi(_Ptr, source);
    }

    internal static unsafe Units.Unit* ForwardUnit(Units.Unit* _Arg)
    {
        return _Arg;
    }

    /// <summary>
    /// Passes target and source to CombineUnits. The allocator argument is not used.
    /// </summary>
    internal static unsafe void CombineUnitWith(std.hv* allocator, Units.Unit* _Ptr, Units.Unit* source)
    {
        CombineUnits(_Ptr, source);
    }

    internal static unsafe std.jw* AddressOfJw(std.jw* _Val)
    {
        return _Val;
    }

    internal static unsafe ForgeParametersCLR.r.__l2.RawBuffer* ForwardRawBufferArg(ForgeParametersCLR.r.__l2.RawBuffer* _Arg)
    {
        return _Arg;
    }

    internal static unsafe ForgeParametersCLR.p.__l2.RawCell* ForwardRawCellArg(ForgeParametersCLR.p.__l2.RawCell* _Arg)
    {
        return _Arg;
    }

    /// <summary>
    /// Uses the same bound and 32-byte stride as AllocateElements but returns only the byte count.
    /// For example, 3 elements give 96.
    /// </summary>
    internal static ulong ScaledByteCount(ulong _Count)
    {
        if (_Count > 576460752303423487UL)
            hag();
        return _Count * 32UL;
    }

    /// <summary>
    /// Routes by size the same way as the Allocate* methods but performs no count check. The caller
    /// must pass a byte count that has already been bounded, such as one from ScaledByteCount or
    /// EntryBytesFor.
    /// </summary>
    internal static unsafe void* AllocateBytes(ulong _Bytes)
    {
        if (_Bytes == 0UL)
            return null;
        if (_Bytes >= 4096UL)
            return hyk(_Bytes);
        return AllocateMemory(_Bytes);
    }

    internal static unsafe ulong MaxEntryAllocCount(std.ho* allocator)
    {
        return 461168601842738790UL;
    }

    /// <summary>
    /// 40 bytes per entry. For example, 102 entries make 4080 bytes and go to AllocateMemory, and
    /// 103 entries make 4120 bytes and go to hyk.
    /// </summary>
    internal static unsafe std.ew* AllocateEntries(std.ho* allocator, ulong _Count)
    {
        if (_Count > 461168601842738790UL)
            hag();
        var _Count_container_bytes = (_Count * 40UL);
        void* memory;
        if (_Count_container_bytes == 0UL)
            memory = null;
        else if (_Count_container_bytes >= 4096UL)
            memory = hyk(_Count_container_bytes);
        else memory = AllocateMemory(_Count_container_bytes);
        return ((std.ew*)memory);
    }

    internal static unsafe ulong MaxUnitAllocCount(std.hv* allocator)
    {
        return 135637824071393761UL;
    }

    /// <summary>
    /// 136 bytes per unit. For example, 30 units make 4080 bytes and go to AllocateMemory, and 31
    /// units make 4216 bytes and go to hyk.
    /// </summary>
    internal static unsafe Units.Unit* AllocateUnits(std.hv* allocator, ulong _Count)
    {
        if (_Count > 135637824071393761UL)
            hag();
        var _Count_container_bytes = (_Count * 136UL);
        void* memory;
        if (_Count_container_bytes == 0UL)
            memory = null;
        else if (_Count_container_bytes >= 4096UL)
            memory = hyk(_Count_container_bytes);
        else memory = AllocateMemory(_Count_container_bytes);
        return ((Units.Unit*)memory);
    }

    /// <summary>
    /// Has no bound check, because a one-byte stride makes the count equal the byte size, which
    /// cannot overflow.
    /// </summary>
    internal static unsafe sbyte* AllocateChars(std.hl* allocator, ulong _Count)
    {
        void* memory;
        if (_Count == 0UL)
            memory = null;
        else if (_Count >= 4096UL)
            memory = hyk(_Count);
        else memory = AllocateMemory(_Count);
        return (sbyte*)memory;
    }

    internal static unsafe std.gq* AssignGqLegacyPrimitive(std.gq* self, std.ca tag, Parameters.LegacyPrimitiveType* value)
    {
        hyw(((std.gr*)self), tag, value);
        return self;
    }

    internal static unsafe std.gq* AssignGqOneOf(std.gq* self, std.cd tag, Parameters.OneOf* value)
    {
        hyz(((std.gr*)self), tag, value);
        return self;
    }

    /// <summary>
    /// The tag is ignored. The value is copied into _Obj, viewed as bs, through hhi.
    /// </summary>
    internal static unsafe void AssignPointerCopy(std.ep* _Obj, std.db* tag, std.bs* value)
    {
        hhi(((std.bs*)_Obj), value);
    }

    internal static unsafe void ConstructAbsoluteComponent(std.ie* _Obj, std.db* tag, Units.AbsoluteUnitComponent* value)
    {
        CombineAbsoluteUnitComponents(((Units.AbsoluteUnitComponent*)_Obj), value);
    }

    /// <summary>
    /// Copies the 4-byte value by reading and writing through int pointers. The tag is not read.
    /// </summary>
    internal static unsafe void ConstructLegacyPrimitive(std.ep* _Obj, std.dc* tag, Parameters.LegacyPrimitiveType* value)
    {
        *((int*)_Obj) = *((int*)value);
    }

    /// <summary>
    /// Dereferences the tag and hands off to EmplaceAnyOf, which copies the AnyOf as if it were a
    /// bs through hhi.
    /// </summary>
    internal static unsafe void ConstructAnyOf(std.ep* _Obj, std.dd* tag, Parameters.AnyOf* value)
    {
        EmplaceAnyOf(_Obj, *tag, value);
    }

    internal static unsafe void ConstructDerivedComponent(std.ie* _Obj, std.dc* tag, Units.DerivedUnitComponent* value)
    {
        CombineDerivedUnitComponents(((Units.DerivedUnitComponent*)_Obj), value);
    }

    /// <summary>
    /// Passes through AssignPrimitiveComponent to CombinePrimitiveUnitComponents, which writes into
    /// the storage at _Obj.
    /// </summary>
    internal static unsafe void ConstructPrimitiveComponent(std.ie* _Obj, std.dd* tag, Units.PrimitiveUnitComponent* value)
    {
        AssignPrimitiveComponent(_Obj, *tag, value);
    }

    /// <summary>
    /// Uses the same bound and 40-byte stride as AllocateEntries. For example, 5 entries give 200
    /// bytes.
    /// </summary>
    internal static ulong EntryBytesFor(ulong _Count)
    {
        if (_Count > 461168601842738790UL)
            hag();
        return _Count * 40UL;
    }

    /// <summary>
    /// Uses the same bound and 136-byte stride as AllocateUnits. For example, 2 units give 272
    /// bytes.
    /// </summary>
    internal static ulong UnitBytesFor(ulong _Count)
    {
        if (_Count > 135637824071393761UL)
            hag();
        return _Count * 136UL;
    }

    /// <summary>
    /// Returns the count unchanged, because each element is one byte.
    /// </summary>
    internal static ulong ByteCountFor(ulong _Count)
    {
        return _Count;
    }

    /// <summary>
    /// Both alternatives of ey start at offset 0, so the pointer and uint views share an address,
    /// and nothing records which one is active.
    /// </summary>
    internal static unsafe std.bs* AsPointerAlternative(std.ey* _Obj)
    {
        return ((std.bs*)_Obj);
    }

    internal static unsafe uint* AsUIntAlternative(std.ey* _Obj)
    {
        return ((uint*)_Obj);
    }

    internal static unsafe std.bs* GetPointerAlternative(std.ey* _Obj)
    {
        return ((std.bs*)_Obj);
    }

    internal static unsafe uint* GetUIntAlternative(std.ey* _Obj)
    {
        return ((uint*)_Obj);
    }

    /// <summary>
    /// Copies through hhi. InitPointer and EmplaceEyPointer use nwm instead, so the choice of
    /// routine differs between these methods.
    /// </summary>
    internal static unsafe std.ep* EmplacePointer(std.ep* self, std.db tag, std.bs* value)
    {
        hhi(((std.bs*)self), value);
        return self;
    }

    /// <summary>
    /// The tag is ignored. The value is merged into self through CombineAbsoluteUnitComponents.
    /// </summary>
    internal static unsafe std.ie* AssignAbsoluteComponent(std.ie* self, std.db tag, Units.AbsoluteUnitComponent* value)
    {
        CombineAbsoluteUnitComponents(((Units.AbsoluteUnitComponent*)self), value);
        return self;
    }

    internal static unsafe std.ep* EmplaceLegacyPrimitive(std.ep* self, std.dc tag, Parameters.LegacyPrimitiveType* value)
    {
        *((int*)self) = *((int*)value);
        return self;
    }

    /// <summary>
    /// The AnyOf is copied as if it were a bs, through hhi. The tag is not read.
    /// </summary>
    internal static unsafe std.ep* EmplaceAnyOf(std.ep* self, std.dd tag, Parameters.AnyOf* value)
    {
        hhi(((std.bs*)self), ((std.bs*)value));
        return self;
    }

    internal static unsafe std.ie* AssignDerivedComponent(std.ie* self, std.dc tag, Units.DerivedUnitComponent* value)
    {
        CombineDerivedUnitComponents(((Units.DerivedUnitComponent*)self), value);
        return self;
    }

    /// <summary>
    /// Writes into self through CombinePrimitiveUnitComponents and returns the same variant
    /// pointer.
    /// </summary>
    internal static unsafe std.ie* AssignPrimitiveComponent(std.ie* self, std.dd tag, Units.PrimitiveUnitComponent* value)
    {
        CombinePrimitiveUnitComponents(((Units.PrimitiveUnitComponent*)self), value);
        return self;
    }

    internal static unsafe std.ep* AddressOfEp(std.ep* _Val)
    {
        return _Val;
    }

    internal static unsafe std.db* ForwardDb(std.db* _Arg)
    {
        return _Arg;
    }

    internal static unsafe std.bs* ForwardPointerValue(std.bs* _Arg)
    {
        return _Arg;
    }

    internal static unsafe std.ie* AddressOfIe(std.ie* _Val)
    {
        return _Val;
    }

    internal static unsafe Units.AbsoluteUnitComponent* ForwardAbsoluteComponent(Units.AbsoluteUnitComponent* _Arg)
    {
        return _Arg;
    }

    internal static unsafe std.dc* ForwardDc(std.dc* _Arg)
    {
        return _Arg;
    }

    internal static unsafe Parameters.LegacyPrimitiveType* ForwardLegacyPrimitive(Parameters.LegacyPrimitiveType* _Arg)
    {
        return _Arg;
    }

    internal static unsafe std.dd* ForwardDd(std.dd* _Arg)
    {
        return _Arg;
    }

    internal static unsafe Parameters.AnyOf* ForwardAnyOf(Parameters.AnyOf* _Arg)
    {
        return _Arg;
    }

    internal static unsafe std.de* ForwardDe(std.de* _Arg)
    {
        return _Arg;
    }

    internal static unsafe Parameters.OneOf* ForwardOneOf(Parameters.OneOf* _Arg)
    {
        return _Arg;
    }

    internal static unsafe Units.DerivedUnitComponent* ForwardDerivedComponent(Units.DerivedUnitComponent* _Arg)
    {
        return _Arg;
    }

    internal static unsafe Units.PrimitiveUnitComponent* ForwardPrimitiveComponent(Units.PrimitiveUnitComponent* _Arg)
    {
        return _Arg;
    }

    internal static unsafe std.gd* ForwardGd(std.gd* _Arg)
    {
        return _Arg;
    }

    /// <summary>
    /// Moves on to the next alternative index and calls ian with the functor before the object. For
    /// example, _Idx = 0 calls ian with index 1.
    /// </summary>
    internal static unsafe void VisitNext(ulong _Idx, std.ey* _Obj, std.jx* _Func)
    {
        ian(_Idx + 1UL, _Func, _Obj);
    }

    /// <summary>
    /// Same as VisitNext, but it continues through iao.
    /// </summary>
    internal static unsafe void VisitNextAlternate(ulong _Idx, std.ey* _Obj, std.jx* _Func)
    {
        iao(_Idx + 1UL, _Func, _Obj);
    }

    /// <summary>
    /// Both accessors return the uint at offset 0 of ga without checking its state.
    /// </summary>
    internal static unsafe uint* UIntOf(std.ga* self)
    {
        return ((uint*)self);
    }

    internal static unsafe uint* UIntFrom(std.ga* self)
    {
        return ((uint*)self);
    }

    internal static unsafe std.bs* PointerAlternativeOf(std.ey* self)
    {
        return ((std.bs*)self);
    }

    internal static unsafe std.bs* PointerAlternativeFrom(std.ey* self)
    {
        return ((std.bs*)self);
    }

    internal static unsafe std.ey* ForwardEy(std.ey* self)
    {
        return self;
    }

    /// <summary>
    /// The ey variant sits at offset 0 of gd, so VariantOf and VariantFrom return the same address.
    /// </summary>
    internal static unsafe std.ey* VariantOf(std.gd* self)
    {
        return ((std.ey*)self);
    }

    internal static unsafe std.ey* VariantFrom(std.gd* self)
    {
        return ((std.ey*)self);
    }

    /// <summary>
    /// Copies the 4-byte value through int pointers. The tag is not read.
    /// </summary>
    internal static unsafe std.go* EmplaceGoLegacyPrimitive(std.go* self, std.db tag, Parameters.LegacyPrimitiveType* value)
    {
        *((int*)self) = *((int*)value);
        return self;
    }

    internal static unsafe std.go* EmplaceGoAnyOf(std.go* self, std.dc tag, Parameters.AnyOf* value)
    {
        hhi(((std.bs*)self), ((std.bs*)value));
        return self;
    }

    /// <summary>
    /// The OneOf is copied through hgm, with both target and source viewed as fw. Every OneOf
    /// emplace and init in this group goes through hgm.
    /// </summary>
    internal static unsafe std.go* EmplaceGoOneOf(std.go* self, std.dd tag, Parameters.OneOf* value)
    {
        hgm(((std.fw*)self), ((std.fw*)value));
        return self;
    }

    /// <summary>
    /// The tag is ignored. The value is merged into self through CombineDerivedUnitComponents.
    /// </summary>
    internal static unsafe std.jf* EmplaceDerivedComponent(std.jf* self, std.db tag, Units.DerivedUnitComponent* value)
    {
        CombineDerivedUnitComponents(((Units.DerivedUnitComponent*)self), value);
        return self;
    }

    internal static unsafe std.jf* EmplaceJfPrimitiveComponent(std.jf* self, std.dc tag, Units.PrimitiveUnitComponent* value)
    {
        CombinePrimitiveUnitComponents(((Units.PrimitiveUnitComponent*)self), value);
        return self;
    }

    internal static unsafe std.ep* InitLegacyPrimitive(std.ep* self, std.dc tag, Parameters.LegacyPrimitiveType* value)
    {
        *((int*)self) = *((int*)value);
        return self;
    }

    /// <summary>
    /// Copies the pointer alternative through nwm, while InitAnyOf just below copies through hhi.
    /// </summary>
    internal static unsafe std.ep* InitPointer(std.ep* self, std.db tag, std.bs* value)
    {
        nwm(((std.bs*)self), value);
        return self;
    }

    internal static unsafe std.ep* InitAnyOf(std.ep* self, std.dd tag, Parameters.AnyOf* value)
    {
        hhi(((std.bs*)self), ((std.bs*)value));
        return self;
    }

    internal static unsafe std.ey* EmplaceEyPointer(std.ey* self, std.db tag, std.bs* value)
    {
        nwm(((std.bs*)self), value);
        return self;
    }

    /// <summary>
    /// The uint is copied through an int pointer, which moves the same 4 bytes.
    /// </summary>
    internal static unsafe std.ey* EmplaceEyUInt(std.ey* self, std.dc tag, uint* value)
    {
        *((int*)self) = *((int*)value);
        return self;
    }

    internal static unsafe uint* ForwardUInt(uint* _Arg)
    {
        return _Arg;
    }

    /// <summary>
    /// Empty body, and the same holds for DestroyJf, DestroyGm, DestroyJd and DestroyGk.
    /// </summary>
    internal static unsafe void DestroyGo(std.go* self)
    {
    }

    internal static unsafe void DestroyJf(std.jf* self)
    {
    }

    internal static unsafe std.gm* EmplaceGmAnyOf(std.gm* self, std.db tag, Parameters.AnyOf* value)
    {
        hhi(((std.bs*)self), ((std.bs*)value));
        return self;
    }

    internal static unsafe std.gm* EmplaceGmOneOf(std.gm* self, std.dc tag, Parameters.OneOf* value)
    {
        hgm(((std.fw*)self), ((std.fw*)value));
        return self;
    }

    internal static unsafe std.jd* EmplacePrimitiveComponent(std.jd* self, std.db tag, Units.PrimitiveUnitComponent* value)
    {
        CombinePrimitiveUnitComponents(((Units.PrimitiveUnitComponent*)self), value);
        return self;
    }

    /// <summary>
    /// The move is done by iaw on the ef view of both iterators, and self is returned.
    /// </summary>
    [SpecialName]
    internal static unsafe std.ed* MoveAssignIterator(std.ed* self, std.ed* source)
    {
        iaw(((std.ef*)self), ((std.ef*)source));
        return self;
    }

    /// <summary>
    /// Empty body: the source argument is ignored, and NoOpDf below behaves the same way.
    /// </summary>
    internal static unsafe void NoOpJz(std.jx* self, std.jz* _Source)
    {
    }

    internal static unsafe void NoOpDf(std.jx* self, std.df _Source)
    {
    }

    internal static unsafe std.go* InitGoLegacyPrimitive(std.go* self, std.db tag, Parameters.LegacyPrimitiveType* value)
    {
        *((int*)self) = *((int*)value);
        return self;
    }

    internal static unsafe std.go* InitGoAnyOf(std.go* self, std.dc tag, Parameters.AnyOf* value)
    {
        hhi(((std.bs*)self), ((std.bs*)value));
        return self;
    }

    internal static unsafe std.go* InitGoOneOf(std.go* self, std.dd tag, Parameters.OneOf* value)
    {
        hgm(((std.fw*)self), ((std.fw*)value));
        return self;
    }

    internal static unsafe std.ga* EmplaceGaUInt(std.ga* self, std.db tag, uint* value)
    {
        *((int*)self) = *((int*)value);
        return self;
    }

    internal static unsafe void DestroyGm(std.gm* self)
    {
    }

    internal static unsafe void DestroyJd(std.jd* self)
    {
    }

    internal static unsafe std.gk* EmplaceGkOneOf(std.gk* self, std.db tag, Parameters.OneOf* value)
    {
        hgm(((std.fw*)self), ((std.fw*)value));
        return self;
    }

    internal static unsafe std.gm* InitGmAnyOf(std.gm* self, std.db tag, Parameters.AnyOf* value)
    {
        hhi(((std.bs*)self), ((std.bs*)value));
        return self;
    }

    internal static unsafe std.gm* InitGmOneOf(std.gm* self, std.dc tag, Parameters.OneOf* value)
    {
        hgm(((std.fw*)self), ((std.fw*)value));
        return self;
    }

    /// <summary>
    /// Construction uses nwm, while CopyConstructEyPointer below uses hhi. Keep the two distinct
    /// when changing either one.
    /// </summary>
    internal static unsafe void ConstructEyPointer(std.ey* _Obj, std.db* tag, std.bs* value)
    {
        nwm(((std.bs*)_Obj), value);
    }

    /// <summary>
    /// Copies the 4-byte value through int pointers, and CopyConstructEyUInt does the same.
    /// </summary>
    internal static unsafe void ConstructEyUInt(std.ey* _Obj, std.dc* tag, uint* value)
    {
        *((int*)_Obj) = *((int*)value);
    }

    internal static unsafe void CopyConstructEyPointer(std.ey* _Obj, std.db* tag, std.bs* value)
    {
        hhi(((std.bs*)_Obj), value);
    }

    internal static unsafe void CopyConstructEyUInt(std.ey* _Obj, std.dc* tag, uint* value)
    {
        *((int*)_Obj) = *((int*)value);
    }

    internal static unsafe void DestroyGk(std.gk* self)
    {
    }

    /// <summary>
    /// Returns self without reading _Al, so constructing this allocator from another copies
    /// nothing. AssignHyAllocator behaves the same way.
    /// </summary>
    internal static unsafe std.hy* ConstructHyAllocator(std.hy* self, std.hy* _Al)
    {
        return self;
    }

    internal static unsafe std.hy* GetGwAllocator(std.gw* self)
    {
        return ((std.hy*)self);
    }

    [SpecialName]
    internal static unsafe std.hy* AssignHyAllocator(std.hy* self, std.hy* source)
    {
        return self;
    }

    internal static unsafe std.gk* InitGkOneOf(std.gk* self, std.db tag, Parameters.OneOf* value)
    {
        hgm(((std.fw*)self), ((std.fw*)value));
        return self;
    }

    internal static unsafe std.ey* InitEyUInt(std.ey* self, std.dc tag, uint* value)
    {
        *((int*)self) = *((int*)value);
        return self;
    }

    /// <summary>
    /// Unlike EmplaceEyPointer, which copies through nwm, this one copies through hhi.
    /// </summary>
    internal static unsafe std.ey* InitEyPointer(std.ey* self, std.db tag, std.bs* value)
    {
        hhi(((std.bs*)self), value);
        return self;
    }

    internal static unsafe std.ey* SetEyUInt(std.ey* self, std.dc tag, uint* value)
    {
        *((int*)self) = *((int*)value);
        return self;
    }

    internal static unsafe std.ey* AddressOfEy(std.ey* _Val)
    {
        return _Val;
    }

    internal static unsafe uint* ForwardUIntArg(uint* _Arg)
    {
        return _Arg;
    }

    internal static unsafe uint* ForwardUIntValue(uint* _Arg)
    {
        return _Arg;
    }

    internal static unsafe std.hy* ForwardHy(std.hy* _Arg)
    {
        return _Arg;
    }

    internal static unsafe std.hy* GetJhAllocator(std.jh* self)
    {
        return ((std.hy*)self);
    }

    /// <summary>
    /// Returns value unchanged. self is not read.
    /// </summary>
    internal static unsafe std.kc* PassKc(std.gw* self, std.kc* value)
    {
        return value;
    }

    internal static unsafe std.ej* ForwardEj(std.ej* _Arg)
    {
        return _Arg;
    }

    internal static unsafe std.ga* InitGaUInt(std.ga* self, std.db tag, uint* value)
    {
        *((int*)self) = *((int*)value);
        return self;
    }

    internal static unsafe std.ga* SetGaUInt(std.ga* self, std.db tag, uint* value)
    {
        *((int*)self) = *((int*)value);
        return self;
    }

    internal static unsafe std.kc* ForwardKc(std.kc* _Arg)
    {
        return _Arg;
    }

    internal static unsafe std._One_then_variadic_args_t* ForwardVariadicTag(std._One_then_variadic_args_t* _Arg)
    {
        return _Arg;
    }

    /// <summary>
    /// Dimension is read at offset 0 of ej, so the cast returns the same address.
    /// </summary>
    internal static unsafe Units.Dimension* AsDimension(std.ej* self)
    {
        return ((Units.Dimension*)self);
    }

    /// <summary>
    /// Both the node allocator view and the kc view of gw start at offset 0 of self.
    /// </summary>
    internal static unsafe std.hw* GetGwNodeAllocator(std.gw* self)
    {
        return ((std.hw*)self);
    }

    internal static unsafe std.kc* GetGwKc(std.gw* self)
    {
        return ((std.kc*)self);
    }

    internal static unsafe Units.Dimension* ForwardDimension(Units.Dimension* _Arg)
    {
        return _Arg;
    }

    /// <summary>
    /// Construction delegates to CombineDimensions, with the new object first and the source
    /// second.
    /// </summary>
    internal static unsafe void ConstructDimension(Units.Dimension* _Obj, Units.Dimension* source)
    {
        CombineDimensions(_Obj, source);
    }

    /// <summary>
    /// Delegates directly to CreateNodeAt.
    /// </summary>
    internal static unsafe std.io* CreateNode(std.gw* self, std.jw* _Val)
    {
        return CreateNodeAt(self, _Val);
    }

    /// <summary>
    /// Only the pointer is copied, so afterwards both slots refer to the same node.
    /// </summary>
    internal static unsafe void CopyNodePointer(std.io** _Obj, std.io** source)
    {
        *_Obj = *source;
    }

    internal static unsafe std.hw* AddressOfHw(std.hw* _Val)
    {
        return _Val;
    }

    internal static unsafe std.kc* GetKbKc(std.kb* self)
    {
        return ((std.kc*)self);
    }

    /// <summary>
    /// 72 bytes per object, and 256204778801521550 × 72 = 18446744073709551600 fits in a ulong. For
    /// example, 56 objects make 4032 bytes and go to AllocateMemory, and 57 objects make 4104 bytes
    /// and go to hyk.
    /// </summary>
    internal static unsafe std.io* AllocateObjects(std.hy* allocator, ulong _Count)
    {
        if (_Count > 256204778801521550UL)
            hag();
        var _Count_container_bytes = (_Count * 72UL);
        void* memory;
        if (_Count_container_bytes == 0UL)
            memory = null;
        else if (_Count_container_bytes >= 4096UL)
            memory = hyk(_Count_container_bytes);
        else memory = AllocateMemory(_Count_container_bytes);
        return ((std.io*)memory);
    }

    internal static unsafe Units.Dimension* AddressOfDimension(Units.Dimension* _Val)
    {
        return _Val;
    }

    /// <summary>
    /// The first 8 bytes of self are read as _Myfirst. That value, self viewed as an hy allocator,
    /// and value are passed to idr, whose result is returned.
    /// </summary>
    internal static unsafe std.io* CreateNodeAt(std.gw* self, std.jw* value)
    {
        var _Myfirst = *(long*)self;
        return idr(((std.hy*)self), _Myfirst, value);
    }

    internal static unsafe std.io** AddressOfNodePointer(std.io** _Val)
    {
        return _Val;
    }

    internal static unsafe std.io** ForwardNodePointer(std.io** _Arg)
    {
        return _Arg;
    }

    /// <summary>
    /// Uses the same bound and 72-byte stride as AllocateObjects. For example, 2 objects give 144
    /// bytes.
    /// </summary>
    internal static ulong ObjectBytesFor(ulong _Count)
    {
        if (_Count > 256204778801521550UL)
            hag();
        return _Count * 72UL;
    }

    internal static unsafe std.jw* ForwardJw(std.jw* _Arg)
    {
        return _Arg;
    }

    /// <summary>
    /// Empty body: the node pointer is not read.
    /// </summary>
    internal static unsafe void NoOpNode(std.hw* self, std.io* _Ptr)
    {
    }

    /// <summary>
    /// Copies only the pointer, the same as CopyNodePointer.
    /// </summary>
    internal static unsafe void AssignNodePointer(std.io** _Obj, std.io** source)
    {
        *_Obj = *source;
    }

    internal static unsafe std.io** ForwardNodePointerArg(std.io** _Arg)
    {
        return _Arg;
    }

    /// <summary>
    /// Works like ExchangeNode, except the new value arrives through a void** and is reinterpreted
    /// as a node pointer before it is stored. The previous value is returned.
    /// </summary>
    internal static unsafe std.io* ExchangeNodeWithRaw(std.io** _Val, void** _New_val)
    {
        var _Result = *_Val;
        *_Val = *((std.io**)_New_val);
        return _Result;
    }
}
