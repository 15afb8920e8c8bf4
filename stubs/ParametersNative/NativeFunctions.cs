// STAND-IN: the native side of Module1 (008): the native engine's and the C++ runtime's functions
// and globals, and the runtime's types that Module1 names. The native library is not on this
// machine: each function is an extern declaration of it, so a call fails loudly
// (DllNotFoundException). No managed class of 008 calls one except the two CreateMgd methods,
// which take a native record that only the engine can make.
using System;
using System.Runtime.InteropServices;

/// <summary>
/// The runtime's per-module start-up record; Module1 keeps its error-message handle in it.
/// </summary>
internal struct LanguageSupport { }

/// <summary>
/// The runtime's slot holding a GCHandle as an integer.
/// </summary>
internal struct OpaqueHandle { }

/// <summary>
/// Thrown when the module fails to load.
/// </summary>
internal class ModuleLoadException : Exception
{
    public ModuleLoadException(string message) : base(message)
    {
    }

    public ModuleLoadException(string message, Exception innerException) : base(message, innerException)
    {
    }
}

/// <summary>
/// Thrown when cleaning up after a load failure fails as well; keeps both exceptions.
/// </summary>
internal class ModuleLoadExceptionHandlerException : ModuleLoadException
{
    public ModuleLoadExceptionHandlerException(string message, Exception innerException, Exception nestedException)
        : base(message, innerException)
    {
        NestedException = nestedException;
    }

    public Exception NestedException { get; }
}

/// <summary>
/// Runs the handlers of the loaded modules when the process exits.
/// </summary>
internal sealed class ModuleUninitializer
{
    internal static readonly ModuleUninitializer _ModuleUninitializer = new ModuleUninitializer();

    /// <summary>
    /// In this stub each handler is added straight to ProcessExit, so the handlers run in the order
    /// they were added and never on domain unload. The C++/CLI runtime's ModuleUninitializer
    /// instead pushes each handler onto a stack. It runs them last-in first-out when the
    /// application domain unloads or the process exits.
    /// </summary>
    internal void AddHandler(EventHandler handler)
    {
        AppDomain.CurrentDomain.ProcessExit += handler;
    }
}

/// <summary>
/// Names this module: its type's module is the one Module1 resolves method tokens against.
/// </summary>
internal sealed class ThisModule { }

/// <summary>
/// How far a start-up or shut-down step has come.
/// </summary>
internal enum Progress
{
    ManagedInit
}

internal enum __scrt_native_startup_state
{
    /// <summary>
    /// Only the uninitialized state is declared in this stub. The C++ runtime's enumeration also
    /// has initializing and initialized states.
    /// </summary>
    __scrt_native_startup_state_uninitialized
}

internal unsafe partial class Module1
{
    /// <summary>
    /// The native library of the engine and runtime; it is not on this machine.
    /// </summary>
    const string NativeLibrary = "ParametersNative";

    // The runtime's globals: module and lock counters, flags, start-up progress, exit lists.
    internal static int ActiveCount, InitCount, ExitCode, gwb;
    internal static bool IsInitialized, gwa, gwg, gvy, gwd;
    internal static void* FiberContext;
    internal static Progress ThreadProgress, StartupProgress, LoadProgress, ShutdownProgress;
    internal static delegate*<void>* gyh, gyl, __onexitbegin_app_domain, __onexitend_app_domain;
    internal static ulong gyi, __exit_list_size_app_domain;
    internal static __scrt_native_startup_state __scrt_current_native_startup_state;
    // No native entry point is running: reasons 0 (detach) and 1 (attach) mean one is.
    internal static uint __scrt_native_dllmain_reason = uint.MaxValue;

    // The tags that choose a variant alternative or in-place construction.
    internal static std.ca anx;
    internal static std.cb any;
    internal static std.cc anz;
    internal static std.cd aoa;
    internal static std.in_place_t aob;

    // engine: copies (their call sites use them as copy/move constructors), destructors, range getters
    [DllImport(NativeLibrary)]
    internal static extern void iev(Parameters.Category* target, Parameters.Category* source);
    [DllImport(NativeLibrary)]
    internal static extern void igw(Parameters.FloatRange* target, Parameters.FloatRange* source);
    [DllImport(NativeLibrary)]
    internal static extern void igx(Parameters.IntRange* target, Parameters.IntRange* source);
    [DllImport(NativeLibrary)]
    internal static extern void igy(Parameters.StringRange* target, Parameters.StringRange* source);
    [DllImport(NativeLibrary)]
    internal static extern void SubtractParametersEngines(Parameters.ParametersEngine* target, Parameters.ParametersEngine* source);
    [DllImport(NativeLibrary)]
    internal static extern void SubtractTypeIds(Autodesk.Platform.Schema.Type.Id* target, Autodesk.Platform.Schema.Type.Id* source);
    [DllImport(NativeLibrary)]
    internal static extern void CombineAbsoluteUnitComponents(Units.AbsoluteUnitComponent* target, Units.AbsoluteUnitComponent* source);
    [DllImport(NativeLibrary)]
    internal static extern void CombineDerivedUnitComponents(Units.DerivedUnitComponent* target, Units.DerivedUnitComponent* source);
    [DllImport(NativeLibrary)]
    internal static extern void CombinePrimitiveUnitComponents(Units.PrimitiveUnitComponent* target, Units.PrimitiveUnitComponent* source);
    [DllImport(NativeLibrary)]
    internal static extern void CombineDimensions(Units.Dimension* target, Units.Dimension* source);
    [DllImport(NativeLibrary)]
    internal static extern void CombineUnits(Units.Unit* target, Units.Unit* source);
    [DllImport(NativeLibrary)]
    internal static extern void DivideUnits(Units.Unit* target, Units.Unit* source);
    [DllImport(NativeLibrary)]
    internal static extern void ReleaseAnyOf(Parameters.AnyOf* self);
    [DllImport(NativeLibrary)]
    internal static extern void ReleaseOneOf(Parameters.OneOf* self);
    [DllImport(NativeLibrary)]
    internal static extern void ReleaseMeasurable(Parameters.Measurable* self);
    [DllImport(NativeLibrary)]
    internal static extern void ReleaseDimension(Units.Dimension* self);
    [DllImport(NativeLibrary)]
    internal static extern void ReleaseUnit(Units.Unit* self);
    [DllImport(NativeLibrary)]
    internal static extern void ReleaseAbsoluteUnitComponent(Units.AbsoluteUnitComponent* self);
    [DllImport(NativeLibrary)]
    internal static extern void ReleaseDerivedUnitComponent(Units.DerivedUnitComponent* self);
    [DllImport(NativeLibrary)]
    internal static extern void ReleasePrimitiveUnitComponent(Units.PrimitiveUnitComponent* self);
    [DllImport(NativeLibrary)]
    internal static extern uint GetRangeMajor(Autodesk.Platform.Schema.Version.Range* range);
    [DllImport(NativeLibrary)]
    internal static extern uint GetRangeMinor(Autodesk.Platform.Schema.Version.Range* range);
    [DllImport(NativeLibrary)]
    internal static extern uint GetRangePatch(Autodesk.Platform.Schema.Version.Range* range);
    [DllImport(NativeLibrary)]
    internal static extern Autodesk.Platform.Schema.Version.Criteria GetRangeCriteria(Autodesk.Platform.Schema.Version.Range* range);
    [DllImport(NativeLibrary)]
    internal static extern Autodesk.Platform.Schema.Version.PreRelease* GetRangePreRelease(Autodesk.Platform.Schema.Version.Range* range);
    [DllImport(NativeLibrary)]
    internal static extern void hcn(Autodesk.Platform.Schema.Version.PreRelease* native, ref ForgeParametersCLR.Version.PreRelease result);

    // standard library: memory
    [DllImport(NativeLibrary)]
    internal static extern void* AllocateMemory(ulong bytes);
    [DllImport(NativeLibrary)]
    internal static extern void* hyk(ulong bytes);
    [DllImport(NativeLibrary)]
    internal static extern void delete(void* pointer, ulong bytes);
    [DllImport(NativeLibrary)]
    internal static extern void* memmove(void* destination, void* source, ulong bytes);
    [DllImport(NativeLibrary)]
    internal static extern void hag();
    [DllImport(NativeLibrary)]
    internal static extern void hll();
    [DllImport(NativeLibrary)]
    internal static extern void hvd();
    [DllImport(NativeLibrary)]
    internal static extern void hvq();

    // standard library: strings, lists, variants, vectors
    [DllImport(NativeLibrary)]
    internal static extern void hbi(std.em* self, std.em* other);
    [DllImport(NativeLibrary)]
    internal static extern Parameters.LegacyPrimitiveType* hbq(std.bt* variant);
    [DllImport(NativeLibrary)]
    internal static extern std.bs* hbt(std.bt* variant);
    [DllImport(NativeLibrary)]
    internal static extern Parameters.AnyOf* hbw(std.bt* variant);
    [DllImport(NativeLibrary)]
    internal static extern Parameters.OneOf* hbz(std.bt* variant);
    [DllImport(NativeLibrary)]
    internal static extern void hdv(std.es* self, std.es* other);
    [DllImport(NativeLibrary)]
    internal static extern void hfw(std.fs* self, std.fs* other);
    [DllImport(NativeLibrary)]
    internal static extern void hgm(std.fw* self, std.fw* other);
    [DllImport(NativeLibrary)]
    internal static extern void hhi(std.bs* self, std.bs* other);
    [DllImport(NativeLibrary)]
    internal static extern std.bs* hib(std.fw* list, std.bs* value);
    [DllImport(NativeLibrary)]
    internal static extern void his(std.ex* self, std.ew* value);
    [DllImport(NativeLibrary)]
    internal static extern void hit(std.ex* self, std.ew* value);
    [DllImport(NativeLibrary)]
    internal static extern void hit(long self, std.ew* value);
    [DllImport(NativeLibrary)]
    internal static extern void hjl(std.gs* self, Units.Unit* value);
    [DllImport(NativeLibrary)]
    internal static extern void hjp(std.hw* self, std.hy* allocator);
    [DllImport(NativeLibrary)]
    internal static extern void hke(std.ge* self);
    [DllImport(NativeLibrary)]
    internal static extern void hkm(std.ex* self);
    [DllImport(NativeLibrary)]
    internal static extern void hkn(std.gg* self);
    [DllImport(NativeLibrary)]
    internal static extern void hlm(std.fw* self);
    [DllImport(NativeLibrary)]
    internal static extern void hlm(ulong block);
    [DllImport(NativeLibrary)]
    internal static extern void hlr(std.gs* self);
    [DllImport(NativeLibrary)]
    internal static extern void hlr(ulong block);
    [DllImport(NativeLibrary)]
    internal static extern void hnn(std.fg* self, std.in_place_t tag, std.ew* value);
    [DllImport(NativeLibrary)]
    internal static extern void hpk(std.hq* self, std.ir* node);
    [DllImport(NativeLibrary)]
    internal static extern void hsi(std.et* self, std.cb tag, std.bs* value);
    [DllImport(NativeLibrary)]
    internal static extern void hsm(std.fm* self, std.cb tag, std.bs* value);
    [DllImport(NativeLibrary)]
    internal static extern void htv(ulong index, std.av.__l3.hz* visitor, std.ey* storage);
    [DllImport(NativeLibrary)]
    internal static extern void hua(ulong index, std.it* visitor, std.ep* storage);
    [DllImport(NativeLibrary)]
    internal static extern void hub(ulong index, std.aw.__l3.ib* visitor, std.ep* storage);
    [DllImport(NativeLibrary)]
    internal static extern void hue(ulong index, std.iu* visitor, std.ie* storage);
    [DllImport(NativeLibrary)]
    internal static extern void hvf(std.ex* self, ulong capacity);
    [DllImport(NativeLibrary)]
    internal static extern ulong hvh(std.ex* self);
    [DllImport(NativeLibrary)]
    internal static extern void hvl(std.fw* self, ulong capacity);
    [DllImport(NativeLibrary)]
    internal static extern void hvs(std.gs* self, ulong capacity);
    [DllImport(NativeLibrary)]
    internal static extern void hwb(std.fl* self, std.fl* other);
    [DllImport(NativeLibrary)]
    internal static extern void hwg(std.eu* self, std.cc tag, Parameters.AnyOf* value);
    [DllImport(NativeLibrary)]
    internal static extern void hyb(std.gc* self, std.ca tag, uint* value);
    [DllImport(NativeLibrary)]
    internal static extern void hyc(std.ft* self, std.in_place_t tag, Parameters.Measurable* value);
    [DllImport(NativeLibrary)]
    internal static extern void hyw(std.gr* self, std.ca tag, Parameters.LegacyPrimitiveType* value);
    [DllImport(NativeLibrary)]
    internal static extern void hyz(std.gr* self, std.cd tag, Parameters.OneOf* value);
    [DllImport(NativeLibrary)]
    internal static extern void ian(ulong index, std.jx* visitor, std.ey* storage);
    [DllImport(NativeLibrary)]
    internal static extern void iao(ulong index, std.jx* visitor, std.ey* storage);
    [DllImport(NativeLibrary)]
    internal static extern void iaw(std.ef* self, std.ef* other);
    [DllImport(NativeLibrary)]
    internal static extern std.io* idr(std.hy* self, long first, std.jw* value);
    [DllImport(NativeLibrary)]
    internal static extern std.aea* mba(std.aaa* self, long first, std.agi* value);
    [DllImport(NativeLibrary)]
    internal static extern void nwm(std.bs* self, std.bs* other);
    [DllImport(NativeLibrary)]
    internal static extern sbyte* nws(std.hk* self);
    [DllImport(NativeLibrary)]
    internal static extern void nxf(std.fl* self, std.fl* other);

    // C++ runtime
    [DllImport(NativeLibrary)]
    internal static extern void* EncodePointer(void* pointer);
    [DllImport(NativeLibrary)]
    internal static extern void _app_exit_callback();
    [DllImport(NativeLibrary)]
    internal static extern void _exit_callback();
    [DllImport(NativeLibrary)]
    internal static extern void _cexit();
    [DllImport(NativeLibrary)]
    [return: MarshalAs(UnmanagedType.U1)]
    internal static extern bool mbp();
    [DllImport(NativeLibrary)]
    [return: MarshalAs(UnmanagedType.U1)]
    internal static extern bool mbq();
    [DllImport(NativeLibrary)]
    internal static extern void mbt();
    [DllImport(NativeLibrary)]
    internal static extern void mck();
    [DllImport(NativeLibrary)]
    internal static extern void mch(LanguageSupport* support);
    [DllImport(NativeLibrary)]
    internal static extern void mcx(object value);
    [DllImport(NativeLibrary)]
    internal static extern object mcy();
    [DllImport(NativeLibrary)]
    internal static extern void mcz();
    [DllImport(NativeLibrary)]
    internal static extern void __ExceptionPtrDestroy(void* exception);
    [DllImport(NativeLibrary)]
    internal static extern void __ehvec_dtor(void* pointer, ulong size, ulong count, delegate*<void*, void> destructor);
}
