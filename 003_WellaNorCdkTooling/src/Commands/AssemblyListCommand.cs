/*
 * Lists the file names of the assemblies stored in the repository as a one-column table. Execute
 * reads the root URI and opens a unit of work. It reads every RepositoryAssembly through its
 * repository, sorts them by file name and draws the result. Any failure becomes a warning and exit
 * code 1.
 */
namespace WellaNor.Cdk.Tooling.Commands
{
    using System;
    using System.Linq;
    using WellaNor.Tools.Common;
    using WellaNor.Common.Parsing;
    using WellaNor.Common.Utils;
    using WellaNor.Repository.RepositoryModel;
    using Unity;

    public class AssemblyListCommand
    {
        public AssemblyListCommand(IUnityContainer container)
        {
            if (container == null)
            {
                throw new ArgumentNullException("container");
            }

            this.container = container;
        }

        private IUnityContainer container;

        public CommandLineSubCommand CommandDefinition
        {
            get
            {
                // Takes no file or name argument. The only inputs are the repository root URI and
                // the verbose flag.
                return new CommandLineSubCommand()
                {
                    IndexName = "Assembly-List",
                    HelpMessage = ApplicationResources.Command_Help_AssemblyList,
                    ExecuteCommand = Execute,
                    CommandLineArguments =  
                    { 
                        Arguments.RepositoryRootUri(),
                        Arguments.Verbose()
                    }
                };
            }
        }
        
        private int Execute(CommandLineParser parser)
        {
            try
            {
                string repositoryUri = parser.GetArgument(Arguments.RepositoryRootUriIndex);

                using (var unitOfWork = new WellaNor.Cdk.Tooling.Repositories.UnitOfWorkFactory(this.container).CreateUnitOfWork<RepositoryModelEntities>(repositoryUri))
                {
                    // Each row is copied into a new RepositoryAssembly that carries only FileName.
                    // ToList runs the query while the unit of work is still open, so the table is
                    // drawn from materialised data rather than a live query.
                    var assemblies = unitOfWork.GetRepository<RepositoryAssembly>()
                        .GetAll()
                        .OrderBy(a => a.FileName)
                        .Select(a => new RepositoryAssembly() { FileName = a.FileName })
                        .ToList();

                    Table<RepositoryAssembly> table = new Table<RepositoryAssembly>()
                    {
                        Columns = 
                        {
                            new Column<RepositoryAssembly>(ApplicationResources.Table_Header_AssemblyName, a => a.FileName)
                        }
                    };

                    // Draws one row per assembly in the sorted order; an empty repository gives a
                    // table with no rows.
                    table.Draw(assemblies);
                }
            }
            catch (Exception ex)
            {
                // With the verbose flag set, the whole exception is written; otherwise only its
                // message. The command returns 1 either way.
                if (parser.IsArgumentSet(Arguments.VerboseIndex))
                {
                    parser.WriteWarning(ex);
                }
                else
                {
                    parser.WriteWarning(ex.Message);
                }

                return 1;
            }

            return 0;
        }
    }
}
