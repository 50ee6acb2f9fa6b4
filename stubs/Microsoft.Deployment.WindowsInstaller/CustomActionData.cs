// Stand-in for the WiX DTF CustomActionData (Microsoft.Deployment.WindowsInstaller): the name/value
// pairs an immediate action hands to a deferred one through a single property. They travel as
// "name=value;name=value", a ';' inside a value doubled, and are read back the same way.
namespace Microsoft.Deployment.WindowsInstaller
{
    using System.Collections.Generic;
    using System.Text;

    public sealed class CustomActionData
    {
        private readonly Dictionary<string, string> data = new Dictionary<string, string>();

        public CustomActionData()
        {
        }

        /// <summary>
        /// Reads the pairs back from the text that ToString wrote.
        /// </summary>
        public CustomActionData(string keyValueList)
        {
            if (string.IsNullOrEmpty(keyValueList))
            {
                return;
            }

            var item = new StringBuilder();
            for (int i = 0; i <= keyValueList.Length; i++)
            {
                if (i < keyValueList.Length && keyValueList[i] == ';' && i + 1 < keyValueList.Length && keyValueList[i + 1] == ';')
                {
                    item.Append(';');
                    i++;
                }
                else if (i == keyValueList.Length || keyValueList[i] == ';')
                {
                    string pair = item.ToString();
                    int equals = pair.IndexOf('=');
                    if (equals > 0)
                    {
                        this.data[pair.Substring(0, equals)] = pair.Substring(equals + 1);
                    }

                    item.Clear();
                }
                else
                {
                    item.Append(keyValueList[i]);
                }
            }
        }

        /// <summary>
        /// The value of a name; a name never set reads as null.
        /// </summary>
        public string this[string key]
        {
            get
            {
                string value;
                return this.data.TryGetValue(key, out value) ? value : null;
            }

            set
            {
                this.data[key] = value;
            }
        }

        public override string ToString()
        {
            var text = new StringBuilder();
            foreach (var pair in this.data)
            {
                if (text.Length > 0)
                {
                    text.Append(';');
                }

                text.Append(pair.Key).Append('=').Append((pair.Value ?? string.Empty).Replace(";", ";;"));
            }

            return text.ToString();
        }
    }
}
