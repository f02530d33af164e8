using System;
using System.Collections.Generic;

namespace MW3
{
    // PENDING: skeleton, owner fills in
    public class Translation { public string CID; public bool Translated; public Translation(string cid, bool translated) { } }
    public class Conversion { public string CID, MacroDescription; public bool Converted; public Conversion(string desc, string cid, bool converted) { } }
    public enum LargeKeyType { None, WideKey, TallKey, QuadKey }
    public class LargeKey { public List<int> CIDS; public LargeKeyType Type; }
}
