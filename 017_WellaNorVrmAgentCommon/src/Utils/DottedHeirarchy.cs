/*
 * Groups the property bag keys under one namespace into sections, each a map from leaf name to
 * value, built once in the constructor. For a key of three or more dotted parts, the parts between
 * the namespace and the last one form the section name, and the last part is the leaf. Names are
 * lowercased, and both levels are looked up case-insensitively.
 */
using System;
using System.Collections.Generic;

namespace WellaNor.Vrm.Agent.Common.Utils
{
    /// <summary>
    /// Model for creating a dotted-hierarchy Dictionary of Dictionaries from a PropertyBag 
    /// </summary>
    public class DottedHeirarchy
    {
        readonly string _nameSpace;
        private PropertyBagHelper _propertyBagHelper;

        public string NameSpace { get { return _nameSpace; } }
        public PropertyBagHelper PropertyBagHelper { get { return _propertyBagHelper; } }

        private Dictionary<string, Dictionary<string, string>> _sectionDictionary = new Dictionary<string, Dictionary<string, string>>(StringComparer.OrdinalIgnoreCase);

        public Dictionary<string, Dictionary<string, string>> SectionDictionary { get { return _sectionDictionary; } }

        public Dictionary<string, string> this[string index]
        {
            get { return SectionDictionary[index]; }
        }

        public bool ContainsKey(string key) {
            return _sectionDictionary.ContainsKey(key);
        }

        public DottedHeirarchy(string nameSpace, PropertyBagHelper propertyBagHelper)
        {
            _nameSpace = nameSpace;
            _propertyBagHelper = propertyBagHelper;
            BuildSectionDictionaryFromPropertyBag();
        }

        private void BuildSectionDictionaryFromPropertyBag()
        {
            foreach (string key in this.PropertyBagHelper.GetKeys())
            {
                // The prefix test ignores case and requires the dot, so "VirtualMachineX.Y" is not
                // taken for namespace VirtualMachine.
                if (key.ToLower().StartsWith(NameSpace.ToLower() + "."))
                {
                    //Break up and process the key
                    string[] splitKey = key.Split(new char[] { '.' });
                    int keyCount = splitKey.Length;
                    int lastKeyColumn = keyCount - 1;
                    string thisKey = splitKey[lastKeyColumn].ToLower();
                    // "VirtualMachine.Disk0.Size" gives section "disk0" and leaf "size", and
                    // "A.B.C.D" gives section "b.c" and leaf "d". A two-part key such as
                    // "VirtualMachine.Name" uses "name" as both section and leaf.
                    string thisMainKey = splitKey[1].ToLower();
                    if (keyCount > 3)
                    {
                        for (int i = 2; i < lastKeyColumn; i++)
                        {
                            thisMainKey = thisMainKey + "." + splitKey[i].ToLower();
                        }
                    }

                    if (!SectionDictionary.ContainsKey(thisMainKey)) {
                        SectionDictionary[thisMainKey] = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
                    }
                    
                    // A later key that maps to the same section and leaf, such as one differing
                    // only in case, overwrites the earlier value.
                    SectionDictionary[thisMainKey][thisKey] = this.PropertyBagHelper.GetPropertyValue(key);

                }
            }
        }
    }
}
