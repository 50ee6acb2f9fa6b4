using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Linq.Expressions;
using WellaNor.ManagementModel;
using WellaNor.Repository;
using File = WellaNor.ManagementModel.File;

namespace WellaNor.Tools.Common
{
	/// <summary>
	/// File helpers
	/// </summary>
	public static class FileHelpers
	{
        /// <summary>
        /// Used whenever the caller gives a null or empty version, so unversioned files are all
        /// stored and found under this value.
        /// </summary>
        private const string DefaultFileVersion = "0.0";

		/// <summary>
		/// Imports a file to EMAPI.
		/// </summary>
		/// <param name="filePath">The local file path.</param>
		/// <param name="fileName">The file name.</param>
		/// <param name="fileVersion">The file version.</param>
		/// <param name="description">The file description.</param>
		public static void ImportFile(string filePath, string fileName, string fileVersion, string description)
		{
			ImportFile(filePath, fileName, fileVersion, description, null);
		}

		/// <summary>
		/// Imports a file to EMAPI.
		/// </summary>
		/// <param name="filePath">The local file path.</param>
		/// <param name="fileName">The file name.</param>
		/// <param name="fileVersion">The file version.</param>
		/// <param name="description">The file description.</param>
		/// <param name="httpRootRepository">The http root repository.</param>
		public static void ImportFile(string filePath, string fileName, string fileVersion, string description, string httpRootRepository)
		{
			// A null repository root is passed through to GetModelDataUri by every overload that
			// omits it.
			var dataContext = ModelContextFactory.CreateModelContext<ManagementModelEntities>(ModelContextFactory.GetModelDataUri(typeof(ManagementModelEntities).Name, httpRootRepository));

			var version = GetFileVersion(fileVersion);

			// A name and version pair may be imported only once; later content for it has to go
			// through UpdateFile as a new revision.
			if (GetExistingFiles(fileName, version, dataContext).Count() > 0)
			{
				throw new InvalidOperationException(string.Format(System.Globalization.CultureInfo.InvariantCulture, ToolStrings.ScriptAlreadyExists, fileName, version));
			}

			var file = new File
			{
				FileName = fileName,
				Content = LoadFile(filePath),
				Version = version,
				Description = (string.IsNullOrEmpty(description) ? string.Empty : description),
				Revision = 1,
				CreatedAt = DateTime.UtcNow
			};

			dataContext.AddToFiles(file);

			dataContext.SaveChanges();
		}

		/// <summary>
		/// Updates a file to EMAPI.
		/// </summary>
		/// <param name="filePath">The local file path.</param>
		/// <param name="fileName">The file name.</param>
		/// <param name="fileVersion">The file version.</param>
		public static void UpdateFile(string filePath, string fileName, string fileVersion)
		{
			UpdateFile(filePath, fileName, fileVersion, null);
		}

		/// <summary>
		/// Updates a file to EMAPI.
		/// </summary>
		/// <param name="filePath">The local file path.</param>
		/// <param name="fileName">The file name.</param>
		/// <param name="fileVersion">The file version.</param>
		/// <param name="httpRootRepository">The http root repository.</param>
		public static void UpdateFile(string filePath, string fileName, string fileVersion, string httpRootRepository)
		{
			var dataContext = ModelContextFactory.CreateModelContext<ManagementModelEntities>(ModelContextFactory.GetModelDataUri(typeof(ManagementModelEntities).Name, httpRootRepository));

			// Only the content is replaced; the name, version and description come from the newest
			// stored revision. If revisions 1 to 3 exist, this saves revision 4.
			var fileBeingUpdated = GetLatestFileRevision(fileName, fileVersion, dataContext);

			var file = new File
			{
				FileName = fileBeingUpdated.FileName,
				Content = LoadFile(filePath),
				Version = fileBeingUpdated.Version,
				Description = fileBeingUpdated.Description,
				Revision = fileBeingUpdated.Revision + 1,
				CreatedAt = DateTime.UtcNow
			};

			dataContext.AddToFiles(file);

			dataContext.SaveChanges();
		}

		/// <summary>
		/// Exports a file from EMAPI.
		/// </summary>
		/// <param name="fileName">The file name.</param>
		/// <param name="fileVersion">The file version.</param>
		/// <param name="output">The output file path.</param>
		public static void ExportFile(string fileName, string fileVersion, string output)
		{
			ExportFile(fileName, fileVersion, output, null);
		}

		/// <summary>
		/// Exports a file from EMAPI.
		/// </summary>
		/// <param name="fileName">The file name.</param>
		/// <param name="fileVersion">The file version.</param>
		/// <param name="output">The output file path.</param>
		/// <param name="httpRootRepository">The http root repository.</param>
		public static void ExportFile(string fileName, string fileVersion, string output, string httpRootRepository)
		{
			var dataContext = ModelContextFactory.CreateModelContext<ManagementModelEntities>(ModelContextFactory.GetModelDataUri(typeof(ManagementModelEntities).Name, httpRootRepository));

			var version = GetFileVersion(fileVersion);

			var files = GetExistingFiles(fileName, version, dataContext);

			if (files.Count() == 0)
			{
				throw new InvalidOperationException(string.Format(System.Globalization.CultureInfo.InvariantCulture, ToolStrings.ScriptNotFound, fileName, version));
			}

			// Several revisions share one name and version, so the highest revision number decides
			// what is exported.
			var latestFile = files.OrderByDescending(f => f.Revision).FirstOrDefault();

			// File.Create truncates an existing output file, so an export always replaces what was
			// on disk.
			using (var fileStream = System.IO.File.Create(output))
			{
				fileStream.Write(latestFile.Content, 0, latestFile.Content.Length);
				// Flushing with true pushes the bytes through the operating system buffers to disk
				// before the stream closes.
				fileStream.Flush(true);
			}
		}

		/// <summary>
		/// Gets the files.
		/// </summary>
		public static IEnumerable<File> GetFiles()
		{
			return GetFiles(null);
		}

		/// <summary>
		/// Gets the files.
		/// </summary>
		/// <param name="httpRootRepository">The HTTP root repository.</param>
		public static IEnumerable<File> GetFiles(string httpRootRepository)
		{
			var dataContext = ModelContextFactory.CreateModelContext<ManagementModelEntities>(ModelContextFactory.GetModelDataUri(typeof(ManagementModelEntities).Name, httpRootRepository));

			// The collection is returned unqueried; its rows are fetched only when the caller
			// enumerates it.
			return dataContext.Files;
		}

		/// <summary>
		/// Rolls back a file to EMAPI.
		/// </summary>
		/// <param name="fileName">The file name.</param>
		/// <param name="fileVersion">The file version.</param>
		/// <param name="revision">The revision.</param>
		public static void RollbackFile(string fileName, string fileVersion, int revision)
		{
			RollbackFile(fileName, fileVersion, revision, null);
		}

		/// <summary>
		/// Rolls back a file to EMAPI.
		/// </summary>
		/// <param name="fileName">The file name.</param>
		/// <param name="fileVersion">The file version.</param>
		/// <param name="revision">The revision.</param>
		/// <param name="httpRootRepository">The http root repository.</param>
		public static void RollbackFile(string fileName, string fileVersion, int revision, string httpRootRepository)
		{
			var dataContext = ModelContextFactory.CreateModelContext<ManagementModelEntities>(ModelContextFactory.GetModelDataUri(typeof(ManagementModelEntities).Name, httpRootRepository));

			var version = GetFileVersion(fileVersion);

			var files = GetExistingFiles(fileName, version, dataContext);

			if (files.Count() == 0)
			{
				throw new InvalidOperationException(string.Format(System.Globalization.CultureInfo.InvariantCulture, ToolStrings.ScriptNotFound, fileName, version));
			}

			// Computed from every stored revision, not from the one being restored, so the copy
			// always becomes the newest revision. For example, rolling back to revision 2 when
			// revisions 1 to 5 exist adds revision 6 with the content of revision 2.
			var latestRevision = (files.OrderByDescending(f => f.Revision)).First().Revision;

			// Rollback never rewrites or removes history; the chosen revision stays in place and
			// its content, version and description are carried into a new row.
			var file = (from f in files where f.Revision == revision select f).FirstOrDefault();

			if (file == null)
			{
				throw new InvalidOperationException(string.Format(System.Globalization.CultureInfo.InvariantCulture, ToolStrings.CannotFindFileRevision, fileName, version, revision));
			}

			var fileBeingRolledBack =
				new File
				{
						FileName = file.FileName,
						Content = file.Content,
						Version = file.Version,
						Description = file.Description,
						Revision = latestRevision + 1,
						CreatedAt = DateTime.UtcNow
				};

			dataContext.AddToFiles(fileBeingRolledBack);

			dataContext.SaveChanges();
		}

		/// <summary>
		/// Deletes a revision from EMAPI.
		/// </summary>
		/// <param name="fileName">The file name.</param>
		/// <param name="fileVersion">The file version.</param>
		/// <param name="revision">The revision.</param>
		public static void DeleteRevision(string fileName, string fileVersion, int revision)
		{
			DeleteRevision(fileName, fileVersion, revision, null);
		}

		/// <summary>
		/// Deletes a revision from EMAPI.
		/// </summary>
		/// <param name="fileName">The file name.</param>
		/// <param name="fileVersion">The file version.</param>
		/// <param name="revision">The revision.</param>
		/// <param name="httpRootRepository">The http root repository.</param>
		public static void DeleteRevision(string fileName, string fileVersion, int revision, string httpRootRepository)
		{
			var dataContext = ModelContextFactory.CreateModelContext<ManagementModelEntities>(ModelContextFactory.GetModelDataUri(typeof(ManagementModelEntities).Name, httpRootRepository));

			var version = GetFileVersion(fileVersion);

			var files = GetExistingFiles(fileName, version, dataContext);

			if (files.Count() == 0)
			{
				throw new InvalidOperationException(string.Format(System.Globalization.CultureInfo.InvariantCulture, ToolStrings.ScriptNotFound, fileName, version));
			}

			// Deletes exactly one revision. Deleting the newest one makes the next lower revision
			// the one that export and update treat as latest.
			var file = (from f in files where f.Revision == revision select f).FirstOrDefault();

			if (file == null)
			{
				throw new InvalidOperationException(string.Format(System.Globalization.CultureInfo.InvariantCulture, ToolStrings.CannotFindFileRevision, fileName, version, revision));
			}

			dataContext.DeleteObject(file);

			dataContext.SaveChanges();
		}

		/// <summary>
		/// Deletes a file from EMAPI.
		/// </summary>
		/// <param name="fileName">The file name.</param>
		/// <param name="fileVersion">The file version.</param>
		public static void DeleteFile(string fileName, string fileVersion)
		{
			DeleteFile(fileName, fileVersion, null);
		}

		/// <summary>
		/// Deletes a file from EMAPI.
		/// </summary>
		/// <param name="fileName">The file name.</param>
		/// <param name="fileVersion">The file version.</param>
		/// <param name="httpRootRepository">The http root repository.</param>
		public static void DeleteFile(string fileName, string fileVersion, string httpRootRepository)
		{
			var dataContext = ModelContextFactory.CreateModelContext<ManagementModelEntities>(ModelContextFactory.GetModelDataUri(typeof(ManagementModelEntities).Name, httpRootRepository));

			var version = GetFileVersion(fileVersion);

			var files = GetExistingFiles(fileName, version, dataContext);

			// Removes every revision of the name and version pair in one save. If there are none,
			// the save has nothing to send and no error is raised.
			foreach (var file in files)
			{
				dataContext.DeleteObject(file);
			}

			dataContext.SaveChanges();
		}

		private static byte[] LoadFile(string filePath)
		{
			// Checked before opening so a missing path is reported with the tool's own message.
			if (!System.IO.File.Exists(filePath))
			{
				throw new InvalidOperationException(string.Format(System.Globalization.CultureInfo.InvariantCulture, ToolStrings.FileNotFound, filePath));
			}

			using (var fileStream = new FileStream(filePath, FileMode.Open, FileAccess.Read))
			using (var fileReader = new BinaryReader(fileStream))
			{
				// The length comes from FileInfo, and the cast to int limits a single read to
				// files below 2 GB; ReadBytes returns fewer bytes if the file shrinks before it is
				// read.
				var length = new FileInfo(filePath).Length;

				return fileReader.ReadBytes((int) length);
			}
		}

		static List<File> GetExistingFiles(string fileName, string fileVersion, ManagementModelEntities dataContext)
		{
			// ToList runs the query against the data service at once, so the callers' Count,
			// ordering and revision lookups work on the list in memory, not on further requests.
			return dataContext.Files.Where(f => f.FileName == fileName && f.Version == fileVersion).ToList();
		}

		private static File GetLatestFileRevision(string fileName, string fileVersion, ManagementModelEntities dataContext)
		{
			// Same defaulting as GetFileVersion, so an update with no version targets the same
			// rows as an import with no version. The not-found message still reports the version
			// as the caller passed it.
			var version = string.IsNullOrEmpty(fileVersion) ? DefaultFileVersion : fileVersion;

			var fileBeingUpdated = GetExistingFiles(fileName, version, dataContext).OrderByDescending(f => f.Revision).FirstOrDefault();

			if (fileBeingUpdated == null)
			{
				throw new InvalidOperationException(string.Format(System.Globalization.CultureInfo.InvariantCulture, ToolStrings.ScriptNotFound, fileName, fileVersion));
			}

			return fileBeingUpdated;
		}

		private static string GetFileVersion(string fileVersion)
		{
			return (string.IsNullOrEmpty(fileVersion) ? DefaultFileVersion : fileVersion);
		}
	}
}
