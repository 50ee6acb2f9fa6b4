/*
 * Carries one string, stored in the error field and read and written through MyProperty.
 */
namespace WellaNor.Vrm.Agent.Common.Model
{
    public class OperationResponseState
    {
        private string error;
        public string MyProperty
        {
            get { return this.error; }
            set { this.error = value; }
        }
    }
}
