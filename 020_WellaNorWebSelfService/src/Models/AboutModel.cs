namespace WellaNor.Web.SelfService.Models {
    
    
    public class AboutModel {
        
        public AboutModel() {
            string name = WellaNor.Web.SelfService.Utilities.AssemblyInfoHelper.ProductName;
            string version = WellaNor.Web.SelfService.Utilities.AssemblyInfoHelper.InformationalVersion;
            this.AppName = name;
            this.Version = version;
            this.Copyright = WellaNor.Web.SelfService.Utilities.AssemblyInfoHelper.Copyright;
            this.Trademarks = WellaNor.Web.SelfService.Utilities.AssemblyInfoHelper.Trademarks;
        }
        
        public string AppName { get; set; }
        
        public string Version { get; set; }
        
        /// <summary>
        /// The constructor never fills License, so it stays null until a caller assigns it.
        /// </summary>
        public string License { get; set; }
        
        public string Copyright { get; set; }

        public string Trademarks { get; set; }
    }
}
