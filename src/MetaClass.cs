using System;
using System.Collections.Generic;
using System.Collections;

namespace Melmedex.SolverManager.ServerLib
{
    /// <summary>
    /// Holds a named, ordered list of properties in which no two properties have the same name.
    /// </summary>
    [Serializable]
    public class MetaClass
    {
        private string _name;
        private List<MetaProperty> _props;

        // This class is created primarily to enumerate
        // over the Properties.
        public MetaClass()
        {
            _name = "";
            _props = new List<MetaProperty>();
        }

        public MetaClass(string name)
            : this()
        {
            _name = name; 
        }

        internal void Add(MetaProperty prop)
        {
            // Contains uses Equals, which compares names only, so a second property with the same
            // name is ignored.
            if (_props.Contains(prop))
                return;

            _props.Add(prop);
        }

        /// <summary>
        /// Sort the Properties by Category first and then by Priority
        /// </summary>
        public void Sort()
        {
            // Uses MetaProperty.CompareTo: category, then priority, then name. A null category or
            // name throws during the sort.
            _props.Sort();
        }

        /// <summary>
        /// Gets/Sets the name of this object.
        /// </summary>
        public string Name
        {
            get { return _name; }
            set { _name = value; } 
        }

         /// <summary>
        /// Gets all the Properties in this MetaClass.
        /// </summary>
        public IEnumerable<MetaProperty> MetaProperties
        {
            get
            {
                foreach (MetaProperty item in _props)
                {
                    yield return item;
                }
            }
        }
    }

    // Describes attributes, such as priority and category, as well as
    // the data type of a property.
    [Serializable]
    public class MetaProperty : IComparable, IEquatable<MetaProperty>
    {
        private string _name;
        private string _category;
        private int _priority;
        private Type _type;
        private Dictionary<string, string> _attributes;

        public MetaProperty()
        {
            _priority = 1;
            _type = typeof(System.String);
            _attributes = new Dictionary<string, string>();
        }

        /// <summary>
        /// Chains to the default constructor for the priority, type and attributes.
        /// </summary>
        public MetaProperty(string name)
            : this()
        {
            _name = name;
        }

        /// <summary>
        /// The name of the Property.
        /// </summary>
        public string Name
        {
            get { return _name; }
            internal set { _name = value; }
        }

        /// <summary>
        /// The name of the Category in which the Property belongs.
        /// </summary>
        public string Category
        {
            get { return _category; }
            internal set { _category = value; }
        }

        /// <summary>
        /// Determines where in a category the Property is shown. Lower numbers come first.
        /// </summary>
        public int Priority
        {
            get { return _priority; }
            internal set { _priority = value; }
        }

        /// <summary>
        /// The data type of the Property.
        /// </summary>
        public Type Type
        {
            get { return _type; }
            internal set { _type = value; }
        }

        /// <summary>
        /// Attributes specific to Type of Property to be used by the DataView.
        /// Each Property Type will have its own dictionary of attributes.
        /// </summary>
        public Dictionary<string, string> Attributes
        {
            get { return _attributes; }
        }

        #region IComparable Members

        /// <summary>
        /// Compares this Property's category and priority to another Property.
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public int CompareTo(object obj)
        {
            // Lower priority numbers sort first within a category. A non-MetaProperty argument
            // throws ArgumentException.
            if (obj is MetaProperty)
            {
                MetaProperty item = (MetaProperty)obj;
                int category = _category.CompareTo(item.Category);
                if (category == 0)
                {
                    int priority = _priority.CompareTo(item.Priority);
                    if (priority == 0)
                    {
                        return _name.CompareTo(item.Name);
                    }
                    return priority;
                }
                return category;
            }
            throw new ArgumentException();
        }

        #endregion
        
        #region IEquatable<Property> Members

        /// <summary>
        /// Equality is by name only, and a null argument throws. Object.Equals and GetHashCode are
        /// not overridden.
        /// </summary>
        public bool Equals(MetaProperty other)
        {
            if( this.Name == other.Name )
                return true;

            return false;
        }

        #endregion
    }
}
