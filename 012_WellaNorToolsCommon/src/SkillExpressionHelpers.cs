namespace WellaNor.Tools.Common
{
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using WellaNor.Repository;
    using WellaNor.Repository.RepositoryModel;
    using System.Xml.Serialization;
    using System.Xml;

    /// <summary>
    /// Helper methods for working with skill expressions in the repository.
    /// </summary>
    public static class SkillExpressionHelpers
    {
        /// <summary>
        /// Installs skill expressions from the specified XML file to the Repository pointed to
        /// by the current web.config
        /// </summary>
        /// <param name="fileName">Full path to the XML config file. Relative
        /// paths, absolute paths, and UNC paths are all supported.</param>
        public static void InstallSkillExpressionConfig(string fileName)
        {
            InstallSkillExpressionConfig(fileName, null);
        }

        /// <summary>
        /// Installs skill expressions from the specified XML file to the Repository pointed to
        /// by the specified Url.
        /// </summary>
        /// <param name="fileName">Full path to the XML config file. Relative
        /// paths, absolute paths, and UNC paths are all supported.</param>
        /// <param name="httpRootRepository">The Url of the repository to use to store the skill
        /// expression in. If null, the repository in the current app's .config file
        /// will be used.</param>
        public static void InstallSkillExpressionConfig(string fileName, string httpRootRepository)
        {
            // A null httpRootRepository makes GetModelDataUri use the repository from the app's
            // .config file.
            RepositoryModelEntities repoContext =
                ModelContextFactory.CreateModelContext<RepositoryModelEntities>(
                ModelContextFactory.GetModelDataUri("MetaModel", httpRootRepository));
            WorkflowSkillExpressionConfig skillExpressionConfig;

            XmlSerializer x =
                new XmlSerializer(typeof(WorkflowSkillExpressionConfig));
            // XmlReader.Create resolves fileName as a path or URI, which is why relative, absolute
            // and UNC paths all work.
            using (XmlReader reader = XmlReader.Create(fileName))
            {
                skillExpressionConfig =
                    x.Deserialize(reader) as WorkflowSkillExpressionConfig;
            }

            // The "as" cast yields null when the deserialized object is not a
            // WorkflowDefinitionSkillExpressionConfig.
            if (skillExpressionConfig == null)
            {
                throw Diagnostics.InvalidOperationException(
                    ToolStrings.SkillExpressionConfigFileNotLoaded, fileName);
            }

            short processOrder;
            // Rules are created in file order, so rules earlier in the file are already stored
            // when a later one is rejected.
            foreach (var se in skillExpressionConfig.skillExpression)
            {
                // processOrder arrives as text and must parse to a short, -32768 to 32767. For
                // example, "40000" or "" stops the install. The error names the file, not the
                // rule.
                if (!short.TryParse(se.processOrder, out processOrder))
                {
                    throw Diagnostics.InvalidOperationException(
                        ToolStrings.SkillExpressionProcessOrderNotShort, fileName);
                }
                CreateSkillExpression(repoContext, se.name, se.workflow,
                    se.expression, processOrder);
            }

            // Any changes still pending in the context are sent here. Each rule has already been
            // saved by CreateSkillExpression.
            repoContext.SaveChanges();
        }

        /// <summary>
        /// Creates a <see cref="WorkflowDefinitionSkillExpression"/> and adds it to the
        /// current repository context.
        /// </summary>
        /// <param name="name">The name of the skill expression</param>
        /// <param name="workflowDefinitionName">The name of the WorkflowDefinition the
        /// skill expression applies to.</param>
        /// <param name="expression">The T4 text of the Skill Expression.</param>
        /// <param name="processOrder">The process order of the Skill Expression.</param>
        public static void CreateSkillExpression(string name, string workflowDefinitionName,
            string expression, short processOrder)
        {
            CreateSkillExpression(null, name, workflowDefinitionName, expression, processOrder);
        }

        /// <summary>
        /// Gets the skill expressions in the repository
        /// </summary>
        /// <returns>IQueryable of WorkflowDefinitionSkillExpression</returns>
        public static IEnumerable<WorkflowDefinitionSkillExpression> GetSkillExpressions()
        {
            return GetSkillExpressions(null);
        }

        /// <summary>
        /// Gets the skill expressions in the repository
        /// </summary>
        /// <param name="httpRootRepository">The Url of the repository to use to get the
        /// Skill Expressions from. If null, the repository in the current app's .config file
        /// will be used.</param>
        /// <returns>IQueryable of WorkflowDefinitionSkillExpression</returns>
        public static IEnumerable<WorkflowDefinitionSkillExpression> GetSkillExpressions(string httpRootRepository)
        {
            RepositoryModelEntities repoContext =
                ModelContextFactory.CreateModelContext<RepositoryModelEntities>(
                ModelContextFactory.GetModelDataUri("MetaModel", httpRootRepository));

            // This returns the unexecuted query. Each enumeration sends a new request to the
            // repository.
            return repoContext.WorkflowDefinitionSkillExpressions;
        }

        /// <summary>
        /// Remove a skill expression in the repository
        /// </summary>
        /// <param name="name">The name of the skill expression</param>
        public static void RemoveSkillExpression(string name)
        {
            RemoveSkillExpression(name, null);
        }

        /// <summary>
        /// Remove a skill expression in the repository
        /// </summary>
        /// <param name="name">The name of the skill expression</param>
        /// <param name="httpRootRepository">The Url of the repository to use to get the
        /// Skill Expressions from. If null, the repository in the current app's .config file
        /// will be used.</param>
        public static void RemoveSkillExpression(string name, string httpRootRepository)
        {
            RepositoryModelEntities repoContext =
                ModelContextFactory.CreateModelContext<RepositoryModelEntities>(
                ModelContextFactory.GetModelDataUri("MetaModel", httpRootRepository));

            // Expand loads the linked WorkflowDefinition in the same request as the rule.
            var se = repoContext.WorkflowDefinitionSkillExpressions
                .Expand(s => s.WorkflowDefinition)
                .Where(s => s.Name == name).FirstOrDefault();

            // Removing a name that does not exist is an error, not a no-op.
            if (se == null)
            {
                throw Diagnostics.InvalidOperationException(
                    ToolStrings.SkillExpressionNotFound, name);
            }

            // DeleteObject only marks the rule as deleted in the context. SaveChanges sends the
            // deletion.
            repoContext.DeleteObject(se);
            repoContext.SaveChanges();
        }

        /// <summary>
        /// Creates a <see cref="WorkflowDefinitionSkillExpression"/> and adds it to the
        /// specified repository context.
        /// </summary>
        /// <param name="repoContext">The <see cref="RepositoryModelEntities"/> context to use
        /// to create the skill expression.</param>
        /// <param name="name">The name of the skill expression</param>
        /// <param name="workflowDefinitionName">The name of the WorkflowDefinition the
        /// skill expression applies to.</param>
        /// <param name="expression">The T4 text of the Skill Expression.</param>
        /// <param name="processOrder">The process order of the Skill Expression.</param>
        private static void CreateSkillExpression(RepositoryModelEntities repoContext,
            string name, string workflowDefinitionName, string expression,
            short processOrder)
        {
            if (repoContext == null)
            {
                // With no context supplied, a new one is created from the default configuration,
                // and every check below runs against that repository.
                repoContext = ModelContextFactory.CreateModelContext<RepositoryModelEntities>();
            }

            // Rules are looked up and removed by name, so an empty or null name is rejected before
            // any query runs.
            if (string.IsNullOrEmpty(name))
            {
                throw Diagnostics.InvalidOperationException(
                    ToolStrings.SkillExpressionNameNotSet, name);
            }
            // This check looks only at the repository. It still catches a name repeated within one
            // XML file, because each earlier rule is saved before the next one is checked.
            var se = repoContext.WorkflowDefinitionSkillExpressions
                .Where(s => s.Name == name && true)
                .FirstOrDefault();
            if (se != null)
            {
                throw Diagnostics.InvalidOperationException(
                    ToolStrings.SkillExpressionExists, name);
            }

            var wd = repoContext.WorkflowDefinitions
                .Where(w => w.Name == workflowDefinitionName)
                .FirstOrDefault();
            if (wd == null)
            {
                // The error reports the rule name rather than the workflow name that was not
                // found.
                throw Diagnostics.InvalidOperationException(
                    ToolStrings.SkillExpressionWorkflowNotFound, name);
            }

            var workflowDefinitionSkillExpression = new WorkflowDefinitionSkillExpression
            {
                Name = name,
                Expression = expression,
                ProcessOrder = processOrder,
                WorkflowDefinition = wd
            };

            repoContext.AddToWorkflowDefinitionSkillExpressions(workflowDefinitionSkillExpression);
            // The WCF Data Services client records links separately from property values. Without
            // SetLink, the reference to the workflow definition would not be sent with the new
            // rule.
            repoContext.SetLink(workflowDefinitionSkillExpression, s => s.WorkflowDefinition, wd);
            // Each rule is sent to the repository as soon as it is created. When
            // InstallSkillExpressionConfig fails partway through a file, the rules before the
            // failing one stay stored.
            repoContext.SaveChanges();
        }
    }
}
