// Stand-in for the CAE host's CAERep COM object model: boundary condition objects (scalar, vector
// and constraint BCs) and tables, read from the stand-in's model file (format in the README).
using System;
using System.Collections.Generic;
using System.Xml;

namespace Melmedex.Common.Interop.CAERepObjects
{
    /// <summary>A scalar: a function (property Expression), a table (child Table "Table") or a
    /// constant (property Constant).</summary>
    public class CAEBCScalar : CAEObject, ICAEBCScalar, ICAEFunction
    {
        internal CAEBCScalar(CAEDatabase database, XmlElement element) : base(database, element)
        {
        }

        public _eCAEScalarType getType()
        {
            if (hasProperty("Expression"))
                return _eCAEScalarType.eCAEScalarTypeFunction;
            return getTable() != null ? _eCAEScalarType.eCAEScalarTypeTable : _eCAEScalarType.eCAEScalarTypeConstant;
        }

        public ICAEPropertyValue getConstant()
        {
            return getProperty("Constant");
        }

        public ICAETable getTable()
        {
            return getChild("Table", "Table") as ICAETable;
        }

        public ICAEFunction getFunction()
        {
            return this;
        }

        public ICAEPropertyValue Expression
        {
            get { return getProperty("Expression"); }
        }

        /// <summary>Null when the scalar has no IndependentVariables property.</summary>
        public ICAEPropertyValue getIndependentVariables()
        {
            return getProperty("IndependentVariables");
        }

        /// <summary>The child scalar of the given name, null if there is none.</summary>
        internal static ICAEBCScalar Component(CAEObject owner, string name)
        {
            foreach (ICAEObject child in owner.Children)
                if (child.Name == name && child is ICAEBCScalar)
                    return (ICAEBCScalar)child;
            return null;
        }
    }

    /// <summary>A vector BC: child scalars ComponentX, ComponentY and ComponentZ.</summary>
    public class CAEBCVector : CAEObject, ICAEBCVector
    {
        internal CAEBCVector(CAEDatabase database, XmlElement element) : base(database, element)
        {
        }

        public ICAEBCScalar getComponentX() { return CAEBCScalar.Component(this, "ComponentX"); }
        public ICAEBCScalar getComponentY() { return CAEBCScalar.Component(this, "ComponentY"); }
        public ICAEBCScalar getComponentZ() { return CAEBCScalar.Component(this, "ComponentZ"); }
    }

    /// <summary>A constraint BC: one child scalar per constrained DOF, ComponentX/Y/Z and RotationX/Y/Z.</summary>
    public class CAEBCConstraints : CAEObject, ICAEBCConstraints
    {
        internal CAEBCConstraints(CAEDatabase database, XmlElement element) : base(database, element)
        {
        }

        public bool hasDOFX() { return getDOFX() != null; }
        public bool hasDOFY() { return getDOFY() != null; }
        public bool hasDOFZ() { return getDOFZ() != null; }
        public bool hasDOFRotX() { return getDOFRotX() != null; }
        public bool hasDOFRotY() { return getDOFRotY() != null; }
        public bool hasDOFRotZ() { return getDOFRotZ() != null; }
        public ICAEBCScalar getDOFX() { return CAEBCScalar.Component(this, "ComponentX"); }
        public ICAEBCScalar getDOFY() { return CAEBCScalar.Component(this, "ComponentY"); }
        public ICAEBCScalar getDOFZ() { return CAEBCScalar.Component(this, "ComponentZ"); }
        public ICAEBCScalar getDOFRotX() { return CAEBCScalar.Component(this, "RotationX"); }
        public ICAEBCScalar getDOFRotY() { return CAEBCScalar.Component(this, "RotationY"); }
        public ICAEBCScalar getDOFRotZ() { return CAEBCScalar.Component(this, "RotationZ"); }
    }

    /// <summary>A table of Values over Time (both double[]), linear between its points and constant
    /// beyond its ends.</summary>
    public class CAETable : CAEObject, ICAETable
    {
        internal CAETable(CAEDatabase database, XmlElement element) : base(database, element)
        {
        }

        /// <summary>The start and end of the load step and the table's times between them; the steps
        /// are those of the StepEndTimes of the model's first BCRep.</summary>
        public ICAEVector getTimeValues(uint step)
        {
            ICAEVector ends = getDatabase().getCAERep().getObjectByType("BCRep").getProperty("StepEndTimes").ValueByVector;
            double start = step > 1 ? Convert.ToDouble(ends[step - 1]) : 0;
            double end = Convert.ToDouble(ends[step]);
            List<double> times = new List<double> { start };
            foreach (double time in Doubles("Time"))
                if (time > start && time < end)
                    times.Add(time);
            times.Add(end);
            CAEVector result = new CAEVector();
            foreach (double time in times)
                result.add(new CAEPropertyValue(time, "Time", "s"));
            return result;
        }

        public ICAEPropertyValue interpolate(ICAEPropertyValue at)
        {
            double x = Convert.ToDouble(at.Value);
            double[] times = Doubles("Time");
            double[] values = Doubles("Values");
            int i = 1;
            while (i < times.Length - 1 && times[i] < x)
                i++;
            double y;
            if (times.Length == 1 || x <= times[0])
                y = values[0];
            else if (x >= times[times.Length - 1])
                y = values[times.Length - 1];
            else
                y = values[i - 1] + (values[i] - values[i - 1]) * (x - times[i - 1]) / (times[i] - times[i - 1]);
            CAEPropertyValue dependent = (CAEPropertyValue)getProperty("Values");
            return new CAEPropertyValue(y, dependent.Quantity, dependent.Unit);
        }

        double[] Doubles(string name)
        {
            ICAEVector vector = getProperty(name).ValueByVector;
            double[] result = new double[vector.Count];
            for (uint i = 1; i <= vector.Count; i++)
                result[i - 1] = Convert.ToDouble(vector[i]);
            return result;
        }
    }
}
