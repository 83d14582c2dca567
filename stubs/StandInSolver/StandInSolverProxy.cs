// Stand-in for a solver proxy plug-in (solver proxies are plug-ins of other products): it writes
// the solver input and the job's command file from the model, and couples an in-process solver.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using Melmedex.JobManager;
using Melmedex.SolverManager.ServerLib;

namespace Melmedex.SolverManager.StandInSolver
{
    /// <summary>
    /// Solver proxy of the stand-in solver.
    /// </summary>
    public class StandInSolverProxy : SolverProxy
    {
        public const string InputFileName = "standin.inp";
        public const string CommandFileName = "standin_commands.xml";
        public const string ResultFileName = "standin.out";

        readonly StandInSolverCapabilities capabilities = new StandInSolverCapabilities();

        public override string Name {
            get { return "StandIn"; }
        }

        public override SolverCapabilities Capabilities {
            get { return capabilities; }
        }

        /// <summary>
        /// Writes the solver input and the command file into SolverDir and lists the job's files.
        /// A model without parts is reported in CAERepOutput.xml and the load fails.
        /// </summary>
        public override void Load(SMCAERep caeRep) {
            if (caeRep.Parts.Count == 0) {
                string message = "The model has no parts: there is nothing for the stand-in solver to solve.";
                caeRep.InitializeErrorOutput();
                caeRep.AddErrorMessage("Error", message);
                caeRep.ProcessErrors();
                throw new InvalidOperationException(message);
            }

            string inputFile = Path.Combine(SolverDir, InputFileName);
            string commandFile = Path.Combine(SolverDir, CommandFileName);
            File.WriteAllText(inputFile, WriteInput(caeRep));

            string args = "-i " + InputFileName + " -o " + ResultFileName;
            GenericCommands.GenerateCommandFile2(commandFile, Name, "solve",
                new Dictionary<string, string> { { GenericCommands.LinuxPlatform64, "standin-solver" }, { GenericCommands.WindowsPlatform64, "standin-solver.exe" } },
                new Dictionary<string, string> { { GenericCommands.LinuxPlatform64, args }, { GenericCommands.WindowsPlatform64, args } },
                null, 1, null);

            // File names are relative to SolverDir; the lists are refilled on every load.
            InputFiles.Clear();
            InputFiles.Add(new JobFileInfo(InputFileName));
            InputFiles.Add(new JobFileInfo(CommandFileName));
            OutputFiles.Clear();
            OutputFiles.Add(new JobFileInfo(ResultFileName));
            TemplateFile = CommandFileName;
        }

        /// <summary>
        /// Hands the model to an in-process stand-in solver.
        /// </summary>
        public override void Load(object solver, SMCAERep caeRep) {
            InProcessSolver inProcess = solver as InProcessSolver;
            if (inProcess == null)
                throw new ArgumentException("The stand-in proxy couples only an InProcessSolver.", "solver");

            inProcess.Attach(caeRep, SolverDir);
        }

        /// <summary>
        /// The solver input: units, parts with mass and centroid, joints with their parts, BCs with
        /// their load steps and the step end times, one record a line.
        /// </summary>
        static string WriteInput(SMCAERep caeRep) {
            StringWriter w = new StringWriter(CultureInfo.InvariantCulture);
            w.WriteLine("units {0}", caeRep.SolverControls.UnitSystem);
            foreach (SMPart part in caeRep.Parts)
                w.WriteLine("part {0} mass {1:R} centroid {2:R} {3:R} {4:R}", part.gId, part.Mass, part.Centroid[0], part.Centroid[1], part.Centroid[2]);
            foreach (SMJoint joint in caeRep.Joints)
                w.WriteLine("joint {0} {1} parts {2} {3}", joint.Id, joint.Type, joint.ReferencePartId, joint.MobilePartId);
            foreach (SMBC bc in caeRep.BCs) {
                w.Write("bc {0} {1}", bc.Id, bc.Type);
                foreach (LoadStep step in bc.LoadSteps)
                    w.Write(" step {0} {1:R} {2:R}", step.IsActive ? "on" : "off", step.StartTime, step.EndTime);
                w.WriteLine();
            }
            if (caeRep.StepEndTimes != null)
                w.WriteLine("steps {0}", string.Join(" ", Array.ConvertAll(caeRep.StepEndTimes, t => t.ToString("R", CultureInfo.InvariantCulture))));
            return w.ToString();
        }
    }

    /// <summary>
    /// Capabilities of the stand-in solver.
    /// </summary>
    [Serializable]
    public class StandInSolverCapabilities : SolverCapabilities
    {
        public override SolverPhysics Physics { get { return SolverPhysics.Mechanical | SolverPhysics.Thermal; } }
        public override SolverDimension Dimension { get { return SolverDimension.ThreeD; } }
        public override SolverDomain Domain { get { return SolverDomain.Static | SolverDomain.Transient; } }
        public override SolverDataType InData { get { return SolverDataType.Temperature; } }
        public override SolverDataType OutData { get { return SolverDataType.Deformation | SolverDataType.Temperature; } }
    }
}
