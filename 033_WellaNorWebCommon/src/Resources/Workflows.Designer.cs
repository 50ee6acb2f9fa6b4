namespace WellaNor.Web.Common.Resources {
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public class Workflows {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Workflows() {
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("WellaNor.Web.Common.Resources.Workflows", typeof(Workflows).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Clone machine.
        /// </summary>
        public static string All_CloneMachine {
            get {
                return ResourceManager.GetString("All_CloneMachine", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Destroy or Decommission machine.
        /// </summary>
        public static string All_DestroyDecommission {
            get {
                return ResourceManager.GetString("All_DestroyDecommission", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Install Tools.
        /// </summary>
        public static string All_InstallTools {
            get {
                return ResourceManager.GetString("All_InstallTools", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Reboot.
        /// </summary>
        public static string All_Reboot {
            get {
                return ResourceManager.GetString("All_Reboot", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Reset machine.
        /// </summary>
        public static string All_Reset {
            get {
                return ResourceManager.GetString("All_Reset", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Shutdown machine.
        /// </summary>
        public static string All_Shutdown {
            get {
                return ResourceManager.GetString("All_Shutdown", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Suspend machine.
        /// </summary>
        public static string All_Suspend {
            get {
                return ResourceManager.GetString("All_Suspend", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Turn off machine.
        /// </summary>
        public static string All_TurnOff {
            get {
                return ResourceManager.GetString("All_TurnOff", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Turn on machine.
        /// </summary>
        public static string All_TurnOn {
            get {
                return ResourceManager.GetString("All_TurnOn", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Destroy physical machine.
        /// </summary>
        public static string Physical_Destroy {
            get {
                return ResourceManager.GetString("Physical_Destroy", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Reclaim machine submitted for approval.
        /// </summary>
        public static string Reclaim_Approve {
            get {
                return ResourceManager.GetString("Reclaim_Approve", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Approve reclaim machine request for user {0}.
        /// </summary>
        public static string Reclaim_Approve_Action {
            get {
                return ResourceManager.GetString("Reclaim_Approve_Action", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Approved reclaim machine request.
        /// </summary>
        public static string Reclaim_Approved {
            get {
                return ResourceManager.GetString("Reclaim_Approved", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Close.
        /// </summary>
        public static string Reclaim_Close {
            get {
                return ResourceManager.GetString("Reclaim_Close", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The request to reclaim a machine has expired.
        /// </summary>
        public static string Reclaim_Expired {
            get {
                return ResourceManager.GetString("Reclaim_Expired", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Notify user of expired request.
        /// </summary>
        public static string Reclaim_Notify {
            get {
                return ResourceManager.GetString("Reclaim_Notify", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Reject.
        /// </summary>
        public static string Reclaim_Reject {
            get {
                return ResourceManager.GetString("Reclaim_Reject", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Reject reclaim machine request for user {0}.
        /// </summary>
        public static string Reclaim_Reject_Action {
            get {
                return ResourceManager.GetString("Reclaim_Reject_Action", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Rejected reclaim machine request.
        /// </summary>
        public static string Reclaim_Rejected {
            get {
                return ResourceManager.GetString("Reclaim_Rejected", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Resubmit reclaim machine request to re-verify approval policy is satisfied.
        /// </summary>
        public static string Reclaim_Resubmit {
            get {
                return ResourceManager.GetString("Reclaim_Resubmit", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Waiting for reclaim machine request to be approved.
        /// </summary>
        public static string Reclaim_Waiting {
            get {
                return ResourceManager.GetString("Reclaim_Waiting", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Reclaim machine.
        /// </summary>
        public static string ReclaimVirtualMachineBasicWorkflow {
            get {
                return ResourceManager.GetString("ReclaimVirtualMachineBasicWorkflow", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Reclaim machine with force.
        /// </summary>
        public static string ReclaimVirtualMachineForcedWorkflow {
            get {
                return ResourceManager.GetString("ReclaimVirtualMachineForcedWorkflow", resourceCulture);
            }
        }
    }
}
