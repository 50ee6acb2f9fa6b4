/*
 * Reads the conceptual model from a metadata workspace into a ClientModel and hands it to
 * ClientModel.WriteCode, which renders the client source. The first CSpace entity container
 * supplies the context name and the entity sets. Every entity and complex type becomes a
 * ClientType that carries only its own declared value and navigation properties. The security
 * config passes through unchanged and supplies the application, task and role constants.
 */
namespace WellaNor.Common.Entity.CodeGeneration
{
    using System.Data.Metadata.Edm;
    using System.Linq;
    using System.Xml.Linq;

    /// <summary>
    /// Generates the data-service client code (entity classes and RepositoryServiceContext) for
    /// the conceptual model of a metadata workspace.
    /// </summary>
    public class DataServiceClientTemplate
    {
        private readonly MetadataWorkspace metadataWorkspace;

        private readonly XDocument securityConfig;

        /// <param name="metadataWorkspace">Workspace holding the conceptual (CSpace) model.</param>
        /// <param name="securityConfig">The model's security config, or null.</param>
        public DataServiceClientTemplate(MetadataWorkspace metadataWorkspace, XDocument securityConfig)
        {
            this.metadataWorkspace = metadataWorkspace;
            this.securityConfig = securityConfig;
        }

        /// <summary>
        /// Returns the generated client code.
        /// </summary>
        public string TransformText()
        {
            // First() throws when the workspace holds no CSpace entity container, and only the
            // first container is used.
            var container = this.metadataWorkspace.GetItems<EntityContainer>(DataSpace.CSpace).First();
            var model = new ClientModel { ContainerName = container.Name };
            foreach (var set in container.BaseEntitySets.OfType<EntitySet>())
            {
                model.EntitySets.Add(new System.Collections.Generic.KeyValuePair<string, string>(set.Name, set.ElementType.Name));
                // Each set overwrites the namespace, so the namespace of the last set's element
                // type wins.
                model.Namespace = set.ElementType.NamespaceName;
            }

            foreach (var type in this.metadataWorkspace.GetItems<StructuralType>(DataSpace.CSpace).Where(t => t is EntityType || t is ComplexType))
            {
                var clientType = new ClientType { Name = type.Name, BaseType = type.BaseType == null ? null : type.BaseType.Name };
                // A type's namespace is used only when the container has no entity sets and the
                // namespace is still null.
                model.Namespace = model.Namespace ?? type.NamespaceName;
                var entityType = type as EntityType;
                // Key lists are filled only for root entity types, so derived entity types and
                // complex types get no DataServiceKey attribute in the written code.
                if (entityType != null && entityType.BaseType == null)
                {
                    clientType.Keys.AddRange(entityType.KeyMembers.Select(k => k.Name));
                }

                // The DeclaringType filter skips inherited members, which the generated base class
                // already declares.
                foreach (var property in type.Members.OfType<EdmProperty>().Where(p => p.DeclaringType == type))
                {
                    // Non-primitive members, such as complex-type properties, use the EDM type
                    // name unchanged.
                    var primitive = property.TypeUsage.EdmType as PrimitiveType;
                    clientType.Properties.Add(new ClientProperty
                    {
                        Name = property.Name,
                        TypeName = primitive != null ? ClientProperty.PrimitiveTypeName(primitive.ClrEquivalentType, property.Nullable) : property.TypeUsage.EdmType.Name,
                    });
                }

                // A Many end becomes a Collection property, and any other multiplicity becomes a
                // single reference.
                foreach (var navigation in type.Members.OfType<NavigationProperty>().Where(p => p.DeclaringType == type))
                {
                    clientType.Properties.Add(new ClientProperty
                    {
                        Name = navigation.Name,
                        TypeName = ((RefType)navigation.ToEndMember.TypeUsage.EdmType).ElementType.Name,
                        IsNavigation = true,
                        IsCollection = navigation.ToEndMember.RelationshipMultiplicity == RelationshipMultiplicity.Many,
                    });
                }

                model.Types.Add(clientType);
            }

            return model.WriteCode(this.securityConfig);
        }
    }
}
