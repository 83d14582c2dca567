#region Using directives
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Melmedex.Core.Units;
using Melviren.TabularData;
using Melmedex.Common.Interop.MelvirenCoreObjects;
using Melmedex.Common.Interop.CAERepObjects;

#endregion Using directives

namespace Melmedex.SolverManager.ServerLib
{
    public class SMMaterial : SMObject
    {
        #region Fields

        /// <summary>
        /// Microsoft naming convention is used for all public interfaces, but general Prireza convention allows camelCase for parameters.
        /// </summary>

        // SM material Holds one of those CAEMaterialLibraryRep object
        ICAEMaterialLibraryRep _libraryRep;

        #endregion Fields

        #region Initialization

        /// <summary>
        /// SMMaterial constructor 
        /// </summary>
        /// <param name="caerep"></param>
        /// <param name="mgr"></param>
        public SMMaterial(SMCAERep caerep, ICAEReferenceManager mgr)
            : base(caerep, mgr)
        {
        }

        /// <summary>
        /// Reads the material and stores the ICAEMaterialLibraryRep object
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public override int Read(ICAEObject obj)
        {
            // If the object is not an ICAEMaterialLibraryRep, _libraryRep becomes null, and Names
            // and Data would then throw.
            _libraryRep = obj as ICAEMaterialLibraryRep;
            return 0;
        }
        #endregion Initialization

        #region Public Methods

        /// <summary>
        /// Obtains all material names from the CAEMaterialLibraryRep object
        /// </summary>
        /// <returns></returns>
        public String[] Names()
        {
            String[] matNames = new String[0];
            IMelvirenBSTRColl matColl = _libraryRep.GetMaterialNames();

            // This returns null instead of an empty array when there are no names, so callers must
            // check for null.
            if (matColl == null || matColl.Count < 1) return null;

            matNames = new String[matColl.Count];

            // Taken From CaeMatLibHelper C++ code
            for (int i = 1; i <= matColl.Count; i++)
                matNames[i - 1] = matColl[(uint)i] as String;

            return matNames;
        }


        /// <summary>
        /// Obtains double precision material data for the given material name and material property.
        /// </summary>
        /// <param name="matName">Name of material for which data is requested</param>
        /// <param name="property">Name of material property for which data is requested</param>
        /// <param name="propertyDataType">
        /// Name of material property data type for which data is requested. This should be the "Immediate parent" of the data.
        /// If the data subsheet name was "SimItemLinear" then it is linear data. The immediate parent of the data is
        /// Here it is "Linear". 
        /// </param>
        /// <param name="definition">
        /// Name of material property definition to be returned for specified variable type. This is the "Immediate parent" of the variableType
        /// In case of "Variable Ref Temperatures , MaterialDesignVariables" is the definition.
        /// </param>
        /// <param name="variableType">Name of variable type for which property value is requested.</param>
        /// <param name="sorted">Whether the returned data is sorted.</param>
        /// <returns></returns>
        public double[] Data(String matName, String property, String propertyDataType, String definition, String variableType, bool sorted)
        {
            List<double> data = new List<double>();

            ITabularData tabData = _libraryRep.GetTabularDataFromMaterial(matName, property) as ITabularData;

            // A missing table gives an empty array, not null, unlike Names.
            if (tabData == null) return data.ToArray();

            ISheetInfoIter tabIter = tabData.GetSheetInfoIter();

            // Check all of the data sheet for the given matching name, which is "prop Data"
            while (tabIter != null && tabIter.MoveNext())
            {
                ISheetInfo tabInfo = tabIter.Current;

                // only this sheet type.

                // Sheet Names are Linear , Orthotropic , Variable , Isotropic, Anisotropic
                if (tabInfo != null && tabInfo.Name == propertyDataType)
                {
                    ISheet tabSheet = tabInfo as ISheet;
                    {
                        if (tabSheet != null)
                        {
                            // Data could be three types.
                            // MaterialPropertyVariables
                            // MaterialDataDefinitions
                            // MaterialDesignVariables
                            IVariableInfoIter dataIter = tabData.GetVariableInfoIter(tabInfo);

                            while (dataIter != null && dataIter.MoveNext())
                            {
                                IVariableInfo variableInfo = dataIter.Current;
                                if (variableInfo != null && variableInfo.Name == variableType)
                                {
                                    IVariableDataIter varDataIter = tabData.GetVariableDataIter(tabInfo, variableInfo);
									// The solver's UnitSystem setting has to be an integer string,
									// or Int32.Parse throws. It is mapped to the unit-system name
									// used for conversion.
									int unitSystemIndex = Int32.Parse(CAERep.SolverControls.UnitSystem);
                                	string edaUnitSystem = SMUnitHelper.EDAUnitSystem(unitSystemIndex);

                                    while (varDataIter != null && varDataIter.MoveNext())
                                    {
                                        Quantity quantity = varDataIter.Current as Quantity;
                                        if (quantity != null)
                                        {
										
                                            ReadOnlyCollection<string> units = UnitsManager.GetQuantityNamesForUnit(quantity.Unit);
                                            if (units != null)
                                            {
                                                // One value is added per quantity name of the unit.
                                                // Each conversion starts from the result of the
                                                // previous one, so a unit with several names yields
                                                // several entries for one data point.
                                                foreach (string unitName in units)
                                                {
                                                    quantity = quantity.ConvertToUnitSystem(edaUnitSystem, unitName);
                                                    data.Add(quantity.Value);
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }

            // Sorting mixes the values across all variables read, so it is only meaningful for
            // single-column data.
            if (sorted) data.Sort();
            return data.ToArray();
        }
        #endregion Public Methods
    }
}
