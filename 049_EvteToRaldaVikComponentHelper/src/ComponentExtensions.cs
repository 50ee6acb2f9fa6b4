namespace EvteTo.RaldaVik.ComponentHelper
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Reflection;

    /// <summary>
    /// Extension methods for components and component types.
    /// </summary>
    public static class ComponentExtensions
    {
        /// <summary>
        /// Determines whether the component type is marked with <see cref="ThirdPartyComponentAttribute"/>.
        /// </summary>
        /// <param name="componentType">The component type.</param>
        /// <returns>True for a third party component type.</returns>
        public static bool IsThirdPartyComponent(this ComponentTypes componentType)
        {
            return Members(componentType).Any(field => field.IsDefined(typeof(ThirdPartyComponentAttribute), false));
        }

        /// <summary>
        /// Determines whether the component is a third party component.
        /// </summary>
        /// <param name="component">The component.</param>
        /// <returns>True for a third party component.</returns>
        public static bool IsThirdPartyComponent(this ComponentInfo component)
        {
            if (component == null)
            {
                throw new ArgumentNullException("component");
            }

            return component is ThirdPartyComponent || component.ComponentType.IsThirdPartyComponent();
        }

        private static IEnumerable<FieldInfo> Members(ComponentTypes componentType)
        {
            return typeof(ComponentTypes).GetFields(BindingFlags.Public | BindingFlags.Static)
                                         .Where(field => (ComponentTypes)field.GetValue(null) == componentType);
        }
    }
}
