/*
 * Runs DeleteLink on a RepositoryServiceContext as a composite workflow activity. The built tree
 * is a TryCatch whose Try calls the method by name through InvokeMethod, passing Source,
 * SourceProperty and Target in that order. The catch turns a TargetInvocationException from that
 * call into its inner exception, so the workflow sees the error raised by the context rather than
 * the reflection wrapper.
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
    [Designer(typeof(WellaNor.Repository.Activities.Presentation.GenericLinkDesigner))]
    [CdkVisible(true)]
    [ToolboxBitmap(typeof(DeleteLink), "Presentation.Repo_Toolbox.bmp")]
    public sealed class DeleteLink : Activity
    {
        [RequiredArgument]
        public InArgument<RepositoryServiceContext> DataServiceContext { get; set; }
        [RequiredArgument]
        public InArgument<object> Source { get; set; }
        [RequiredArgument]
        public InArgument<object> Target { get; set; }
        /// <summary>
        /// The name of the link property on Source. It goes in the middle position of the call,
        /// between Source and Target.
        /// </summary>
        [RequiredArgument]
        public InArgument<string> SourceProperty { get; set; }

        public DeleteLink()
        {
            // One delegate argument is shared by the catch's Argument and the Throw expression, so
            // the handler reads the very exception the catch bound.
            var exception = new DelegateInArgument<TargetInvocationException>();

            // The runtime calls this factory to build the child tree. The lambdas capture this
            // instance's argument properties, so each value is read from the running context.
            this.Implementation = () =>
            {
                return new System.Activities.Statements.TryCatch
                {
                    Try = new InvokeMethod
                    {
                        TargetObject = new InArgument<RepositoryServiceContext>(c => DataServiceContext.Get(c)),
                        MethodName = "DeleteLink",
                        Parameters = { new InArgument<object>(c => Source.Get(c)), new InArgument<string>(c => SourceProperty.Get(c)), new InArgument<object>(c => Target.Get(c))}
                    },

                    Catches =
                    {
                        new System.Activities.Statements.Catch<TargetInvocationException>
                        {
                            // Rethrowing InnerException removes the reflection wrapper, so outer
                            // handlers can catch the context's own exception type.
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
