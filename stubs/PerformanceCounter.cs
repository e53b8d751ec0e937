// Stand-in for System.Diagnostics.PerformanceCounter: the real type (System.Diagnostics.PerformanceCounter
// package) only works on Windows and throws PlatformNotSupportedException on Linux. This version supports
// just the two counters the app reads, backed by /proc/meminfo and /proc/stat.
using System.Globalization;

namespace System.Diagnostics;

public sealed class PerformanceCounter : IDisposable
{
    private readonly bool _isMemory;
    private (ulong Busy, ulong Total)? _last;

    public PerformanceCounter(string categoryName, string counterName) : this(categoryName, counterName, "") { }

    public PerformanceCounter(string categoryName, string counterName, string instanceName)
    {
        if (categoryName == "Memory" && counterName == "Available Bytes")
            _isMemory = true;
        else if (categoryName == "Processor Information" && counterName == "% Processor Time" && instanceName == "_Total")
            _isMemory = false;
        else
            throw new InvalidOperationException(
                $"Counter '{categoryName}/{counterName}/{instanceName}' is not supported by this stand-in.");
    }

    public float NextValue() => _isMemory ? ReadAvailableBytes() : ReadCpuPercent();

    private static float ReadAvailableBytes()
    {
        foreach (var line in File.ReadLines("/proc/meminfo"))
        {
            if (!line.StartsWith("MemAvailable:", StringComparison.Ordinal)) continue;
            // Format: "MemAvailable:   12345678 kB"
            var parts = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            return ulong.Parse(parts[1], CultureInfo.InvariantCulture) * 1024f;
        }
        throw new InvalidOperationException("MemAvailable not found in /proc/meminfo.");
    }

    private float ReadCpuPercent()
    {
        // As with the real counter, the first sample has nothing to compare with and reads 0.
        if (_last is null)
        {
            _last = SampleCpu();
            return 0f;
        }
        var now = SampleCpu();
        var prev = _last.Value;
        _last = now;
        var total = now.Total - prev.Total;
        if (total == 0) return 0f;
        var busy = now.Busy - prev.Busy;
        return Math.Clamp(100f * busy / total, 0f, 100f);
    }

    public void Dispose() { }

    private static (ulong Busy, ulong Total) SampleCpu()
    {
        // First line: "cpu  user nice system idle iowait irq softirq steal guest guest_nice"
        var line = File.ReadLines("/proc/stat").First(l => l.StartsWith("cpu ", StringComparison.Ordinal));
        var fields = line.Split(' ', StringSplitOptions.RemoveEmptyEntries).Skip(1)
            .Select(f => ulong.Parse(f, CultureInfo.InvariantCulture)).ToArray();
        // guest/guest_nice are already included in user/nice, so only sum the first 8 fields.
        ulong total = 0;
        for (var i = 0; i < Math.Min(8, fields.Length); i++) total += fields[i];
        var idle = fields[3] + (fields.Length > 4 ? fields[4] : 0); // idle + iowait
        return (total - idle, total);
    }
}
