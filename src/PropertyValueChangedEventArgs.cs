/*
 * Carries the name, type, previous value and new value of a changed property to event handlers.
 * The setters are internal, so only code in this assembly fills them in, and an instance from the
 * empty constructor leaves all four null.
 */
using System;

namespace Melmedex.SolverManager.ServerLib
{
    public class PropertyValueChangedEventArgs : EventArgs
    {
        Type type;
        string name;
        object previousValue;
        object newValue;

        public PropertyValueChangedEventArgs() { }

        public string Name
        {
            get { return name; }
            internal set { name = value; }
        }
        public Type PropertyType
        {
            get { return type; }
            internal set { type = value; }
        }
        public object PreviousValue
        {
            get { return previousValue; }
            internal set { previousValue = value; }
        }
        public object NewValue
        {
            get { return newValue; }
            internal set { newValue = value; }
        }
    }
}
