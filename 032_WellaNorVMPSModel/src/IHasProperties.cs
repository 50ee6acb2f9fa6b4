/*
 * Contract for objects carrying a replaceable PropertyList plus a one-item add method.
 */
namespace WellaNor.VMPS.Model
{
#pragma warning disable 1591
    public interface IHasProperties
    {
        PropertyList Properties { get; set; }
        void AddProperty(NameValue property);
    }
#pragma warning restore 1591
}
