/*
 * Carries the title, message, resolution and error code of an error for display, all as settable
 * strings.
 */
namespace WellaNor.Web.SelfService.Models {
    
    public class ErrorModel {
        
        public ErrorModel() {
        }
        
        public string Title { get; set; }
        
        public string Message { get; set; }
        
        public string Resolution { get; set; }
        
        public string ErrorCode { get; set; }
    }
}
