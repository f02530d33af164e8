namespace MW3
{
    /// <summary>
    /// A compiled script from the run folder that runs for no keypad in particular.
    /// </summary>
    public class GenericScript
    {
        /// <summary>The compiled assembly's file.</summary>
        public string AssemblyPath;
        /// <summary>The script's file name without extension.</summary>
        public string ScriptName;
        public string ScriptPath;
        public string ScriptSource;
        public Interfaces.IGeneric ScriptInterface;
    }
}
