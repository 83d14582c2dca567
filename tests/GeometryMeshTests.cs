/*
 * Reads a small model file through SMCAERep and checks what it derives from it. It covers each
 * part's world transform converted into the solver length unit, the rigid, flexible, wire and
 * mixed-dimension flags from the body attributes, shell thickness and beam cross-section links,
 * and element and node lookups over the mesh markup. Read writes the model to a temporary file and
 * asserts that the read returns 0, so every test starts from a model that parsed successfully.
 */
using System;
using System.IO;
using System.Linq;
using Melmedex.Common.Interop.MelvirenStdObjects;
using Melmedex.SolverManager.ServerLib;
using Xunit;

namespace Melmedex.SolverManager.Tests
{
    public class GeometryMeshTests
    {
        /// <summary>Part 1 (body 21) solid; part 2 shell (body 22) and wire (body 23); a joint element 4.</summary>
        const string Mesh = "<Part><Body id='21'><Element id='1' nodes='1 2 3 4'/></Body></Part>"
            + "<Part><Body id='22'><Element id='2' entity='mtetMechanicalSurf1' ref='5' nodes='5 6 7'/></Body>"
            + "<Body id='23'><Element id='3' entity='mtetMechanicalBeam2' ref='7' nodes='8 6'/>"
            + "<Element id='4' entity='mtetMechanicalSurf1' ref='7' kind='Joint' nodes='8 9'/></Body></Part>";

        /// <summary>
        /// Builds one BodyAttributes object with the given id, geometry type and stiffness; any
        /// extra properties go before the MaterialRep child.
        /// </summary>
        static string Body(int id, string type, string stiffness, string more = "")
        {
            return string.Format("<Object type='BodyAttributes' name='B' id='{0}'><Property name='GeometryType'>{1}</Property>"
                + "<Property name='StiffnessBehavior'>{2}</Property>{3}<Object type='MaterialRep' name='MaterialRep'/></Object>",
                id, type, stiffness, more);
        }

        /// <summary>Reads the model (geometry in mm) with the solver's unit system index and the mesh markup.</summary>
        static SMCAERep Read(string solverUnits, string mesh)
        {
            string model = "<CAERep><Property name='InProcess' type='bool'>true</Property>"
                + "<Object type='SolverRep' name='SolverRep' id='1'><Property name='SolverUnits'>" + solverUnits + "</Property>"
                + "<Object type='ProcessControls' name='ProcessControls' id='2'/><External name='AnalysisSettings'><A/></External></Object>"
                + "<Object type='GeometryRep' name='GeometryRep' id='3'><Property name='Units'>mm</Property>"
                + "<Part id='1' transform='0 -1 0 250  1 0 0 -50  0 0 1 1000'/><Part id='2' transform='1 0 0 0 0 1 0 0 0 0 1 0'/></Object>"
                + "<Object type='MeshRep' name='MeshRep' id='4'><Property name='AssemblyMesh'>model.mesh</Property>" + mesh + "</Object>"
                + "<Object type='PartAttributes' name='Rigid' id='11'><Property name='PartId' type='uint'>1</Property>"
                + Body(21, "Solid", "Rigid") + "</Object>"
                + "<Object type='PartAttributes' name='Flexible' id='12'><Property name='PartId' type='uint'>2</Property>"
                + Body(22, "Sheet", "Deformable", "<Property name='Thickness' type='double'>2.5</Property>")
                + Body(23, "Wire", "Deformable", "<Property name='BeamCrossSectionId' type='uint'>31</Property>") + "</Object>"
                + "<Object type='BeamCrossSection' name='BeamCrossSection' id='31'><Property name='Area' type='double'>0.01</Property></Object>"
                + "</CAERep>";
            string path = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName() + ".xml");
            File.WriteAllText(path, model);
            SMCAERep rep = new SMCAERep();
            Assert.Equal(0, rep.Read(path));
            return rep;
        }

        [Fact]
        public void ReadGivesPartsTheirTransformsInSolverUnitsAndTheirBodies()
        {
            SMCAERep rep = Read("0", Mesh);
            SMPart rigid = rep.GetPart(11), flexible = rep.GetPart(12);

            // The transform's three rows of rotation plus translation come back as the nine
            // rotation entries followed by the three translations. With solver units 0, the
            // translations of 250, -50 and 1000 mm become 0.25, -0.05 and 1. Rounding to 12 places
            // hides floating error from the scaling.
            Assert.Equal(new[] { 0, -1, 0, 1, 0, 0, 0, 0, 1, 0.25, -0.05, 1 }, rigid.WorldXform.Select(x => Math.Round(x, 12)));
            Assert.Equal(new[] { true, false, false, false }, new[] { rigid.IsRigid(), rigid.IsFlexible(), rigid.HasWires(), rigid.IsMixedDim() });
            Assert.Equal(2.5, Assert.IsType<SMShell>(flexible.Bodies[0]).Thickness);
            Assert.Equal(0.01, flexible.Bodies[1].BeamCrossSection.Area);
            // Part 2 mixes a sheet and a wire, so it counts as flexible, with wires and of mixed
            // dimension; the solid rigid part 1 has none of these.
            Assert.Equal(new[] { false, true, true, true }, new[] { flexible.IsRigid(), flexible.IsFlexible(), flexible.HasWires(), flexible.IsMixedDim() });
            Assert.True(rep.HasFlexibleBodies() && rep.HasRigidBodies());
        }

        [Fact]
        public void ReadGivesTheMeshElementsAndNodesOfTheFile()
        {
            SMMesh mesh = Read("0", Mesh).Mesh;

            Assert.Equal("model.mesh", mesh.MeshDBName);
            // Reference 7 is shared by beam element 3 and joint element 4. The body lookup gives
            // the beam and the joint lookup gives the joint, each with its own nodes.
            Assert.Equal(3, mesh.GetBodyElementId(7));
            Assert.Equal(new uint[] { 8, 6 }, mesh.GetNodes(7));
            Assert.Equal(4, mesh.GetJointElementId(7));
            Assert.Equal(new uint[] { 8, 9 }, mesh.GetSpringNodes(4));
            Assert.Equal(2, mesh.GetNoParts());
            // Nodes 1 to 9 each appear in some element, and the shared nodes 6 and 8 are counted
            // once, giving 9.
            Assert.Equal(9, mesh.GetNodes().Count);
            Assert.NotNull(mesh.GetBodyMesh(23));
            int type = -1;
            Assert.True(mesh.GetElementType(2, ref type, 0));
            Assert.Equal((int)MeshEntityType.mtetMechanicalSurf1, type);
        }

        /// <summary>The translation goes into the length unit of the solver's unit system (SMUnitHelper numbering).</summary>
        [Theory]
        [InlineData("2", 250)]
        [InlineData("4", 250 / 25.4)]
        [InlineData("9", 250000)]
        [InlineData("11", 0.25)]
        public void TranslationIsConvertedIntoTheSolverLengthUnit(string solverUnits, double x)
        {
            double[] xform = Read(solverUnits, Mesh).GetPart(11).WorldXform;

            // Only the translation depends on the unit system. Depending on the index, 250 mm is
            // expected as 250, 250/25.4, 250000 or 0.25, while the rotation entries stay
            // unchanged.
            Assert.Equal(x, xform[9], 9);
            Assert.Equal(new double[] { 0, -1, 0, 1, 0, 0, 0, 0, 1 }, xform.Take(9));
        }

        [Fact]
        public void ElementLookupsMatchTypeReferenceAndKindAndFindNothingElse()
        {
            SMMesh mesh = Read("0", Mesh).Mesh;
            Assert.Equal(-1, mesh.GetBodyElementId(8));
            // Element 2 carries reference 5 but is a surface element without the joint kind, and
            // neither the body lookup nor the joint lookup returns it.
            Assert.Equal(-1, mesh.GetBodyElementId(5));
            Assert.Null(mesh.GetNodes(8));
            Assert.Equal(-1, mesh.GetJointElementId(5));
            Assert.Null(mesh.GetSpringNodes(2));
            Assert.Null(mesh.GetBodyMesh(99));

            mesh = Read("0", "<Part/>").Mesh;
            // With an empty part, the joint lookup gives 0 rather than -1, and the part count is
            // still 1.
            Assert.Equal(0, mesh.GetJointElementId(7));
            Assert.Null(mesh.GetSpringNodes(4));
            Assert.Equal(1, mesh.GetNoParts());
        }
    }
}
