/*
 * Wraps a native landscape-travel handle so C# code can pass TravelInput values to Update, which
 * returns a lifted Travel, and can call Reset. Lifetime is tracked by a counter: 1 for the owner
 * plus one per running call. Destroy drops the owner's share once, and the decrement that reaches
 * zero frees the handle. FfiConverterTypeLandscapeTravel passes instances as 8-byte handles,
 * cloning on Lower and wrapping a new object on Lift.
 */
using System;
using System.Threading;

namespace uniffi.misavo {

internal interface ILandscapeTravel {
    void Reset();
    Travel Update(TravelInput input);
}

internal class LandscapeTravel : ILandscapeTravel, IDisposable {
    protected ulong pointer;
    private int _wasDestroyed = 0;
    /// <summary>
    /// Starts at 1 for the owner's share; CallWithPointer raises it for the length of each native
    /// call.
    /// </summary>
    private long _callCounter = 1;

    public LandscapeTravel(ulong pointer)
    {
        this.pointer = pointer;
    }

    ~LandscapeTravel()
    {
        Destroy();
    }

    public LandscapeTravel() : this( _UniffiHelpers.RustCall(_UniFFILib.uniffi_misavo_fn_constructor_landscapetravel_new) )
    {
    }

    protected void FreeRustArcPtr()
    {
        _UniffiHelpers.RustCall((ref UniffiRustCallStatus _status) => _UniFFILib.uniffi_misavo_fn_free_landscapetravel(pointer, ref _status));
    }

    protected ulong CloneRustArcPtr()
    {
        return _UniffiHelpers.RustCall((ref UniffiRustCallStatus _status) => _UniFFILib.uniffi_misavo_fn_clone_landscapetravel(pointer, ref _status));
    }

    public void Destroy()
    {
        // The flag ensures that Dispose followed by the finalizer releases the owner's share only
        // once.
        if (Interlocked.CompareExchange(ref _wasDestroyed, 1, 0) == 0)
        {
            if (Interlocked.Decrement(ref _callCounter) == 0)
            {
                FreeRustArcPtr();
            }
        }
    }

    public void Dispose()
    {
        Destroy();
        GC.SuppressFinalize(this);
    }

    private void IncrementCallCounter()
    {
        long newCount;
        long oldCount;
        do
        {
            // Reading and then compare-and-swapping keeps the zero check and the increment as one
            // step, so a counter already at 0 is never raised again.
            oldCount = Interlocked.Read(ref _callCounter);
            if (oldCount == 0)
            {
                throw new ObjectDisposedException(String.Format("'{0}' object has already been destroyed", GetType().Name));
            }
            if (oldCount == long.MaxValue)
            {
                throw new OverflowException(String.Format("'{0}' call counter would overflow", GetType().Name));
            }
            newCount = oldCount + 1;
        }
        while (Interlocked.CompareExchange(ref _callCounter, newCount, oldCount) != oldCount);
    }

    private void DecrementCallCounter()
    {
        if (Interlocked.Decrement(ref _callCounter) == 0)
        {
            FreeRustArcPtr();
        }
    }

    internal void CallWithPointer(System.Action<ulong> action)
    {
        IncrementCallCounter();
        try
        {
            action(CloneRustArcPtr());
        }
        finally
        {
            DecrementCallCounter();
        }
    }

    internal T CallWithPointer<T>(Func<ulong, T> func)
    {
        IncrementCallCounter();
        try
        {
            // func gets a cloned handle. The finally releases this call's share even if the native
            // call or the lifting of its result throws.
            return func(CloneRustArcPtr());
        }
        finally
        {
            DecrementCallCounter();
        }
    }

    public void Reset() =>
        CallWithPointer(thisPtr =>
            _UniffiHelpers.RustCall((ref UniffiRustCallStatus _status) =>
        _UniFFILib.uniffi_misavo_fn_method_landscapetravel_reset(
            thisPtr, ref _status)
    ));

    /// <summary>
    /// The input is lowered and the raw result lifted into a Travel inside CallWithPointer, so the
    /// handle stays counted until lifting finishes.
    /// </summary>
    public Travel Update(TravelInput input) =>
        CallWithPointer(thisPtr =>
            FfiConverterTypeTravel.INSTANCE.Lift(_UniffiHelpers.RustCall((ref UniffiRustCallStatus _status) =>
        _UniFFILib.uniffi_misavo_fn_method_landscapetravel_update(
            thisPtr,
            FfiConverterTypeTravelInput.INSTANCE.Lower(input), ref _status)
    )));

}

internal class FfiConverterTypeLandscapeTravel: FfiConverter<LandscapeTravel, ulong> {
    public static FfiConverterTypeLandscapeTravel INSTANCE = new FfiConverterTypeLandscapeTravel();

    public override ulong Lower(LandscapeTravel value)
    {
        // Returns a fresh clone, and throws ObjectDisposedException once the counter has reached
        // 0.
        return value.CallWithPointer(thisPtr => thisPtr);
    }

    public override LandscapeTravel Lift(ulong value)
    {
        // The new wrapper owns the handle with a counter of 1 and frees it on Destroy or
        // finalization.
        return new LandscapeTravel(value);
    }

    public override LandscapeTravel Read(BigEndianStream stream)
    {
        return Lift(stream.ReadULong());
    }

    public override int AllocationSize(LandscapeTravel value)
    {
        return 8;
    }

    public override void Write(LandscapeTravel value, BigEndianStream stream)
    {
        stream.WriteULong(Lower(value));
    }
}
}
