namespace WellaNor.Cdk.Tooling.Services
{
	#region

	using System;
	using System.Collections.Generic;
	using System.Globalization;
	using System.IO;
	using System.Linq;
	using System.Linq.Expressions;
	using System.Reflection;
	using System.Text;
	using WellaNor.Cdk.Tooling.Repositories;
	using WellaNor.Repository.RepositoryModel;

	using Unity;

	#endregion

	/// <summary>
	/// Service for pre caching server assemblies
	/// </summary>
	public class AssemblyCachingService : IAssemblyCachingService
	{
		#region Constants and Fields

		/// <summary>
		/// Name of the folder that stores assemblies downloaded from server.
		/// </summary>
		private const string AssemblyCacheFolderName = "AssemblyCache";

		/// <summary>
		/// IOC Container
		/// </summary>
		private readonly IUnityContainer container;

		/// <summary>
		/// Service for accessing user settings
		/// </summary>
		private readonly IUserSettingsService userSettingsService;

		#endregion

		#region Constructors and Destructors

		/// <summary>
		/// Initializes a new instance of the <see cref="AssemblyCachingService" /> class.
		/// </summary>
		/// <param name="container">
		/// IOC Container.
		/// </param>
		/// <param name="userSettingsService">
		/// Service for accessing user settings.
		/// </param>
		/// <exception cref="ArgumentNullException">
		/// Thrown when container is null
		/// Thrown when userSettingsService is null
		/// </exception>
		public AssemblyCachingService(IUnityContainer container, IUserSettingsService userSettingsService)
		{
			if (container == null)
			{
				throw new ArgumentNullException("container");
			}

			if (userSettingsService == null)
			{
				throw new ArgumentNullException("userSettingsService");
			}

			this.userSettingsService = userSettingsService;
			this.container = container;

			// CreateSubdirectory does nothing if the folder already exists, so constructing the
			// service again keeps the existing cache.
			this.AssemblyCacheDirectory = this.userSettingsService.RootDirectory.CreateSubdirectory(AssemblyCacheFolderName);

			InitializeAssemblyResolver();
		}

		#endregion

		#region Public properties

		/// <summary>
		/// Gets the folder for cached assemblies
		/// </summary>
		public DirectoryInfo AssemblyCacheDirectory { get; private set; }

		/// <summary>
		/// Gets the list of currently cached assemblies
		/// </summary>
		public IList<Assembly> CachedAssemblies { get; private set; }

		#endregion

		#region Public Methods

		/// <summary>
		/// Update the cache of assemblies
		/// </summary>
		public void UpdateCache()
		{
			// The list is rebuilt on each update, so it holds only what this run found or loaded.
			this.CachedAssemblies = new List<Assembly>();

			using (var unitOfWork = new UnitOfWorkFactory(this.container).CreateUnitOfWork<RepositoryModelEntities>())
			{
				var modelAssemblyNames = this.GetModelAssemblyNames();

				var repository = unitOfWork.GetRepository<RepositoryAssembly>();

				// Only FileName and FullyQualifiedName are projected so the binary Content is not
				// fetched for every row; it is loaded on demand below.
				var assemblies = from ra in repository.GetAll()
								 select new RepositoryAssembly
											{
												FileName = ra.FileName,
												FullyQualifiedName = ra.FullyQualifiedName
											};

				foreach (var repositoryAssembly in assemblies)
				{
					// Skip assemblies that are part of the model projects for this repository
					if (modelAssemblyNames.Contains(repositoryAssembly.FullyQualifiedName))
					{
						continue;
					}

					// The loaded assemblies are read again on every pass, because each
					// LoadAssembly call below adds to them.
					var currentAssemblies = AppDomain.CurrentDomain.GetAssemblies();

					// An assembly already in the AppDomain is reused rather than loaded a second
					// time from the cache.
					var loadedAssembly = currentAssemblies.FirstOrDefault(a => a.FullName == repositoryAssembly.FullyQualifiedName);

					if (loadedAssembly != null)
					{
						// Cache it for later for interop.
						this.CachedAssemblies.Add(loadedAssembly);

						continue;
					}

					var name = new AssemblyName(repositoryAssembly.FullyQualifiedName);

					if (!this.AssemblyIsCached(name))
					{
						// The file is written under the repository FileName, while LoadAssembly
						// looks for "<simple name>.dll"; the two must agree for the load to
						// succeed.
						var assemblyFileName = Path.Combine(this.GetVersionedAssemblyCacheDirectory(name), repositoryAssembly.FileName);

						// Content is fetched only for assemblies that still have to be written to
						// disk.
						unitOfWork.Context.LoadProperty<RepositoryAssembly>(repositoryAssembly, r => r.Content);

						using (var writer = File.Create(assemblyFileName))
						{
							writer.Write(repositoryAssembly.Content, 0, repositoryAssembly.Content.Length);
							writer.Flush();
						}
					}

					this.LoadAssembly(name);
				}
			}
		}

		#endregion

		#region Methods

		/// <summary>
		/// Translates a byte array into the corresponding string of hexadecimal numbers.
		/// </summary>
		/// <param name="bytes">
		/// Byte array to translate.
		/// </param>
		/// <returns>
		/// Translated string.
		/// </returns>
		private static string TranslatePublicToken(byte[] bytes)
		{
			var translation = new StringBuilder();
			foreach (var c in bytes)
			{
				// Each byte becomes two lowercase hex digits, e.g. 0x0A becomes "0a", so an 8-byte
				// token gives 16 characters.
				translation.Append(string.Format(CultureInfo.InvariantCulture, "{0:x2}", c));
			}

			return translation.ToString();
		}

		/// <summary>
		/// Initializes assembly resolver.
		/// </summary>
		private static void InitializeAssemblyResolver()
		{
			// The handler answers only from assemblies already in the AppDomain by exact full
			// name; anything not loaded resolves to null. It is added once per service instance
			// and is never removed.
			AppDomain.CurrentDomain.AssemblyResolve += (sender, args) =>
				AppDomain.CurrentDomain.GetAssemblies().Where(a => a.FullName == args.Name).FirstOrDefault();
		}

		/// <summary>
		/// Gets the fully qualified names of the assemblies holding the model Clr types
		/// </summary>
		/// <returns>
		/// The model assembly names.
		/// </returns>
		private List<string> GetModelAssemblyNames()
		{
			using (var unitOfWork = new UnitOfWorkFactory(this.container).CreateUnitOfWork<RepositoryModelEntities>())
			{
				var modelRepository = unitOfWork.GetRepository<Model>();

				var models = from model in modelRepository.GetAll()
							 select new
										{
											model.ClrType.Id,
											model.ClrType.Assembly.FullyQualifiedName
										};


				// Distinct on the pair of type id and assembly name drops duplicate rows; the
				// resulting name list can still repeat when several model types share one
				// assembly.
				return models.ToList().Select(anon => new { anon.Id, anon.FullyQualifiedName }).Distinct().Select(anon => anon.FullyQualifiedName).ToList();
			}
		}

		/// <summary>
		/// Loads an assembly from the cache
		/// </summary>
		/// <param name="assemblyName">
		/// The name of the assembly to load
		/// </param>
		private void LoadAssembly(AssemblyName assemblyName)
		{
			if (assemblyName == null)
			{
				throw new ArgumentNullException("assemblyName");
			}

			var cachedAssemblyDirectory = this.GetVersionedAssemblyCacheDirectory(assemblyName);

			var directoryInfo = new DirectoryInfo(cachedAssemblyDirectory);

			// Only a file named "<simple name>.dll" is looked for; First throws if the versioned
			// folder has none, e.g. when FileName from the repository differs from the assembly's
			// simple name.
			var file = directoryInfo.GetFiles(string.Format(CultureInfo.InvariantCulture, "{0}.dll", assemblyName.Name)).First();

			this.CachedAssemblies.Add(Assembly.LoadFrom(file.FullName));
		}

		/// <summary>
		/// Gets the directory for versioned assembly cache.
		/// </summary>
		/// <param name="assemblyName">
		/// The name of the assembly that you are interested in.
		/// </param>
		/// <returns>
		/// The full name of the cache directory
		/// </returns>
		private string GetVersionedAssemblyCacheDirectory(AssemblyName assemblyName)
		{
			// GetPublicKeyToken gives an empty array for an unsigned assembly name, which yields
			// an empty token string here.
			var tokenString = TranslatePublicToken(assemblyName.GetPublicKeyToken());

			// Each name, version and public key token gets its own folder, so two versions of one
			// assembly never overwrite each other.
			var directory = new DirectoryInfo(Path.Combine(this.AssemblyCacheDirectory.FullName, assemblyName.Name, string.Format(CultureInfo.InvariantCulture, ApplicationResources.Caching_VersionedFolderFormatString, assemblyName.Version, tokenString)));

			if (!directory.Exists)
			{
				directory.Create();
			}

			return directory.FullName;
		}

		/// <summary>
		/// Determines whether an assembly is currently cached or not
		/// </summary>
		/// <param name="assemblyName">
		/// The name of the assembly to test
		/// </param>
		/// <returns>
		/// <c>true</c> if the assembly is cached; otherwise, <c>false</c>
		/// </returns>
		/// <exception cref="ArgumentNullException">
		/// Thrown when assemblyName is null
		/// </exception>
		private bool AssemblyIsCached(AssemblyName assemblyName)
		{
			if (assemblyName == null)
			{
				throw new ArgumentNullException("assemblyName");
			}

			var result = false;

			var directoryInfo = new DirectoryInfo(this.GetVersionedAssemblyCacheDirectory(assemblyName));

			if (directoryInfo.Exists)
			{
				// The match is by "<simple name>.dll" only, so a download saved under another
				// FileName is never seen as cached and is written again on every update.
				result = directoryInfo.GetFiles(string.Format(CultureInfo.InvariantCulture, "{0}.dll", assemblyName.Name)).Any();
			}

			return result;
		}

		#endregion
	}
}
