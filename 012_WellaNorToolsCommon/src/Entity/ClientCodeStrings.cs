/*
 * Holds the fixed strings that ClientModel writes into generated client code: the generator names
 * and version for GeneratedCode attributes, and the placeholder summary text.
 */
namespace WellaNor.Common.Entity.Resources
{
    /// <summary>
    /// Fixed text of the generated data-service client code.
    /// </summary>
    internal static class ClientCodeStrings
    {
        public const string GeneratorName = "WellaNor.Common.Entities.Client";

        public const string ContextGeneratorName = "WellaNor.Repository.Reposvcutil";

        public const string GeneratorVersion = "5.2.0.0";

        /// <summary>
        /// A format string: {0} takes a container or entity set name.
        /// </summary>
        public const string NoComments = "There are no comments for {0} in the schema.";

        public const string SecurityConfigNamespace = "http://www.wellanor.com/schemas/2009/SecurityConfig/";
    }
}
