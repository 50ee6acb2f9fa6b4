/*
 * Runs DeleteObject on a RepositoryServiceContext, passing Instance as the only parameter. A
 * TryCatch wraps the call, and its handler throws the inner exception of any
 * TargetInvocationException raised by the invocation.
 */
using WellaNor.Repository.Core;
using System;
using System.Reflection;
using System.Activities;
using System.Activities.Statements;
using System.ComponentModel;
using System.Drawing;

namespace WellaNor.Repository.Activities
{
    [Designer(typeof(WellaNor.Repository.Activities.Presentation.GenericObjectDesigner))]
    [CdkVisible(true)]
    [ToolboxBitmap(typeof(DeleteObject), "Presentation.Repo_Toolbox.bmp")]
    public sealed class DeleteObject : Activity
    {
        [RequiredArgument]
        public InArgument<RepositoryServiceContext> DataServiceContext { get; set; }
        /// <summary>
        /// The entity passed to DeleteObject. It is read from the workflow context when the call
        /// runs, not when the activity is built.
        /// </summary>
        [RequiredArgument]
        public InArgument<object> Instance { get; set; }

        public DeleteObject()
        {
            // The catch action and the rethrow expression both use this argument, so they refer to
            // the same caught exception.
            var exception = new DelegateInArgument<TargetInvocationException>();

            // The tree is created lazily by the runtime. Method name and parameter count must
            // match a DeleteObject overload on the context type, or the call fails at run time.
            this.Implementation = () =>
            {
                return new System.Activities.Statements.TryCatch
                {
                    Try = new InvokeMethod
                    {
                        TargetObject = new InArgument<RepositoryServiceContext>(c => DataServiceContext.Get(c)),
                        MethodName = "DeleteObject",
                        Parameters = { new InArgument<object>(c => Instance.Get(c)) }
                    },

                    Catches =
                    {
                        new System.Activities.Statements.Catch<TargetInvocationException>
                        {
                            // The original exception is thrown again in place of the
                            // TargetInvocationException, so fault handling sees the repository
                            // error directly.
                            Action = new ActivityAction<TargetInvocationException>
                            {
                                Argument = exception,
                                Handler = new System.Activities.Statements.Throw()
                                {
                                    Exception = new InArgument<Exception>(ctx =>  exception.Get(ctx).InnerException )
                                }
                            }
                        }
                    }
                };
            };
        }
    }
}
