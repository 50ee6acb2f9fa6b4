// Stand-in for System.AddIn.dll's hosting side (namespace System.AddIn.Hosting), which Mono lacks.
// The store is rebuilt from the folder layout: <pipeline root>\{Contracts,AddInViews,
// AddInSideAdapters,HostSideAdapters} and <add-ins folder>\<add-in>\. The segment and add-in
// assemblies are loaded into this application domain and matched by their attributes and by the
// constructor parameter types of the adapters. Activation is always in-process: the security level
// is not enforced and an AddInProcess does not start a second process.
using System;
using System.AddIn.Pipeline;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;

namespace System.AddIn.Hosting
{
    public enum AddInSegmentType
    {
        HostViewOfAddIn,
        HostSideAdapter,
        Contract,
        AddInSideAdapter,
        AddInView,
        AddIn
    }

    public enum AddInSecurityLevel
    {
        FullTrust = 2
    }

    /// <summary>
    /// An external process to host add-ins. Here the add-in is activated in the host's own process,
    /// so ProcessId is the host's process id.
    /// </summary>
    public sealed class AddInProcess
    {
        public int ProcessId => Process.GetCurrentProcess().Id;
    }

    /// <summary>
    /// One add-in found through one pipeline (add-in, add-in view, add-in-side adapter, contract,
    /// host-side adapter, host view).
    /// </summary>
    public sealed class AddInToken
    {
        private readonly Type hostAdapter;
        private readonly Type contract;
        private readonly Type addInAdapter;
        private readonly Type addInView;
        private readonly Type addIn;

        internal AddInToken(Type hostView, Type hostAdapter, Type contract, Type addInAdapter, Type addInView, Type addIn)
        {
            this.hostAdapter = hostAdapter;
            this.contract = contract;
            this.addInAdapter = addInAdapter;
            this.addInView = addInView;
            this.addIn = addIn;

            var attribute = (AddInAttribute)Attribute.GetCustomAttribute(addIn, typeof(AddInAttribute));
            this.Name = attribute.Name;
            this.Version = attribute.Version;
            this.QualificationData = new Dictionary<AddInSegmentType, IDictionary<string, string>>
            {
                { AddInSegmentType.HostViewOfAddIn, ReadQualificationData(hostView) },
                { AddInSegmentType.HostSideAdapter, ReadQualificationData(hostAdapter) },
                { AddInSegmentType.Contract, ReadQualificationData(contract) },
                { AddInSegmentType.AddInSideAdapter, ReadQualificationData(addInAdapter) },
                { AddInSegmentType.AddInView, ReadQualificationData(addInView) },
                { AddInSegmentType.AddIn, ReadQualificationData(addIn) },
            };
        }

        public string Name { get; }

        public string Version { get; }

        public IDictionary<AddInSegmentType, IDictionary<string, string>> QualificationData { get; }

        /// <summary>
        /// Creates the add-in and chains it add-in view -> contract -> host view.
        /// </summary>
        public T Activate<T>(AddInSecurityLevel trustLevel)
        {
            object addInInstance = Activator.CreateInstance(this.addIn);
            object contractInstance = this.addInAdapter.GetConstructor(new[] { this.addInView }).Invoke(new[] { addInInstance });
            return (T)this.hostAdapter.GetConstructor(new[] { this.contract }).Invoke(new[] { contractInstance });
        }

        /// <summary>
        /// Activates in-process, like Activate(trustLevel); the process is not started.
        /// </summary>
        public T Activate<T>(AddInProcess process, AddInSecurityLevel level)
        {
            return this.Activate<T>(level);
        }

        public override string ToString()
        {
            return this.Name;
        }

        private static IDictionary<string, string> ReadQualificationData(Type segment)
        {
            return segment.GetCustomAttributes(typeof(QualificationDataAttribute), false)
                .Cast<QualificationDataAttribute>()
                .ToDictionary(q => q.Name, q => q.Value);
        }
    }

    /// <summary>
    /// Finds pipeline segments and add-ins on disk and the add-ins a host view can activate.
    /// </summary>
    public static class AddInStore
    {
        private static readonly object Sync = new object();
        private static readonly Dictionary<string, Segments> Pipelines = new Dictionary<string, Segments>(StringComparer.OrdinalIgnoreCase);
        private static readonly Dictionary<string, List<Type>> AddIns = new Dictionary<string, List<Type>>(StringComparer.OrdinalIgnoreCase);
        private static readonly List<string> ProbeFolders = new List<string>();

        static AddInStore()
        {
            // Segments reference each other across their folders (an adapter needs its contract
            // and view), so references are looked up in every folder the store knows.
            AppDomain.CurrentDomain.AssemblyResolve += ResolveFromStoreFolders;
        }

        /// <summary>
        /// Rebuilds the pipeline segments under the root (and the add-ins in its AddIns folder).
        /// Returns warnings about folders and assemblies that could not be read.
        /// </summary>
        public static string[] Update(string pipelineRootFolderPath)
        {
            var root = Path.GetFullPath(pipelineRootFolderPath);
            var warnings = new List<string>();
            var folders = new[] { "Contracts", "AddInViews", "AddInSideAdapters", "HostSideAdapters" }.Select(f => Path.Combine(root, f)).ToArray();
            AddProbeFolders(folders);

            var segments = new Segments
            {
                Contracts = LoadTypes(folders[0], t => t.IsInterface && t.IsDefined(typeof(AddInContractAttribute), false), warnings),
                AddInViews = LoadTypes(folders[1], t => t.IsDefined(typeof(AddInBaseAttribute), false), warnings),
                AddInSideAdapters = LoadTypes(folders[2], t => t.IsClass && !t.IsAbstract && t.IsDefined(typeof(AddInAdapterAttribute), false), warnings),
                HostSideAdapters = LoadTypes(folders[3], t => t.IsClass && !t.IsAbstract && t.IsDefined(typeof(HostAdapterAttribute), false), warnings),
            };

            lock (Sync)
            {
                Pipelines[root] = segments;
            }

            var defaultAddInsFolder = Path.Combine(root, "AddIns");
            if (Directory.Exists(defaultAddInsFolder))
            {
                warnings.AddRange(UpdateAddIns(defaultAddInsFolder));
            }

            return warnings.ToArray();
        }

        /// <summary>
        /// Rebuilds the add-ins found in the subfolders of the folder. Returns warnings.
        /// </summary>
        public static string[] UpdateAddIns(string addInsFolderPath)
        {
            var folder = Path.GetFullPath(addInsFolderPath);
            var warnings = new List<string>();
            var found = new List<Type>();
            if (Directory.Exists(folder))
            {
                var addInFolders = Directory.GetDirectories(folder);
                AddProbeFolders(addInFolders);
                foreach (var addInFolder in addInFolders)
                {
                    found.AddRange(LoadTypes(addInFolder, t => t.IsClass && !t.IsAbstract && t.IsDefined(typeof(AddInAttribute), false) && t.GetConstructor(Type.EmptyTypes) != null, warnings));
                }
            }
            else
            {
                warnings.Add(string.Format("The add-ins folder '{0}' does not exist.", folder));
            }

            lock (Sync)
            {
                AddIns[folder] = found;
            }

            return warnings.ToArray();
        }

        /// <summary>
        /// Returns a token for each add-in that a pipeline under the root connects to the host view.
        /// A store not yet built for the root or a folder is built first.
        /// </summary>
        public static Collection<AddInToken> FindAddIns(Type hostViewOfAddIn, string pipelineRootFolderPath, params string[] addInFolderPaths)
        {
            if (hostViewOfAddIn == null)
            {
                throw new ArgumentNullException("hostViewOfAddIn");
            }

            var root = Path.GetFullPath(pipelineRootFolderPath);
            Segments segments;
            lock (Sync)
            {
                Pipelines.TryGetValue(root, out segments);
            }

            if (segments == null)
            {
                Update(root);
                lock (Sync)
                {
                    segments = Pipelines[root];
                }
            }

            var addInTypes = new List<Type>();
            var addInFolders = new[] { Path.Combine(root, "AddIns") }.Concat(addInFolderPaths ?? new string[0]).Select(Path.GetFullPath).Distinct(StringComparer.OrdinalIgnoreCase);
            foreach (var folder in addInFolders)
            {
                List<Type> stored;
                lock (Sync)
                {
                    AddIns.TryGetValue(folder, out stored);
                }

                if (stored == null && Directory.Exists(folder))
                {
                    UpdateAddIns(folder);
                    lock (Sync)
                    {
                        stored = AddIns[folder];
                    }
                }

                addInTypes.AddRange(stored ?? new List<Type>());
            }

            // host view <- host adapter(contract) <- add-in adapter : contract, (add-in view) <- add-in : add-in view
            var tokens = new Collection<AddInToken>();
            var found = new HashSet<Type>();
            foreach (var hostAdapter in segments.HostSideAdapters.Where(hostViewOfAddIn.IsAssignableFrom))
            {
                foreach (var contract in ConstructorParameterTypes(hostAdapter).Where(segments.Contracts.Contains))
                {
                    foreach (var addInAdapter in segments.AddInSideAdapters.Where(contract.IsAssignableFrom))
                    {
                        foreach (var addInView in ConstructorParameterTypes(addInAdapter).Where(segments.AddInViews.Contains))
                        {
                            foreach (var addIn in addInTypes.Where(addInView.IsAssignableFrom))
                            {
                                // An add-in reachable through several pipelines is listed once.
                                if (found.Add(addIn))
                                {
                                    tokens.Add(new AddInToken(hostViewOfAddIn, hostAdapter, contract, addInAdapter, addInView, addIn));
                                }
                            }
                        }
                    }
                }
            }

            return tokens;
        }

        private static IEnumerable<Type> ConstructorParameterTypes(Type adapter)
        {
            return adapter.GetConstructors().Select(c => c.GetParameters()).Where(p => p.Length == 1).Select(p => p[0].ParameterType);
        }

        private static void AddProbeFolders(IEnumerable<string> folders)
        {
            lock (Sync)
            {
                ProbeFolders.AddRange(folders.Where(f => !ProbeFolders.Contains(f, StringComparer.OrdinalIgnoreCase)));
            }
        }

        private static List<Type> LoadTypes(string folder, Func<Type, bool> select, List<string> warnings)
        {
            var types = new List<Type>();
            if (!Directory.Exists(folder))
            {
                warnings.Add(string.Format("The pipeline folder '{0}' does not exist.", folder));
                return types;
            }

            foreach (var file in Directory.GetFiles(folder, "*.dll"))
            {
                try
                {
                    types.AddRange(LoadAssembly(file).GetTypes().Where(select));
                }
                catch (ReflectionTypeLoadException e)
                {
                    types.AddRange(e.Types.Where(t => t != null).Where(select));
                    warnings.Add(string.Format("Some types of '{0}' could not be loaded: {1}", file, e.LoaderExceptions.FirstOrDefault()?.Message));
                }
                catch (Exception e)
                {
                    warnings.Add(string.Format("'{0}' could not be loaded: {1}", file, e.Message));
                }
            }

            return types;
        }

        /// <summary>
        /// An assembly already in the domain is used as it is, so every segment sees one copy of
        /// each type.
        /// </summary>
        private static Assembly LoadAssembly(string file)
        {
            var name = AssemblyName.GetAssemblyName(file);
            return FindLoaded(name) ?? Assembly.LoadFrom(file);
        }

        private static Assembly FindLoaded(AssemblyName name)
        {
            return AppDomain.CurrentDomain.GetAssemblies().FirstOrDefault(a => string.Equals(a.GetName().Name, name.Name, StringComparison.OrdinalIgnoreCase));
        }

        private static Assembly ResolveFromStoreFolders(object sender, ResolveEventArgs args)
        {
            var name = new AssemblyName(args.Name);
            var loaded = FindLoaded(name);
            if (loaded != null)
            {
                return loaded;
            }

            string[] folders;
            lock (Sync)
            {
                folders = ProbeFolders.ToArray();
            }

            var file = folders.Select(f => Path.Combine(f, name.Name + ".dll")).FirstOrDefault(File.Exists);
            return file == null ? null : Assembly.LoadFrom(file);
        }

        private sealed class Segments
        {
            public List<Type> Contracts { get; set; }

            public List<Type> AddInViews { get; set; }

            public List<Type> AddInSideAdapters { get; set; }

            public List<Type> HostSideAdapters { get; set; }
        }
    }
}
