/*
 * Defines an int-backed enum of default start pages, numbered 0 to 3 in declaration order to match
 * the trailing comments.
 */
namespace WellaNor.Common.Enums
{
//     DefaultPageType: MyVirtualMachine - My Boxes
//                      Dashboard        - Dashboard
//                      RequestNewVM     - Request Boxes
//                      Announcement     - Announcement
    public enum DefaultPageType 
    {
        MyVirtualMachine,       //0
        Dashboard,              //1
        RequestNewVM,           //2
        Announcement            //3
    }
}
