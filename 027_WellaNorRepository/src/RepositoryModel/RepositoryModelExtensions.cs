/*
 * Stages new workflow records in a data service context without saving them:
 * CreateWorkflowInstance builds a running instance for a definition and links it to the definition
 * and each of its skills, then AddWorkflowArguments attaches serialized arguments to that
 * instance. Both methods only add objects and links to the context, so the caller must call
 * SaveChanges afterwards to persist them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using WellaNor.Common.Utils;
using WellaNor.Repository.ApiModel;

namespace WellaNor.Repository.RepositoryModel
{
    public static class RepositoryModelExtensions
    {
        public static WorkflowInstance CreateWorkflowInstance(this RepositoryModelEntities dataContext,
                                                              WorkflowDefinition definition)
        {
            // Create a new instance from the definition
            var instance = new WorkflowInstance
            {
                WorkflowDefinition = definition,
                CreatedDatetime = DateTime.UtcNow,
                ExecutionState = ExecutionState.Running,
            };

            // Explicitly add this instance to the workflow instances collection,
            // so it will be attached to the context.
            dataContext.AddToWorkflowInstances(instance);
            // And also add a link between this instance and its definition
            dataContext.SetLink(instance, i => i.WorkflowDefinition, definition);

            // Load skill data for this definition.
            if (definition.Skills.Count() == 0)
            {
                // Skills are fetched from the service only when the local collection is empty, so
                // a definition with no skills triggers this load on every call.
                dataContext.LoadProperty(definition, d => d.Skills);
            }
            foreach (var skill in definition.Skills)
            {
                // Each skill is linked to the new instance and marked as updated, so the link is
                // sent along with it on save.
                dataContext.AddLink(skill, s => s.WorkflowInstances, instance);
                dataContext.UpdateObject(skill);
            }

            return instance;
        }

        public static void AddWorkflowArguments(this RepositoryModelEntities dataContext,
                                                WorkflowInstance instance,
                                                Dictionary<string, object> arguments)
        {
            foreach (var pair in arguments)
            {
                // Null values are skipped, so no argument is created for them; for example, {"a":
                // 1, "b": null} yields only argument "a".
                if(pair.Value != null)
                {
                    var argument = new WorkflowInstanceArgument
                                                             {
                                                                 Name = pair.Key,
                                                                 Value = SerializeUtils.SerializeEntity(pair.Value),
                                                                 WorkflowInstance = instance
                                                             };

                    dataContext.AddToWorkflowInstanceArguments(argument);
                    // The context does not track the assigned navigation property by itself, so
                    // the relationship is recorded explicitly.
                    dataContext.SetLink(argument, a => a.WorkflowInstance, instance);
                }
            }
        }
    }
}
