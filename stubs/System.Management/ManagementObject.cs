// Stand-in for WMI (System.Management), which Mono does not implement: only the members that
// EasyLicense.Utils calls, answered from this machine by Win32Classes.
using System.Collections;
using System.Collections.Generic;

namespace System.Management
{
    public class ManagementObject : IDisposable
    {
        private readonly string _path;
        private PropertyDataCollection _properties;

        public ManagementObject(string path)
        {
            _path = path;
        }

        internal ManagementObject(Dictionary<string, object> values)
        {
            _properties = new PropertyDataCollection(values);
        }

        /// <summary>
        /// Binds to the instance that the path names, written Class.Key="Value".
        /// </summary>
        public void Get()
        {
            int dot = _path.IndexOf('.'), eq = _path.IndexOf('=');
            string className = _path.Substring(0, dot);
            string key = _path.Substring(dot + 1, eq - dot - 1);
            string value = _path.Substring(eq + 1).Trim('"');
            foreach (Dictionary<string, object> instance in Win32Classes.GetInstances(className))
            {
                if (string.Equals(Convert.ToString(instance[key]), value, StringComparison.OrdinalIgnoreCase))
                {
                    _properties = new PropertyDataCollection(instance);
                    return;
                }
            }
            // A missing instance here, like a missing property in PropertyDataCollection, throws
            // InvalidOperationException; System.Management throws ManagementException.
            throw new InvalidOperationException("Not found: " + _path);
        }

        public object this[string propertyName]
        {
            // Before Get, on an object made from a path, _properties is null and this throws
            // NullReferenceException; System.Management binds the object on first property access
            // instead.
            get { return _properties[propertyName].Value; }
        }

        public PropertyDataCollection Properties
        {
            get { return _properties; }
        }

        public void Dispose()
        {
        }
    }

    public class PropertyDataCollection
    {
        private readonly Dictionary<string, object> _values;

        internal PropertyDataCollection(Dictionary<string, object> values)
        {
            _values = values;
        }

        public PropertyData this[string propertyName]
        {
            get
            {
                if (!_values.ContainsKey(propertyName))
                    throw new InvalidOperationException("Not found: " + propertyName);
                return new PropertyData(_values[propertyName]);
            }
        }
    }

    public class PropertyData
    {
        private readonly object _value;

        internal PropertyData(object value)
        {
            _value = value;
        }

        public object Value
        {
            get { return _value; }
        }
    }

    public class ManagementClass
    {
        private readonly string _className;

        public ManagementClass(string className)
        {
            _className = className;
        }

        public ManagementObjectCollection GetInstances()
        {
            List<ManagementObject> objects = new List<ManagementObject>();
            foreach (Dictionary<string, object> instance in Win32Classes.GetInstances(_className))
                objects.Add(new ManagementObject(instance));
            return new ManagementObjectCollection(objects);
        }
    }

    public class ManagementObjectCollection : IEnumerable
    {
        private readonly List<ManagementObject> _objects;

        internal ManagementObjectCollection(List<ManagementObject> objects)
        {
            _objects = objects;
        }

        public IEnumerator GetEnumerator()
        {
            return _objects.GetEnumerator();
        }
    }
}
