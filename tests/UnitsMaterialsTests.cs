/*
 * Covers unit handling in two places. The first is SMMaterial values read from a model's material
 * library and converted into the solver unit system. The second is SolverSettings display
 * formatting, save and resume, change events and step end-time checks, reached through
 * TestSettings. TestSettings implements the abstract members trivially and supplies three fixed
 * step end times, so the asserts pin the base-class behaviour.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Threading;
using System.Xml;
using Melmedex.Core.Units;
using Melmedex.SolverManager.ServerLib;
using Xunit;

namespace Melmedex.SolverManager.Tests
{
    public class UnitsMaterialsTests
    {
        /// <summary>Solver units 6 (DS_SOLV_NMM); two materials, the second with a density in a unit
        /// the table does not know.</summary>
        const string Model = @"<CAERep>
  <Property name='InProcess' type='bool'>false</Property>
  <Object type='SolverRep' name='Solver'><Property name='SolverUnits'>6</Property></Object>
  <Object type='MeshRep' name='MeshRep'/><Object type='GeometryRep' name='GeometryRep'/>
  <Object type='MaterialLibraryRep' name='MaterialLibraryRep'>
    <Material name='Steel'>
      <PropertyData name='Density'><Sheet name='Isotropic'><Variable name='Density' unit='kg m^-3'>7850</Variable></Sheet></PropertyData>
      <PropertyData name='Elasticity'><Sheet name='Isotropic'>
        <Variable name='Temperature' unit='C'>100 20</Variable>
        <Variable name=""Young's Modulus"" unit='Pa'>1.9e11 2e11</Variable>
      </Sheet></PropertyData>
      <PropertyData name='Reference Temperature'><Sheet name='Orthotropic'/>
        <Sheet name='Isotropic'><Variable name='Temperature' unit='C'>22</Variable></Sheet></PropertyData>
    </Material>
    <Material name='Copper'>
      <PropertyData name='Density'><Sheet name='Isotropic'><Variable name='Density' unit='lb/ft3'>556</Variable></Sheet></PropertyData>
    </Material>
  </Object>
</CAERep>";

        /// <summary>
        /// Writes the model to CAERep.xml in a fresh folder and returns the materials of a model
        /// whose read returned 0.
        /// </summary>
        static SMMaterial ReadMaterials()
        {
            string folder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            Directory.CreateDirectory(folder);
            File.WriteAllText(Path.Combine(folder, "CAERep.xml"), Model);
            SMCAERep rep = new SMCAERep();
            Assert.Equal(0, rep.Read(Path.Combine(folder, "CAERep.xml")));
            return rep.Material;
        }

        [Fact]
        public void MaterialsOfTheModelComeInTheSolverUnitSystem()
        {
            SMMaterial material = ReadMaterials();

            Assert.Equal(new[] { "Steel", "Copper" }, material.Names());
            // 7850 kg m^-3 divided by 10^9 cubic millimetres per cubic metre gives 7.85e-6,
            // compared to 15 decimal places.
            Assert.Equal(7.85e-6, Assert.Single(material.Data("Steel", "Density", "Isotropic", "", "Density", false)), 15);
            // The values 1.9e11 and 2e11 Pa become 190000 and 200000, the pascal values divided by
            // 10^6, and stay in file order when the last argument is false.
            Assert.Equal(new[] { 190000.0, 200000.0 }, material.Data("Steel", "Elasticity", "Isotropic", "", "Young's Modulus", false));
            // With the last argument true, the temperatures written as 100 20 come back in
            // ascending order as 20 and 100, still in Celsius.
            Assert.Equal(new[] { 20.0, 100.0 }, material.Data("Steel", "Elasticity", "Isotropic", "", "Temperature", true));
            // Asking for the Isotropic sheet gives 22, even though an empty Orthotropic sheet
            // comes first in the same property data.
            Assert.Equal(new[] { 22.0 }, material.Data("Steel", "Reference Temperature", "Isotropic", "", "Temperature", false));
            // Copper has no elasticity data, which gives an empty result rather than an error.
            Assert.Empty(material.Data("Copper", "Elasticity", "Isotropic", "", "Young's Modulus", false));
        }

        [Fact]
        public void SettingsDisplaySaveResumeEventsAndEndTimes()
        {
            TestSettings settings = new TestSettings { Pressure = 2.5, Iterations = 12, Label = "fast" };
            Assert.Equal("2.5", settings.GetDisplayString("Pressure"));
            Assert.Equal("12", settings.GetDisplayString("Iterations"));
            Assert.Equal("fast", settings.GetDisplayString("Label"));

            Quantity length = new Quantity(1.5, "m");
            Assert.Equal("1.5 m", settings.FormatDisplayString(length));
            settings.UnitSystemName = "Newton millimeter";
            // Switching UnitSystemName changes the display unit: 1.5 m shows as 1500. mm, where a
            // whole value keeps a trailing point, and an angle of 90 deg is shown as 1.5708 rad.
            Assert.Equal("1500. mm", settings.FormatDisplayString(length));
            Assert.Equal("1.5708 rad", settings.FormatDisplayString(new Quantity(90, "deg")));

            string saved = settings.Save();
            TestSettings resumed = new TestSettings();
            resumed.Resume(saved);
            Assert.Equal(2.5, resumed.Pressure);
            CultureInfo culture = Thread.CurrentThread.CurrentCulture;
            // Resuming half of the saved text fails with XmlException, and afterwards the thread's
            // culture is the same object as before the call.
            Assert.Throws<XmlException>(() => resumed.Resume(saved.Substring(0, saved.Length / 2)));
            Assert.Same(culture, Thread.CurrentThread.CurrentCulture);

            List<string> changes = new List<string>();
            settings.PropertyValueChanged += (sender, e) => changes.Add(e.Name + "=" + e.NewValue);
            settings.Pressure = 3;
            // The second assignment of 3 records nothing, because the value did not change; only
            // real changes raise PropertyValueChanged.
            settings.Pressure = 3;
            settings.Pressure = 2.5;
            Assert.Equal(new[] { "Pressure=3", "Pressure=2.5" }, changes);

            // The end times are 1, 2 and 3 for steps 1 to 3, and a new end time must lie strictly
            // between its neighbours. For step 2, 1.5 fits while 1.0 and 3.0 do not, and step 1
            // cannot take 2.0, the end time of step 2.
            Assert.True(settings.AcceptsEndTime(2, 1.5));
            Assert.False(settings.AcceptsEndTime(2, 1.0));
            Assert.False(settings.AcceptsEndTime(2, 3.0));
            Assert.False(settings.AcceptsEndTime(1, 2.0));
        }

        [Fact]
        public void DisplayRoundsToSignificantDigitsAndSwitchesToExponentForm()
        {
            TestSettings settings = new TestSettings();
            // Values are rounded to five significant digits, and a whole result keeps a trailing
            // point, as in 100000.
            Assert.Equal("1.2346", settings.FormatDisplayString(1.23456789));
            Assert.Equal("100000.", settings.FormatDisplayString(1e5));
            // 1.5e6 and -0.025 switch to exponent form with a three-digit exponent. The int
            // arguments show 12345 in full but 1234567 as 1.2346e+06, with two exponent digits.
            Assert.Equal("1.5e+006", settings.FormatDisplayString(1.5e6));
            Assert.Equal("-2.5e-002", settings.FormatDisplayString(-0.025));
            Assert.Equal("12345", settings.FormatDisplayString(12345));
            Assert.Equal("1.2346e+06", settings.FormatDisplayString(1234567));
        }

        [Fact]
        public void TemperaturesKeepTheirOffsetsAndLeaveCelsiusForKelvinWhenAsked()
        {
            TestSettings settings = new TestSettings { UnitSystemName = "DS_SOLV_MKS" };
            Quantity temperature = new Quantity(300, "K");
            // 300 K is shown with its offset applied: 26.85 C in DS_SOLV_MKS and 80.33 F in
            // DS_SOLV_BIN.
            Assert.Equal("26.85 C", settings.FormatDisplayString(temperature));
            settings.UnitSystemName = "DS_SOLV_BIN";
            Assert.Equal("80.33 F", settings.FormatDisplayString(temperature));

            settings.UnitSystemName = "DS_SOLV_MKS";
            // With MetricTemperatureInCelsius off, the metric system shows 20 C as 293.15 K, while
            // a unit that holds K only inside a product is left as written.
            settings.MetricTemperatureInCelsius = false;
            Assert.Equal("293.15 K", settings.FormatDisplayString(new Quantity(20, "C")));
            Assert.Equal("1. W m^-2 K^-1", settings.FormatDisplayString(new Quantity(1, "W m^-2 K^-1")));
        }

        [Fact]
        public void AValueWithoutUnitOrQuantityIsShownWithoutAUnit()
        {
            // An empty unit and an empty quantity name give the number followed by a single space,
            // with no unit text.
            Assert.Equal("3. ", new TestSettings().Display(new Quantity(3, ""), ""));
        }

        [Fact]
        public void UnknownUnitsAndUnitSystemsAreErrors()
        {
            // Reading the model succeeds; the unknown lb/ft3 unit fails only when Copper's density
            // is requested.
            Assert.Throws<ArgumentException>(() => ReadMaterials().Data("Copper", "Density", "Isotropic", "", "Density", false));
            TestSettings settings = new TestSettings { UnitSystemName = "Imperial" };
            // A unit system name the table does not know makes formatting throw ArgumentException.
            Assert.Throws<ArgumentException>(() => settings.FormatDisplayString(new Quantity(1, "m")));
        }

        /// <summary>
        /// Fixed end times of 1, 2 and 3 and trivial overrides leave SolverSettings' own
        /// formatting, events, persistence and end-time checks as the behaviour under test.
        /// </summary>
        class TestSettings : SolverSettings, ISupportsTimeSteps
        {
            double pressure;
            /// <summary>
            /// Steps are numbered from 1, so step n reads and writes entry n - 1.
            /// </summary>
            readonly double[] endTimes = { 1.0, 2.0, 3.0 };

            public double Pressure
            {
                get { return pressure; }
                // Goes through SetPropertyAndFireEvent, which raises the change events checked
                // above; the lambda names the property.
                set { SetPropertyAndFireEvent(ref pressure, value, () => Pressure); }
            }

            public int Iterations { get; set; }
            public string Label { get; set; }

            public bool AcceptsEndTime(int step, double val)
            {
                return base.IsValidEndTime(step, val);
            }

            public override void Save(XmlTextWriter xmlWriter)
            {
                // XmlConvert writes the double in invariant form, and Resume reads it back the
                // same way.
                xmlWriter.WriteElementString("Pressure", XmlConvert.ToString(pressure));
            }

            public override void Resume(XmlNode xmlNode)
            {
                // Assigning through the property rather than the field means a resume also raises
                // the change event when the value differs.
                Pressure = XmlConvert.ToDouble(xmlNode["Pressure"].InnerText);
            }

            /// <summary>
            /// The setter ignores its value, so the count stays at three.
            /// </summary>
            public int Count { get { return endTimes.Length; } set { } }
            public int Current { get; set; }
            public int RestartFromSubStep { get; set; }
            public double EndTime(int step) { return endTimes[step - 1]; }
            public void EndTime(int step, double val) { endTimes[step - 1] = val; }

            public string Display(Quantity value, string quantityName) { return FormatDisplayString(value, quantityName); }
            public override string GetLocalizedString(string id) { return id; }
            public override bool AllowDisplay(string propertyName) { return true; }
            public override bool AllowEdit(string propertyName) { return true; }
            public override bool IsValid(string propertyName) { return true; }
            public override PropertyItemStyles GetType(string propertyName) { return PropertyItemStyles.Number; }
            public override void GetPredefinedStrings(string propertyName, out string[] strings, out uint[] values) { strings = null; values = null; }
        }
    }
}
