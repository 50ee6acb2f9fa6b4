// Stand-in for vCloud directors: fills the in-memory inventory of VcloudSdk.cs from an inventory
// file that the user writes, named by the "com.evteto.vcloud.sdk.Inventory" app setting of the
// client's process (the portal's web.config). Nothing is built in: without the setting no director answers.
//
// <director address="vcd.corp.local">                        (the host of the endpoint's address)
//   <organization name="Dev">
//     <user name="svc" password="..." />                      (logs in as svc@Dev)
//     <vapp id="vapp-1">                                      (the vApp's id: the parent machine's VMUniqueID)
//       <vm id="vm-1" name="dev-vcd01" poweredOn="true" />    (the machine's VMUniqueID; off without poweredOn)
//     </vapp>
//   </organization>
// </director>
// A file may hold several <director> elements under one root element.
using System;
using System.Configuration;
using System.Linq;
using System.Xml.Linq;

namespace com.evteto.vcloud.sdk.utility
{
    public static partial class VcloudInventory
    {
        public const string InventorySetting = "com.evteto.vcloud.sdk.Inventory";

        private static bool fileLoaded;

        /// <summary>
        /// Loads the file of the setting, once, before the first director is looked up.
        /// </summary>
        private static void LoadInventoryFile()
        {
            lock (directors)
            {
                if (fileLoaded)
                {
                    return;
                }
                fileLoaded = true;
                var file = ConfigurationManager.AppSettings[InventorySetting];
                if (!string.IsNullOrEmpty(file))
                {
                    Load(file);
                }
            }
        }

        /// <summary>
        /// Fills the director of every address the inventory file describes.
        /// </summary>
        public static void Load(string file)
        {
            var document = XDocument.Load(file);
            var elements = document.Root.Name == "director" ? new[] { document.Root } : document.Root.Elements("director").ToArray();
            foreach (var element in elements)
            {
                var director = GetDirector(Text(element, "address"));
                foreach (var organization in element.Elements("organization"))
                {
                    var name = Text(organization, "name");
                    foreach (var user in organization.Elements("user"))
                    {
                        director.Users[Text(user, "name") + "@" + name] = Text(user, "password");
                    }
                    foreach (var vapp in organization.Elements("vapp"))
                    {
                        director.Vapps[Text(vapp, "id")] = vapp.Elements("vm").Select(vm => new VmEntry
                        {
                            Id = Text(vm, "id"), Name = (string)vm.Attribute("name") ?? Text(vm, "id"), PoweredOn = (bool?)vm.Attribute("poweredOn") ?? false
                        }).ToList();
                    }
                }
            }
        }

        private static string Text(XElement element, string name)
        {
            var attribute = element.Attribute(name);
            if (attribute == null)
            {
                throw new FormatException(string.Format("<{0}> of the inventory has no {1}.", element.Name, name));
            }
            return attribute.Value;
        }
    }
}
