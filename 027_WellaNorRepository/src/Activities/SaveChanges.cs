/*
 * Runs SaveChanges on a RepositoryServiceContext with no parameters, so whatever the context holds
 * is submitted in one call. The call sits in a TryCatch that turns a TargetInvocationException
 * into its inner exception. In a workflow, this activity comes after the SetLink, DeleteLink,
 * UpdateObject or DeleteObject steps whose effects it should submit.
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
    [Designer(typeof(WellaNor.Repository.Activities.Presentation.SaveChangesDesigner))]
    [CdkVisible(true)]
    [ToolboxBitmap(typeof(SaveChanges), "Presentation.Repo_Toolbox.bmp")]
    public sealed class SaveChanges : Activity
    {
        /// <summary>
        /// The only input. It must be the same context instance the earlier repository activities
        /// used, or their changes are not part of this save.
        /// </summary>
        [RequiredArgument]
        public InArgument<RepositoryServiceContext> DataServiceContext { get; set; }

        public SaveChanges()
        {

            // The catch binds the caught exception to this argument, and the Throw reads it back
            // to reach the inner exception.
            var exception = new DelegateInArgument<TargetInvocationException>();

            // InvokeMethod has no parameters here, so it resolves a parameterless SaveChanges on
            // the context type.
            this.Implementation = () =>
            {
                return new System.Activities.Statements.TryCatch
                {
                    Try = new InvokeMethod
                    {
                        TargetObject = new InArgument<RepositoryServiceContext>(c => DataServiceContext.Get(c)),
                        MethodName = "SaveChanges"
                    },

                    Catches =
                    {
                        new System.Activities.Statements.Catch<TargetInvocationException>
                        {
                            // A save failure from the context is rethrown unwrapped, so workflow
                            // fault handlers can match its real type.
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
