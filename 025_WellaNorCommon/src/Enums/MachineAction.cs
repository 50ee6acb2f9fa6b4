/*
 * Defines a 64-bit flag set of machine actions in which each member owns one bit, so a set of
 * actions is a single long built with bitwise OR and tested with AND. The doc comments give each
 * action a display description and a linear execution order. That order is independent of the bit
 * position and can repeat: TurnOffMachine and ShutDownMachine both use 7, and FinalizeMachine and
 * Reclaim both use 22. The long backing type is needed because values reach 2^42, past the 2^31 -
 * 1 limit of int.
 */
using System;

namespace WellaNor.Common.Enums
{
    /// <summary>
    /// With [Flags], ToString of a combination lists its names: EditMachine | TurnOnMachine has
    /// value 3 and prints as "EditMachine, TurnOnMachine". Because None is 0, value.HasFlag(None)
    /// is true for every value, so test for None with equality instead.
    /// </summary>
    [Flags]
    public enum MachineAction : long
    {
        /// <summary>
        /// Description: None
        /// Linear execution order: 0
        /// </summary>
        None = 0L,

        /// <summary>
        /// Description: Edit
        /// Linear execution order: 1
        /// </summary>
        EditMachine = 1L,

        /// <summary>
        /// Description: Turn on
        /// Linear execution order: 5
        /// </summary>
        TurnOnMachine = 2L,

        /// <summary>
        /// Description: Hard power off
        /// Linear execution order: 7
        /// </summary>
        TurnOffMachine = 4L,

        /// <summary>
        /// Description: Reprovision
        /// Linear execution order: 3
        /// </summary>
        ReprovisionMachine = 8L,

        /// <summary>
        /// Description: Delete
        /// Linear execution order: 2
        /// </summary>
        DestroyMachine = 16L,

        /// <summary>
        /// Description: Connect via RDP Client
        /// Linear execution order: 9
        /// </summary>
        ConnectViaRdp = 32L,

        /// <summary>
        /// Description: Get expiration reminder
        /// Linear execution order: 43
        /// </summary>
        GetExpirationReminder = 64L,

        /// <summary>
        /// Description: Request lease extension
        /// Linear execution order: 30
        /// </summary>
        ChangeLease = 128L,

        /// <summary>
        /// Description: Edit lease
        /// Linear execution order: 30
        /// </summary>
        ChangeLeaseAsGroupAdmin = 256L,

        /// <summary>
        /// Description: Finalize
        /// Linear execution order: 22
        /// </summary>
        FinalizeMachine = 512L,

        /// <summary>
        /// Description: View request
        /// Linear execution order: 47
        /// </summary>
        ViewWorkflow = 1024L,

        /// <summary>
        /// Description: Expire
        /// Linear execution order: 40
        /// </summary>
        ExpireMachine = 2048L,

        /// <summary>
        /// Description: Reclaim
        /// Linear execution order: 22
        /// </summary>
        Reclaim = 4096L,

        /// <summary>
        /// Description: Edit template
        /// Linear execution order: 11
        /// </summary>
        EditTemplate = 8192L,

        /// <summary>
        /// Description: Any custom action
        /// </summary>
        AnyCustomAction = 16384L,

        /// <summary>
        /// Description: Connect to Remote Console Server
        /// Linear execution order: 10
        /// </summary>
        ConnectToVdiServer = 32768L,

        /// <summary>
        /// Description: Connect via Citrix client
        /// Linear execution order: 13
        /// </summary>
        ConnectViaIca = 65536L,

        /// <summary>
        /// Description: Update registration
        /// Linear execution order: 39
        /// </summary>
        UpdateRegistration = 131072L,

        /// <summary>
        /// Description: View Properties
        /// </summary>
        ViewProperties = 262144L,

        /// <summary>
        /// Description: Soft power off
        /// Linear execution order: 7
        /// </summary>
        ShutDownMachine = 524288L,

        /// <summary>
        /// Description: Suspend
        /// Linear execution order: 6
        /// </summary>
        SuspendMachine = 1048576L,

        /// <summary>
        /// Description: Reset
        /// Linear execution order: 8
        /// </summary>
        ResetMachine = 2097152L,

        /// <summary>
        /// Description: Reboot
        /// Linear execution order: 12
        /// </summary>
        RebootMachine = 4194304L,

        /// <summary>
        /// Description: Approve all
        /// Linear execution order: 46
        /// </summary>
        ProvisionMachine = 8388608L,

        /// <summary>
        /// Description: Import
        /// Linear execution order: 0
        /// </summary>
        ImportMachine = 16777216L,

        /// <summary>
        /// Description: Connect to Remote Console Server
        /// </summary>
        ConnectToEndpoint = 33554432L,

        /// <summary>
        /// Description: Connect via SSH client
        /// Linear execution order: 14
        /// </summary>
        ConnectViaSSH = 67108864L,

        /// <summary>
        /// Description: Join
        /// Linear execution order: 21
        /// </summary>
        JoinVC = 134217728L,

        /// <summary>
        /// Description: Snapshot Manager
        /// Linear execution order: 15
        /// </summary>
        SnapshotManager = 268435456L,

        /// <summary>
        /// Description: Execute change (cannot 'undo')
        /// Linear execution order: 16
        /// </summary>
        ReconfigureExecute = 536870912L,

        /// <summary>
        /// Description: Cancel change
        /// Linear execution order: 18
        /// </summary>
        ReconfigureCancel = 1073741824L,

        /// <summary>
        /// Description: Add
        /// Linear execution order: 19
        /// </summary>
        AddComponents = 2147483648L,

        /// <summary>
        /// Description: Connect via Evteto Remote Console
        /// Linear execution order: 20
        /// </summary>
        ConnectViaVmrc = 4294967296L,

        /// <summary>
        /// Description: Connect via VNC client
        /// Linear execution order: 17
        /// </summary>
        ConnectViaVnc = 8589934592L,
        /// <summary>
        /// From here down, members carry no doc comment, so they have no description or execution
        /// order; values keep doubling, and this one is 2^34.
        /// </summary>
        ProvisioningGroups = 17179869184L,
        /// <summary>
        /// ManageSnapshots has its own bit, separate from SnapshotManager (2^28), so a check for
        /// one never matches the other.
        /// </summary>
        ManageSnapshots = 34359738368L,
        JoinCluster = 68719476736L,
        /// <summary>
        /// ImportCiscoUcs is 2^37, a bit of its own apart from ImportMachine (2^24).
        /// </summary>
        ImportCiscoUcs = 137438953472L,
        /// <summary>
        /// Separate bit from GetExpirationReminder (64); the two names are not interchangeable in
        /// masks.
        /// </summary>
        ExpirationReminder = 274877906944L,
        /// <summary>
        /// Separate bit from ReconfigureExecute (2^29), just as CancelReconfigureMachine below is
        /// separate from ReconfigureCancel.
        /// </summary>
        ExecuteReconfigureMachine = 549755813888L,
        /// <summary>
        /// Differs from ConnectViaSSH (2^26) only in letter case yet holds a different bit, so case
        /// matters when names are parsed or compared.
        /// </summary>
        ConnectViaSsh = 1099511627776L,
        /// <summary>
        /// Separate bit from ConnectToVdiServer (32768).
        /// </summary>
        ConnectToVdi = 2199023255552L,
        /// <summary>
        /// Highest bit in use is 2^42; bits 43 to 62 remain free below the sign bit of long.
        /// </summary>
        CancelReconfigureMachine = 4398046511104L,
    }

}
