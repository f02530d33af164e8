using System;
using System.Collections.Generic;
using System.Threading;
using System.Windows.Forms;

namespace MW3
{
    // PENDING: skeleton, owner fills in
    public class Data { public int Length; public byte this[int i] { get { return 0; } } }
    public static class EncodingTools { public static Data ToBytes(string s) { return null; } }
    public static class Encryption { public static byte[] Encrypt(Data d) { return null; } }
}
