/*
 * Contract for filling in the storage volume lists of a new machine request, an existing machine
 * and an Amazon cloud machine. Each method returns nothing, so its result can only show through
 * the object passed in or through other state.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Security.Principal;
using System.Web;
using WellaNor.AmazonWSModel;
using WellaNor.ManagementModel;
using WellaNor.Web.Common.Models;
using WellaNor.Web.Common.Repositories;
using WellaNor.Web.Common.Utilities;

namespace WellaNor.Web.Common.Services
{
    /// <summary>
    /// Builds the storage volume lists of requests and machines.
    /// </summary>
    public interface IStorageVolumeService
    {
        void ExtractVolumesForNewRequest(MachineRequest machineRequest);
        void ExtractVolumesForMachine(BaseMachine machine);
        void ExtractVolumesForAmazonMachine(AmazonCloudMachine amazonMachine);
    }
}
