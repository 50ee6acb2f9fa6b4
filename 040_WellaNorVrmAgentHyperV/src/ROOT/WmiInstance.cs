using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Management;

namespace WellaNor.Vrm.Agent.HyperV.ROOT
{
    /// <summary>
    /// Base of the typed WMI classes (the shape mgmtclassgen gives them): one WMI instance, read
    /// through typed properties. An instance bound by path is fetched on first read.
    /// </summary>
    public abstract class WmiInstance : System.ComponentModel.Component
    {
        private readonly ManagementBaseObject _lateBoundObject;

        protected WmiInstance(ManagementBaseObject lateBoundObject)
        {
            _lateBoundObject = lateBoundObject;
        }

        protected WmiInstance(ManagementScope scope, ManagementPath path)
            : this(new ManagementObject(scope, path, null))
        {
        }

        public ManagementBaseObject LateBoundObject
        {
            get { return _lateBoundObject; }
        }

        /// <summary>
        /// Path of the instance; null for an embedded instance that has none.
        /// </summary>
        public ManagementPath Path
        {
            get
            {
                var managementObject = _lateBoundObject as ManagementObject;
                return managementObject == null ? null : managementObject.Path;
            }
        }

        /// <summary>
        /// The path of the instance of a class keyed by CreationClassName and Name.
        /// </summary>
        protected static ManagementPath CreationClassNamePath(string creationClassName, string name)
        {
            return new ManagementPath(string.Format(CultureInfo.InvariantCulture, "{0}.CreationClassName=\"{0}\",Name=\"{1}\"", creationClassName, name));
        }

        protected T Get<T>(string propertyName)
        {
            var value = _lateBoundObject[propertyName];
            if (value == null)
            {
                return default(T);
            }
            return value is T ? (T)value : (T)Convert.ChangeType(value, typeof(T), CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// A WMI datetime property; DateTime.MinValue when not set.
        /// </summary>
        protected DateTime GetDateTime(string propertyName)
        {
            var value = (string)_lateBoundObject[propertyName];
            return string.IsNullOrEmpty(value) ? DateTime.MinValue : ManagementDateTimeConverter.ToDateTime(value);
        }

        protected void Set(string propertyName, object value)
        {
            _lateBoundObject[propertyName] = value;
        }

        /// <summary>
        /// Runs a method of the instance with the named arguments and returns its ReturnValue.
        /// </summary>
        protected uint InvokeMethod(string methodName, params object[] namesAndValues)
        {
            var managementObject = (ManagementObject)_lateBoundObject;
            using (var inParameters = managementObject.GetMethodParameters(methodName))
            {
                for (var i = 0; i < namesAndValues.Length; i += 2)
                {
                    inParameters[(string)namesAndValues[i]] = namesAndValues[i + 1];
                }
                using (var outParameters = managementObject.InvokeMethod(methodName, inParameters, null))
                {
                    return Convert.ToUInt32(outParameters["ReturnValue"], CultureInfo.InvariantCulture);
                }
            }
        }

        /// <summary>
        /// The instances of the class in the scope that meet the condition (all when it is empty).
        /// </summary>
        protected static ManagementObjectCollection Query(ManagementScope scope, string className, string condition)
        {
            return new ManagementObjectSearcher(scope, new SelectQuery(className, condition)).Get();
        }

        protected static ManagementObjectCollection Query(ManagementScope scope, string className, EnumerationOptions enumerationOptions)
        {
            var managementClass = new ManagementClass(scope, new ManagementPath { ClassName = className }, null);
            return enumerationOptions == null ? managementClass.GetInstances() : managementClass.GetInstances(enumerationOptions);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                _lateBoundObject.Dispose();
            }
            base.Dispose(disposing);
        }
    }

    /// <summary>
    /// Instances returned by a query, each read through its typed class.
    /// </summary>
    public class WmiInstanceCollection<T> : IEnumerable<T> where T : WmiInstance
    {
        private readonly ManagementObjectCollection _collection;
        private readonly Func<ManagementBaseObject, T> _create;

        protected WmiInstanceCollection(ManagementObjectCollection collection, Func<ManagementBaseObject, T> create)
        {
            _collection = collection;
            _create = create;
        }

        public int Count
        {
            get { return _collection.Count; }
        }

        public IEnumerator<T> GetEnumerator()
        {
            foreach (ManagementBaseObject item in _collection)
            {
                yield return _create(item);
            }
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
