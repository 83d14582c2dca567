using System;
using System.IO;
using System.Linq;
using Melmedex.SolverManager.ServerLib;
using Xunit;
using Manager = Melmedex.SolverManager.ServerLib.SolverManager;

namespace Melmedex.SolverManager.Tests
{
    public class PluginTests
    {
        const string Proxy = "StandIn";
        const string ProxyType = "Melmedex.SolverManager.StandInSolver.StandInSolverProxy";

        static string TempDir() {
            string dir = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            Directory.CreateDirectory(dir);
            return dir;
        }

        static string Names(System.Collections.Generic.IEnumerable<MetaProperty> props) {
            return string.Join(",", props.Select(p => p.Name));
        }

        [Fact]
        public void SupportedPropertiesComeFromTheInventorysFilterFiles() {
            Manager manager = new Manager();

            var all = manager.GetSupportedProperties("*", "*", SolverPhysics.Mechanical, SolverDomain.Static).ToList();
            Assert.Equal("SolverType,LargeDeflection,NumberOfSteps,Type,Stiffness", Names(all));
            Assert.Equal("Direct;Iterative", all[0].Attributes["Values"]);
            Assert.Equal("NumberOfSteps", Names(manager.GetSupportedProperties("Step Controls", Proxy, SolverPhysics.Mechanical, SolverDomain.Static)));
            Assert.Equal("InitialTemperature,NumberOfSteps,StepEndTime,AutoTimeStepping",
                Names(manager.GetSupportedProperties("*", Proxy, SolverPhysics.Mechanical | SolverPhysics.Thermal, SolverDomain.Transient)));
            Assert.Empty(manager.GetSupportedProperties("*", "*", SolverPhysics.Thermal, SolverDomain.Static));
            Assert.Throws<ArgumentException>(() => { manager.GetSupportedProperties("*", "Nope", SolverPhysics.Mechanical, SolverDomain.Static); });
        }

        [Fact]
        public void InventoryParsesPhysicsAndAnalysisAndSkipsWhatIsMissing() {
            string dir = TempDir();
            string filter = Path.Combine(dir, "filter.xml");
            File.WriteAllText(filter, "<root/>");
            string inventoryFile = Path.Combine(dir, "SolverInventory.xml");
            File.WriteAllText(inventoryFile, "<Solvers><Solver Name='Missing.Proxy' Location='Missing.dll'/>"
                + "<Solver Name='" + ProxyType + "' Location='Melmedex.SolverManager.StandInSolver.dll'>"
                + "<SupportedPropertyFiles PhysicsType='Mechanical | Thermal' AnalysisType='sTaTiC'>"
                + "<File>" + Path.Combine(dir, "missing.xml") + "</File><File>" + filter + "</File>"
                + "</SupportedPropertyFiles></Solver></Solvers>");

            SolverInventory inventory = new SolverInventory();
            inventory.Initialize(inventoryFile);

            Assert.Equal(1, inventory.Count);
            var files = inventory[Proxy].Filter.GetFilesForType(new PhysicsAnalysis(SolverPhysics.Mechanical | SolverPhysics.Thermal, SolverDomain.Static));
            Assert.Equal(new[] { filter }, files);
        }

        [Fact]
        public void DuplicatePropertyNamesAreIgnored() {
            string filter = Path.Combine(TempDir(), "filter.xml");
            File.WriteAllText(filter, "<root><object class='X'><properties><P group='B' priority='1'/><P group='A' priority='1'/></properties></object>"
                + "<object class='X'><properties><P group='A' priority='2'/><Q group='A' priority='2'/></properties></object></root>");
            Manager manager = new Manager();
            manager.Inventory[Proxy].Filter.AddSupportedPropertiesFile(new PhysicsAnalysis(SolverPhysics.Acoustic, SolverDomain.Harmonic), filter);

            var props = manager.GetSupportedProperties("*", Proxy, SolverPhysics.Acoustic, SolverDomain.Harmonic).ToList();

            Assert.Equal("Q,P", Names(props));
            Assert.Equal("B", props[1].Category);
        }
    }
}
