namespace WellaNor.Common.Entity.Client
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Xml.Linq;
    using WellaNor.Common.Entity.CodeGeneration;

    /// <summary>
    /// Generates the data-service client code (entity classes and RepositoryServiceContext) for
    /// the conceptual schema of an .edmx file.
    /// </summary>
    public class DataServiceClientEdmx
    {
        private readonly DataSchema schema;

        private readonly XDocument securityConfig;

        /// <param name="schema">The conceptual schema of the .edmx.</param>
        /// <param name="securityConfig">The model's security config, or null.</param>
        public DataServiceClientEdmx(DataSchema schema, XDocument securityConfig)
        {
            this.schema = schema;
            this.securityConfig = securityConfig;
        }

        /// <summary>
        /// Returns the generated client code.
        /// </summary>
        public string TransformText()
        {
            return this.schema.Model.WriteCode(this.securityConfig);
        }

        /// <summary>
        /// The conceptual schema (CSDL Schema element) of an .edmx file.
        /// </summary>
        public class DataSchema
        {
            /// <summary>
            /// The CSDL namespace of the conceptual schema element.
            /// </summary>
            public static readonly XNamespace EdmNamespace = "http://schemas.microsoft.com/ado/2008/09/edm";

            /// <summary>
            /// Name of the conceptual schema element in an .edmx document.
            /// </summary>
            public static readonly XName SchemaName = EdmNamespace + "Schema";

            internal readonly ClientModel Model = new ClientModel();

            /// <summary>
            /// Reads the container, entity sets, entity and complex types of the schema element.
            /// </summary>
            public DataSchema(XElement schemaElement)
            {
                if (schemaElement == null)
                {
                    throw new ArgumentNullException("schemaElement");
                }

                var ns = schemaElement.Name.Namespace;
                this.Model.Namespace = (string)schemaElement.Attribute("Namespace");
                var container = schemaElement.Element(ns + "EntityContainer");
                if (container != null)
                {
                    this.Model.ContainerName = (string)container.Attribute("Name");
                    foreach (var set in container.Elements(ns + "EntitySet"))
                    {
                        this.Model.EntitySets.Add(new KeyValuePair<string, string>((string)set.Attribute("Name"), LocalName((string)set.Attribute("EntityType"))));
                    }
                }

                var ends = schemaElement.Elements(ns + "Association").Elements(ns + "End")
                    .ToDictionary(e => LocalName((string)e.Parent.Attribute("Name")) + "/" + (string)e.Attribute("Role"));
                foreach (var type in schemaElement.Elements().Where(e => e.Name == ns + "EntityType" || e.Name == ns + "ComplexType"))
                {
                    var clientType = new ClientType { Name = (string)type.Attribute("Name") };
                    var baseType = (string)type.Attribute("BaseType");
                    clientType.BaseType = baseType == null ? null : LocalName(baseType);
                    clientType.Keys.AddRange(type.Elements(ns + "Key").Elements(ns + "PropertyRef").Select(k => (string)k.Attribute("Name")));
                    foreach (var property in type.Elements(ns + "Property"))
                    {
                        var typeName = LocalName((string)property.Attribute("Type"));
                        var clrType = typeName == "Binary" ? typeof(byte[]) : typeName == "Time" ? typeof(TimeSpan) : Type.GetType("System." + typeName);
                        clientType.Properties.Add(new ClientProperty
                        {
                            Name = (string)property.Attribute("Name"),
                            TypeName = clrType == null ? typeName : ClientProperty.PrimitiveTypeName(clrType, (string)property.Attribute("Nullable") != "false"),
                        });
                    }

                    foreach (var navigation in type.Elements(ns + "NavigationProperty"))
                    {
                        var end = ends[LocalName((string)navigation.Attribute("Relationship")) + "/" + (string)navigation.Attribute("ToRole")];
                        clientType.Properties.Add(new ClientProperty
                        {
                            Name = (string)navigation.Attribute("Name"),
                            TypeName = LocalName((string)end.Attribute("Type")),
                            IsNavigation = true,
                            IsCollection = (string)end.Attribute("Multiplicity") == "*",
                        });
                    }

                    this.Model.Types.Add(clientType);
                }
            }

            /// <summary>
            /// "Namespace.Name" (or "Edm.Int32", "Self.Name") to "Name".
            /// </summary>
            static string LocalName(string qualifiedName)
            {
                return qualifiedName.Substring(qualifiedName.LastIndexOf('.') + 1);
            }
        }
    }
}
