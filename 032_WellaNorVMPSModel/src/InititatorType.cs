/*
 * Initiator kinds for clone, create, registration and reprovision steps; unlike its sibling enums
 * it has no data-contract attributes.
 */
namespace WellaNor.VMPS.Model
{
#pragma warning disable 1591
    public enum InititatorType
    {
        Clone,
        Cloned,
        Destroyed,
        Create,
        Created,
        Registration,
        Reprovision,
        ReprovisionCompleted,
        Registered
    }
#pragma warning restore 1591
}
