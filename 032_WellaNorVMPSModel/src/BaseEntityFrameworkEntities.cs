/*
 * Holds named string settings with per-entry flags and looks them up by name, ignoring case.
 * NameValue trims its name and value when they are set and applies caller-supplied transform
 * functions only to entries flagged IsEncrypted. PropertyList keeps at most one entry per name
 * when entries go through its own Add or indexers. Merge moves incoming entries to the end of the
 * list, while MergeProperties replaces matching entries where they stand.
 */
using WellaNor.Common;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Linq.Expressions;
using System.Runtime.Serialization;

namespace WellaNor.VMPS.Model
{
    [Serializable]
    [DataContract(Namespace = "http://WellaNor.VMPS.Model")]
    public class NameValue : ICloneable, IEncryptable, IScrambleable
    {
        string nameProperty;
        string valueProperty;

        public NameValue() { }

        public NameValue(string name, string value)
        {
            Name = name;
            Value = value;
        }

        public NameValue(string name, string value, bool encrypted, bool runtime)
        {
            Name = name;
            Value = value;
            IsRuntime = runtime;
            IsEncrypted = encrypted;
        }

        public NameValue(string name, string value, bool encrypted, bool runtime, bool hidden)
        {
            Name = name;
            Value = value;
            IsRuntime = runtime;
            IsEncrypted = encrypted;
            IsHidden = hidden;
        }

        /// <summary>
        /// The chained constructor assigns through the setters, so the copied name and value are
        /// trimmed again.
        /// </summary>
        public NameValue(NameValue nameValue) : this(nameValue.Name, nameValue.Value, nameValue.IsEncrypted, nameValue.IsRuntime, nameValue.IsHidden) { }

        [DataMember]
        public string Name
        {
            get { return nameProperty; }
            // Null stays null, so a name can be unset; "  Disk  " is stored as "Disk".
            set { nameProperty = value != null ? value.Trim() : value; }
        }

        [DataMember]
        public string Value
        {
            get { return valueProperty; }
            set { valueProperty = value != null ? value.Trim() : value; }
        }

        [DataMember]
        public bool IsRuntime { get; set; }
        [DataMember]
        public bool IsEncrypted { get; set; }
        [DataMember]
        public bool IsHidden { get; set; }

        /// <summary>
        /// Entries not flagged IsEncrypted pass unchanged, so callers can run this over a whole
        /// list; the same rule applies to Decrypt, Scramble and Unscramble.
        /// </summary>
        public void Encrypt(Func<string, string> encryptFunc)
        {
            if (this.IsEncrypted)
                this.Value = encryptFunc(this.Value);
        }

        public void Decrypt(Func<string, string> decryptFunc)
        {
            if (this.IsEncrypted)
                this.Value = decryptFunc(this.Value);
        }

        #region ICloneable Members

        public object Clone()
        {
            // Strings are immutable, so this field-for-field copy shares no mutable state with the
            // source.
            return new NameValue(Name, Value, IsEncrypted, IsRuntime, IsHidden);
        }

        #endregion

        #region IScrambleable Members

        public void Scramble(Func<string, string> scrumbleFunc)
        {
            if (this.IsEncrypted)
                this.Value = scrumbleFunc(this.Value);
        }

        public void Unscramble(Func<string, string> unscrambleFunc)
        {
            if (this.IsEncrypted)
                this.Value = unscrambleFunc(this.Value);
        }

        #endregion
    }

    [Serializable]
    public class PropertyList : List<NameValue>
    {
        /// <summary>
        /// Reads numbered names from startIndex upward and stops at the first gap. With "Disk",
        /// ".Size" and 0, it reads Disk0.Size and Disk1.Size; if Disk2.Size is absent it stops
        /// there, even if Disk3.Size exists. The returned entries carry no flags.
        /// </summary>
        public PropertyList GetArrayProperty(string propertyStartName, string propertyEndName, int startIndex = 0)
        {
            PropertyList list = new PropertyList();

            for (int i = startIndex; ; i++)
            {
                string propName = string.Format("{0}{1}{2}", propertyStartName, i, propertyEndName);
                if (IndexOf(propName) == -1)
                    break;
                list.Add(new NameValue(propName, this[propName]));
            }

            return list;
        }

        /// <summary>
        /// A missing name reads as null; writing to a missing name appends a new entry.
        /// </summary>
        public string this[string name]
        {
            get
            {
                NameValue nv = this.Find(current => string.Equals(current.Name, name, StringComparison.InvariantCultureIgnoreCase));
                return nv == null ? null : nv.Value;
            }
            set
            {
                NameValue nv = this.Find(current => string.Equals(current.Name, name, StringComparison.InvariantCultureIgnoreCase));
                if (nv == null)
                {
                    Add(nv = new NameValue());
                    nv.Name = name;
                }
                nv.Value = value;
            }
        }

        /// <summary>
        /// Returns defaultValue only when the name is absent. For "Port" = "8080",
        /// GetValueAs&lt;int&gt;("Port") gives 8080; a present value the converter cannot parse
        /// makes ConvertFromString throw.
        /// </summary>
        public T GetValueAs<T>(string name, T defaultValue = default(T))
        {
            if (Contains(name))
            {
                TypeConverter converter = TypeDescriptor.GetConverter(typeof(T));
                if (converter != null)
                    return (T)converter.ConvertFromString(this[name]);
            }

            return defaultValue;
        }

        public NameValue this[NameValue nv]
        {
            get
            {
                return this.Find(curr => string.Equals(curr.Name, nv.Name, StringComparison.InvariantCultureIgnoreCase));
            }
            // The setter replaces the stored entry at the same position, so the order stays the
            // same, or appends the entry when no name matches.
            set
            {
                int i = this.IndexOf(nv.Name);
                if (i < 0)
                    base.Add(value);
                else
                    base[i] = value;
            }
        }

        /// <summary>
        /// Hides List.Add so that adding a name that already exists replaces that entry. Calls made
        /// through a List&lt;NameValue&gt; reference still reach the base Add.
        /// </summary>
        public new void Add(NameValue nv)
        {
            this[nv] = nv;
        }

        public int IndexOf(string name)
        {
            return this.FindIndex(current => string.Equals(current.Name, name, StringComparison.InvariantCultureIgnoreCase));
        }

        /// <summary>
        /// Removes only the first case-insensitive match and returns false when there is none.
        /// </summary>
        public bool Remove(string name)
        {
            int i = IndexOf(name);
            if (i < 0)
                return false;
            RemoveAt(i);
            return true;
        }

        public bool Contains(string propertyName)
        {
            return IndexOf(propertyName) >= 0;
        }

        public void MergeProperties(List<NameValue> propertyList)
        {
            if (propertyList != null)
                propertyList.ForEach(pr => this[pr] = pr);
        }

        public void Merge(PropertyList propertyList)
        {
            // Uses the base AddRange, so duplicate names inside the incoming list are all kept.
            RemoveAll(x => propertyList.Contains(x.Name));
            AddRange(propertyList);
        }

        public void Merge(IDictionary<string, string> dic)
        {
            // The dictionary's own key comparer decides which entries are removed; the following
            // Add then replaces any remaining entry whose name differs only in case.
            RemoveAll(x => dic.ContainsKey(x.Name));
            foreach (var kvp in dic)
            {
                this.Add(new NameValue(kvp.Key, kvp.Value));
            }
        }

        public override string ToString()
        {
            string str = string.Empty;
            // Each entry becomes a tab, "name = value", then CRLF; an empty list yields an empty
            // string.
            this.ForEach(nv => str += string.Format("\t{0} = {1}\r\n", nv.Name, nv.Value));
            return str;
        }
    }
}
