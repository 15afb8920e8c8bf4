/*
 * Connects native parameter-schema structures to managed code and keeps the counters and flags
 * that govern module load and unload. Module1 holds small unsafe helpers that cast a native
 * pointer to a Parameters type and hand it to a conversion routine, return a pointer unchanged, or
 * swap an 8-byte value. Its load path allocates a GCHandle in a LanguageSupport slot, stores a
 * failure message there, increments gwb and calls mch. If that fails it rolls gwb back and throws
 * ModuleLoadException carrying the stored message, while OnUnloadEvent runs the exit callbacks at
 * most once per arming of InitCount. The ForgeParametersCLR namespace holds managed value holders
 * for units, taxa, value-type descriptors and versions with pre-release tags and ranges, some
 * built from native structures through Module1 accessors.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using System.Runtime.ConstrainedExecution;
using System.Runtime.InteropServices;
using System.Security;
using System.Threading;
using d;
using ForgeUnitsCLR;

internal partial class Module1
{
    /// <summary>
    /// Treats target as a Parameters.Category, passes it to iev with source, and returns target so
    /// calls can be chained; tag is never read and only selects this overload.
    /// </summary>
    internal unsafe static std.ot* ForwardCategory(std.ot* target, std.dc tag, Parameters.Category* source)
    {
        iev((Parameters.Category*)target, source);
        return target;
    }

    /// <summary>
    /// Returns its argument unchanged, as do the other PassThrough helpers; they give pointer
    /// values of the listed types a call form without changing them.
    /// </summary>
    internal unsafe static std.ot* PassThroughOt(std.ot* _Val)
    {
        return _Val;
    }

    internal unsafe static Parameters.Category* PassThroughCategory2(Parameters.Category* _Arg)
    {
        return _Arg;
    }

    /// <summary>
    /// Reinterprets target as a ParametersEngine, hands it to SubtractParametersEngines together
    /// with _Arg, and returns target.
    /// </summary>
    internal unsafe static std.sx* ApplyEngine(std.sx* target, Parameters.ParametersEngine* _Arg)
    {
        SubtractParametersEngines((Parameters.ParametersEngine*)target, _Arg);
        return target;
    }

    /// <summary>
    /// allocator is never read; only the two type-id pointers reach SubtractTypeIds.
    /// </summary>
    internal unsafe static void CopyTypeId(std.aad* allocator, Autodesk.Platform.Schema.Type.Id* _Ptr, Autodesk.Platform.Schema.Type.Id* source)
    {
        SubtractTypeIds(_Ptr, source);
    }

    /// <summary>
    /// Copies the 8-byte pointer value stored at source into _Obj, so both slots end up holding the
    /// same pointer.
    /// </summary>
    internal unsafe static void CopyLongPointer(std.aaz** _Obj, std.aaz** source)
    {
        *(long*)_Obj = *(long*)source;
    }

    internal unsafe static Parameters.Enumeration* PassThroughEnumeration2(Parameters.Enumeration* _Arg)
    {
        return _Arg;
    }

    internal unsafe static Parameters.FloatRange* PassThroughFloatRange2(Parameters.FloatRange* _Arg)
    {
        return _Arg;
    }

    internal unsafe static std.nd* PassThroughNd(std.nd* _Arg)
    {
        return _Arg;
    }

    internal unsafe static Parameters.IntRange* PassThroughIntRange2(Parameters.IntRange* _Arg)
    {
        return _Arg;
    }

    internal unsafe static std.ne* PassThroughNe(std.ne* _Arg)
    {
        return _Arg;
    }

    internal unsafe static Parameters.StringRange* PassThroughStringRange2(Parameters.StringRange* _Arg)
    {
        return _Arg;
    }

    internal unsafe static void ReleaseAfw(std.afw* target)
    {
    }

    internal unsafe static void ReleaseAgc(std.agc* target)
    {
    }

    /// <summary>
    /// Unlike the other Apply helpers, both pointers are viewed as std.bs before they reach hhi.
    /// </summary>
    internal unsafe static std.afu* ApplyRegexComponent(std.afu* target, std.db tag, Parameters.RegexStringRangeComponent* source)
    {
        hhi((std.bs*)target, (std.bs*)source);
        return target;
    }

    /// <summary>
    /// Each Apply helper from here on casts target to the Parameters type named in its name, calls
    /// that type's routine (iev, igw, igx or igy) with source, and returns target; the Copy
    /// variants have identical bodies.
    /// </summary>
    internal unsafe static std.yj* ApplyCategoryYj(std.yj* target, std.db tag, Parameters.Category* source)
    {
        iev((Parameters.Category*)target, source);
        return target;
    }

    internal unsafe static std.yj* ApplyFloatRangeYj(std.yj* target, std.dd tag, Parameters.FloatRange* source)
    {
        igw((Parameters.FloatRange*)target, source);
        return target;
    }

    internal unsafe static std.yj* ApplyCategoryYjCopy(std.yj* target, std.db tag, Parameters.Category* source)
    {
        iev((Parameters.Category*)target, source);
        return target;
    }

    internal unsafe static std.yj* ApplyFloatRangeYjCopy(std.yj* target, std.dd tag, Parameters.FloatRange* source)
    {
        igw((Parameters.FloatRange*)target, source);
        return target;
    }

    internal unsafe static std.aaz** PassThroughAazPointer(std.aaz** _Arg)
    {
        return _Arg;
    }

    /// <summary>
    /// Swaps in the 8-byte value at _New_val and returns the previous one. For example, with 0x10
    /// stored at _Val and 0x20 at _New_val, the slot ends up holding 0x20 and 0x10 is returned.
    /// This is a plain read followed by a plain write, with no interlocked operation.
    /// </summary>
    internal unsafe static std.aaz* ExchangeLongValue(std.aaz** _Val, void** _New_val)
    {
        long previous = *(long*)_Val;
        *(long*)_Val = *(long*)_New_val;
        return (std.aaz*)previous;
    }

    internal unsafe static void ReleaseYj(std.yj* target)
    {
    }

    internal unsafe static void ReleaseAfuNative(std.afu* target)
    {
    }

    internal unsafe static std.yh* ApplyFloatRangeYh(std.yh* target, std.dc tag, Parameters.FloatRange* source)
    {
        igw((Parameters.FloatRange*)target, source);
        return target;
    }

    internal unsafe static std.yh* ApplyIntRangeYh(std.yh* target, std.dd tag, Parameters.IntRange* source)
    {
        igx((Parameters.IntRange*)target, source);
        return target;
    }

    internal unsafe static std.yh* ApplyFloatRangeYhCopy(std.yh* target, std.dc tag, Parameters.FloatRange* source)
    {
        igw((Parameters.FloatRange*)target, source);
        return target;
    }

    internal unsafe static std.yh* ApplyIntRangeYhCopy(std.yh* target, std.dd tag, Parameters.IntRange* source)
    {
        igx((Parameters.IntRange*)target, source);
        return target;
    }

    /// <summary>
    /// Only forwards to ResolveXoValueCore.
    /// </summary>
    internal unsafe static std.aea* ResolveXoValue(std.xo* target, std.agi* _Val)
    {
        return ResolveXoValueCore(target, _Val);
    }

    internal unsafe static void ReleaseYh(std.yh* target)
    {
    }

    internal unsafe static std.yf* ApplyFloatRangeYf(std.yf* target, std.db tag, Parameters.FloatRange* source)
    {
        igw((Parameters.FloatRange*)target, source);
        return target;
    }

    internal unsafe static std.yf* ApplyIntRangeYf(std.yf* target, std.dc tag, Parameters.IntRange* source)
    {
        igx((Parameters.IntRange*)target, source);
        return target;
    }

    internal unsafe static std.yf* ApplyStringRangeYf(std.yf* target, std.dd tag, Parameters.StringRange* source)
    {
        igy((Parameters.StringRange*)target, source);
        return target;
    }

    internal unsafe static std.yf* ApplyFloatRangeYfCopy(std.yf* target, std.db tag, Parameters.FloatRange* source)
    {
        igw((Parameters.FloatRange*)target, source);
        return target;
    }

    internal unsafe static std.yf* ApplyIntRangeYfCopy(std.yf* target, std.dc tag, Parameters.IntRange* source)
    {
        igx((Parameters.IntRange*)target, source);
        return target;
    }

    internal unsafe static std.yf* ApplyStringRangeYfCopy(std.yf* target, std.dd tag, Parameters.StringRange* source)
    {
        igy((Parameters.StringRange*)target, source);
        return target;
    }

    /// <summary>
    /// Reads the first 8 bytes of target and passes them to mba alongside target itself and source.
    /// </summary>
    internal unsafe static std.aea* ResolveXoValueCore(std.xo* target, std.agi* source)
    {
        long first = *(long*)target;
        return mba((std.aaa*)target, first, source);
    }

    internal unsafe static void ReleaseYf(std.yf* target)
    {
    }

    internal unsafe static std.yd* ApplyIntRangeYd(std.yd* target, std.db tag, Parameters.IntRange* source)
    {
        igx((Parameters.IntRange*)target, source);
        return target;
    }

    internal unsafe static std.yd* ApplyStringRangeYd(std.yd* target, std.dc tag, Parameters.StringRange* source)
    {
        igy((Parameters.StringRange*)target, source);
        return target;
    }

    internal unsafe static std.yd* ApplyIntRangeYdCopy(std.yd* target, std.db tag, Parameters.IntRange* source)
    {
        igx((Parameters.IntRange*)target, source);
        return target;
    }

    internal unsafe static std.yd* ApplyStringRangeYdCopy(std.yd* target, std.dc tag, Parameters.StringRange* source)
    {
        igy((Parameters.StringRange*)target, source);
        return target;
    }

    internal unsafe static std.agi* PassThroughAgi(std.agi* _Arg)
    {
        return _Arg;
    }

    internal unsafe static void ReleaseZy(std.zy* target, std.aea* _Ptr)
    {
    }

    internal unsafe static void ReleaseYd(std.yd* target)
    {
    }

    internal unsafe static std.yb* ApplyStringRangeYb(std.yb* target, std.db tag, Parameters.StringRange* source)
    {
        igy((Parameters.StringRange*)target, source);
        return target;
    }

    internal unsafe static std.yb* ApplyStringRangeYbCopy(std.yb* target, std.db tag, Parameters.StringRange* source)
    {
        igy((Parameters.StringRange*)target, source);
        return target;
    }

    internal unsafe static void ReleaseYb(std.yb* target)
    {
    }

    /// <summary>
    /// Packs the original load failure together with the exception raised while recovering from it,
    /// so neither is lost; nestedException is null when the second throw was not an Exception.
    /// </summary>
    internal static void ThrowNestedLoadFailure(Exception innerException, Exception nestedException)
    {
        throw new ModuleLoadExceptionHandlerException("A nested exception occurred after the primary exception that caused the C++ module to fail to load.\n", innerException, nestedException);
    }

    internal static void ThrowModuleLoadException(string errorMessage)
    {
        throw new ModuleLoadException(errorMessage);
    }

    internal static void ThrowModuleLoadException(string errorMessage, Exception innerException)
    {
        throw new ModuleLoadException(errorMessage, innerException);
    }

    /// <summary>
    /// Adds handler to the shared uninitializer's handler list; RegisterUnloadEvents uses it to
    /// hook OnUnloadEvent.
    /// </summary>
    internal static void RegisterUnloadHandler(EventHandler handler)
    {
        ModuleUninitializer._ModuleUninitializer.AddHandler(handler);
    }

    /// <summary>
    /// Returns false when __scrt_native_dllmain_reason is 0 or 1 and true for every other value.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool __scrt_is_safe_for_managed_code()
    {
        uint num = __scrt_native_dllmain_reason;
        if (num == 0 || num == 1)
        {
            return false;
        }
        return true;
    }

    [SecuritySafeCritical]
    internal unsafe static int KeepAliveCookie(void* cookie)
    {
        GC.KeepAlive(int.MaxValue);
        return 0;
    }

    /// <summary>
    /// True when mbp() holds while gwa is clear, or when mbq() holds while gwg is clear and native
    /// startup is still uninitialized. For example, mbp() true and gwa false give true no matter
    /// what the second clause gives.
    /// </summary>
    [SecuritySafeCritical]
    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool IsNativeStartupPending()
    {
        int result;
        if ((mbp() && !gwa) || (mbq() && !gwg && __scrt_current_native_startup_state == __scrt_native_startup_state.__scrt_native_startup_state_uninitialized))
        {
            result = 1;
        }
        else
        {
            result = 0;
        }
        return (byte)result != 0;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool IsInitialized2()
    {
        return gvy;
    }

    /// <summary>
    /// Setting ActiveCount to 0 makes OnUnloadEvent skip its body until the count becomes nonzero
    /// again.
    /// </summary>
    internal static void ResetLoadCounter()
    {
        ActiveCount = 0;
    }

    /// <summary>
    /// Clearing InitCount re-arms OnUnloadEvent: its Interlocked.Exchange lets exactly one caller
    /// through per reset.
    /// </summary>
    internal static void ResetUnloadFlag()
    {
        InitCount = 0;
    }

    internal static void ResetRegisteredFlag()
    {
        IsInitialized = false;
    }

    /// <summary>
    /// These four resets return each progress field to Progress.ManagedInit.
    /// </summary>
    internal static void ResetThreadProgress()
    {
        ThreadProgress = Progress.ManagedInit;
    }

    internal static void ResetStartupProgress()
    {
        StartupProgress = Progress.ManagedInit;
    }

    internal static void ResetLoadProgress()
    {
        LoadProgress = Progress.ManagedInit;
    }

    internal static void ResetShutdownProgress()
    {
        ShutdownProgress = Progress.ManagedInit;
    }

    /// <summary>
    /// Stores the failure text in the support handle before calling mbt, so a later
    /// ReadErrorMessage on the same handle returns it.
    /// </summary>
    [SecuritySafeCritical]
    internal unsafe static void FailDefaultAppDomainInit(LanguageSupport* support)
    {
        WriteErrorMessage((OpaqueHandle*)support, "The C++ module failed to load while attempting to initialize the default appdomain.\n");
        mbt();
    }

    /// <summary>
    /// The failure message is written first so it is in place if the registration throws; the
    /// handler registered is OnUnloadEvent.
    /// </summary>
    [SecurityCritical]
    [DebuggerStepThrough]
    internal unsafe static void RegisterUnloadEvents(LanguageSupport* support)
    {
        WriteErrorMessage((OpaqueHandle*)support, "The C++ module failed to load during registration for the unload events.\n");
        RegisterUnloadHandler(OnUnloadEvent);
    }

    [SecurityCritical]
    internal static void RunAppExitCallback()
    {
        _app_exit_callback();
    }

    /// <summary>
    /// cookie is ignored. After _exit_callback the gwa flag is cleared; _cexit runs and the startup
    /// state returns to uninitialized only when gwd was set, and gwd is then cleared, so a second
    /// call skips _cexit. gwg is cleared in every case.
    /// </summary>
    [SecurityCritical]
    internal unsafe static int RunExitCallbacks(void* cookie)
    {
        _exit_callback();
        gwa = false;
        if (gwd)
        {
            _cexit();
            __scrt_current_native_startup_state = __scrt_native_startup_state.__scrt_native_startup_state_uninitialized;
            gwd = false;
        }
        gwg = false;
        return 0;
    }

    /// <summary>
    /// Runs the app exit callback only while ActiveCount is nonzero, and only for the first caller
    /// after InitCount was last reset to 0.
    /// </summary>
    [SecurityCritical]
    [ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success)]
    [PrePrepareMethod]
    internal static void OnUnloadEvent(object sender, EventArgs e)
    {
        // Interlocked.Exchange sets InitCount to 1 and returns the old value, so two concurrent
        // unload events cannot both run the callbacks.
        if (ActiveCount != 0 && Interlocked.Exchange(ref InitCount, 1) == 0)
        {
            // The decrement happens before the exit callbacks, so lastInstance records whether this
            // was the last live instance; mck runs only once that count reaches zero.
            bool lastInstance = Interlocked.Decrement(ref gwb) == 0;
            RunAppExitCallback();
            if (lastInstance)
            {
                mck();
            }
        }
    }

    /// <summary>
    /// Undoes the gwb increment made by InitializeModule and runs the same exit sequence as
    /// OnUnloadEvent, without the ActiveCount and InitCount checks.
    /// </summary>
    [ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success)]
    [SecurityCritical]
    [DebuggerStepThrough]
    internal unsafe static void HandleUnloadFailure(LanguageSupport* support, Exception innerException)
    {
        try
        {
            // mck runs only when this decrement brings gwb to zero.
            bool lastInstance = Interlocked.Decrement(ref gwb) == 0;
            RunAppExitCallback();
            if (lastInstance)
            {
                mck();
            }
        }
        catch (Exception nestedException)
        {
            // A failure during the rollback is rethrown as ModuleLoadExceptionHandlerException,
            // wrapping innerException as the primary cause.
            ThrowNestedLoadFailure(innerException, nestedException);
        }
        catch
        {
            ThrowNestedLoadFailure(innerException, null);
        }
    }

    /// <summary>
    /// Must run before any ReadErrorMessage or WriteErrorMessage on support, since those read a
    /// GCHandle value from its first 8 bytes; the handle starts with a null target.
    /// </summary>
    [SecurityCritical]
    internal unsafe static LanguageSupport* InitializeHandle(LanguageSupport* support)
    {
        AllocGcHandle((OpaqueHandle*)support);
        return support;
    }

    [SecurityCritical]
    internal unsafe static void FreeHandle(LanguageSupport* support)
    {
        FreeGcHandle((OpaqueHandle*)support);
    }

    /// <summary>
    /// Precondition: support already holds a handle from InitializeHandle. On any failure the
    /// thrown ModuleLoadException carries whatever message the handle holds at that moment, with
    /// the original exception as its inner exception.
    /// </summary>
    [DebuggerStepThrough]
    [SecurityCritical]
    [ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success)]
    internal unsafe static void InitializeModule(LanguageSupport* support)
    {
        bool gwbIncremented = false;
        RuntimeHelpers.PrepareConstrainedRegions();
        try
        {
            // The generic failure text is stored before any work begins, so a failure anywhere
            // below reports at least this message.
            WriteErrorMessage((OpaqueHandle*)support, "The C++ module failed to load.\n");
            RuntimeHelpers.PrepareConstrainedRegions();
            // The increment sits in a finally block so it cannot be cut off by a thread abort
            // between the increment and setting gwbIncremented; gwbIncremented then tells the catch
            // blocks whether gwb must be rolled back.
            try
            {
            }
            finally
            {
                Interlocked.Increment(ref gwb);
                gwbIncremented = true;
            }
            // mch runs only after gwb has been counted, so a failure inside it is always rolled
            // back by the catch blocks.
            mch(support);
        }
        catch (Exception ex)
        {
            // When the failure came before the increment completed, gwb was never raised, so there
            // is nothing to roll back.
            if (gwbIncremented)
            {
                HandleUnloadFailure(support, ex);
            }
            // ThrowModuleLoadException always throws, so control never leaves this block normally.
            ThrowModuleLoadException(ReadErrorMessage((OpaqueHandle*)support), ex);
        }
        catch
        {
            if (gwbIncremented)
            {
                HandleUnloadFailure(support, null);
            }
            ThrowModuleLoadException(ReadErrorMessage((OpaqueHandle*)support), null);
        }
    }

    /// <summary>
    /// The first 8 bytes at handle hold a GCHandle value; its target is cast to string. A zeroed
    /// slot, as left by FreeGcHandle, makes the GCHandle conversion throw
    /// InvalidOperationException.
    /// </summary>
    [SecuritySafeCritical]
    internal unsafe static string ReadErrorMessage(OpaqueHandle* handle)
    {
        IntPtr ptr = new IntPtr(*(long*)handle);
        GCHandle gCHandle = (GCHandle)ptr;
        return (string)gCHandle.Target;
    }

    /// <summary>
    /// Replaces the handle's target with message and returns the same handle pointer, so the
    /// GCHandle itself stays allocated and only what it refers to changes.
    /// </summary>
    [DebuggerStepThrough]
    [SecurityCritical]
    internal unsafe static OpaqueHandle* WriteErrorMessage(OpaqueHandle* handle, string message)
    {
        IntPtr ptr = new IntPtr(*(long*)handle);
        GCHandle gCHandle = (GCHandle)ptr;
        gCHandle.Target = message;
        return handle;
    }

    [DebuggerStepThrough]
    [SecurityCritical]
    internal unsafe static void FreeGcHandle(OpaqueHandle* handle)
    {
        IntPtr ptr = new IntPtr(*(long*)handle);
        GCHandle gCHandle = (GCHandle)ptr;
        // After freeing, the slot is zeroed so a later read of the same slot cannot reach a
        // released handle.
        gCHandle.Free();
        *(long*)handle = 0L;
    }

    /// <summary>
    /// Allocates a normal GCHandle with a null target and writes its 8-byte value into the slot at
    /// handle.
    /// </summary>
    [DebuggerStepThrough]
    [SecuritySafeCritical]
    internal unsafe static OpaqueHandle* AllocGcHandle(OpaqueHandle* handle)
    {
        IntPtr ptr = (IntPtr)GCHandle.Alloc(null);
        *(long*)handle = (long)ptr.ToPointer();
        return handle;
    }

    /// <summary>
    /// Widens count to ulong and calls the other __ehvec_dtor overload with the same pointer,
    /// element size and destructor.
    /// </summary>
    [SecurityCritical]
    [ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success)]
    internal unsafe static void __ehvec_dtor(void* ptr, ulong size, int count, delegate*<void*, void> destructor)
    {
        __ehvec_dtor(ptr, size, (ulong)count, destructor);
    }

    /// <summary>
    /// Returns null when FiberContext is null; otherwise it returns the GCHandle built from
    /// FiberContext, boxed as a ValueType, and not the object that handle refers to.
    /// </summary>
    [DebuggerStepThrough]
    [SecurityCritical]
    internal unsafe static System.ValueType GetManagedValue()
    {
        if (FiberContext != null)
        {
            IntPtr ptr = new IntPtr(FiberContext);
            return (System.ValueType)GCHandle.FromIntPtr(ptr);
        }
        return null;
    }

    /// <summary>
    /// FiberContext is cleared before value is passed to mcx, so GetManagedValue returns null from
    /// this point on.
    /// </summary>
    [SecurityCritical]
    [DebuggerStepThrough]
    internal unsafe static void SetManagedValue(object value)
    {
        FiberContext = null;
        mcx(value);
    }

    /// <summary>
    /// True exactly when mcy() returns a non-null object.
    /// </summary>
    [SecurityCritical]
    [DebuggerStepThrough]
    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool HasManagedValue()
    {
        int result;
        if (mcy() == null)
        {
            result = 0;
        }
        else
        {
            result = 1;
        }
        return (byte)result != 0;
    }

    /// <summary>
    /// The first call, when no managed value exists yet, installs a fresh object and restarts
    /// ExitCode at 0, so ExitCode counts nested calls starting from 1.
    /// </summary>
    [SecurityCritical]
    [DebuggerStepThrough]
    internal static void IncrementLockDepth()
    {
        if (!HasManagedValue())
        {
            SetManagedValue(new object());
            ExitCode = 0;
        }
        ExitCode++;
    }

    /// <summary>
    /// Must be paired with an earlier IncrementLockDepth; when ExitCode drops back to 0, mcz is
    /// called.
    /// </summary>
    [SecurityCritical]
    [DebuggerStepThrough]
    internal static void DecrementLockDepth()
    {
        // A call with no matching increment makes ExitCode negative, so mcz is not reached on that
        // call.
        ExitCode--;
        if (ExitCode == 0)
        {
            mcz();
        }
    }

    [SecurityCritical]
    [DebuggerStepThrough]
    internal static void EnterMonitor()
    {
        Monitor.Enter(mcy());
    }

    [SecurityCritical]
    [DebuggerStepThrough]
    internal static void ExitMonitor()
    {
        Monitor.Exit(mcy());
    }

    /// <summary>
    /// Enters the monitor on the object mcy() returns, but only when such an object exists; the
    /// return value tells whether the monitor was entered.
    /// </summary>
    [SecurityCritical]
    [DebuggerStepThrough]
    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool TryEnterMonitor()
    {
        bool result = false;
        if (HasManagedValue())
        {
            EnterMonitor();
            result = true;
        }
        return result;
    }

    [SecurityCritical]
    [DebuggerStepThrough]
    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool TryExitMonitor()
    {
        bool result = false;
        if (HasManagedValue())
        {
            ExitMonitor();
            result = true;
        }
        return result;
    }

    /// <summary>
    /// Raises the depth first, which installs the object if it is missing, then reports whether an
    /// object is now present.
    /// </summary>
    [DebuggerStepThrough]
    [SecurityCritical]
    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool IncrementAndCheckLockDepth()
    {
        IncrementLockDepth();
        return HasManagedValue();
    }

    [SecurityCritical]
    [DebuggerStepThrough]
    internal static void ReleaseLockDepth()
    {
        DecrementLockDepth();
    }

    /// <summary>
    /// Returns 1 only when a managed value exists after the depth increment; otherwise the list
    /// pointers are left as they are and 0 is returned.
    /// </summary>
    [DebuggerStepThrough]
    [SecurityCritical]
    internal unsafe static int _initatexit_m()
    {
        int result = 0;
        if (IncrementAndCheckLockDepth() == true)
        {
            // 256 bytes hold 32 pointer-sized entries of 8 bytes, which matches the size of 32
            // stored below.
            IntPtr ptr = Marshal.AllocHGlobal(256);
            gyh = (delegate*<void>*)EncodePointer(ptr.ToPointer());
            gyl = gyh;
            // Begin and end start equal, marking an empty list with room for 32 entries.
            gyi = 32uL;
            result = 1;
        }
        return result;
    }

    /// <summary>
    /// Same setup as _initatexit_m for the app-domain list, except that it returns 1 even when no
    /// managed value is present.
    /// </summary>
    [DebuggerStepThrough]
    [SecurityCritical]
    internal unsafe static int _initatexit_app_domain()
    {
        if (IncrementAndCheckLockDepth() == true)
        {
            IntPtr ptr = Marshal.AllocHGlobal(256);
            __onexitbegin_app_domain = (delegate*<void>*)EncodePointer(ptr.ToPointer());
            __onexitend_app_domain = __onexitbegin_app_domain;
            __exit_list_size_app_domain = 32uL;
        }
        return 1;
    }

    [DebuggerStepThrough]
    internal static ModuleHandle GetThisModuleHandle()
    {
        return typeof(ThisModule).Module.ModuleHandle;
    }

    /// <summary>
    /// The pointer value is taken as a metadata method token: (int)(nint) keeps its low 32 bits,
    /// which are resolved against this module's handle before the callable function pointer is
    /// returned.
    /// </summary>
    [DebuggerStepThrough]
    [SecurityCritical]
    internal unsafe static delegate*<void*> ResolveMethodPointer(delegate*<void*> methodToken)
    {
        IntPtr functionPointer = GetThisModuleHandle().ResolveMethodHandle((int)(nint)methodToken).GetFunctionPointer();
        return (delegate*<void*>)functionPointer.ToPointer();
    }
}
namespace ForgeParametersCLR
{
    /// <summary>
    /// Holds the units a quantity may be given in and the unit it is stored in. The list reference
    /// is kept as passed, so later changes a caller makes to it show through getApplicableUnits.
    /// </summary>
    public class Measurable : IDisposable
    {
        private List<Unit> applicableUnits;

        private Unit storageUnit;

        public Measurable(List<Unit> applicableUnits, Unit storageUnit)
        {
            this.applicableUnits = applicableUnits;
            this.storageUnit = storageUnit;
        }

        public List<Unit> getApplicableUnits()
        {
            return applicableUnits;
        }

        public Unit getStorageUnit()
        {
            return storageUnit;
        }

        /// <summary>
        /// Does nothing here; the public Dispose calls it with true so subclasses can release their
        /// own resources.
        /// </summary>
        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposable)
        {
        }

        /// <summary>
        /// Disposal has no effect on the stored fields; SuppressFinalize stops a finalizer from
        /// running for this instance.
        /// </summary>
        public void Dispose()
        {
            Dispose(disposable: true);
            GC.SuppressFinalize(this);
            GC.KeepAlive(this);
        }
    }
    /// <summary>
    /// The private constructor is the only constructor, so no instance can be created.
    /// </summary>
    public sealed class StringConvert
    {
        private StringConvert()
        {
        }
    }
    /// <summary>
    /// Bundles a type id, a display name and a SchemaFormat, all fixed at construction and returned
    /// unchanged.
    /// </summary>
    public class Taxon : IDisposable
    {
        private string typeId;

        private string name;

        private SchemaFormat schemaFormat;

        public Taxon(string typeId, string name, SchemaFormat schemaFormat)
        {
            this.typeId = typeId;
            this.name = name;
            this.schemaFormat = schemaFormat;
        }

        public string getTypeId()
        {
            return typeId;
        }

        public string getName()
        {
            return name;
        }

        public SchemaFormat getSchemaFormat()
        {
            return schemaFormat;
        }

        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposable)
        {
        }

        public void Dispose()
        {
            Dispose(disposable: true);
            GC.SuppressFinalize(this);
            GC.KeepAlive(this);
        }
    }
    /// <summary>
    /// Holds one base type id, returned unchanged.
    /// </summary>
    public class AnyOf : IDisposable
    {
        private string baseTypeId;

        public AnyOf(string baseTypeId)
        {
            this.baseTypeId = baseTypeId;
        }

        public string getBaseTypeId()
        {
            return baseTypeId;
        }

        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposable)
        {
        }

        public void Dispose()
        {
            Dispose(disposable: true);
            GC.SuppressFinalize(this);
            GC.KeepAlive(this);
        }
    }
    /// <summary>
    /// Holds a list of type ids by reference, as passed to the constructor.
    /// </summary>
    public class OneOf : IDisposable
    {
        private List<string> typeIds;

        public OneOf(List<string> typeIds)
        {
            this.typeIds = typeIds;
        }

        public List<string> getTypeIds()
        {
            return typeIds;
        }

        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposable)
        {
        }

        public void Dispose()
        {
            Dispose(disposable: true);
            GC.SuppressFinalize(this);
            GC.KeepAlive(this);
        }
    }
    /// <summary>
    /// Each constructor sets exactly one of oneOf, anyOf or valueTypeId, so the two getters for the
    /// other choices return null.
    /// </summary>
    public class ValueType : IDisposable
    {
        private LegacyPrimitiveType? legacyPrimitiveType;

        private string valueTypeId;

        private AnyOf anyOf;

        private OneOf oneOf;

        public ValueType(OneOf oneOf)
        {
            this.oneOf = oneOf;
        }

        public ValueType(AnyOf anyOf)
        {
            this.anyOf = anyOf;
        }

        public ValueType(string valueTypeId)
        {
            this.valueTypeId = valueTypeId;
        }

        public LegacyPrimitiveType? getLegacyPrimitiveType()
        {
            return legacyPrimitiveType;
        }

        public string getValueTypeId()
        {
            return valueTypeId;
        }

        public AnyOf getAnyOf()
        {
            return anyOf;
        }

        public OneOf getOneOf()
        {
            return oneOf;
        }

        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposable)
        {
        }

        public void Dispose()
        {
            Dispose(disposable: true);
            GC.SuppressFinalize(this);
            GC.KeepAlive(this);
        }
    }
    public class Version
    {
        public enum TagType
        {
            String,
            Number
        }

        /// <summary>
        /// The stored object can be a string or a boxed value type; a default Tag holds null, so
        /// Type and ToString on it throw NullReferenceException.
        /// </summary>
        public struct Tag
        {
            private object tag;

            /// <summary>
            /// Any value type is accepted here, but Type and ToNumber recognize only uint, so a Tag
            /// built from a boxed int throws InvalidCastException on those calls.
            /// </summary>
            public Tag(System.ValueType number)
            {
                tag = number;
            }

            public Tag(string @string)
            {
                tag = @string;
            }

            /// <summary>
            /// String for a string tag and Number for a uint tag; any other stored type throws
            /// InvalidCastException.
            /// </summary>
            public TagType Type
            {
                get
                {
                    if (tag.GetType() == typeof(string))
                    {
                        return TagType.String;
                    }
                    if (tag.GetType() == typeof(uint))
                    {
                        return TagType.Number;
                    }
                    throw new InvalidCastException();
                }
            }

            public System.ValueType ToNumber()
            {
                if (tag.GetType() == typeof(uint))
                {
                    return (System.ValueType)tag;
                }
                throw new InvalidCastException();
            }

            /// <summary>
            /// The tag's value: the string, or the number in decimal.
            /// </summary>
            public override string ToString()
            {
                return tag.ToString();
            }
        }

        /// <summary>
        /// Keeps pre-release tags in insertion order; that order is used by ToString and by both
        /// enumerators.
        /// </summary>
        public class PreRelease : IEnumerable<Tag>
        {
            private List<Tag> tags = new List<Tag>();

            public static unsafe PreRelease CreateMgd(Autodesk.Platform.Schema.Version.PreRelease* native)
            {
                PreRelease result = null;
                // hcn sets result to the managed copy of the native tags.
                Module1.hcn(native, ref result);
                return result;
            }

            /// <summary>
            /// True for a new PreRelease or one copied from native data with no tags.
            /// </summary>
            public bool Empty
            {
                [return: MarshalAs(UnmanagedType.U1)]
                get
                {
                    return tags.Count == 0;
                }
            }

            /// <summary>
            /// Returns this so calls chain, for example new
            /// PreRelease().AddTag("alpha").AddTag(1u), whose ToString gives "alpha.1"; passing an
            /// int literal stores a boxed int, which Tag.Type rejects.
            /// </summary>
            public PreRelease AddTag(System.ValueType integerTag)
            {
                tags.Add(new Tag(integerTag));
                return this;
            }

            public PreRelease AddTag(string stringTag)
            {
                tags.Add(new Tag(stringTag));
                return this;
            }

            public override string ToString()
            {
                string result = "";
                bool separate = false;
                foreach (Tag tag in tags)
                {
                    if (separate)
                    {
                        result += ".";
                    }
                    else
                    {
                        separate = true;
                    }
                    // Tags are joined with "." with no leading separator, for example tags "alpha"
                    // and 1 give "alpha.1", and no tags give "".
                    result += tag.ToString();
                }
                return result;
            }

            /// <summary>
            /// The generic enumerator is a TagEnumerator, while the non-generic GetEnumerator below
            /// returns the list's own enumerator, so the two behave differently if tags change
            /// during enumeration.
            /// </summary>
            public virtual IEnumerator<Tag> GetEnumeratorBase()
            {
                return new TagEnumerator(tags);
            }

            IEnumerator<Tag> IEnumerable<Tag>.GetEnumerator()
            {
                return GetEnumeratorBase();
            }

            public virtual IEnumerator GetEnumerator()
            {
                return tags.GetEnumerator();
            }

            /// <summary>
            /// Walks the shared tag list by index, so tags added while it runs are seen too.
            /// </summary>
            public class TagEnumerator : IEnumerator<Tag>
            {
                private int index;

                private List<Tag> tags;

                public TagEnumerator(List<Tag> tags)
                {
                    // Starts before the first element; Current read before MoveNext indexes -1 and
                    // throws ArgumentOutOfRangeException.
                    index = -1;
                    this.tags = tags;
                }

                /// <summary>
                /// For two tags, the calls give true, true, then false; index is clamped to Count,
                /// so any later calls keep returning false until Reset.
                /// </summary>
                [return: MarshalAs(UnmanagedType.U1)]
                public virtual bool MoveNext()
                {
                    index++;
                    if (tags.Count <= index)
                    {
                        index = tags.Count;
                        return false;
                    }
                    return true;
                }

                public virtual void Reset()
                {
                    index = -1;
                }

                /// <summary>
                /// Reads the list at index with no check, so it throws ArgumentOutOfRangeException
                /// before the first MoveNext or after the last one.
                /// </summary>
                public virtual Tag Current
                {
                    get
                    {
                        return tags[index];
                    }
                }

                object IEnumerator.Current
                {
                    get
                    {
                        return tags[index];
                    }
                }

                protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposable)
                {
                }

                public void Dispose()
                {
                    Dispose(disposable: true);
                    GC.SuppressFinalize(this);
                    GC.KeepAlive(this);
                }
            }
        }

        /// <summary>
        /// Describes a version constraint by major, minor, patch, pre-release tags and a criterion;
        /// instances come only from the static factories or from CreateMgd, because the constructor
        /// is private.
        /// </summary>
        public class Range
        {
            private uint major;

            private uint minor;

            private uint patch;

            private PreRelease tags;

            private Autodesk.Platform.Schema.Version.Criteria criterion;

            /// <summary>
            /// The four factories differ only in the criterion they pass; tags is stored as given
            /// and may be null.
            /// </summary>
            public static Range Exact(uint major, uint minor, uint patch, PreRelease tags)
            {
                return new Range(major, minor, patch, tags, Autodesk.Platform.Schema.Version.Criteria.Exact);
            }

            public static Range GreaterThanOrEqual(uint major, uint minor, uint patch, PreRelease tags)
            {
                return new Range(major, minor, patch, tags, Autodesk.Platform.Schema.Version.Criteria.GreaterThanOrEqual);
            }

            public static Range GreaterThanOrEqualToMinor(uint major, uint minor, uint patch, PreRelease tags)
            {
                return new Range(major, minor, patch, tags, Autodesk.Platform.Schema.Version.Criteria.GreaterThanOrEqualToMinor);
            }

            public static Range GreaterThanOrEqualToPatch(uint major, uint minor, uint patch, PreRelease tags)
            {
                return new Range(major, minor, patch, tags, Autodesk.Platform.Schema.Version.Criteria.GreaterThanOrEqualToPatch);
            }

            /// <summary>
            /// The pre-release tags are converted first through hcn, and the number fields and
            /// criterion are then read from the same native range.
            /// </summary>
            public static unsafe Range CreateMgd(Autodesk.Platform.Schema.Version.Range* native)
            {
                Autodesk.Platform.Schema.Version.PreRelease* nativeTags = Module1.GetRangePreRelease(native);
                PreRelease preRelease = null;
                // hcn sets preRelease to the managed copy of the range's native tags.
                Module1.hcn(nativeTags, ref preRelease);
                return new Range(Module1.GetRangeMajor(native), Module1.GetRangeMinor(native), Module1.GetRangePatch(native), preRelease, Module1.GetRangeCriteria(native));
            }

            public uint Major
            {
                get
                {
                    return major;
                }
            }

            public uint Minor
            {
                get
                {
                    return minor;
                }
            }

            public uint Patch
            {
                get
                {
                    return patch;
                }
            }

            public PreRelease PreRelease
            {
                get
                {
                    return tags;
                }
            }

            public Autodesk.Platform.Schema.Version.Criteria Criterion
            {
                get
                {
                    return criterion;
                }
            }

            /// <summary>
            /// All five values are stored as passed and cannot change afterwards, since the class
            /// has getters only.
            /// </summary>
            private Range(uint major, uint minor, uint patch, PreRelease tags, Autodesk.Platform.Schema.Version.Criteria criterion)
            {
                this.major = major;
                this.minor = minor;
                this.patch = patch;
                this.tags = tags;
                this.criterion = criterion;
            }
        }
    }
}
