namespace WellaNor.Common.Entity.CodeGeneration
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Linq;
    using System.Text;
    using System.Xml.Linq;
    using WellaNor.Common.Entity.Resources;

    /// <summary>
    /// A conceptual model as the client code needs it: the container with its entity sets, and
    /// the entity and complex types with their properties. Filled from a metadata workspace
    /// (DataServiceClientTemplate) or from an .edmx schema (DataServiceClientEdmx).
    /// </summary>
    internal class ClientModel
    {
        public string Namespace;
        public string ContainerName;
        public List<KeyValuePair<string, string>> EntitySets = new List<KeyValuePair<string, string>>();
        public List<ClientType> Types = new List<ClientType>();

        /// <summary>
        /// Writes the client code: the entity classes, the context (a RepositoryServiceContext with
        /// a query and an AddTo method per entity set, and the application, task and entity set
        /// name constants) and, when the security config names roles, the role name constants.
        /// </summary>
        public string WriteCode(XDocument securityConfig)
        {
            var sb = new StringBuilder();
            sb.AppendLine("#pragma warning disable 1591");
            sb.AppendLine();
            sb.AppendFormat("namespace {0}\r\n{{\r\n", this.Namespace);
            foreach (var u in new[] { "System", "System.CodeDom.Compiler", "System.Collections.ObjectModel", "System.ComponentModel", "System.Data.Services.Common", "System.Runtime.Serialization", "WellaNor.Repository" })
            {
                sb.AppendFormat("  using {0};\r\n", u);
            }

            sb.AppendLine();
            sb.AppendLine("  #region Client Entities");
            foreach (var type in this.Types)
            {
                type.Write(sb);
            }

            sb.AppendLine("  #endregion");
            sb.AppendLine();
            this.WriteContext(sb, securityConfig);
            sb.AppendLine("}");
            sb.AppendLine("#pragma warning restore 1591");
            return sb.ToString();
        }

        void WriteContext(StringBuilder sb, XDocument securityConfig)
        {
            XNamespace ns = ClientCodeStrings.SecurityConfigNamespace;
            var root = securityConfig == null ? null : securityConfig.Root;
            sb.AppendFormat("  /// <summary>\r\n  /// {0}\r\n  /// </summary>\r\n", string.Format(CultureInfo.InvariantCulture, ClientCodeStrings.NoComments, this.ContainerName));
            sb.AppendFormat("  [GeneratedCodeAttribute(\"{0}\", \"{1}\")]\r\n", ClientCodeStrings.ContextGeneratorName, ClientCodeStrings.GeneratorVersion);
            sb.AppendFormat("  public class {0} : RepositoryServiceContext\r\n  {{\r\n", this.ContainerName);
            if (root != null)
            {
                sb.AppendFormat("    public const string {0}ApplicationName = \"{1}\";\r\n", this.ContainerName, Escape((string)root.Attribute("application")));
                foreach (var task in root.Elements(ns + "tasks").Elements(ns + "task"))
                {
                    sb.AppendFormat("    public const string {0}TaskName = \"{1}\";\r\n", Identifier((string)task.Attribute("name")), Escape((string)task.Attribute("name")));
                }
            }

            foreach (var set in this.EntitySets)
            {
                sb.AppendFormat("    public const string {0}EntitySetName = \"{0}\";\r\n", set.Key);
            }

            sb.AppendFormat("    public {0}(System.Uri serviceRoot) : \r\n            base(serviceRoot)\r\n    {{\r\n    }}\r\n", this.ContainerName);
            foreach (var set in this.EntitySets)
            {
                var comment = string.Format(CultureInfo.InvariantCulture, "    /// <summary>\r\n    /// {0}\r\n    /// </summary>\r\n", string.Format(CultureInfo.InvariantCulture, ClientCodeStrings.NoComments, set.Key));
                sb.Append(comment);
                sb.AppendFormat("    public RepositoryServiceQuery<{1}> {0}\r\n    {{\r\n      get\r\n      {{\r\n        return new RepositoryServiceQuery<{1}>(this, {0}EntitySetName);\r\n      }}\r\n    }}\r\n", set.Key, set.Value);
                sb.Append(comment);
                sb.AppendFormat("    public void AddTo{0}({1} value)\r\n    {{\r\n      this.AddObject({0}EntitySetName, value);\r\n    }}\r\n", set.Key, set.Value);
            }

            sb.AppendLine("  }");
            var roles = root == null ? Enumerable.Empty<XElement>() : root.Elements(ns + "roles").Elements(ns + "role");
            if (roles.Any())
            {
                sb.AppendLine();
                sb.AppendFormat("  /// <summary>\r\n  /// Holds role names used in permission checks for the {0} application.\r\n  /// </summary>\r\n", Escape((string)root.Attribute("application")));
                sb.AppendFormat("  public static class {0}Security\r\n  {{\r\n", this.ContainerName.EndsWith("Entities", StringComparison.Ordinal) ? this.ContainerName.Substring(0, this.ContainerName.Length - "Entities".Length) : this.ContainerName);
                foreach (var role in roles)
                {
                    sb.AppendFormat("    public const string {0}RoleName = \"{1}\";\r\n", Identifier((string)role.Attribute("name")), Escape((string)role.Attribute("name")));
                }

                sb.AppendLine("  }");
            }
        }

        /// <summary>
        /// Turns a task or role name into an identifier: letters, digits and underscores only.
        /// </summary>
        internal static string Identifier(string name)
        {
            var id = new string((name ?? string.Empty).Where(c => char.IsLetterOrDigit(c) || c == '_').ToArray());
            return id.Length == 0 || char.IsDigit(id[0]) ? "_" + id : id;
        }

        static string Escape(string text)
        {
            return (text ?? string.Empty).Replace("\\", "\\\\").Replace("\"", "\\\"");
        }
    }

    /// <summary>
    /// An entity type (with key) or complex type of the client model.
    /// </summary>
    internal class ClientType
    {
        public string Name;
        public string BaseType;
        public List<string> Keys = new List<string>();
        public List<ClientProperty> Properties = new List<ClientProperty>();

        public void Write(StringBuilder sb)
        {
            sb.AppendLine();
            if (this.Keys.Count > 0)
            {
                sb.AppendFormat("  [DataServiceKey({0})]\r\n", string.Join(", ", this.Keys.Select(k => "\"" + k + "\"")));
            }

            sb.AppendFormat("  [GeneratedCodeAttribute(\"{0}\", \"{1}\")]\r\n", ClientCodeStrings.GeneratorName, ClientCodeStrings.GeneratorVersion);
            sb.AppendLine("  [Serializable]");
            sb.AppendLine("  [DataContract(IsReference = true)]");
            sb.AppendFormat("  public class {0} : {1}\r\n  {{\r\n", this.Name, this.BaseType ?? "INotifyPropertyChanged");
            sb.AppendLine("    #region Property Declarations");
            sb.AppendLine();
            foreach (var p in this.Properties.Where(p => !p.IsNavigation))
            {
                sb.AppendFormat("    private {0} _{1};\r\n", p.TypeName, p.Name);
            }

            foreach (var p in this.Properties.Where(p => !p.IsNavigation))
            {
                sb.AppendFormat("\r\n    [DataMember()]\r\n    public {0} {1}\r\n    {{\r\n      get {{ return _{1}; }}\r\n      set \r\n      {{\r\n        if (_{1} != value) \r\n        {{\r\n          _{1} = value;\r\n          this.OnPropertyChanged(\"{1}\");\r\n        }}\r\n      }}\r\n    }}\r\n", p.TypeName, p.Name);
            }

            sb.AppendLine();
            sb.AppendLine("    #endregion");
            sb.AppendLine();
            sb.AppendLine("    #region Navigation Properties");
            foreach (var p in this.Properties.Where(p => p.IsNavigation))
            {
                if (p.IsCollection)
                {
                    sb.AppendFormat("\r\n    private Collection<{0}> _{1} = new Collection<{0}>();\r\n\r\n    [DataMember()]\r\n    public Collection<{0}> {1}\r\n    {{\r\n      get {{ return _{1}; }}\r\n      set {{ if (value != null) {{\r\n        _{1} = value;\r\n        }} }}\r\n    }}\r\n", p.TypeName, p.Name);
                }
                else
                {
                    sb.AppendFormat("\r\n    [DataMember()]\r\n    public {0} {1}\r\n    {{\r\n      get; set;\r\n    }}\r\n", p.TypeName, p.Name);
                }
            }

            sb.AppendLine();
            sb.AppendLine("    #endregion");
            if (this.BaseType == null)
            {
                sb.AppendLine();
                sb.AppendLine("    #region INotifyPropertyChanged Members");
                sb.AppendLine();
                sb.AppendLine("    public event PropertyChangedEventHandler PropertyChanged;");
                sb.AppendLine();
                sb.AppendLine("    protected void OnPropertyChanged(string propertyName)\r\n    {\r\n      if (this.PropertyChanged != null)\r\n      {\r\n        this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));\r\n      }\r\n    }");
                sb.AppendLine();
                sb.AppendLine("    #endregion");
            }

            sb.AppendLine("  }");
        }
    }

    /// <summary>
    /// A property of a client type: a value (TypeName is its C# type) or a navigation property
    /// (TypeName is the target entity type, IsCollection for the many end).
    /// </summary>
    internal class ClientProperty
    {
        public string Name;
        public string TypeName;
        public bool IsNavigation;
        public bool IsCollection;

        /// <summary>
        /// The C# name of a primitive CLR type, made Nullable when the property allows null.
        /// </summary>
        public static string PrimitiveTypeName(Type clrType, bool nullable)
        {
            var name = clrType == typeof(byte[]) ? "Byte[]" : clrType.Name;
            return nullable && clrType.IsValueType ? "Nullable<" + name + ">" : name;
        }
    }
}
