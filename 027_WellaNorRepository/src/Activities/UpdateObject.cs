/*
 * Runs UpdateObject on a RepositoryServiceContext for one entity, passing Instance as its only
 * argument. A TryCatch surrounds the reflective call, and any TargetInvocationException is
 * rethrown as its inner exception.
 */
using WellaNor.Repository.Core;
using System;
using System.Activities;
using System.Activities.Statements;
using System.ComponentModel;
using System.Drawing;
using System.Reflection;

namespace WellaNor.Repository.Activities
{
    [Designer(typeof(WellaNor.Repository.Activities.Presentation.GenericObjectDesigner))]
    [CdkVisible(true)]
    [ToolboxBitmap(typeof(UpdateObject), "Presentation.Repo_Toolbox.bmp")]
    public sealed class UpdateObject : Activity
    {
        [RequiredArgument]
        public InArgument<RepositoryServiceContext> DataServiceContext { get; set; }
        /// <summary>
        /// The entity passed to UpdateObject. It is read from the running context at invocation
        /// time.
        /// </summary>
        [RequiredArgument]
        public InArgument<object> Instance { get; set; }

        public UpdateObject()
        {
            // The catch and the Throw share this argument, so the rethrow reads the exception that
            // was just caught.
            var exception = new DelegateInArgument<TargetInvocationException>();

            // The runtime builds the body from this lambda. MethodName and the single object
            // parameter must resolve to an UpdateObject method on the context type.
            this.Implementation = () =>
            {
                return new System.Activities.Statements.TryCatch
                {
                    Try = new InvokeMethod
                    {
                        TargetObject = new InArgument<RepositoryServiceContext>(c => DataServiceContext.Get(c)),
                        MethodName = "UpdateObject",
                        Parameters = { new InArgument<object>(c => Instance.Get(c)) }
                    },

                    Catches =
                    {
                        new System.Activities.Statements.Catch<TargetInvocationException>
                        {
                            // Unwrapping here lets workflow fault handling see the original
                            // exception thrown by UpdateObject.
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
