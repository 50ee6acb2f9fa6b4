namespace EvteTo.RaldaVik.ComponentHelper
{
    using System;

    /// <summary>
    /// Marks a <see cref="ComponentTypes"/> member as a component that is not part of RaldaVik.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)]
    public sealed class ThirdPartyComponentAttribute : Attribute
    {
    }
}
