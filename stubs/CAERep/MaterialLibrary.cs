// Stand-in for the CAE host's material library (CAERep object model, Melviren.TabularData):
// materials with their property sheets, read from the stand-in's model file.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Xml;
using Melmedex.Common.Interop.MelvirenCoreObjects;
using Melmedex.Core.Units;
using Melviren.TabularData;

namespace Melmedex.Common.Interop.CAERepObjects
{
    /// <summary>Reads the Material elements of its element: Material/PropertyData/Sheet/Variable,
    /// each Variable holding its values (separated by white space) in the unit it names.</summary>
    public class CAEMaterialLibraryRep : CAEObject, ICAEMaterialLibraryRep
    {
        readonly List<string> materialNames = new List<string>();
        readonly Dictionary<string, MaterialTable> tables = new Dictionary<string, MaterialTable>();

        internal CAEMaterialLibraryRep(CAEDatabase database, XmlElement element) : base(database, element)
        {
            foreach (XmlElement material in element.SelectNodes("Material")) {
                string name = material.GetAttribute("name");
                materialNames.Add(name);
                foreach (XmlElement property in material.SelectNodes("PropertyData"))
                    tables[name + "\n" + property.GetAttribute("name")] = new MaterialTable(property);
            }
        }

        public IMelvirenBSTRColl GetMaterialNames()
        {
            CAEVector names = new CAEVector();
            foreach (string name in materialNames)
                names.add(name);
            return names;
        }

        /// <summary>The property's ITabularData, null when the material has no such property.</summary>
        public object GetTabularDataFromMaterial(string material, string property)
        {
            MaterialTable table;
            return tables.TryGetValue(material + "\n" + property, out table) ? table : null;
        }

        /// <summary>The sheets of one material property.</summary>
        class MaterialTable : ITabularData
        {
            readonly List<MaterialSheet> sheets = new List<MaterialSheet>();

            internal MaterialTable(XmlElement property)
            {
                foreach (XmlElement sheet in property.SelectNodes("Sheet"))
                    sheets.Add(new MaterialSheet(sheet));
            }

            public ISheetInfoIter GetSheetInfoIter()
            {
                return new CAEEnumerator(sheets);
            }

            public IVariableInfoIter GetVariableInfoIter(ISheetInfo sheet)
            {
                return new CAEEnumerator(((MaterialSheet)sheet).Variables);
            }

            public IVariableDataIter GetVariableDataIter(ISheetInfo sheet, IVariableInfo variable)
            {
                return new CAEEnumerator(((MaterialVariable)variable).Values);
            }
        }

        class MaterialSheet : ISheetInfo, ISheet
        {
            internal MaterialSheet(XmlElement sheet)
            {
                Name = sheet.GetAttribute("name");
                Variables = new List<MaterialVariable>();
                foreach (XmlElement variable in sheet.SelectNodes("Variable"))
                    Variables.Add(new MaterialVariable(variable));
            }

            public string Name { get; private set; }
            internal List<MaterialVariable> Variables { get; private set; }
        }

        /// <summary>A variable's values, each a Quantity in the variable's unit.</summary>
        class MaterialVariable : IVariableInfo
        {
            internal MaterialVariable(XmlElement variable)
            {
                Name = variable.GetAttribute("name");
                Values = new List<Quantity>();
                foreach (string value in variable.InnerText.Split((char[])null, StringSplitOptions.RemoveEmptyEntries))
                    Values.Add(new Quantity(double.Parse(value, CultureInfo.InvariantCulture), variable.GetAttribute("unit")));
            }

            public string Name { get; private set; }
            internal List<Quantity> Values { get; private set; }
        }
    }
}
