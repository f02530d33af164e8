using System;
using System.CodeDom.Compiler;
using System.IO;
using System.Linq;
using System.Reflection;
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.Emit;
using Microsoft.CodeAnalysis.VisualBasic;

namespace MW3
{
    /// <summary>
    /// Compiles the VB scripts (device scripts and generic scripts) against interfaces.dll and finds
    /// the script class in the result. The compiler is Roslyn's VB compiler; the result is handed
    /// back as CodeDom CompilerResults, errors only (a warning does not fail a build).
    /// </summary>
    public static class Scripting
    {
        public enum Languages { VB }

        /// <summary>
        /// Compiles source into a library that references the given interfaces assembly. In memory,
        /// the assembly is loaded from its bytes; otherwise it is written to a temporary file,
        /// which PathToAssembly names.
        /// </summary>
        public static CompilerResults CompileScript(string source, string reference, Languages lang, bool inMemory)
        {
            // Callers build the path with a backslash after the program's folder.
            if (Path.DirectorySeparatorChar != '\\') reference = reference.Replace('\\', Path.DirectorySeparatorChar);
            CompilerResults results = new CompilerResults(new TempFileCollection());
            string name = "Script_" + Guid.NewGuid().ToString("N");
            MetadataReference[] references =
            {
                MetadataReference.CreateFromFile(typeof(object).Assembly.Location),
                MetadataReference.CreateFromFile(typeof(Uri).Assembly.Location),
                MetadataReference.CreateFromFile(typeof(Microsoft.VisualBasic.Constants).Assembly.Location),
                MetadataReference.CreateFromFile(reference)
            };
            VisualBasicCompilation compilation = VisualBasicCompilation.Create(name,
                new[] { VisualBasicSyntaxTree.ParseText(source) }, references,
                new VisualBasicCompilationOptions(OutputKind.DynamicallyLinkedLibrary));
            using (MemoryStream image = new MemoryStream())
            {
                EmitResult emitted = compilation.Emit(image);
                foreach (Diagnostic d in emitted.Diagnostics.Where(d => d.Severity == DiagnosticSeverity.Error))
                {
                    FileLinePositionSpan span = d.Location.GetLineSpan();
                    results.Errors.Add(new CompilerError(span.Path, span.StartLinePosition.Line + 1, span.StartLinePosition.Character + 1, d.Id, d.GetMessage()));
                }
                if (!emitted.Success) return results;
                if (inMemory)
                    results.CompiledAssembly = Assembly.Load(image.ToArray());
                else
                {
                    results.PathToAssembly = Path.Combine(Path.GetTempPath(), name + ".dll");
                    File.WriteAllBytes(results.PathToAssembly, image.ToArray());
                    results.CompiledAssembly = Assembly.LoadFrom(results.PathToAssembly);
                }
            }
            return results;
        }

        /// <summary>
        /// Makes an instance of the first class in the assembly that implements the named interface;
        /// null when none does.
        /// </summary>
        public static object FindInterface(Assembly assembly, string interfaceName)
        {
            foreach (Type type in assembly.GetTypes())
            {
                if (type.IsClass && !type.IsAbstract && type.GetInterface(interfaceName, true) != null)
                    return Activator.CreateInstance(type);
            }
            return null;
        }
    }
}
