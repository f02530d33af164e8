using System;
using System.Collections.Generic;

namespace MW3
{
    /// <summary>
    /// Whether a converted key found its section in the destination script.
    /// </summary>
    public class Translation
    {
        public string CID { get; set; }
        public bool Translated { get; set; }

        public Translation(string cid, bool translated)
        {
            CID = cid;
            Translated = translated;
        }
    }

    /// <summary>
    /// One described statement of an old script and whether it became a macro line.
    /// </summary>
    public class Conversion
    {
        public string MacroDescription { get; set; }
        public string CID { get; set; }
        public bool Converted { get; set; }

        public Conversion(string macroDescription, string cid, bool converted)
        {
            MacroDescription = macroDescription;
            CID = cid;
            Converted = converted;
        }
    }

    /// <summary>
    /// Shape of a keycap that covers several keys.
    /// </summary>
    public enum LargeKeyType { None, WideKey, TallKey, QuadKey }

    /// <summary>
    /// The keys under one large keycap.
    /// </summary>
    public class LargeKey
    {
        public List<int> CIDS { get; set; }
        public LargeKeyType Type { get; set; }

        public LargeKey()
        {
            CIDS = new List<int>();
            Type = LargeKeyType.None;
        }
    }
}
