/*
 * Collects shared integer result, status and flag constants, a plain holder for page rendering
 * settings, and a helper that blocks on a wait handle in slices of at most 100 so that an optional
 * ready predicate can end the wait early. Each HandleWaiter.WaitFor overload forwards to the
 * three-argument form. That form pairs the handle wait with a WaitPoller, which limits how often
 * the predicate is called. The idle event it falls back to is one static instance shared by all
 * callers.
 */
#region Using directives

using System;
using System.Threading;

using VELTELIX.Pdf;

#endregion

namespace Pdf.Internal{
/// <summary>
/// The hex error values exceed int.MaxValue, so unchecked casts turn them into negative ints, while
/// the status values stay uint.
/// </summary>
internal class ResultCodes {
public const int ResultOk = 0;
public const int ResultTrue = 1;
public const int ErrorNotImplemented = unchecked((int)0x80004001L);
public const int ErrorInvalidState = unchecked((int)0x80004002L);
public const int ErrorInvalidArgument = unchecked((int)0x80070057L);
public const int ErrorAbortRequested = unchecked((int)0x80004004L);
public const uint StatusBase = 2148270848U;
public const uint StatusNext = 2148271104U;
public const uint StatusLast = 2148271360U;
public const uint StatusCode01 = 2148270082U;
public const uint StatusCode02 = 2148270083U;
public const uint StatusCode03 = 2148270084U;
public const uint StatusCode04 = 2148270085U;
public const uint StatusCode05 = 2148270086U;
public const uint StatusCode06 = 2148270087U;
public const uint StatusCode07 = 2148270088U;
public const uint StatusCode08 = 2148270089U;
public const uint StatusCode09 = 2148270090U;
public const uint StatusCode10 = 2148270091U;
public const uint StatusCode11 = 2148270092U;
public const uint StatusCode12 = 2148270093U;
public const uint StatusCode13 = 2148270094U;
public const uint StatusCode14 = 2148270095U;
public const uint StatusCode15 = 2148270096U;
public const uint StatusCode16 = 2148270097U;
public const uint StatusCode17 = 2148270098U;
public const uint StatusCode18 = 2148270099U;
public const uint StatusCode19 = 2148270100U;
public const uint StatusCode20 = 2148270101U;
public const uint StatusCode21 = 2148270102U;
public const uint StatusCode22 = 2148270103U;
public const uint StatusCode23 = 2148270104U;
public const uint StatusCode24 = 2148270105U;
public const uint StatusReserved1 = 2148270336U;
public const uint StatusReserved2 = 2148270592U;
public const int PaddingSize = 12;
public const int ErrorCodeNegative = -5512;
public const uint FlagBit04 = 1u << 4;
public const uint FlagBit05 = 1u << 5;
public const uint FlagBit06 = 1u << 6;
public const uint FlagBit07 = 1u << 7;
public const uint FlagBit08 = 1u << 8;
public const uint FlagBit09 = 1u << 9;
public const uint FlagBit10 = 1u << 10;
public const uint FlagBit11 = 1u << 11;
public const uint FlagBit12 = 1u << 12;
public const uint FlagBit13 = 1u << 13;
public const uint FlagBit14 = 1u << 14;
public const uint FlagBit15 = 1u << 15;
public const uint FlagBit16 = 1u << 16;
public const uint FlagBit17 = 1u << 17;
public const uint FlagBit18 = 1u << 18;
public const uint FlagBit19 = 1u << 19;
public const uint FlagBit28 = 1u << 28;
public const uint FlagBit29 = 1u << 29;
public const uint FlagBit30 = 1u << 30;
public const uint FlagBit31 = 1u << 31;
public const uint FlagHighBitAlias = 1u << 31;
public const uint FlagBit13Copy = 1u << 13;
/// <summary>
/// FlagMaskA combines bits 12 and 10 (4096 + 1024 = 5120), and FlagMaskB combines bits 12 and 9
/// (4096 + 512 = 4608).
/// </summary>
public const uint FlagMaskA = (1u << 12 | 1u << 10);
public const uint FlagMaskB = (1u << 12 | 1u << 9);
public const int ModeNone = 0;
public const int ModeThree = 3;
public const int ModeEight = 0x00000008;
public const int ModeFour = 0x00000004;
public const int ModeTwo = 0x00000002;
}

/// <summary>
/// A mutable bag of rendering inputs with public fields; the numeric fields start at zero and the
/// reference fields stay null until a caller fills them.
/// </summary>
internal class PageRenderContext
{
    public float Zoom;

    public int FirstPage = 0;

    public int OffsetX = 0;

    public int OffsetY = 0;

    public int PageCount;

    public int Rotation;

    public PageSlice[] Regions = null;

    public LayoutSpan[] Spans;

    public PdfDocument Document;

    public HtmlBox Options = null;

    public RectangleIndex Style = null;

    public string Label;

    public StructTreeRebuilder.StructContentMap Cache;
}

internal class HandleWaiter
{
    private const uint Infinite = 0xFFFFFFFF;
    private const uint WaitObject0 = 0;
    private const uint WaitAbandoned = 0x00000080;
    private const uint WaitObject0Copy = 0;
    private const uint WaitAbandonedCopy = 0x00000080;
    private const uint WaitFailed = 0xFFFFFFFF;
    /// <summary>
    /// Used by every call that passes no handle; nothing shown ever sets it, so such waits end only
    /// by timeout or by the predicate.
    /// </summary>
    private static ManualResetEvent idleEvent = new ManualResetEvent(false);

    /// <summary>
    /// Waits with no time limit and no predicate, returning only once the handle is signaled.
    /// </summary>
    public static bool WaitFor(WaitHandle handle)
    {
        return WaitFor(handle, -1, null);
    }

    /// <summary>
    /// Waits on the idle event for the given time and returns false when it runs out; a negative
    /// timeout keeps looping with no limit.
    /// </summary>
    public static bool WaitFor(int timeout)
    {
        return WaitFor(null, timeout, null);
    }

    /// <summary>
    /// Returns true only if the handle is signaled, and false on timeout or when the predicate
    /// reports true; a timeout of zero skips the loop and returns false without checking the
    /// handle.
    /// </summary>
    public static bool WaitFor(WaitHandle handle, int timeout, ReadyPredicate predicate)
    {
        IntPtr[] handles = new IntPtr[1];
        if (handle == null)
        {
            handle = idleEvent;
        }
        handles[0] = handle.SafeWaitHandle.DangerousGetHandle();
        ElapsedTimer timer = new ElapsedTimer();
        timer.Start();
        int elapsed = 0;
        WaitPoller poller = new WaitPoller(predicate);
        // A negative timeout means no limit, and elapsed is refreshed only after each slice, so
        // the total can overshoot: a timeout of 250 gives slices of 100, 100 and 100 and ends near
        // 300.
        while (timeout > elapsed || timeout < 0)
        {
            if (poller.TryPoll())
            {
                return false;
            }

            // Each slice is the whole timeout capped at 100, not the time left, so a timeout of 50
            // waits once for 50, after which elapsed reaches about 50 and the loop ends.
            int slice = timeout;
            if (slice < 0 || slice > 100)
            {
                slice = 100;
            }

            // WaitOne's bool is mapped to 0 for signaled and 258 for timed out, and a timeout
            // simply goes round the loop again.
            int result = handle.WaitOne(slice) ? 0 : 258;
            switch (result)
            {
                case 0: return true; // WAIT_OBJECT_0
                case 1:
                    Thread.Sleep(0);
                    break;
                case 258: // WAIT_TIMEOUT
                    break;
                default: return false;
            }

            elapsed = timer.Elapsed;
        }

        return false;
    }

    /// <summary>
    /// Rate-limits the predicate: it is first called once 100 has passed since construction, and at
    /// most once per 100 after that.
    /// </summary>
    private class WaitPoller
    {
        private ElapsedTimer timer;
        private ReadyPredicate predicate;

        public WaitPoller(ReadyPredicate predicate)
        {
            this.predicate = predicate;
            if (predicate != null)
            {
                timer = new ElapsedTimer();
                timer.Start();
            }
        }

        public bool TryPoll()
        {
            if (predicate == null)
            {
                return false;
            }

            if (timer.Elapsed < 100)
            {
                return false;
            }

            bool result = predicate();

            // The timer restarts after the call, so the next check waits a full interval even when
            // the predicate itself was slow.
            timer.Start();
            return result;
        }
    }
}

}
