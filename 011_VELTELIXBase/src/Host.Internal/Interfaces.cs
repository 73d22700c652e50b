namespace Host.Internal
{
    /// <summary>A received response whose payload can be read (implemented by <see cref="PayloadReader{TRecord}"/>).</summary>
    internal interface CrashInfoSource
    {
        byte[] ReadRemainingBytes();

        BinaryDataReader GetReader();
    }

    /// <summary>Marks a response message.</summary>
    internal interface IResponse : CrashInfoSource
    {
    }

    /// <summary>Receives the response of a request sent without waiting (null when the request was canceled).</summary>
    internal interface IResponseCallback
    {
        void Invoke(CrashInfoSource response);
    }

    /// <summary>An object that can write its state into a diagnostic dump.</summary>
    internal interface Dumpable
    {
        void DumpTo(IndentedWriter writer);
    }

    /// <summary>A value that must be released when it leaves a cache.</summary>
    internal interface IReleasable
    {
        void Release();
    }

    /// <summary>A license check implemented in another assembly (see LicenseUtil.TryRunChecker).</summary>
    internal interface ICheckRunner
    {
        bool dsgy();
    }

    /// <summary>Receives primitive values in binary form.</summary>
    internal interface IStringSink
    {
        void Write(bool value);
        void Write(byte value);
        void Write(short value);
        void Write(int value);
        void Write(uint value);
        void Write(string value);
        void Write(float value);
        void Write(long value);
        void Write(byte[] buffer, int index, int count);
        void Write(byte[] buffer);
        void Write(double value);
    }

    /// <summary>Produces a value.</summary>
    internal delegate T Producer<T>();

    /// <summary>A shared empty array.</summary>
    internal static class EmptyArray<T>
    {
        public static readonly T[] Empty = new T[0];
    }
}
