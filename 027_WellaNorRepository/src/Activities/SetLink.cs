/*
 * Runs SetLink on a RepositoryServiceContext to relate Source to Target through the property named
 * by SourceProperty. The body is a TryCatch around an InvokeMethod that passes Source,
 * SourceProperty and Target in that order. A TargetInvocationException from the reflective call is
 * replaced by its inner exception. It has the same shape and designer as DeleteLink; only the
 * method name differs.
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
    [ToolboxBitmap(typeof(SetLink), "Presentation.Repo_Toolbox.bmp")]
    public sealed class SetLink : Activity
    {
        [RequiredArgument]
        public InArgument<RepositoryServiceContext> DataServiceContext { get; set; }
        [RequiredArgument]
        public InArgument<object> Source { get; set; }
        [RequiredArgument]
        public InArgument<object> Target { get; set; }
        /// <summary>
        /// The property on Source that the link is set through. It is the second argument in the
        /// call.
        /// </summary>
        [RequiredArgument]
        public InArgument<string> SourceProperty { get; set; }

        public SetLink()
        {
            // This delegate argument connects the catch binding with the rethrow expression that
            // follows.
            var exception = new DelegateInArgument<TargetInvocationException>();

            // The tree is built by the runtime from this factory. The parameter order in it must
            // match the SetLink method's signature.
            this.Implementation = () =>
            {
                return new System.Activities.Statements.TryCatch
                {
                    Try = new InvokeMethod
                    {
                        TargetObject = new InArgument<RepositoryServiceContext>(c => DataServiceContext.Get(c)),
                        MethodName = "SetLink",
                        Parameters = { new InArgument<object>(c => Source.Get(c)), new InArgument<string>(c => SourceProperty.Get(c)), new InArgument<object>(c => Target.Get(c))}
                    },

                    Catches =
                    {
                        new System.Activities.Statements.Catch<TargetInvocationException>
                        {
                            // The inner exception is thrown so the workflow fault carries the
                            // context's error rather than the reflection wrapper.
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
