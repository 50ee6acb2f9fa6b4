/*
 * Defines a byte-backed enum of physical deployment blueprints, numbered from 0 in declaration
 * order as the trailing comments record.
 */
namespace WellaNor.Common.Enums
{
    // BlueprintType: GeneralWorkstation - Includes physically deployed end user
    //                              devices for example physical clients, physical thin clients.
    //                GeneralServer   - Include physically deployed servers or 
    //                              for example physical servers, desktop PC, Laptop.
    //                Hypervisor      - Includes physically deployed hypervisor 
    //                              based servers, for example EvteTo ESX, XenServer, KVM.
    public enum BlueprintType : byte
    {
        /// <summary>
        /// Inserting a member above another renumbers every later one and changes any stored byte
        /// value.
        /// </summary>
        GeneralWorkstation,     //0
        GeneralServer,          //1
        Hypervisor              //2
    }
}
