using System.Activities;
using System.Data.Services.Client;
using WellaNor.Repository;

namespace WellaNor.Cdk.Activities
{
    /// <summary>
    /// Opens a client context of the repository model T (see ModelContextFactory) as its result.
    /// </summary>
    [CdkVisible(false)]
    internal sealed class CreateRepositoryServiceContext<T> : CodeActivity<T> where T : DataServiceContext
    {
        protected override T Execute(CodeActivityContext context)
        {
            return ModelContextFactory.CreateModelContext<T>();
        }
    }
}
