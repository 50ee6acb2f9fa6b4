// Part of the repository stand-in: fills a started stand-in with the data a user writes in a file (`--data <file>`),
// sent to it as a client would send it (an Atom POST per entry, then the links), handed to the stand-in in this process
// rather than over its loopback connection. The stand-in holds nothing else.
//
//   <repository>
//     <model name="ManagementModel">
//       <set name="VirtualMachines" type="DynamicOps.ManagementModel.VirtualMachine">
//         <entry>
//           <VirtualMachineID type="Guid">6f1c…</VirtualMachineID>   (type: an Edm type, "Edm." may be left out; default String)
//           <VirtualMachineName>vm1</VirtualMachineName>
//           <IsDeleted type="Boolean">false</IsDeleted>
//           <Notes null="true" />
//           <link name="Host" to="Hosts(guid'…')" />                   (many="true|false"; default: true where the name is plural)
//         </entry>
//       </set>
//     </model>
//   </repository>
//
// An entry may also be an Atom entry (atom:entry with m:properties) as the data-services client writes it.
// A property with child elements is a complex value; its children are written the same way.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml.Linq;

namespace WellaNor.Repository.StandIn
{
    public static class DataFile
    {
        private static readonly XNamespace A = "http://www.w3.org/2005/Atom";
        private static readonly XNamespace D = "http://schemas.microsoft.com/ado/2007/08/dataservices";
        private static readonly XNamespace M = "http://schemas.microsoft.com/ado/2007/08/dataservices/metadata";

        /// <summary>Sends every entry of the file to the started stand-in, then every link. Returns the number of entries.</summary>
        public static int Load(RepositoryStandIn server, string path)
        {
            var links = new List<Tuple<string, string, string, string, bool>>(); // model, entry path, nav, target, many
            int count = 0;
            foreach (var model in XDocument.Load(path).Root.Elements("model"))
            {
                string modelName = Required(model, "name");
                foreach (var set in model.Elements("set"))
                {
                    string setName = Required(set, "name");
                    foreach (var entry in set.Elements())
                    {
                        XElement atom = entry.Name == A + "entry" ? entry : ToAtom(entry, (string)entry.Attribute("type") ?? (string)set.Attribute("type"));
                        string location = Send(server, "POST", modelName, setName, "application/atom+xml", atom.ToString(SaveOptions.DisableFormatting));
                        string created = location.Substring(location.IndexOf(".svc/", StringComparison.OrdinalIgnoreCase) + 5);
                        foreach (var link in entry.Elements("link"))
                        {
                            string nav = Required(link, "name");
                            var many = (string)link.Attribute("many");
                            links.Add(Tuple.Create(modelName, created, nav, Required(link, "to"), many == null ? Singular(nav) != nav : bool.Parse(many)));
                        }
                        count++;
                    }
                }
            }
            foreach (var link in links)
            {
                string uri = new XElement(D + "uri", server.GetServiceUri(link.Item1) + link.Item4).ToString();
                Send(server, link.Item5 ? "POST" : "PUT", link.Item1, link.Item2 + "/$links/" + link.Item3, "application/xml", uri);
            }
            return count;
        }

        private static XElement ToAtom(XElement entry, string type)
        {
            var atom = new XElement(A + "entry", new XAttribute(XNamespace.Xmlns + "d", D), new XAttribute(XNamespace.Xmlns + "m", M));
            if (type != null) atom.Add(new XElement(A + "category", new XAttribute("term", type), new XAttribute("scheme", D.NamespaceName + "/scheme")));
            atom.Add(new XElement(A + "content", new XAttribute("type", "application/xml"),
                new XElement(M + "properties", entry.Elements().Where(e => e.Name != "link").Select(Property))));
            return atom;
        }

        private static XElement Property(XElement plain)
        {
            var prop = new XElement(D + plain.Name.LocalName);
            string type = (string)plain.Attribute("type") ?? (string)plain.Attribute(M + "type");
            if (type != null) prop.Add(new XAttribute(M + "type", type.Contains(".") ? type : "Edm." + type));
            if ((string)plain.Attribute("null") == "true" || (string)plain.Attribute(M + "null") == "true") prop.Add(new XAttribute(M + "null", "true"));
            else if (plain.HasElements) prop.Add(plain.Elements().Select(Property));
            else prop.Value = plain.Value;
            return prop;
        }

        private static string Send(RepositoryStandIn server, string method, string model, string path, string type, string body)
        {
            return server.Send(method, new Uri(server.GetServiceUri(model), path), type, body);
        }

        private static string Required(XElement element, string name)
        {
            var value = (string)element.Attribute(name);
            if (string.IsNullOrEmpty(value)) throw new InvalidDataException("<" + element.Name.LocalName + "> needs the attribute '" + name + "'.");
            return value;
        }

        private static string Singular(string name)
        {
            if (name.EndsWith("ies", StringComparison.Ordinal)) return name.Substring(0, name.Length - 3) + "y";
            return name.EndsWith("s", StringComparison.Ordinal) && !name.EndsWith("ss", StringComparison.Ordinal) ? name.Substring(0, name.Length - 1) : name;
        }
    }
}
