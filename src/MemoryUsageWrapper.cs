using UnityEngine;

public class MemoryUsageWrapper
{
    /* Get used memory. Returns used memory along with order of units (B, KB, MB or GB) as out param. */
    public static long GetUsedMemory(out string units, out long rawBytes)
    {
        rawBytes = AndroidMemoryHelper.GetTotalPss();

        return OptimizeUnits(rawBytes, out units);
    }

    /* Get free disk space. Returns free space along with order of units (B, KB, MB or GB) as out param. */
    public static long GetFreeDiskSpace(out string units, out long rawBytes)
    {
        rawBytes = AndroidMemoryHelper.GetAvailableBytes();

        return OptimizeUnits(rawBytes, out units);
    }

    public static long OptimizeUnits(long bytes, out string units)
    {
        var unit = new[] {"B", "KB", "MB", "GB"};

        int i;
        // Divides by 1024 while the value is at least 1000 and stops at GB. Integer division
        // truncates, e.g. 1500000 becomes 1464 KB, then 1 MB.
        for (i = 0; i < unit.Length - 1 && bytes >= 1000; bytes /= 1024, i++)
        {
        }

        units = unit[i];
        return bytes;
    }
}
