/*
 * Models collected inventory data as XML. A DataCollection root with version, status and message
 * attributes holds CollectedObject entries keyed by ID, and each object carries NameValue
 * attributes, nested child objects and Relation links. Serialize and Deserialize pass the whole
 * tree through XmlSerializer, which uses the array-typed Children, Attributes and Relations
 * properties; their getters return fresh copies and their setters replace the backing collection.
 * CollectedObject adds typed readers that turn missing or unparsable attribute text into defaults,
 * and writers that update an existing name or append a new one.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.Xml.Serialization;
using System.IO;

namespace WellaNor.Generic.Messaging.Model
{
    //Data collection task types
    public class DataCollectionTaskNames
    {
        public const string Inventory = "inventory";
        public const string State = "state";
        public const string Performance = "performance";
        public const string WMILastLogon = "wmi.logon";
        public const string VCNSInventory = "VCNSInventory";

        /// <summary>
        /// Matches with case-sensitive ordinal Equals, so "inventory" and "wmi.logon" return true
        /// while "Inventory" returns false. A null taskName throws NullReferenceException.
        /// </summary>
        public static bool IsDataCollectionTaskName(string taskName)
        {
            if (taskName.Equals(Inventory) ||
                taskName.Equals(State) ||
                taskName.Equals(Performance) ||
                taskName.Equals(WMILastLogon) ||
                taskName.Equals(VCNSInventory))
            {
                return true;
            }

            return false;
        }
    }

    /// <summary>
    /// These properties have no XmlElement or XmlAttribute markings, so XmlSerializer writes Name,
    /// Type, Source and Target as child elements, and Source and Target carry their whole object
    /// trees.
    /// </summary>
    [Serializable]
    [XmlRoot("rel")]
    public class Relation
    {
        public string Name { get; set; }
        public RelationType Type { get; set; }
        public CollectedObject Source { get; set; }
        public CollectedObject Target { get; set; }
    }

    [Serializable]
    [XmlRoot("data-collection")]
    public class DataCollection
    {        
        [XmlAttribute("version")]
        public string Version { get; set; }

        [XmlAttribute("status")]
        public CollectionStatus Status { get; set; }

        [XmlAttribute("message")]
        public string Message { get; set; }

        /// <summary>
        /// The property name stands as spelled; the XML attribute it maps to is
        /// managementEndpointName.
        /// </summary>
        [XmlAttribute("managementEndpointName")]
        public string ManagementEnpointName { get; set; }

         //children objects
        [XmlElement("obj")]
        public CollectedObject[] Children
        {
            // Returns a new array of the dictionary's values, so editing the array does not change
            // the collection. Its order follows dictionary enumeration and is not guaranteed to
            // match insertion order.
            get
            {
                CollectedObject[] children = new CollectedObject[collectedObjects.Count];
                collectedObjects.Values.CopyTo(children, 0);
                return children;
            }
            set
            {
                // A null assignment is ignored and keeps the existing objects. Otherwise the map
                // is rebuilt: a later object with a duplicate ID replaces the earlier one, and a
                // null ID throws ArgumentNullException.
                if (value == null)
                    return;

                CollectedObject[] children = (CollectedObject[])value;

                collectedObjects.Clear();
                foreach (CollectedObject obj in children)
                {
                    collectedObjects[obj.ID] = obj;
                }
            }
        }
        
        //add an object
        public void AddObject(CollectedObject obj)
        {
            // Objects are keyed by ID, so adding a second object with the same ID replaces the
            // first instead of keeping both.
            collectedObjects[obj.ID] = obj;
        }

        //serialize
        public string Serialize()
        {
            // Writes indented XML into a string; because a StringWriter is UTF-16, the XML
            // declaration names utf-16 as the encoding.
            XmlSerializer xs = new XmlSerializer(typeof(DataCollection));
            StringWriter sw = new StringWriter();
            XmlTextWriter xw = new XmlTextWriter(sw);
            xw.Formatting = System.Xml.Formatting.Indented;
            xs.Serialize(xw, this);
            // Flushing and closing the XML writer before reading the StringWriter makes sure all
            // buffered output is in the returned text.
            xw.Flush();
            xw.Close();
            sw.Flush();
            return sw.ToString();
        }

        //deserialize
        public static DataCollection Deserialize(string str)
        {
            XmlSerializer xs = new XmlSerializer(typeof(DataCollection));
            StringReader reader = new StringReader(str);
            // Throws InvalidOperationException when the text is not valid XML for this type. The
            // Children setter fills the ID map while the text is read.
            return (DataCollection)xs.Deserialize(reader);
        }

        /// <summary>
        /// Backing store for Children. The ID key gives ObjectByKey its lookup and keeps IDs unique
        /// within one collection.
        /// </summary>
        private Dictionary<string, CollectedObject> collectedObjects = new Dictionary<string, CollectedObject>();

        //useful if you need to get object by key
        public CollectedObject ObjectByKey(string key)
        {
            CollectedObject obj = null;
            // Returns null when no object has this ID; a null key throws ArgumentNullException.
            collectedObjects.TryGetValue(key, out obj);
            return obj;
        }
    }


    //representation of the object in XML
    [Serializable]
    [XmlRoot("obj")]
    public class CollectedObject
    {
        /// <summary>
        /// XmlSerializer needs this constructor because it creates the object before setting its
        /// properties.
        /// </summary>
        public CollectedObject()
        {

        }

        public CollectedObject(CollectedObjectType type)
        {
            this.Type = type;
        }

        public CollectedObject(String id, CollectedObjectType type)
        {
            this.ID = id;
            this.Type = type;
        }

        public CollectedObject(String type, String id)
        {
          // The arguments come in type-then-ID order, the reverse of the constructor above.
          // Enum.Parse is case-sensitive here and throws ArgumentException for an unknown type
          // name.
          this.Type = (CollectedObjectType) Enum.Parse(typeof(CollectedObjectType), type);
          this.ID = id;
        }
        
        //attributes
        [XmlAttribute("id")]
        public string ID { get; set; }

        [XmlAttribute("type")]
        public CollectedObjectType Type { get; set; }

        /// <summary>
        /// Attributes are kept in insertion order. AddProperty keeps names unique, but the
        /// Attributes setter and XML input can bring duplicates, and lookups then use the first
        /// match.
        /// </summary>
        List<NameValue> attributes = new List<NameValue>();
        [XmlElement("attr", typeof(NameValue))]
        public NameValue[] Attributes
        {
            get
            {
                // The copied array holds the same NameValue instances, so changing an element's
                // Value changes the stored attribute; UpdateAttributeValue relies on this.
                NameValue[] attrArray = new NameValue[attributes.Count];
                attributes.CopyTo(attrArray);
                return attrArray;
            }
            set
            {
                // A null assignment leaves the current attributes in place; any other array
                // replaces them all.
                if (value == null)
                    return;

                NameValue[] newAttrs = (NameValue[])value;
                attributes.Clear();
                foreach (NameValue nameVal in newAttrs)
                {
                    attributes.Add(nameVal);
                }
            }
        }

        
        /// <summary>
        /// Unlike the map in DataCollection, children are kept in a list, so their order is
        /// preserved and duplicate IDs are allowed.
        /// </summary>
        List<CollectedObject> children = new List<CollectedObject>();
        //children objects
        [XmlElement("obj")]
        public CollectedObject[] Children
        {
            get
            {
                CollectedObject[] childrenArray = new CollectedObject[children.Count];
                children.CopyTo(childrenArray);
                return childrenArray;
            }
            set
            {
                if (value == null)
                    return;

                CollectedObject[] newValue = (CollectedObject[])value;
                children.Clear();
                foreach (CollectedObject child in newValue)
                {
                    children.Add(child);
                }
            }
        }
        //relations

        List<Relation> relations = new List<Relation>();
        /// <summary>
        /// Relations are kept in insertion order with no duplicate check.
        /// </summary>
        [XmlElement("rel")]
        public Relation[] Relations
        {
            get
            {
                Relation[] relationsArray = new Relation[relations.Count];
                relations.CopyTo(relationsArray);
                return relationsArray;
            }
            set
            {
                if (value == null)
                    return;

                Relation[] newValue = (Relation[])value;
                relations.Clear();
                foreach (Relation rel in newValue)
                {
                    relations.Add(rel);
                }
            }
        }

        public String this[String parameterName]
        {
            // Reading a missing name gives an empty string. Writing only changes an existing
            // attribute and does nothing when the name is absent, unlike AddPropertyOrUpdateValue.
            get { return getAttributeValue(parameterName); }
            set { UpdateAttributeValue(parameterName, value); }
        }

        public Boolean Contains(String attrName)
        {
            // Searches the live list; a null attrName throws.
            return attributes.Find(nv => attrName.Equals(nv.Name)) != null;
        }
        
        public String getAttributeValue(String attrName)
        {
            // Scans a copy and returns the Value of the first match. A missing name gives "",
            // which every typed reader below treats as unparsable.
            foreach (NameValue attr in this.Attributes)
            {
                if (attrName.Equals(attr.Name))
                {
                    return attr.Value;
                }
            }
            return "";
        }

        public int GetAttributeIntValue(string attrName, int defaultValue)
        {
            int value;
            String valueString = getAttributeValue(attrName);
            // Missing text, non-numeric text or a value outside Int32 range such as "3000000000"
            // all return defaultValue.
            if (!Int32.TryParse(valueString, out value))
            {
                return defaultValue;
            }
            return value;
        }

        public Int64 LongValue(String attrName, Int64 defaultValue)
        {
            long longValue;
            String longValueString = getAttributeValue(attrName);
            if (!Int64.TryParse(longValueString, out longValue))
            {
                return defaultValue;
            }
            return longValue;
        }

        public Decimal DecimalValue(String attrName, Decimal defaultValue)
        {
            decimal decValue;
            String decimalValueString = getAttributeValue(attrName);
            // Parsing uses the current culture, so "1,5" can read as 1.5 or as 15 depending on the
            // machine's settings.
            if (!Decimal.TryParse(decimalValueString, out decValue))
            {
                return defaultValue;
            }
            return decValue;
        }

        public Int64 LongValue(String attrName, Int64 defaultValue, Int64 divideBy)
        {
            long longValue;
            String longValueString = getAttributeValue(attrName);
            // A failed parse uses defaultValue. The value is then divided as a double and rounded
            // half to even: 3072/1024 gives 3, 2560/1024 gives 2.5 and rounds to 2, and 3584/1024
            // gives 3.5 and rounds to 4.
            Double longVal = Int64.TryParse(longValueString, out longValue) ? longValue : defaultValue;
            longValue = (long)Math.Round((longVal / divideBy));
            return longValue;
        }

        public Int32 IntValue(String attrName, Int32 defaultValue)
        {
            Int32 intValue;
            String intValueString = getAttributeValue(attrName);
            if (!Int32.TryParse(intValueString, out intValue))
            {
                return defaultValue;
            }
            return intValue;
        }

        public DateTime? DateValue(String attrName)
        {
            DateTime dtValue;
            string dtValueString = getAttributeValue(attrName);
            // Missing or unparsable text yields null; parsing follows the current culture.
            if (DateTime.TryParse(dtValueString, out dtValue))
                return dtValue;
            return null;
        }

        public Decimal DecimalValue(String attrName)
        {
            decimal decValue;
            String decimalValueString = getAttributeValue(attrName);
            if (Decimal.TryParse(decimalValueString, out decValue))
            {
                return decValue;
            }
            // Returns zero when the text is missing or not a number, so a stored zero and a
            // missing value look the same.
            return new decimal(0);
        }

        public Boolean GetAttributeBoolValue(String attrName)
        {
            String boolValueString = getAttributeValue(attrName);
            // Matches "true" in any case; missing text, "false", "1" and "yes" all give false.
            if (boolValueString.ToLower().Equals("true"))
            {
                return true;
            }
            return false;
        }

        public Boolean? NullableBoolValue(String attrName)
        {
            // Scans the live list, so a missing attribute gives null, while a present one gives
            // true only for "true" in any case and false for anything else.
            foreach (NameValue attr in attributes)
            {
                if (attrName.Equals(attr.Name))
                {
                    if (attr.Value.ToLower().Equals("true"))
                    {
                        return true;
                    }
                    return false;
                }
            }

            return null;
        }

        public void SetAttributeBoolValue(String key, Boolean val)
        {
            // Writes "True" or "False", which both boolean readers accept because they ignore
            // case.
            string propValue = "False";
            if (val)
            {
                propValue = "True";
            }
            AddPropertyOrUpdateValue(key, propValue);
        }

        public Boolean UpdateAttributeValue(String attrName, Object value)
        {
            // Loops over a copy, but its elements are the stored NameValue objects, so the
            // assignment updates the attribute in place. value.ToString() needs a non-null value;
            // AddPropertyOrUpdateValue supplies one by passing String.Empty for null.
            foreach (NameValue attr in this.Attributes)
            {
                if (attrName.Equals(attr.Name))
                {
                    attr.Value = value.ToString();
                    return true;
                }
            }
            return false;
        }

        public Boolean RemoveAttribute(String attrName)
        {
            // Iterating the copy allows the live list to change inside the loop. Only the first
            // attribute with that name is removed.
            foreach (NameValue attr in this.Attributes)
            {
                if (attrName.Equals(attr.Name))
                {
                    attributes.Remove(attr);
                    return true;
                }
            }
            return false;
        }

        public void AddProperty(string name, object value)
        {
            // Null is stored as an empty string. If the name already exists, its first match is
            // overwritten, so this method never creates a duplicate name.
            string valueStr = (value == null) ? "" : value.ToString();

            foreach (NameValue nv in attributes)
            {
                if (nv.Name.Equals(name))
                {
                    nv.Value = valueStr;
                    return;
                }
            }
            attributes.Add(new NameValue(name, valueStr));
        }

        //this method updates the value if the attribute already exists, if doesn't, then adds it
        public void AddPropertyOrUpdateValue(string name, object value)
        {
            // Tries an update first and appends only when the name is missing: with attribute
            // A="1", passing A and 2 sets A to "2", while passing B and 2 adds B="2".
            if (!UpdateAttributeValue(name, value != null ? value : String.Empty))
                AddProperty(name, value);
        }

        //add the child to the list
        public void AddChild(CollectedObject obj)
        {
            // Appends with no ID check, so the same child can be added twice.
            children.Add(obj);
        }

        //add the relation to the list
        public void AddRelation(Relation rel)
        {
            relations.Add(rel);
        }
    }

    //Attribute, represents a single name-value pair attribute
    [Serializable]
    [XmlRoot("attr")]
    public class NameValue
    {
        /// <summary>
        /// XmlSerializer needs this parameterless constructor.
        /// </summary>
        public NameValue() { }
        public NameValue(String name, String value) 
        {
            this.Name = name;
            this.Value = value;
        }

        [XmlAttribute("name")]
        public string Name { get; set; }

        [XmlAttribute("value")]
        public string Value { get; set; }
    }
}
