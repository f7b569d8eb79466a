/*
 * Declares leap, mode and stratum value sets and a static class holding one process-wide copy of
 * them, plus a timestamp and handle.
 */
#region USING DIRECTIVES

using System;

#endregion

namespace  TimeSync
{

    /// <summary>
    /// Members take values 0 to 3 in declaration order, so integer casts map by position.
    /// </summary>
    public enum _LeapIndicator
    {
        NoWarning,
        LastMinute61,
        LastMinute59,
        Alarm
    };

    public enum _Mode
    {
        SymmetricActive,
        SymmetricPassive,
        Client,
        Server,
        Broadcast,
        Unknown
    };

    public enum _Stratum
    {
        Unspecified,
        PrimaryReference,
        SecondaryReference,
        Reserved
    };
}

/// <summary>
/// Until assigned, Timestamp is DateTime.MinValue and Handle is IntPtr.Zero.
/// </summary>
internal class SyncState
{
    internal static TimeSync._LeapIndicator Leap;
    internal static TimeSync._Mode Mode;
    internal static TimeSync._Stratum Stratum;
    internal static DateTime Timestamp;
    internal static System.IntPtr Handle;
}
