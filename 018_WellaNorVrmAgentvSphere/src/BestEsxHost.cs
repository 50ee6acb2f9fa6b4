/*
 * Ranks candidate ESX hosts so that sorting a list puts the preferred host first. CompareTo checks
 * three things in order: hosts not in maintenance mode come before hosts that are, then the lower
 * status number comes first, then more free memory comes first.
 */
using System;
using WellaNor.Vrm.Agent.Common.Model;
using Evteto.VSphereInterface;
using EvteTo.vSphere;

namespace WellaNor.Vrm.Agent.vSphere
{
  public class BestEsxHost : IComparable<BestEsxHost> 
  {
    public ManagedEntityStatus ManagedEntityStatus { get; private set; }
    public bool InMaintenanceMode { get; private set; }
    public int MemoryFreeSizeMB { get; private set; }
    public ManagedObjectReference ManagedObjectReference { get; private set; }

    public BestEsxHost(ManagedEntityStatus managedEntityStatus, bool inMaintenanceMode, int memoryFreeSizeMB, ManagedObjectReference managedObjectReference)
    {
      ManagedEntityStatus = managedEntityStatus;
      InMaintenanceMode = inMaintenanceMode;
      MemoryFreeSizeMB = memoryFreeSizeMB;
      ManagedObjectReference = managedObjectReference;
    }

    /// <summary>
    /// Gray is forced to 4, and every other status keeps its enum's underlying value, so the status
    /// comparison in CompareTo uses these numbers.
    /// </summary>
    private int GetManagedEntityStatusAsInt(ManagedEntityStatus status)
    {
      if (status == ManagedEntityStatus.gray)
        return 4;
      else
        return (int)status;
    }

    public int CompareTo(BestEsxHost other)
    {
      int maintenanceModeDiff = (InMaintenanceMode ? 1 : 0) - (other.InMaintenanceMode ? 1 : 0);
      if (maintenanceModeDiff != 0)
        return maintenanceModeDiff;

      int esxStatusDiff = GetManagedEntityStatusAsInt(ManagedEntityStatus) - GetManagedEntityStatusAsInt(other.ManagedEntityStatus);
      if (esxStatusDiff != 0)
        return esxStatusDiff;

      // The operands are reversed so that larger free memory sorts earlier: this 2048 MB against
      // other 1024 MB gives 1024 - 2048 = -1024, placing this host first.
      return other.MemoryFreeSizeMB - MemoryFreeSizeMB;
    }
  }
}
