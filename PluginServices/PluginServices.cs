using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using PluginServices;

namespace PluginServices
{
    /// <summary>A plugin that FindPlugins found: a public class in an assembly file.</summary>
    public class AvailablePlugin
    {
        public AvailablePlugin(string assemblyPath, string className)
        {
            AssemblyPath = assemblyPath;
            ClassName = className;
        }

        public string AssemblyPath { get; private set; }
        /// <summary>The full name of the class.</summary>
        public string ClassName { get; private set; }
    }
}

namespace MW3
{
    /// <summary>
    /// Finds plugins. It sits in namespace MW3 so that FormMain's calls PluginServices.FindPlugins
    /// reach it; the namespace PluginServices holds what it returns.
    /// </summary>
    public static class PluginServices
    {
        /// <summary>
        /// The plugins in the *.dll files of a folder: every public, non-abstract class of a .NET
        /// assembly that implements an interface of the program's contract for outside code
        /// (namespace Interfaces). Files that are not .NET assemblies, or do not load, hold none.
        /// </summary>
        public static AvailablePlugin[] FindPlugins(string folder)
        {
            List<AvailablePlugin> plugins = new List<AvailablePlugin>();
            foreach (string file in Directory.GetFiles(folder, "*.dll"))
            {
                try
                {
                    foreach (Type type in Assembly.LoadFrom(file).GetExportedTypes())
                    {
                        if (type.IsClass && !type.IsAbstract && type.GetInterfaces().Any(i => i.Namespace == "Interfaces"))
                            plugins.Add(new AvailablePlugin(file, type.FullName));
                    }
                }
                catch (Exception)
                {
                    // Not a .NET assembly, or one that does not load: no plugin.
                }
            }
            return plugins.ToArray();
        }
    }
}
