/*
 * Defines the File-List sub-command, which prints every stored file of the management model under
 * the given repository root as a table. Execute loads all File entities, orders them and draws
 * four columns: file name, revision, version and local creation time. Any exception is printed as
 * a warning and returns 1.
 */
using System;
using System.Collections.Generic;
using WellaNor.Common.Parsing;

namespace WellaNor.Cdk.Tooling.Commands
{
    using System.Linq;
    using System.Globalization;
    using WellaNor.Cdk.Tooling.Repositories;
    using WellaNor.Common.Utils;
    using WellaNor.ManagementModel;
    using Unity;

    public class FileListCommand
    {
        private IUnityContainer container;

        public FileListCommand(IUnityContainer container)
        {
            if (container == null)
                throw new ArgumentNullException("container");

            this.container = container;
        }

        public CommandLineSubCommand CommandDefinition
        {
            get
            {
                return new CommandLineSubCommand
                    {
                        CommandLineArguments =
                            {
                                Arguments.RepositoryRootUri(),
                                Arguments.Verbose(),
                            },
                            ExecuteCommand = Execute,
                            HelpMessage = ApplicationResources.Command_Help_FileList,
                            IndexName = "File-List",
                    };
            }
        }

        private int Execute(CommandLineParser parser)
        {
            try
            {
                var uri = parser.GetArgument(Arguments.RepositoryRootUriIndex);

                // The using block disposes the unit of work after drawing, and nothing is queued
                // or committed because this command only reads.
                using (var unitOfWork = new UnitOfWorkFactory(container).CreateUnitOfWork<ManagementModelEntities>(uri))
                {
                    // Sorting by file name, then version, then revision keeps all revisions of one
                    // file and version together in sequence. ToList runs the query before the
                    // table is drawn, while the unit of work is still open.
                    var files =
                        unitOfWork.GetRepository<File>().GetAll().OrderBy(f => f.FileName).ThenBy(f => f.Version).
                            ThenBy(f => f.Revision).ToList();

                    // CreatedAt is converted to local time and formatted with the current UI
                    // culture, so the same stored value prints differently on machines with other
                    // time zones or language settings.
                    new Table<File>
                        {
                            Columns =
                                {
                                    new Column<File>(ApplicationResources.Table_Header_Filename, f => f.FileName),
                                    new Column<File>(ApplicationResources.Table_Header_Revision, f => f.Revision.ToString()),
                                    new Column<File>(ApplicationResources.Table_Header_Version, f => f.Version),
                                    new Column<File>(ApplicationResources.Table_Header_CreationDateLocalTime, 
                                        f => f.CreatedAt.ToLocalTime().ToString(CultureInfo.CurrentUICulture))
                                }
                        }.Draw(files);
                }
            }
            catch (Exception e)
            {
                if (parser.IsArgumentSet(Arguments.VerboseIndex))
                    parser.WriteWarning(e);
                else
                    parser.WriteWarning(e.Message);

                return 1;
            }
            return 0;
        }
    }
}
