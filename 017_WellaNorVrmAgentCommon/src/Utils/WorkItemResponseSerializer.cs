/*
 * Turns a WorkItemResponse into an XML string: workItemResponse carries the id, task the type,
 * result the succeeded flag, and inside result come a message element and one parameter element
 * per property.
 */
using System;
using System.IO;
using System.Text;
using System.Xml;
using WellaNor.Common.WorkItems;

namespace WellaNor.Vrm.Agent.Common.Utils
{
    public static class WorkItemResponseSerializer
    {
        /// <summary>
        /// Writes each property as a parameter element with a name attribute and the value as text;
        /// a null Properties writes nothing.
        /// </summary>
        private static void SerializeXmlProperties(XmlTextWriter xmlTextWriter, WorkItemResponse response)
        {
            if (response.Properties == null) {
                return;
            }
            foreach (var p in response.Properties)
            {
                xmlTextWriter.WriteStartElement("parameter");
                xmlTextWriter.WriteStartAttribute("name");
                xmlTextWriter.WriteString(p.Key);
                xmlTextWriter.WriteEndAttribute();
                xmlTextWriter.WriteValue(p.Value);
                xmlTextWriter.WriteEndElement();
            }
        }

        static public string Serialize(WorkItemResponse response)
        {
            StringBuilder stringBuilder = new StringBuilder();
            StringWriter stringWriter = new StringWriter(stringBuilder);
            XmlTextWriter writer = new XmlTextWriter(stringWriter);
            

            DateTime timestamp = DateTime.UtcNow.ToUniversalTime();
            string dateTimeNow = timestamp.ToString("yyyy-MM-dd HH:mm:ss");
            string taskType = response.TaskType;
            taskType = taskType.ToLower();

            writer.WriteStartDocument();
            writer.WriteStartElement("workItemResponse");
            // Each attribute opened here is closed implicitly when the next WriteStartElement
            // begins a child, so no WriteEndAttribute is needed.
            writer.WriteStartAttribute("id");
            writer.WriteString(response.WorkItemID.ToString());
            writer.WriteStartElement("task");
            writer.WriteStartAttribute("type");
            writer.WriteString(response.TaskType);
            writer.WriteStartElement("result");
            writer.WriteStartAttribute("succeeded");
            // bool.ToString gives True or False, so the attribute holds that capitalised text.
            writer.WriteString(response.Succeeded.ToString());
            writer.WriteStartElement("message");
            writer.WriteString(response.Message);
            writer.WriteEndElement(); // need to close the 'message' element

            SerializeXmlProperties(writer, response);
            // Properties land inside result, after message, before result and task are closed.
            writer.WriteEndElement(); // need to close the 'result' element
            writer.WriteEndElement(); // need to close the 'task' element
            writer.WriteEndElement(); // need to close the 'workitemresponse' element

            return stringBuilder.ToString();
        }
    }
}
