/*
 * Builds a fixed-size certificate details dialog whose public value labels callers set after
 * construction.
 */
namespace WellaNor.Setup.Security
{
    public partial class ViewCertForm : System.Windows.Forms.Form
    {
        public ViewCertForm()
        {
            // Creates all controls; the value labels show placeholder text until set.
            InitializeComponent();
        }
    }
}
