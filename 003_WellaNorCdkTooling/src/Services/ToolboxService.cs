namespace WellaNor.Cdk.Tooling.Services
{
    using System;
    using System.Activities;
    using System.Activities.Core.Presentation.Factories;
    using System.Activities.Presentation;
    using System.Activities.Presentation.Metadata;
    using System.Activities.Presentation.Toolbox;
    using System.Activities.Statements;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Linq;
    using System.Reflection;
    using WellaNor.Cdk.Tooling.Configuration;
    using WellaNor.Repository;

    /// <summary>
    /// Provides services for the Toolbox
    /// </summary>
    public class ToolboxService : IToolboxService
    {
        private readonly IToolboxIconService toolboxIconService;
        private readonly IAssemblyCachingService assemblyCachingService;

        /// <summary>
        /// Initializes a new instance of the ToolboxService class.
        /// </summary>
        /// <param name="assemblyCachingService">The assembly caching service.</param>
        /// <param name="toolboxIconService">The toolbox icon service.</param>
        /// <exception cref="System.ArgumentNullException"><paramref name="toolboxIconService"/> or <paramref name="assemblyCachingService"/> is null</exception>
        public ToolboxService(IToolboxIconService toolboxIconService, IAssemblyCachingService assemblyCachingService)
        {
            if (toolboxIconService == null)
            {
                throw new ArgumentNullException("toolboxIconService");
            }

            if (assemblyCachingService == null)
            {
                throw new ArgumentNullException("assemblyCachingService");
            }

            this.toolboxIconService = toolboxIconService;
            this.assemblyCachingService = assemblyCachingService;

            // add icons to metadata store
            MetadataStore.AddAttributeTable(this.toolboxIconService.BuildBuiltInIconAttributeTable());

            // The icon attribute table is registered above before the toolbox is built, so icons
            // are in the metadata store when the items are created.
            this.BuildToolbox();
        }

        /// <summary>
        /// Gets the toolbox build by the toolbox service
        /// </summary>
        public ToolboxControl Toolbox { get; private set; }

        /// <summary>
        /// Adds repository assemblies to the toolbox.
        /// </summary>
        /// <remarks>
        /// Only tool items contained in the CDK tooling configuration will be added.
        /// </remarks>
        /// <param name="toolbox">The toolbox</param>
        /// <param name="assemblies">The assemblies.</param>
        /// <exception cref="System.ArgumentNullException">
        /// <paramref name="toolbox"/> or <paramref name="assemblies"/> is null
        /// </exception>
        private static void AddRepositoryAssemblyCategories(ToolboxControl toolbox, IEnumerable<Assembly> assemblies)
        {
            if (toolbox == null)
            {
                throw new ArgumentNullException("toolbox");
            }

            if (assemblies == null)
            {
                throw new ArgumentNullException("assemblies");
            }

            // Distinct keeps an assembly listed twice in the cache from producing two identical
            // categories.
            foreach (Assembly assembly in assemblies.Distinct())
            {
                // If GetTypes throws ReflectionTypeLoadException, the whole assembly is skipped,
                // including any types that did load.
                try
                {
                    // create an empty category
                    List<ToolboxItemWrapper> wrappers = new List<ToolboxItemWrapper>();

                    // populate it with the visible activities
                    foreach (Type type in assembly.GetTypes())
                    {
                        // must be a type that can be visible in the toolbox
                        if (type.IsSubclassOf(typeof(Activity)) && type.IsVisible && IsCdkVisible(type) && !type.IsAbstract)
                        {
                            // add it to the collection
                            ToolboxItemWrapper wrapper = new ToolboxItemWrapper
                            {
                                AssemblyName = type.Assembly.FullName,
                                ToolName = type.FullName,
                                DisplayName = type.IsGenericType ? string.Format(CultureInfo.InvariantCulture, "{0}<T>", type.Name.Split('`')[0]) : type.Name
                            };
                            // Generic names keep only the part before the backtick, so List`1
                            // shows as "List<T>". Dictionary`2 also shows as "Dictionary<T>".
                            wrappers.Add(wrapper);
                        }
                    }

                    // add activity library to toolbox if any activities are visible
                    if (wrappers.Count() > 0)
                    {
                        // generate toolbox category
                        ToolboxCategory category = new ToolboxCategory
                        {
                            CategoryName = assembly.FullName.Split(',')[0]
                        };

                        foreach (ToolboxItemWrapper wrapper in wrappers)
                        {
                            category.Tools.Add(wrapper);
                        }

                        toolbox.Categories.Add(category);
                    }
                }
                catch (ReflectionTypeLoadException)
                {
                }
            }
        }

        /// <summary>
        /// ForEach and ParallelForEach use the body factories so that dropping them creates an
        /// activity with a body. Their names are given explicitly because the generic form would
        /// show "ForEachWithBodyFactory&lt;T&gt;".
        /// </summary>
        private static ToolboxCategory ControlFlowCategory()
        {
            return new ToolboxCategory("Control Flow")
            {
                Tools =
                {
                    CreateWrapper(typeof(DoWhile)),
                    CreateWrapper(typeof(ForEachWithBodyFactory<>), "ForEach<T>"),
                    CreateWrapper(typeof(If)),
                    CreateWrapper(typeof(Parallel)),
                    CreateWrapper(typeof(ParallelForEachWithBodyFactory<>), "ParallelForEach<T>"),
                    CreateWrapper(typeof(Pick)),
                    CreateWrapper(typeof(Sequence)),
                    CreateWrapper(typeof(Switch<>)),
                    CreateWrapper(typeof(While))
                }
            };
        }

        private static ToolboxCategory PrimitivesCategory()
        {
            return new ToolboxCategory("Primitives")
            {
                Tools =
                {
                    CreateWrapper(typeof(Assign)),
                    CreateWrapper(typeof(Delay)),
                    CreateWrapper(typeof(InvokeMethod)),
                    CreateWrapper(typeof(System.Activities.Statements.WriteLine))
                }
            };
        }

        private static ToolboxCategory FlowchartCategory()
        {
            return new ToolboxCategory("Flowchart")
            {
                Tools =
                {
                    CreateWrapper(typeof(Flowchart)),
                    CreateWrapper(typeof(FlowDecision)),
                    CreateWrapper(typeof(FlowSwitch<>))
                }
            };
        }

        private static ToolboxCategory CollectionCategory()
        {
            return new ToolboxCategory("Collection")
            {
                Tools =
                {
                    CreateWrapper(typeof(AddToCollection<>)),
                    CreateWrapper(typeof(ClearCollection<>)),
                    CreateWrapper(typeof(ExistsInCollection<>)),
                    CreateWrapper(typeof(RemoveFromCollection<>))
                }
            };
        }

        private static ToolboxCategory ErrorHandlingCategory()
        {
            return new ToolboxCategory("Error Handling")
            {
                Tools =
                {
                    CreateWrapper(typeof(Rethrow)),
                    CreateWrapper(typeof(Throw)),
                    CreateWrapper(typeof(TryCatch))
                }
            };
        }

        /// <summary>
        /// A type is visible by default. The attribute can hide it, and the configured list can
        /// show it again.
        /// </summary>
        private static bool IsCdkVisible(Type type)
        {
            bool visible = true;

            // determine if the CDK visible attribute is set on type
            object[] attributes = type.GetCustomAttributes(typeof(CdkVisibleAttribute), true);
            if (attributes.Any())
            {
                // With inherit set to true, an attribute on a base class also applies. The first
                // one returned decides.
                visible = ((CdkVisibleAttribute)attributes.First()).Value;
            }

            // if a supplemental activity list is specified read the list for inclusion of the activity
            // any setting here overrides of any setting made by the attribute above
            if (ToolboxConfigurationSection.Instance != null)
            {
                // Because this is an OR, the configured list can only make a type visible, never
                // hide one the attribute left visible.
                visible |= ToolboxConfigurationSection.Instance.VisibleActivities.Any(activity => activity.FullName == type.FullName);
            }

            return visible;
        }

        // provides a way to create toolbox items generically
        private static ToolboxItemWrapper CreateWrapper(Type type)
        {
            // generate a propery display name
            string displayName = type.IsGenericType ? string.Format(CultureInfo.InvariantCulture, "{0}<T>", type.Name.Split('`')[0]) : type.Name;

            // use the other method to create the wrapper
            return CreateWrapper(type, displayName);
        }

        /// <summary>
        /// Both arguments are required. An empty display name is still accepted.
        /// </summary>
        private static ToolboxItemWrapper CreateWrapper(Type type, string displayName)
        {
            if (type == null)
            {
                throw new ArgumentNullException("type");
            }

            if (displayName == null)
            {
                throw new ArgumentNullException("displayName");
            }

            return new ToolboxItemWrapper(type)
            {
                DisplayName = displayName
            };
        }

        private void BuildToolbox()
        {
            // populate cache if necessary
            if (this.assemblyCachingService.CachedAssemblies == null)
            {
                // The cache is filled only when it is null. An empty but non-null cache is used as
                // it is, which gives no repository categories.
                this.assemblyCachingService.UpdateCache();
            }

            // generate toolbox control
            this.Toolbox = new ToolboxControl();

            // add other categories
            AddRepositoryAssemblyCategories(this.Toolbox, this.assemblyCachingService.CachedAssemblies);
            // Repository categories are added first, so they appear above the standard ones. The
            // standard ones follow in this fixed order.
            this.Toolbox.Categories.Add(ControlFlowCategory());
            this.Toolbox.Categories.Add(FlowchartCategory());
            this.Toolbox.Categories.Add(PrimitivesCategory());
            this.Toolbox.Categories.Add(CollectionCategory());
            this.Toolbox.Categories.Add(ErrorHandlingCategory());
        }
    }
}
