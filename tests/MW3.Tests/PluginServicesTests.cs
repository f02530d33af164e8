/*
 * Builds a throwaway directory holding one compiled assembly and one non-assembly .dll, then
 * expects plugin discovery to return exactly one entry: the class implementing
 * Interfaces.IGeneric.
 */
using System.CodeDom.Compiler;
using System.IO;
using Microsoft.CSharp;
using Xunit;

namespace MW3.Tests
{
    public class PluginServicesTests
    {
        [Fact]
        public void FindPluginsKeepsAssembliesWithAContractClass()
        {
            string dir = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            Directory.CreateDirectory(dir);
            var options = new CompilerParameters { OutputAssembly = Path.Combine(dir, "Plugin.dll") };
            // Both classes go into one assembly, so the search must pick by implemented interface
            // rather than by file; Other implements only IDisposable and must be left out.
            var result = new CSharpCodeProvider().CompileAssemblyFromSource(options,
                "namespace Interfaces { public interface IGeneric {} }" +
                "public class Plugin : Interfaces.IGeneric {} public class Other : System.IDisposable { public void Dispose() {} }");
            Assert.Empty(result.Errors);
            // A text file with a .dll name must be skipped without making the search fail.
            File.WriteAllText(Path.Combine(dir, "Notes.dll"), "not an assembly");

            var plugin = Assert.Single(PluginServices.FindPlugins(dir));
            Assert.Equal("Plugin", plugin.ClassName);
            Assert.Equal(options.OutputAssembly, plugin.AssemblyPath);
            Directory.Delete(dir, true);
        }
    }
}
