using System;
using UnityEngine;

public class DailyRewards {

    /// <summary>
    /// Fractional days elapsed. 129,600,000 ms is 1.5 days.
    /// </summary>
    public static float getDaysFrom(long startTime) {
        return ((CurrentTimeMillis - startTime) / 1000f) / 60f / 60f / 24f;
    }

    /// <summary>
    /// Milliseconds since 0001-01-01 UTC from DateTime ticks when offline or before the time
    /// server has answered (network time 0); otherwise the network value as is.
    /// </summary>
    public static long CurrentTimeMillis {
        get {
            if (!Dallefen.NetworkTools.i.INTERNET || Dallefen.NetworkTools.i.networkTime == 0) {
                Debug.Log("LOCAL TIME");
                return DateTime.UtcNow.Ticks / TimeSpan.TicksPerMillisecond;
            } else {
                Debug.Log("INTERNET TIME");
                return Dallefen.NetworkTools.i.networkTime;
            }
        }
    }


}
