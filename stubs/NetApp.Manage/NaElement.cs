// Stand-in for the storage filer SDK (NetApp.Manage): the API element tree of requests and replies.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace NetApp.Manage
{
    /// <summary>
    /// Builds request and reply trees: each element has a name, optional text and ordered children;
    /// a name lookup takes the first matching child or gives null, and an integer read gives the
    /// default when the child is missing or its text does not parse.
    /// </summary>
    public class NaElement
    {
        private readonly List<NaElement> children = new List<NaElement>();

        public NaElement(string name)
        {
            Name = name;
        }

        public NaElement(string name, string content) : this(name)
        {
            Content = content;
        }

        public string Name { get; private set; }

        internal string Content { get; set; }

        public string GetContent()
        {
            return Content;
        }

        public void AddNewChild(string name, string content)
        {
            children.Add(new NaElement(name, content));
        }

        public void AddChildElement(NaElement element)
        {
            children.Add(element);
        }

        public List<NaElement> GetChildren()
        {
            return children.ToList();
        }

        public NaElement GetChildByName(string name)
        {
            return children.FirstOrDefault(c => c.Name == name);
        }

        public string GetChildContent(string name)
        {
            var child = GetChildByName(name);
            return child == null ? null : child.Content;
        }

        public int GetChildIntValue(string name, int defaultValue)
        {
            int value;
            var content = GetChildContent(name);
            return content != null && int.TryParse(content, NumberStyles.Integer, CultureInfo.InvariantCulture, out value) ? value : defaultValue;
        }
    }

    /// <summary>The filer refused or failed an API call.</summary>
    [Serializable]
    public class NaApiFailedException : Exception
    {
        public NaApiFailedException(string reason, int errno) : base(reason)
        {
            Reason = reason;
            ErrorCode = errno;
        }

        public string Reason { get; private set; }

        public int ErrorCode { get; private set; }
    }
}
