namespace WellaNor.ManagementModel
{
   #region Enumerations

   /// <summary>
   /// Enumeration for the allocation type
   /// </summary>
   public enum AllocationTypeT : byte
   {
      /// <summary>
      /// Guaranteed 
      /// </summary>
      Guaranteed = 0,

      /// <summary>
      /// Limited
      /// </summary>
      Limited,

      /// <summary>
      /// Unlimited
      /// </summary>
      Unlimited
   }

   /// <summary>
   /// Enumeration of BlueprintType
   /// </summary>
   [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.StyleCop.CSharp.DocumentationRules", "SA1602:EnumerationItemsMustBeDocumented")]
   public enum BlueprintTypeT : byte
   {
      GeneralWorkstation,
      GeneralServer,
      Hypervisor,
      Container
   }

   /// <summary>
   /// Enumeration of types for Property Controls
   /// </summary>
   [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.StyleCop.CSharp.DocumentationRules", "SA1602:EnumerationItemsMustBeDocumented")]
   public enum ControlTypeEnum
   {
      TextBox = 1,
      Label = 2,
      Link = 3,
      DropDown = 4,
      DropDownList = 5,
      Integer = 6,
      CheckBox = 7,
      Notes = 8,
      Password = 9,
      DateTimeEdit = 10,
   }

   /// <summary>
   /// Enumeration of EndpointType
   /// </summary>
   public enum EndpointTypeT : byte
   {
      /// <summary>
      /// Identifies an Endpoint of type Virtual.
      /// </summary>
      Virtual = 0,

      /// <summary>
      /// Identifies an Endpoint of type Physical.
      /// </summary>
      Physical,

      /// <summary>
      /// Identifies an Endpoint of type CloudServer.
      /// </summary>
      Cloud,

      /// <summary>
      /// Identifies an Endpoint of type Storage.
      /// </summary>
      Storage,

      /// <summary>
      /// Identifies an Endpoint of type Generic.
      /// </summary>
      Generic,

      /// <summary>
      /// Identifies an Endpoint of type Orchestration Queue.
      /// </summary>
      Orchestration,

      /// <summary>
      /// No endpoint type is known (never stored).
      /// </summary>
      None = byte.MaxValue,
   }

   /// <summary>
   /// Enumeration of MachineType
   /// </summary>
   [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.StyleCop.CSharp.DocumentationRules", "SA1602:EnumerationItemsMustBeDocumented")]
   public enum MachineTypeT : byte
   {
      Virtual = 0,
      Physical = 1,
      Cloud = 2,
      AppService = 3,
      MultiMachine = AppService,
      vApp = 4,
      App = 5,
      MicrosoftSql = 6,
      XenDesktop = 7
   }

   /// <summary>
   /// Enumeration of property attribute types.
   /// </summary>
   [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.StyleCop.CSharp.DocumentationRules", "SA1602:EnumerationItemsMustBeDocumented")]
   public enum PropertyAttributeTypeEnum
   {
      RegEx = 1,
      HelpText = 2,
      MinValue = 3,
      MaxValue = 4,
      Interval = 5,
      ValueList = 6,
      ValueExpression = 7,
      Relationship = 8,
      OrderIndex = 9,
      ReadOnly = 10,
   }

   /// <summary>
   /// Enumeration of possible states a request can be in.
   /// </summary>
   [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.StyleCop.CSharp.DocumentationRules", "SA1602:EnumerationItemsMustBeDocumented")]
   public enum RequestTypeT : byte
   {
      CreateVM = 0,
      ExtendLease = 1,
      Reclamation = 2,
      PowerOn = 3,
      PowerOff = 4,
      RequestVM = 5,
      ReconfigureAmazonVM = 6
   }

   /// <summary>
   /// Enumeration of user log severities.
   /// </summary>
   public enum UserLogSeverity
   {
      /// <summary>
      /// Information only.
      /// </summary>
      Info = 0,

      /// <summary>
      /// Warning log.
      /// </summary>
      Warning,

      /// <summary>
      /// Error log.
      /// </summary>
      Error
   }

   #endregion Enumerations
}
