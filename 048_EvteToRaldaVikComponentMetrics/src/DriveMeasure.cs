/*
 * Holds one drive's name, total size and free space as read-only values; only this assembly can
 * create it, and a null name throws ArgumentNullException.
 */
using System;

namespace EvteTo.RaldaVik.Component.Metrics
{
   public class DriveMeasure
   {
      internal DriveMeasure(string name, long diskSize, long diskFreeSpace)
      {
         if (name == null)
         {
            throw new ArgumentNullException("name");
         }

         this.Name = name;
         this.DiskSize = diskSize;
         this.DiskFreeSpace = diskFreeSpace;
      }

      public string Name { get; private set; }

      public long DiskSize { get; private set; }

      public long DiskFreeSpace { get; private set; }
   }
}
