/*
 * Tests machine-wide disk, memory and processor measures against the live machine, and the
 * per-component CPU share computed from two performance snapshots.
 */
using System;
using System.Linq;
using EvteTo.RaldaVik.ComponentHelper;
using EvteTo.RaldaVik.Component.Metrics;
using Xunit;

public class MetricsTests
{
    [Fact]
    public void MachineMeasuresForThePingComeFromTheMachine()
    {
        var drives = MetricsUtility.CalculateMachineDrivesMeasure();
        Assert.NotEmpty(drives);
        // Each drive's free space must lie between zero and its size.
        Assert.All(drives, drive => Assert.InRange(drive.DiskFreeSpace, 0, drive.DiskSize));

        var memory = MetricsUtility.CalculateMachineMemoryMeasure();
        Assert.True(memory.TotalMemory > 0);
        Assert.InRange(memory.FreeMemory, 0, memory.TotalMemory);

        var processor = MetricsUtility.CalculateMachineProcessorMeasure(200);
        Assert.InRange(processor.UsagePercent, 0, 100);
    }

    [Fact]
    public void ComponentCpuIsShareOfAllCoresBetweenSnapshots()
    {
        var component = new MeasuredComponentInfo(new ComponentInfo("DEM", ComponentTypes.DemWorker, new Version(7, 0), null, null));
        // With no snapshots taken yet, the CPU share is zero.
        Assert.Equal(0, component.CpuPercentage);

        component.SnapshotA = new PerformanceSnapshot { PercentProcessorTime = 1000000, Timestamp = 10000000 };
        // Processor time grows by 5,000,000 times the core count over a timestamp span of
        // 10,000,000; dividing by the span and the core count gives 0.5, which is 50 percent.
        component.SnapshotB = new PerformanceSnapshot { PercentProcessorTime = 1000000 + (5000000UL * (ulong)Environment.ProcessorCount), Timestamp = 20000000, WorkingSetPrivate = 4096 };

        Assert.Equal(50d, component.CpuPercentage, 6);
        Assert.Equal(4096, component.Memory);
    }
}
