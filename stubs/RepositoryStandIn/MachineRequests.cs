// Part of the repository stand-in: the management model's SubmitVirtualMachineRequest invoke (a MachineRequest,
// XML-serialized). The repository records the request, with its properties, for the blueprint, group and requesting user
// and hands back its id; no provisioning workflow runs behind the stand-in, so the request stays "Submitted".
using System;
using System.Globalization;
using System.Text;
using System.Linq;
using System.Xml;
using System.Xml.Linq;

namespace WellaNor.Repository.StandIn
{
    public sealed partial class RepositoryStandIn
    {
        private Reply SubmitVirtualMachineRequest(Model model, byte[] body)
        {
            // The body is UTF-8 text whose declaration may name another encoding (a serializer writing to a string).
            var request = XDocument.Parse(Encoding.UTF8.GetString(body)).Root;
            Func<string, string> field = name => request.Elements().Where(e => e.Name.LocalName == name).Select(e => e.Value).FirstOrDefault();
            Guid templateId = Guid.Parse(field("TemplateId")), groupId = Guid.Parse(field("GroupId"));
            Func<string, string, object, Entry> find = (set, property, value) => model.GetSet(set, true).Items
                .FirstOrDefault(e => ODataExpression.Equal(Value(e.Prop(property)), value));
            var template = find("VirtualMachineTemplates", "VirtualMachineTemplateID", templateId);
            var group = find("ProvisioningGroups", "GroupID", groupId);
            if (template == null || group == null) throw new Fault(404, "No blueprint " + templateId + " in group " + groupId + ".");

            var id = Guid.NewGuid();
            var requests = model.GetSet("Requests", true);
            var entry = new Entry { Set = requests, Type = requests.Items.Select(e => e.Type).FirstOrDefault(t => t != null) };
            entry.Props.Add(new XElement(D + "RequestID", new XAttribute(M + "type", "Edm.Guid"), id));
            entry.Props.Add(new XElement(D + "RequestTypeID", new XAttribute(M + "type", "Edm.Byte"), 0));
            entry.Props.Add(new XElement(D + "RequestDate", new XAttribute(M + "type", "Edm.DateTime"), XmlConvert.ToString(DateTime.Now, XmlDateTimeSerializationMode.Unspecified)));
            entry.Props.Add(new XElement(D + "RequestDescription", field("Reason") ?? string.Empty));
            entry.Props.Add(new XElement(D + "RequestComments", field("Reason") ?? string.Empty));
            entry.Props.Add(new XElement(D + "RequestState", "Submitted"));
            model.Add(entry, null);
            model.Link(entry, "VirtualMachineTemplate", template, false);
            model.Link(entry, "ProvisioningGroup", group, false);
            var user = find("Users", "UserName", field("RequestingUser"));
            if (user != null) model.Link(entry, "RequestUser", user, false);
            // The request's properties (NameValue Name/Value) are kept as its RequestProperties.
            var properties = model.GetSet("RequestProperties", true);
            foreach (var property in request.Elements().Where(e => e.Name.LocalName == "Properties").Elements())
            {
                Func<string, string> part = name => property.Elements().Where(e => e.Name.LocalName == name).Select(e => e.Value).FirstOrDefault();
                var item = new Entry { Set = properties };
                item.Props.Add(new XElement(D + "Id", new XAttribute(M + "type", "Edm.Int32"), 0));
                item.Props.Add(new XElement(D + "PropertyName", part("Name")));
                item.Props.Add(new XElement(D + "PropertyValue", part("Value")));
                model.Add(item, null);
                model.Link(entry, "RequestProperties", item, true);
            }
            return Xml(new XElement(D + "SubmitVirtualMachineRequest", "<guid>" + id.ToString("D", CultureInfo.InvariantCulture) + "</guid>"), "application/xml");
        }
    }
}
