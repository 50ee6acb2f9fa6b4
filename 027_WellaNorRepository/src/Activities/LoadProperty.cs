/*
 * Runs LoadProperty on a RepositoryServiceContext for one named property of an entity. The
 * activity builds a TryCatch around an InvokeMethod that passes Instance first and
 * InstanceProperty second. A TargetInvocationException from the reflective call is replaced by its
 * inner exception, so callers see the context's own error.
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
    [Designer(typeof(WellaNor.Repository.Activities.Presentation.LoadPropertyDesigner))]
    [CdkVisible(true)]
    [ToolboxBitmap(typeof(LoadProperty), "Presentation.Repo_Toolbox.bmp")]
    public sealed class LoadProperty : Activity
    {
        [RequiredArgument]
        public InArgument<RepositoryServiceContext> DataServiceContext { get; set; }
        /// <summary>
        /// The entity whose property is loaded. Nothing is returned, so any loaded data can only be
        /// reached through the context or this object.
        /// </summary>
        [RequiredArgument]
        public InArgument<object> Instance { get; set; }
        /// <summary>
        /// The property name string passed to LoadProperty. A name the context does not accept
        /// surfaces as the unwrapped exception.
        /// </summary>
        [RequiredArgument]
        public InArgument<string> InstanceProperty { get; set; }

        public LoadProperty()
        {
            // This catch variable is shared between the catch action and the Throw expression that
            // reads its InnerException.
            var exception = new DelegateInArgument<TargetInvocationException>();

            // The runtime calls this lambda to build the implementation. Argument values are read
            // per execution through the captured properties.
            this.Implementation = () =>
            {
                return new System.Activities.Statements.TryCatch
                {
                    Try = new InvokeMethod
                    {
                        TargetObject = new InArgument<RepositoryServiceContext>(c => DataServiceContext.Get(c)),
                        MethodName = "LoadProperty",
                        Parameters = { new InArgument<object>(c => Instance.Get(c)), new InArgument<string>(c => InstanceProperty.Get(c))}
                    },

                    Catches =
                    {
                        new System.Activities.Statements.Catch<TargetInvocationException>
                        {
                            // The handler throws the wrapped exception instead of the
                            // TargetInvocationException.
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
