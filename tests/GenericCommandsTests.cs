/*
 * Checks that a version-2 command file written for two platforms reads back for the running
 * platform, with its group name, core count, native settings, and the single command's
 * application, arguments and environment.
 */
using System.Collections.Generic;
using System.IO;
using Melmedex.SolverManager.ServerLib;
using Xunit;

namespace Melmedex.SolverManager.Tests
{
    public class GenericCommandsTests
    {
        [Fact]
        public void CommandFileVersion2RoundTripsForThisPlatform()
        {
            string file = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName() + ".xml");
            string platform = GenericCommands.GetPlatform(null);
            // Whatever platform this is, the other entry gets different values, so the asserts
            // below show that the loader picked the entry for the current platform.
            string other = platform == GenericCommands.LinuxPlatform64 ? GenericCommands.WindowsPlatform64 : GenericCommands.LinuxPlatform64;
            GenericCommands.GenerateCommandFile2(file, "group", "solve",
                new Dictionary<string, string> { { platform, "solver" }, { other, "other-solver" } },
                new Dictionary<string, string> { { platform, "-i input.dat" }, { other, "/i input.dat" } },
                new Dictionary<string, string> { { "SOLVER_MODE", "batch" } },
                2, "native");

            GenericCommands commands = GenericCommands.LoadCommandsXML(file, "Local");
            File.Delete(file);

            Assert.Equal("group", commands.Name);
            Assert.Equal(2, commands.Cores);
            Assert.Equal("native", commands.NativeSettings);
            GenericCommand command = Assert.Single(commands.Commands);
            Assert.Equal("solve", command.Name);
            Assert.Equal("solver", command.Application);
            // The arguments come back with a trailing space after the written text, and the exact
            // string is pinned here.
            Assert.Equal("-i input.dat ", command.Arguments);
            Assert.Equal("batch", command.Environment["SOLVER_MODE"]);
        }
    }
}
