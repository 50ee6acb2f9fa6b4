/*
 * TransformText resets the source buffer and writes the whole service class in one pass: the
 * InitializeService access rules, then interceptors for each entity in ascending Id order, then
 * one wrapper per operation found by FindServiceOperations, then the closing braces. Every type
 * name goes through TypeName, so the generated code names types only as global::-qualified names
 * and needs no using directives. Entity types and operations are found by reflection over the
 * model type's assembly. ResolveEntityType throws when an entity has no type, and a data source
 * without a matching set also throws, so no class is produced with an entity that lacks its
 * interceptors.
 */
namespace WellaNor.Repository.Runtime.ServiceModel.Activation
{
    using System;
    using System.CodeDom;
    using System.Data.Objects;
    using System.Data.Objects.DataClasses;
    using System.Globalization;
    using System.Linq;
    using System.Reflection;
    using System.ServiceModel.Web;
    using System.Text;
    using Microsoft.CSharp;
    using WellaNor.Repository.Runtime.RepositoryModel;

    /// <summary>
    /// Writes the C# source of a model's data service: a RepositoryDataService over the model's
    /// context with a query interceptor (read permissions) and a change interceptor (write
    /// permissions, entity events) for every entity registered for the model, and the model's
    /// service operations (public static [WebGet]/[WebInvoke] methods whose first parameter takes
    /// the data source) behind the system access check.
    /// </summary>
    internal class DataServiceTemplate
    {
        private const string GeneratedNamespace = "WellaNor.Repository.Runtime.ServiceModel.Data.Generated";

        /// <summary>
        /// Shared by all instances; it renders C# type names and escapes parameter names.
        /// </summary>
        private static readonly CSharpCodeProvider CodeProvider = new CSharpCodeProvider();

        private readonly Model model;

        private readonly Type modelType;

        private readonly Type dataSourceType;

        private readonly bool readOnly;

        /// <summary>
        /// Replaced at the start of every TransformText call and written only through WriteLine.
        /// </summary>
        private StringBuilder source;

        /// <param name="model">The model: its name names the service class, its entities get interceptors.</param>
        /// <param name="modelType">The model's context type (TModel).</param>
        /// <param name="dataSourceType">The type the data service works on (TDataService).</param>
        /// <param name="readOnly">True to allow reads only.</param>
        public DataServiceTemplate(Model model, Type modelType, Type dataSourceType, bool readOnly)
        {
            this.model = model;
            this.modelType = modelType;
            this.dataSourceType = dataSourceType;
            this.readOnly = readOnly;
        }

        public string TransformText()
        {
            this.source = new StringBuilder();
            string className = string.Format(CultureInfo.InvariantCulture, RepositoryDataServiceHostFactory.ServiceClassName, this.model.Name);

            this.WriteLine("namespace {0}", GeneratedNamespace);
            this.WriteLine("{");
            this.WriteLine("    [global::System.ServiceModel.Activation.AspNetCompatibilityRequirements(RequirementsMode = global::System.ServiceModel.Activation.AspNetCompatibilityRequirementsMode.Allowed)]");
            this.WriteLine("    public class {0} : global::WellaNor.Repository.Runtime.ServiceModel.Data.RepositoryDataService<{1}, {2}>", className, TypeName(this.modelType), TypeName(this.dataSourceType));
            this.WriteLine("    {");
            this.WriteLine("        public static void InitializeService(global::System.Data.Services.DataServiceConfiguration config)");
            this.WriteLine("        {");
            // Entity sets get AllRead when read-only and All otherwise; service operations are
            // always opened here because each generated wrapper makes its own access check first.
            this.WriteLine("            config.SetEntitySetAccessRule(\"*\", global::System.Data.Services.EntitySetRights.{0});", this.readOnly ? "AllRead" : "All");
            this.WriteLine("            config.SetServiceOperationAccessRule(\"*\", global::System.Data.Services.ServiceOperationRights.All);");
            this.WriteLine("            config.DataServiceBehavior.MaxProtocolVersion = global::System.Data.Services.Common.DataServiceProtocolVersion.V2;");
            this.WriteLine("        }");

            // Ordering by Id keeps the generated source the same for the same model.
            foreach (var entity in this.model.Entities.OrderBy(e => e.Id))
            {
                this.WriteInterceptors(entity);
            }

            foreach (var operation in this.FindServiceOperations())
            {
                this.WriteServiceOperation(operation);
            }

            this.WriteLine("    }");
            this.WriteLine("}");
            return this.source.ToString();
        }

        private void WriteInterceptors(RepositoryEntity entity)
        {
            // Resolved before anything is written for the entity, so a missing type throws even in
            // read-only mode.
            string entityTypeName = TypeName(this.ResolveEntityType(entity));
            string setName = entity.EntitySetName;

            this.WriteLine(string.Empty);
            this.WriteLine("        [global::System.Data.Services.QueryInterceptor(\"{0}\")]", setName);
            this.WriteLine("        public global::System.Linq.Expressions.Expression<global::System.Func<{0}, bool>> OnQuery{1}()", entityTypeName, setName);
            this.WriteLine("        {");
            // Example: set Orders with entity Id 12 gives OnQueryOrders returning
            // this.InternalOnQueryEntity<global::…Order>(12); the Id is written in invariant
            // culture, so no digit grouping appears.
            this.WriteLine("            return this.InternalOnQueryEntity<{0}>({1});", entityTypeName, entity.Id.ToString(CultureInfo.InvariantCulture));
            this.WriteLine("        }");

            // Read-only services get no change interceptor, matching the AllRead rule.
            if (this.readOnly)
            {
                return;
            }

            string entitySet;
            // An ObjectContext data source gets the set through CreateObjectSet by name; any other
            // data source must have a public instance property named after the set, which the
            // interceptor passes as it is.
            if (typeof(ObjectContext).IsAssignableFrom(this.dataSourceType))
            {
                entitySet = string.Format(CultureInfo.InvariantCulture, "this.CurrentDataSource.CreateObjectSet<{0}>(\"{1}\")", entityTypeName, setName);
            }
            else if (this.dataSourceType.GetProperty(setName, BindingFlags.Public | BindingFlags.Instance) != null)
            {
                entitySet = "this.CurrentDataSource." + setName;
            }
            else
            {
                // Reports the set name, not the entity's full name, through the same message
                // ResolveEntityType uses.
                throw new InvalidOperationException(string.Format(CultureInfo.InvariantCulture, RuntimeStrings.EntityTypeNotFound, setName, this.model.Name));
            }

            this.WriteLine(string.Empty);
            this.WriteLine("        [global::System.Data.Services.ChangeInterceptor(\"{0}\")]", setName);
            this.WriteLine("        public void OnChange{0}({1} entity, global::System.Data.Services.UpdateOperations operation)", setName, entityTypeName);
            this.WriteLine("        {");
            this.WriteLine("            this.InternalOnChangeEntity<{0}>({1}, entity, {2}, operation);", entityTypeName, entity.Id.ToString(CultureInfo.InvariantCulture), entitySet);
            this.WriteLine("        }");
        }

        /// <summary>
        /// The CLR type of an entity: the element type of the context's set property of that name,
        /// else the type mapped to the entity's conceptual name, else the type of that full name.
        /// An entity without a type stops the service from being built, since it would be served
        /// without permission checks.
        /// </summary>
        private Type ResolveEntityType(RepositoryEntity entity)
        {
            // First choice: a public property named after the entity set whose type is
            // IQueryable<T> or implements it, e.g. ObjectSet<Order> gives Order.
            var setProperty = this.modelType.GetProperty(entity.EntitySetName, BindingFlags.Public | BindingFlags.Instance);
            if (setProperty != null)
            {
                var queryable = setProperty.PropertyType.IsGenericType && setProperty.PropertyType.GetGenericTypeDefinition() == typeof(IQueryable<>)
                    ? setProperty.PropertyType
                    : setProperty.PropertyType.GetInterfaces().FirstOrDefault(i => i.IsGenericType && i.GetGenericTypeDefinition() == typeof(IQueryable<>));
                if (queryable != null)
                {
                    return queryable.GetGenericArguments()[0];
                }
            }

            string fullName = entity.Namespace + "." + entity.Name;
            // Types that carry EdmEntityTypeAttribute match only by that attribute's namespace and
            // name, whatever their CLR namespace; types without it match by CLR full name.
            var type = this.modelType.Assembly.GetTypes().FirstOrDefault(t =>
            {
                var edmType = (EdmEntityTypeAttribute)Attribute.GetCustomAttribute(t, typeof(EdmEntityTypeAttribute), false);
                return edmType != null ? edmType.NamespaceName == entity.Namespace && edmType.Name == entity.Name : t.FullName == fullName;
            });

            if (type == null)
            {
                throw new InvalidOperationException(string.Format(CultureInfo.InvariantCulture, RuntimeStrings.EntityTypeNotFound, fullName, this.model.Name));
            }

            return type;
        }

        private MethodInfo[] FindServiceOperations()
        {
            // Static classes show as abstract and sealed in reflection, so only exported static
            // classes are searched. A method qualifies with WebGet or WebInvoke and a first
            // parameter that the data source type can be assigned to, e.g. a first parameter of
            // type ObjectContext accepts any context.
            return this.modelType.Assembly.GetExportedTypes()
                .Where(t => t.IsAbstract && t.IsSealed)
                .SelectMany(t => t.GetMethods(BindingFlags.Public | BindingFlags.Static))
                .Where(m => (Attribute.IsDefined(m, typeof(WebGetAttribute)) || Attribute.IsDefined(m, typeof(WebInvokeAttribute)))
                            && m.GetParameters().Length > 0
                            && m.GetParameters()[0].ParameterType.IsAssignableFrom(this.dataSourceType))
                .ToArray();
        }

        private void WriteServiceOperation(MethodInfo operation)
        {
            // The first parameter is dropped from the generated signature; the call passes
            // this.CurrentDataSource in its place.
            var parameters = operation.GetParameters().Skip(1).ToArray();
            var invoke = (WebInvokeAttribute)Attribute.GetCustomAttribute(operation, typeof(WebInvokeAttribute));
            bool returnsValue = operation.ReturnType != typeof(void);

            this.WriteLine(string.Empty);
            if (invoke != null)
            {
                // A WebInvoke without a Method is written as POST.
                this.WriteLine("        [global::System.ServiceModel.Web.WebInvoke(Method = \"{0}\")]", invoke.Method ?? "POST");
            }
            else
            {
                this.WriteLine("        [global::System.ServiceModel.Web.WebGet]");
            }

            // CreateEscapedIdentifier prefixes keyword names, so a parameter named event becomes
            // @event in both the signature and the call.
            this.WriteLine(
                "        public {0} {1}({2})",
                returnsValue ? TypeName(operation.ReturnType) : "void",
                operation.Name,
                string.Join(", ", parameters.Select(p => TypeName(p.ParameterType) + " " + CodeProvider.CreateEscapedIdentifier(p.Name))));
            this.WriteLine("        {");
            // Written as the first statement, so the access check runs before the model's method
            // is called.
            this.WriteLine("            global::WellaNor.Repository.Runtime.SecurityModel.SecurityModelContext.AuthorizeServiceOperation();");
            // Example: static Reports.Top(ObjectContext context, int count) returning int gives
            // "return global::….Reports.Top(this.CurrentDataSource, count);".
            this.WriteLine(
                "            {0}{1}.{2}(this.CurrentDataSource{3});",
                returnsValue ? "return " : string.Empty,
                TypeName(operation.DeclaringType),
                operation.Name,
                string.Concat(parameters.Select(p => ", " + CodeProvider.CreateEscapedIdentifier(p.Name))));
            this.WriteLine("        }");
        }

        private static string TypeName(Type type)
        {
            // GlobalReference yields names prefixed with global::, with generic arguments in C#
            // syntax, so names inside the generated namespace cannot hide them.
            return CodeProvider.GetTypeOutput(new CodeTypeReference(type, CodeTypeReferenceOptions.GlobalReference));
        }

        private void WriteLine(string format, params object[] args)
        {
            // Without arguments the text is appended unchanged, so lines holding only braces are
            // not parsed as format items.
            this.source.AppendLine(args.Length == 0 ? format : string.Format(CultureInfo.InvariantCulture, format, args));
        }
    }
}
