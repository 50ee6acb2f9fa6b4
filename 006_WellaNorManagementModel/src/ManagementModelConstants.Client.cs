namespace WellaNor.ManagementModel
{
   /// <summary>
   /// Important constant values defined in management model
   /// </summary>
   public static class ManagementModelConstants
   {
      /// <summary>
      /// VM Property name for SCCM server
      /// </summary>
      public const string SccmServerName = "SCCM.Server.Name";

      /// <summary>
      /// VM Property name for SCCM server site code
      /// </summary>
      public const string SccmServerSiteCode = "SCCM.Server.SiteCode";

      /// <summary>
      /// VM Property name for SCCM server user
      /// </summary>
      public const string SccmServerUserName = "SCCM.Server.UserName";

      /// <summary>
      /// VM Property name for SCCM server password
      /// </summary>
      public const string SccmServerPassword = "SCCM.Server.Password";

      /// <summary>
      /// VM Property name for SCCM collection to operate against
      /// </summary>
      public const string SccmCollectionTarget = "SCCM.Collection.Name";

      /// <summary>
      /// VM Property name for the network adapter number on the VM used for SCCM integration
      /// </summary>
      public const string SccmNetworkAdapterNumber = "SCCM.Network.Number";

      /// <summary>
      /// VM Property name for the virtual machines stored SCCM Resource ID
      /// </summary>
      public const string VirtualMachineSccmResourceId = "VirtualMachine.SCCM.ResourceId";

      /// <summary>
      /// VM Property name for the virtual machines Management Agent ID
      /// </summary>
      public const string VirtualMachineAdminAgentId = "VirtualMachine.Admin.AgentID";

      /// <summary>
      /// VM Property name for the virtual machine first network adapter mac address
      /// </summary>
      public const string VirtualMachineFirstMacAddress = "VirtualMachine.Network0.MacAddress";

      /// <summary>
      /// VM Property name for ISO location
      /// </summary>
      public const string IsoLocation = "Image.ISO.Location";

      /// <summary>
      /// VM Property name for ISO name
      /// </summary>
      public const string IsoName = "Image.ISO.Name";

      /// <summary>
      /// VM Property name for ISO username
      /// </summary>
      public const string IsoUserName = "Image.ISO.UserName";

      /// <summary>
      /// VM Property name for ISO password
      /// </summary>
      public const string IsoPassword = "Image.ISO.Password";

      /// <summary>
      /// VM Property name for network (VRM) username
      /// </summary>
      public const string NetworkUser = "Image.Network.User";

      /// <summary>
      /// VM Property name for network (VRM) password
      /// </summary>
      public const string NetworkPassword = "Image.Network.Password";

      /// <summary>
      /// VM Property name for VRM proxy uri name
      /// </summary>
      public const string VrmProxyAgentUri = "Vrm.ProxyAgent.Uri";

      /// <summary>
      /// VM Property name for pxe setup script name
      /// </summary>
      public const string PxeSetupScriptName = "Pxe.Setup.ScriptName";

      /// <summary>
      /// VM Property name for pxe clean script name
      /// </summary>
      public const string PxeCleanScriptName = "Pxe.Clean.ScriptName";

      /// <summary>
      /// VM Property name for pxe network adapter number
      /// </summary>
      public const string PxeNetworkAdapterNumber = "Pxe.Network.Number";

      /// <summary>
      /// VM Property name for pxe machine rebooting with pe after clean state
      /// </summary>
      public const string VirtualMachineAgentPeReboot = "VirtualMachine.Agent.PEReboot";

      /// <summary>
      /// VM Property name for cisco provision emulator
      /// </summary>
      public const string CiscoProvisionEmulator = "Cisco.Provision.Emulator";

      /// <summary>
      /// VM Property name for cisco service profile template identifier
      /// </summary>
      public const string CiscoProfileTemplateDn = "Cisco.ServiceProfileTemplate.Dn";

      /// <summary>
      /// VM Property name for cisco service profile identifier
      /// </summary>
      public const string CiscoServiceProfileDn = "Cisco.ServiceProfile.Dn";

      /// <summary>
      /// VM Property for Layout parsed by Quickstart code in Ops.Web
      /// </summary>
      public const string RequestLayout = "VirtualMachine.Request.Layout";
   }
}
