/*
 * Drives the StandIn solver proxy through SolverManager. Model builds a CAERep file, with or
 * without parts, a joint and a step-scoped pressure; Load turns it into standin.inp and a command
 * file beside it; and Run submits them as a job. Other tests check the in-process path of
 * LoadSolver and that a model without parts is reported in CAERepOutput.xml and never queued. They
 * also check how the solver inventory and its filter files answer supported-property queries by
 * category, solver, physics and analysis type.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Melmedex.Rsm.Client.Unmanaged;
using Melmedex.SolverManager.ServerLib;
using Melmedex.SolverManager.StandInSolver;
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

        /// <summary>A model with its solver controls, geometry, mesh and, unless partMass is null, two parts
        /// (part 1 of that mass), a joint between them and a pressure active in the first of two steps.</summary>
        static string Model(string partMass) {
            // A null partMass leaves the geometry with no parts and the model with no scopings,
            // loads, part attributes or joint.
            string parts = partMass == null ? "" : "<Part id='1' transform='1 0 0 0 0 1 0 0 0 0 1 0'/><Part id='2' transform='1 0 0 0 0 1 0 0 0 0 1 0'/>";
            string model = "<CAERep><Property name='InProcess' type='bool'>false</Property>"
                + "<Object type='SolverRep' name='SolverRep'><Property name='SolverUnits'>0</Property><Object type='ProcessControls' name='ProcessControls'/>"
                + "<External name='AnalysisSettings'><AnalysisSettings/></External></Object>"
                + "<Object type='MeshRep' name='MeshRep'/><Object type='GeometryRep' name='GeometryRep'><Property name='Units'>m</Property>" + parts + "</Object>";
            if (partMass != null) {
                // Scopings 101 and 102 select parts 1 and 2; the pressure and the joint refer to
                // parts only through these scoping names.
                model += "<Object type='Scoping' name='101'><Property name='PartIds' type='int[]'><Item>1</Item></Property></Object>"
                    + "<Object type='Scoping' name='102'><Property name='PartIds' type='int[]'><Item>2</Item></Property></Object>"
                    + "<Object type='BCRep' name='BCRep'><Property name='StepEndTimes' type='double[]'><Item>1</Item><Item>3</Item></Property>"
                    + "<Object type='Pressure' name='Pressure' id='31' bc='scalar'><Property name='Scoping' type='int[]'><Item>101</Item></Property>"
                    + "<Property name='Constant' type='double'>5</Property><Object type='LoadStep' name='LoadStep'>"
                    + "<Property name='IsActive' type='bool[]'><Item>true</Item><Item>false</Item></Property></Object></Object></Object>"
                    + Part(1, partMass) + Part(2, "1")
                    + "<Object type='JointRep' name='JointRep' id='71'><Property name='Type'>Revolute</Property>"
                    + "<Property name='ReferenceCoordinateSysId'>0</Property><Property name='MobileCoordinateSysId'>0</Property>"
                    + "<Property name='Scoping' type='int[]'><Item>101</Item><Item>102</Item></Property></Object>";
            }
            return model + "</CAERep>";
        }

        /// <summary>
        /// Each part gets one body with a material and no geometry type; only the id and the mass
        /// vary.
        /// </summary>
        static string Part(int id, string mass) {
            return "<Object type='PartAttributes' name='PartAttributes'><Property name='PartId' type='uint'>" + id + "</Property>"
                + "<Property name='Mass' type='double'>" + mass + "</Property><Object type='BodyAttributes' name='BodyAttributes'><Object type='MaterialRep' name='MaterialRep'/></Object></Object>";
        }

        /// <summary>Writes the model as CAERep.xml in a folder of its own.</summary>
        static string WriteModel(string model) {
            // Every model gets a new folder, because Load writes its generated files next to the
            // model file.
            string path = Path.Combine(TempDir(), "CAERep.xml");
            File.WriteAllText(path, model);
            return path;
        }

        static string Names(IEnumerable<MetaProperty> props) {
            return string.Join(",", props.Select(p => p.Name));
        }

        [Fact]
        public void LoadWritesTheInputAndCommandFileFromTheModelAndRunSubmitsThem() {
            string path = WriteModel(Model("2.5"));
            string dir = Path.GetDirectoryName(path);
            Manager manager = new Manager();

            // Load reads the model, writes standin.inp and standin_commands.xml into the model's
            // folder, and fills the proxy's input and output file lists.
            manager.Load(Proxy, path);

            string input = File.ReadAllText(Path.Combine(dir, "standin.inp"));
            Assert.Contains("part 1 mass 2.5 centroid 0 0 0", input);
            Assert.Contains("joint 71 Revolute parts 1 2", input);
            Assert.Contains("bc 31 Pressure step on 0 1 step off 1 3", input);
            Assert.Contains("steps 1 3", input);
            // The command file is read back for the Local queue; its single command passes the
            // input and output file names and ends in a space.
            GenericCommand command = GenericCommands.LoadCommandsXML(Path.Combine(dir, "standin_commands.xml"), "Local").Commands.Single();
            Assert.Equal("-i standin.inp -o standin.out ", command.Arguments);
            SolverProxy proxy = manager.Inventory[Proxy];
            // The proxy lists the input deck before the command file, plus the one output the
            // solver will write.
            Assert.Equal("standin.inp,standin_commands.xml", string.Join(",", proxy.InputFiles.Select(f => f.FilePath)));
            Assert.Equal("standin.out", proxy.OutputFiles.Single().FilePath);

            string jobs = manager.Run(false, null, "study");
            Assert.Single(UnmanagedCompatibilityUtilities.ExtractPersistableIds(jobs));
            Assert.Equal("Queued", manager.GetJobStatus(jobs));

            // Reloading the same proxy after rewriting the model regenerates standin.inp with the
            // new mass.
            File.WriteAllText(path, Model("4"));
            manager.Load(Proxy, path);
            Assert.Contains("part 1 mass 4 centroid", File.ReadAllText(Path.Combine(dir, "standin.inp")));
        }

        [Fact]
        public void LoadSolverHandsTheModelToTheInProcessSolver() {
            string path = WriteModel(Model("2.5"));
            InProcessSolver solver = new InProcessSolver();

            new Manager().LoadSolver(Proxy, solver, path);

            // The in-process solver receives the parsed model, in which part 1 carries the mass
            // given in the file.
            Assert.Equal(2.5, solver.Model.Parts.Single(p => p.gId == 1).Mass);
            // SolverDir is the model's folder ending in a directory separator.
            Assert.Equal(Path.GetDirectoryName(path) + Path.DirectorySeparatorChar, solver.SolverDir);
        }

        [Fact]
        public void AModelWithoutPartsIsReportedAndNotQueued() {
            string path = WriteModel(Model(null));
            Manager manager = new Manager();

            // Load throws, but first writes the reason into CAERepOutput.xml beside the model, and
            // the failed load leaves nothing for Run to submit.
            Assert.Throws<InvalidOperationException>(() => manager.Load(Proxy, path));

            string output = File.ReadAllText(Path.Combine(Path.GetDirectoryName(path), "CAERepOutput.xml"));
            Assert.Contains("The model has no parts", output);
            Assert.Empty(UnmanagedCompatibilityUtilities.ExtractPersistableIds(manager.Run(false, null, "study")));
        }

        [Fact]
        public void UnknownSolverNamesAreRefused() {
            string path = WriteModel(Model("1"));
            Manager manager = new Manager();

            // Load and LoadSolver reject an unknown proxy name with ArgumentOutOfRangeException,
            // while the property query throws exactly ArgumentException. Assert.Throws checks the
            // exact type, so the two expectations cannot be swapped.
            Assert.Throws<ArgumentOutOfRangeException>(() => manager.Load("Nope", path));
            Assert.Throws<ArgumentOutOfRangeException>(() => manager.LoadSolver("Nope", new InProcessSolver(), path));
            Assert.Throws<ArgumentException>(() => { manager.GetSupportedProperties("*", "Nope", SolverPhysics.Mechanical, SolverDomain.Static); });
        }

        [Fact]
        public void SupportedPropertiesComeFromTheInventorysFilterFiles() {
            Manager manager = new Manager();

            // Using "*" for both category and solver merges the filter files of every inventory
            // entry for a mechanical static analysis, in the order pinned here, and keeps each
            // property's attributes such as Values.
            var all = manager.GetSupportedProperties("*", "*", SolverPhysics.Mechanical, SolverDomain.Static).ToList();
            Assert.Equal("SolverType,LargeDeflection,NumberOfSteps,Type,Stiffness", Names(all));
            Assert.Equal("Direct;Iterative", all[0].Attributes["Values"]);
            // A named category keeps only the properties in that category.
            Assert.Equal("NumberOfSteps", Names(manager.GetSupportedProperties("Step Controls", Proxy, SolverPhysics.Mechanical, SolverDomain.Static)));
            // Combined physics flags with a transient analysis find the StandIn transient
            // properties, while thermal static finds no filter and gives an empty list.
            Assert.Equal("InitialTemperature,NumberOfSteps,StepEndTime,AutoTimeStepping",
                Names(manager.GetSupportedProperties("*", Proxy, SolverPhysics.Mechanical | SolverPhysics.Thermal, SolverDomain.Transient)));
            Assert.Empty(manager.GetSupportedProperties("*", "*", SolverPhysics.Thermal, SolverDomain.Static));
        }

        [Fact]
        public void AnOverlappingPhysicsAndAnalysisPairFindsTheFilterFiles() {
            Manager manager = new Manager();

            // Thermal alone returns the same properties as the mechanical-and-thermal query in the
            // previous test, so a physics value that only overlaps the registered flags is enough
            // to match.
            Assert.Equal("InitialTemperature,NumberOfSteps,StepEndTime,AutoTimeStepping",
                Names(manager.GetSupportedProperties("*", Proxy, SolverPhysics.Thermal, SolverDomain.Transient)));
        }

        [Fact]
        public void InventoryParsesPhysicsAndAnalysisAndSkipsWhatIsMissing() {
            string dir = TempDir();
            string filter = Path.Combine(dir, "filter.xml");
            File.WriteAllText(filter, "<root/>");
            string inventoryFile = Path.Combine(dir, "SolverInventory.xml");
            // The first entry names a type and assembly that do not exist. The second lists a
            // missing file and a real one, with a spaced flag list and an oddly cased analysis
            // name.
            File.WriteAllText(inventoryFile, "<Solvers><Solver Name='Missing.Proxy' Location='Missing.dll'/>"
                + "<Solver Name='" + ProxyType + "' Location='Melmedex.SolverManager.StandInSolver.dll'>"
                + "<SupportedPropertyFiles PhysicsType='Mechanical | Thermal' AnalysisType='sTaTiC'>"
                + "<File>" + Path.Combine(dir, "missing.xml") + "</File><File>" + filter + "</File>"
                + "</SupportedPropertyFiles></Solver></Solvers>");

            SolverInventory inventory = new SolverInventory();
            inventory.Initialize(inventoryFile);

            // The unloadable entry is dropped, the flags and the case-insensitive analysis name
            // are parsed, and only the file that exists is kept.
            Assert.Equal(1, inventory.Count);
            var files = inventory[Proxy].Filter.GetFilesForType(new PhysicsAnalysis(SolverPhysics.Mechanical | SolverPhysics.Thermal, SolverDomain.Static));
            Assert.Equal(new[] { filter }, files);
        }

        [Fact]
        public void DuplicatePropertyNamesAreIgnored() {
            string filter = Path.Combine(TempDir(), "filter.xml");
            // Object X lists P twice in the first block, then P again and Q in the second, with
            // groups and priorities that differ.
            File.WriteAllText(filter, "<root><object class='X'><properties><P group='B' priority='1'/><P group='A' priority='1'/></properties></object>"
                + "<object class='X'><properties><P group='A' priority='2'/><Q group='A' priority='2'/></properties></object></root>");
            Manager manager = new Manager();
            // Registers the file for an acoustic harmonic pair, and the query below returns only
            // this file's properties.
            manager.Inventory[Proxy].Filter.AddSupportedPropertiesFile(new PhysicsAnalysis(SolverPhysics.Acoustic, SolverDomain.Harmonic), filter);

            var props = manager.GetSupportedProperties("*", Proxy, SolverPhysics.Acoustic, SolverDomain.Harmonic).ToList();

            // Each name appears once: the first P, in group B, is kept and later P entries are
            // ignored, while Q comes first in the result.
            Assert.Equal("Q,P", Names(props));
            Assert.Equal("B", props[1].Category);
        }
    }
}
