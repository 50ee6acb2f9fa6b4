/*
 * Fills a WorkItem from an XML message, taking the id of the first workItem element, the type of
 * its task child, and each parameter under task as a name-to-text property.
 */
using System;
using System.Xml;
using System.IO;
using System.Collections.Generic;
using WellaNor.Common.WorkItems;

namespace WellaNor.Vrm.Agent.Common.Serializers
{

    public class WorkItemMessageSerializer
    {
        /// <summary>
        /// The ref lets it create a WorkItem when null is passed, and set the caller's variable
        /// back to null when message is null.
        /// </summary>
        public static void Deserialize(ref WorkItem workItem, string message)
        {
            if (workItem == null) workItem = new WorkItem();

            if (message != null)
            {
                StringReader stringReader = new StringReader(message);

                XmlReaderSettings settings = new XmlReaderSettings();
                settings.IgnoreComments = true;
                settings.IgnoreWhitespace = true;
                settings.IgnoreProcessingInstructions = true;

                XmlReader reader = XmlReader.Create(stringReader, settings);
                reader.ReadToFollowing("workItem");

                workItem.WorkItemID = new Guid(reader.GetAttribute("id"));
                // Move to the "task" node and get its type
                reader.ReadToDescendant("task");
                workItem.TaskType = reader.GetAttribute("type");

                // Iterate over the Properties
                Dictionary<string, string> p = new Dictionary<string, string>();
                // After the first parameter found under task, only its siblings are read; with
                // none, Properties ends up an empty dictionary.
                if (reader.ReadToDescendant("parameter"))
                {
                    do
                    {
                        try
                        {
                            // A repeated name throws ArgumentException, which is swallowed, so the
                            // first value wins; a missing name raises ArgumentNullException, also
                            // an ArgumentException, so that parameter is skipped.
                            p.Add(reader.GetAttribute("name"), reader.ReadString());
                        }
                        catch (ArgumentException) { }
                    }
                    while (reader.ReadToNextSibling("parameter"));
                }
                workItem.Properties = p;
            }
            else
            {
                workItem = null;
            }
        }
    }
}
