/*
 * Small working replacement for the UnbiasedTime plug-in, which gives the time that the daily
 * reward and free gift clocks rest on: here, the device's current time.
 */
using System;

public class UnbiasedTime
{
    public static UnbiasedTime Instance { get; } = new UnbiasedTime();

    public DateTime Now() { return DateTime.Now; }
}
