// Stand-in for the product's data model (Melmedex.Core.DataModel.DataObjects): a data object
// answers the current value of its properties by name.
using System;
using System.Reflection;

namespace Melmedex.Core.DataModel.DataObjects
{
    /// <summary>Holds data objects.</summary>
    public class DataObjectContainer
    {
    }

    /// <summary>Base of the product's data objects.</summary>
    [Serializable]
    public class DataObject
    {
        /// <summary>The current value of the named public property.</summary>
        public object GetProperty(string propertyName)
        {
            PropertyInfo property = GetType().GetProperty(propertyName, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance);
            if (property == null)
                throw new ArgumentException("Unknown property: " + propertyName, "propertyName");
            return property.GetValue(this, null);
        }
    }
}
