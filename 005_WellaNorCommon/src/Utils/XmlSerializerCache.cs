using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml.Serialization;

#pragma warning disable 1591

namespace WellaNor.Common.Utils
{

    /// <summary>
    /// A simple singleton implementation of a cache for <see cref="XmlSerializer"/>.
    /// </summary>
    // Note: Making sealed because only intended for specific purpose. 
    // If you need to inherit, this could change.
    public sealed class XmlSerializerCache
    {
        // Backing field for the singleton instance.
        // Per specification, lazyInstance must be thread safe in .NET 4.0 and up.
        // Note: field naming conventions don't apply for singletons, too restrictive.
        private static readonly System.Lazy<XmlSerializerCache> lazyInstance = new System.Lazy<XmlSerializerCache>(() => new XmlSerializerCache(), true);

        /// <summary>
        /// Private, so lazyInstance is the only creator. Lazy with true builds exactly one instance
        /// on first access, even under concurrent callers.
        /// </summary>
        private XmlSerializerCache()
        {
            lockObj = new object();
            xmlSerializers = new Dictionary<string, XmlSerializer>();
        }

        /// <summary>
        /// Gets the instance. The singleton instance of the cache.
        /// </summary>
        public static XmlSerializerCache Instance
        {
            get
            {
                return lazyInstance.Value;
            }
        }

        /// <summary>
        /// Gets the xml serializer. Retrieves an XmlSerializer for the given Type.
        /// </summary>
        /// <param name="type">The type to obtain an XmlSerializer for.</param>
        /// <returns>Thread-safe cached version of XmlSerializer.</returns>
        public XmlSerializer GetXmlSerializer(Type type)
        {
            return this.GetXmlSerializer(type, null);
        }

        /// <summary>
        /// Gets the xml serializer. Retrieves an XmlSerializer for the given Type.
        /// </summary>
        /// <param name="type">The type to obtain an XmlSerializer for.</param>
        /// <param name="optionalExtraTypes">Types to extend the default XmlSerializer.</param>
        /// <returns>Thread-safe cached version of XmlSerializer.</returns>
        public XmlSerializer GetXmlSerializer(Type type, Type[] optionalExtraTypes)
        {
            if (null == type)
            {
                throw new ArgumentNullException("type");
            }

            // create a unique key
            string key = GenerateKey(type, optionalExtraTypes);

            // lock for thread safety
            lock (lockObj)
            {
                // The lookup and insert share one lock. Otherwise two threads could both miss, and
                // the second Add would throw ArgumentException for the duplicate key.
                XmlSerializer retVal;

                // if we already have one of these, use it...otherwise, create it
                if (!xmlSerializers.TryGetValue(key, out retVal))
                {
                    if (optionalExtraTypes == null)
                    {
                        retVal = new XmlSerializer(type);
                    }
                    else
                    {
                        // This constructor generates a new assembly on every call, and the runtime
                        // never unloads it. Keeping one instance per key stops that growth.
                        retVal = new XmlSerializer(type, optionalExtraTypes);
                    }
                    // Entries are never removed, so the cache grows by one per distinct key.
                    xmlSerializers.Add(key, retVal);
                }

                return retVal;
            }
        }

        private static string GenerateKey(Type type, Type[] optionalExtraTypes)
        {
            if (null == type)
            {
                throw new ArgumentNullException("type");
            }

            StringBuilder bldr = new StringBuilder();
            // Assembly-qualified, so same-named types from different assemblies get separate
            // entries.
            bldr.Append(type.AssemblyQualifiedName);
            if (optionalExtraTypes != null)
            {
                // A null array and an empty array give different keys. For example, a type alone
                // gives "Name", but with an empty array it gives "Name??", because the signature
                // of an empty array is null and appends nothing.
                bldr.Append("??");
                bldr.Append(XmlSerializerCache.GetTypeArraySignature(optionalExtraTypes));
            }

            return bldr.ToString();
        }

        /// <remarks>
        /// This message reports use of Sort, but specifically ignores the string-based 
        /// guidance, as Sort() is using System.Collections.Generic.IComparer&lt;string&gt; that
        /// is not defined on ordinal string comparison.
        /// </remarks>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Globalization", "CA1309:UseOrdinalStringComparison", MessageId = "System.Collections.Generic.List`1<System.String>.Sort(System.Collections.Generic.IComparer`1<System.String>)")]
        private static String GetTypeArraySignature(Type[] optionalTypes)
        {
            String optionalTypesToString = null;
            if (optionalTypes != null && optionalTypes.Length > 0)
            {
                List<String> typenames = new List<string>(optionalTypes.Select(t => t.AssemblyQualifiedName));

                // Sorting makes extra-type order irrelevant. For example, [B, A] and [A, B] both
                // give "A:B" and share one serializer.
                typenames.Sort(StringComparer.InvariantCulture);
                optionalTypesToString = String.Join(":", typenames.ToArray());
            }

            return optionalTypesToString;
        }

        // Fields used by the cache.
        private object lockObj;

        private Dictionary<string, XmlSerializer> xmlSerializers;
    }
}
