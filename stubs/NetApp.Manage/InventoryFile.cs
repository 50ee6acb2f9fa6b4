// Stand-in for a storage filer: registers the in-memory filers of NaServer.cs from an inventory
// file that the user writes, named by the "NetApp.Manage.Inventory" app setting of the agent's
// process. Nothing is built in: without the setting no filer answers.
//
// <filer host="filer1.lab" username="root" password="..." release="NetApp Release 8.2" ontapi="1.19">
//   <license service="flex_clone" />
//   <export mountPoint="/vol/vol1" path="/vol/vol1" />
//   <file path="/vol/vol1/readme.txt">content</file>
// </filer>
// A file may hold several <filer> elements under one root element.
using System;
using System.Configuration;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;

namespace NetApp.Manage
{
    public partial class NaFiler
    {
        public const string InventorySetting = "NetApp.Manage.Inventory";

        private static bool fileLoaded;

        /// <summary>Loads the file of the setting, once, before the first filer is looked up.</summary>
        private static void LoadInventoryFile()
        {
            lock (Filers)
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

        /// <summary>Registers every filer the inventory file describes.</summary>
        public static void Load(string file)
        {
            var root = XDocument.Load(file).Root;
            foreach (var element in root.Name == "filer" ? new[] { root } : root.Elements("filer").ToArray())
            {
                var ontapi = Text(element, "ontapi").Split('.');
                var filer = Register(Text(element, "host"), Text(element, "username"), Text(element, "password"), Text(element, "release"),
                    int.Parse(ontapi[0], CultureInfo.InvariantCulture), int.Parse(ontapi[1], CultureInfo.InvariantCulture));
                foreach (var license in element.Elements("license"))
                {
                    filer.License(Text(license, "service"));
                }
                foreach (var export in element.Elements("export"))
                {
                    filer.Export(Text(export, "mountPoint"), Text(export, "path"));
                }
                foreach (var content in element.Elements("file"))
                {
                    filer.PutFile(Text(content, "path"), content.Value);
                }
            }
        }

        private static string Text(XElement element, string name)
        {
            var attribute = element.Attribute(name);
            if (attribute == null)
            {
                throw new FormatException(string.Format(CultureInfo.InvariantCulture, "<{0}> of the inventory has no {1}.", element.Name, name));
            }
            return attribute.Value;
        }
    }
}
