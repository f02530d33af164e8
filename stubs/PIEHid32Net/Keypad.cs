// Stand-in for the USB keypads themselves. The keypads plugged in are the lines of the file named by
// the KeypadDevices setting (default Keypads.txt in the program's folder), one keypad a line:
//     PID UsagePage ReadLength WriteLength [UnitID]
// PID and UsagePage are those of the interface the keypad starts on (12: its data interface; any
// other page: the keyboard interface of hardware mode, with 9-byte input and 2-byte output reports);
// the lengths are those of its data reports. Adding a line while the program runs plugs a keypad
// in, removing it unplugs it. Key presses are the lines of the file or named pipe of the
// KeypadInput setting (default KeypadInput.txt): the PID, then one input report as hex bytes.
// A keypad works from its description in the device library (the XML whose modes list its PID):
// it keeps its unit ID, LEDs, mode and memory, and answers the requests written to it in the
// report layouts of that description.
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Xml.Linq;

namespace PIEHid32Net
{
    internal class Keypad
    {
        /// <summary>
        /// Raised with the PID when a keypad is plugged in (true) or unplugged (false).
        /// </summary>
        internal static event Action<int, bool> Plugged;

        private const int KeyboardReadLength = 9, KeyboardWriteLength = 2, PageSize = 0x80;
        private static readonly object sync = new object();
        private static List<Keypad> keypads;
        private static string listPath, listText;
        private static Timer listTimer;

        private readonly string line;
        private readonly XElement description;
        private readonly int dataReadLength, dataWriteLength;
        private readonly byte[] memory;
        private readonly Dictionary<string, bool> leds = new Dictionary<string, bool>();
        private readonly Queue<byte[]> reports = new Queue<byte[]>();
        private readonly List<PIEDevice> interfaces = new List<PIEDevice>();
        private int unitId;
        private byte[] keys;

        internal int Pid, UsagePage, ReadLength, WriteLength;
        internal int Attachment;
        internal bool IsAttached = true;

        private Keypad(string line)
        {
            this.line = line;
            string[] t = line.Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
            Pid = int.Parse(t[0]);
            dataReadLength = int.Parse(t[2]);
            dataWriteLength = int.Parse(t[3]);
            unitId = t.Length > 4 ? int.Parse(t[4]) : 0;
            description = FindDescription(Pid);
            memory = Enumerable.Repeat((byte)0xFF, (int?)description?.Attribute("MemoryCapacity") ?? 0).ToArray();
            SetInterface(int.Parse(t[1]));
        }

        #region The keypad list
        /// <summary>
        /// The keypads attached now; the first call reads the list and starts watching the list
        /// and the key presses.
        /// </summary>
        internal static List<Keypad> Attached()
        {
            lock (sync)
            {
                if (keypads == null)
                {
                    keypads = new List<Keypad>();
                    listPath = Setting("KeypadDevices", "Keypads.txt");
                    ReadList();
                    listTimer = new Timer(s => { try { ReadList(); } catch (IOException) { } }, null, 200, 200);
                    new Thread(() => ReadInput(Setting("KeypadInput", "KeypadInput.txt"))) { IsBackground = true, Name = "Keypad input" }.Start();
                }
                return keypads.Where(k => k.IsAttached).ToList();
            }
        }

        private static string Setting(string key, string fallback)
        {
            string value = ConfigurationManager.AppSettings[key];
            return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, string.IsNullOrEmpty(value) ? fallback : value);
        }

        /// <summary>
        /// Matches the lines of the list with the keypads: a new line plugs a keypad in, a line gone
        /// unplugs its keypad. Lines that start with '#' are comments.
        /// </summary>
        private static void ReadList()
        {
            List<Keypad> gone, added = new List<Keypad>();
            lock (sync)
            {
                string text = File.Exists(listPath) ? File.ReadAllText(listPath) : "";
                if (text == listText) return;
                bool first = listText == null;
                listText = text;
                List<Keypad> old = new List<Keypad>(keypads), now = new List<Keypad>();
                foreach (string l in text.Split('\n').Select(s => s.Trim()).Where(s => s.Length > 0 && !s.StartsWith("#")))
                {
                    Keypad k = old.FirstOrDefault(o => o.line == l);
                    if (k != null)
                        old.Remove(k);
                    else
                    {
                        try { k = new Keypad(l); }
                        catch (Exception ex) { Console.Error.WriteLine("Keypads: line '" + l + "' skipped: " + ex.Message); continue; }
                        if (!first) added.Add(k);
                    }
                    now.Add(k);
                }
                keypads = now;
                gone = old;
            }
            foreach (Keypad k in gone) k.Detach();
            foreach (Keypad k in added) Call(() => Plugged?.Invoke(k.Pid, true));
        }

        private static XElement FindDescription(int pid)
        {
            string library = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Library", "Device Library");
            if (!Directory.Exists(library)) return null;
            string p = pid.ToString();
            foreach (string file in Directory.GetFiles(library, "*.xml", SearchOption.AllDirectories))
            {
                XElement root = XElement.Load(file);
                if (new[] { "SoftwareModePID", "HardwareModePID", "ReflectorModePID" }.Any(a => (string)root.Attribute(a) == p)
                    || root.Elements("Modes").Elements("Mode").Any(m => (string)m.Attribute("PID") == p))
                    return root;
            }
            return null;
        }
        #endregion

        #region Key presses
        /// <summary>
        /// Follows the input file from its end (or reads the named pipe) and hands each line's report
        /// to its keypad: the one with that PID whose unit ID is in the report, or else the first
        /// with that PID.
        /// </summary>
        private static void ReadInput(string path)
        {
            long position = File.Exists(path) ? new FileInfo(path).Length : 0;
            while (true)
            {
                try
                {
                    if (!File.Exists(path)) { Thread.Sleep(200); continue; }
                    using (FileStream fs = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                    {
                        if (!fs.CanSeek)
                        {
                            StreamReader pipe = new StreamReader(fs);
                            for (string l = pipe.ReadLine(); l != null; l = pipe.ReadLine()) Press(l);
                            continue;
                        }
                        if (fs.Length < position) position = 0;
                        fs.Seek(position, SeekOrigin.Begin);
                        byte[] b = new byte[fs.Length - position];
                        int n = fs.Read(b, 0, b.Length);
                        int end = Array.LastIndexOf(b, (byte)'\n', Math.Max(n - 1, 0));
                        if (n > 0 && end >= 0)
                        {
                            position += end + 1;
                            foreach (string l in Encoding.ASCII.GetString(b, 0, end).Split('\n')) Press(l);
                        }
                    }
                }
                catch (IOException) { }
                Thread.Sleep(100);
            }
        }

        private static void Press(string l)
        {
            string[] t = l.Split(new[] { ' ', '\t', ',', '\r' }, StringSplitOptions.RemoveEmptyEntries);
            if (t.Length < 2) return;
            int pid;
            byte[] report;
            try
            {
                pid = int.Parse(t[0]);
                report = t.Skip(1).Select(h => byte.Parse(h.StartsWith("0x") ? h.Substring(2) : h, NumberStyles.HexNumber)).ToArray();
            }
            catch (FormatException) { Console.Error.WriteLine("KeypadInput: line '" + l + "' skipped"); return; }
            Keypad target;
            lock (sync)
            {
                List<Keypad> withPid = keypads.Where(k => k.IsAttached && k.Pid == pid).ToList();
                target = withPid.FirstOrDefault(k => k.UnitIdByte < report.Length && report[k.UnitIdByte] == k.unitId) ?? withPid.FirstOrDefault();
            }
            if (target != null) target.Input(report);
        }

        private void Input(byte[] report)
        {
            List<PIEDevice> to;
            lock (sync)
            {
                report = Sized(report, ReadLength);
                keys = report;
                Queue(report);
                interfaces.RemoveAll(d => !d.Open);
                to = interfaces.Where(d => d.dataHandler != null && !d.callNever).ToList();
            }
            foreach (PIEDevice d in to) Call(() => d.dataHandler.HandlePIEHidData((byte[])report.Clone(), d, 0));
        }
        #endregion

        #region Plugging and modes
        private void SetInterface(int usagePage)
        {
            UsagePage = usagePage;
            ReadLength = usagePage == 12 ? dataReadLength : KeyboardReadLength;
            WriteLength = usagePage == 12 ? dataWriteLength : KeyboardWriteLength;
        }

        private void Detach()
        {
            List<PIEDevice> was;
            lock (sync)
            {
                IsAttached = false;
                Attachment++;
                reports.Clear();
                was = new List<PIEDevice>(interfaces);
                interfaces.Clear();
            }
            foreach (PIEDevice d in was)
                if (d.errorHandler != null) Call(() => d.errorHandler.HandlePIEHidError(d, PIEDevice.NotConnected));
            Call(() => Plugged?.Invoke(Pid, false));
        }

        /// <summary>
        /// Calls a handler of the program as the driver's own thread does: a fault in it is
        /// reported and does not stop the keypads.
        /// </summary>
        private static void Call(Action handler)
        {
            try { handler(); }
            catch (Exception ex) { Console.Error.WriteLine("Keypad: handler failed: " + ex); }
        }

        internal void AddInterface(PIEDevice d)
        {
            lock (sync) if (!interfaces.Contains(d)) interfaces.Add(d);
        }

        private XElement Mode(string name, int pid)
        {
            return description?.Elements("Modes").Elements("Mode").FirstOrDefault(m => name != null ? (string)m.Attribute("Name") == name : (int?)m.Attribute("PID") == pid);
        }

        /// <summary>
        /// The SetMode value of the present mode: 0 reflector, 1 hardware, 2 software.
        /// </summary>
        private int ModeValue()
        {
            return Array.IndexOf(new[] { "Reflector", "Hardware", "Software" }, (string)Mode(null, Pid)?.Attribute("Name"));
        }

        /// <summary>
        /// A keypad that changes mode leaves the bus and comes back a moment later with the PID of its
        /// new mode, on its data interface when that mode has one, else on its keyboard interface.
        /// </summary>
        private void SwitchMode(int value)
        {
            XElement mode = value >= 0 && value < 3 ? Mode(new[] { "Reflector", "Hardware", "Software" }[value], 0) : null;
            int pid = (int?)mode?.Attribute("PID") ?? Pid;
            if (pid == Pid) return;
            ThreadPool.QueueUserWorkItem(s =>
            {
                Detach();
                Thread.Sleep(300);
                lock (sync)
                {
                    Pid = pid;
                    SetInterface(mode.Descendants("Endpoint").Any(e => (string)e.Attribute("ID") == "SplatInput") ? 12 : 1);
                    IsAttached = keypads.Contains(this);
                }
                if (IsAttached) Call(() => Plugged?.Invoke(Pid, true));
            });
        }
        #endregion

        #region Reports
        private int UnitIdByte
        {
            get { return (int?)description?.Element("Input")?.Element("GeneralData")?.Element("UnitID")?.Attribute("Byte") ?? -1; }
        }

        private static byte[] Sized(byte[] data, int length)
        {
            byte[] r = new byte[length];
            Array.Copy(data, r, Math.Min(length, data.Length));
            return r;
        }

        private void Queue(byte[] report)
        {
            reports.Enqueue(report);
            while (reports.Count > 64) reports.Dequeue();
        }

        /// <summary>
        /// An interface opened anew reads only the reports that come after it.
        /// </summary>
        internal void DropReports()
        {
            lock (sync) reports.Clear();
        }

        internal byte[] Read(bool newest)
        {
            lock (sync)
            {
                byte[] r = reports.Count == 0 ? State() : newest ? reports.Last() : reports.Dequeue();
                if (newest) reports.Clear();
                return (byte[])r.Clone();
            }
        }

        /// <summary>
        /// A report of one Input section of the description: its type bytes and the unit ID.
        /// </summary>
        private byte[] Report(string section, byte[] from)
        {
            byte[] r = Sized(from ?? new byte[0], ReadLength);
            XElement s = description?.Element("Input")?.Element(section);
            if (s == null) return r;
            foreach (XElement t in s.Elements("DataTypeBytes").Elements("DataTypeByte"))
            {
                byte v;
                if (byte.TryParse((string)t.Attribute("Value"), out v) && (int)t.Attribute("Byte") < r.Length) r[(int)t.Attribute("Byte")] = v;
            }
            if (UnitIdByte >= 0 && UnitIdByte < r.Length) r[UnitIdByte] = (byte)unitId;
            return r;
        }

        /// <summary>
        /// The present state: the keys of the last input report, as GeneralData.
        /// </summary>
        private byte[] State()
        {
            return Report("GeneralData", keys);
        }

        /// <summary>
        /// The control bytes of a command, in either form the descriptions use: ControlByte
        /// elements inside ControlBytes, or ControlBytes elements with their own Byte.
        /// </summary>
        private static IEnumerable<XElement> Controls(XElement command)
        {
            return command.Elements("ControlBytes").SelectMany(c => c.Attribute("Byte") != null ? new[] { c } : c.Elements("ControlByte"));
        }

        private static int Control(XElement command, string name, byte[] data)
        {
            XElement c = Controls(command).FirstOrDefault(e => (string)e.Attribute("Name") == name);
            return c == null || (int)c.Attribute("Byte") >= data.Length ? -1 : (int)c.Attribute("Byte");
        }

        /// <summary>
        /// Carries out an output report: the command of the description whose fixed bytes it holds
        /// (the one with most fixed bytes when several do).
        /// </summary>
        internal void Write(byte[] data)
        {
            XElement output = description?.Element("Output");
            if (output == null || data[(int?)output.Attribute("IDByte") ?? 0] != ((int?)output.Attribute("Value") ?? 0)) return;
            XElement command = null;
            int most = -1;
            foreach (XElement c in output.Elements())
            {
                List<XElement> fixedBytes = c.Elements("CommandBytes").Elements("CommandByte").Where(b => (int)b.Attribute("Byte") >= 0 && (int)b.Attribute("Value") >= 0).ToList();
                if (fixedBytes.Count > most && fixedBytes.All(b => (int)b.Attribute("Byte") < data.Length && data[(int)b.Attribute("Byte")] == (int)b.Attribute("Value")))
                {
                    command = c;
                    most = fixedBytes.Count;
                }
            }
            if (command == null) return;
            int first = Controls(command).Select(c => (int)c.Attribute("Byte")).DefaultIfEmpty(-1).First();
            lock (sync)
            {
                switch (command.Name.LocalName)
                {
                    case "SetLed":
                        foreach (XElement c in Controls(command))
                            leds[(string)c.Attribute("Name")] = (data[(int)c.Attribute("Byte")] >> (int)c.Attribute("Bit") & 1) == 1;
                        break;
                    case "SetUID":
                        if (first >= 0) unitId = data[first];
                        break;
                    case "SetMode":
                        if (first >= 0) SwitchMode(data[first]);
                        break;
                    case "SendDescriptor":
                        Queue(Descriptor());
                        break;
                    case "ReadMemory":
                    case "WriteMemory":
                        Memory(command, data);
                        break;
                }
            }
        }

        private byte[] Descriptor()
        {
            byte[] r = Report("Descriptor", null);
            foreach (XElement d in description.Element("Input").Element("Descriptor").Elements("DescriptorDatas").Elements("DescriptorData"))
            {
                string name = (string)d.Attribute("Name");
                bool on;
                int value = name == "UnitID" ? unitId : name == "Mode" ? ModeValue() : leds.TryGetValue(name, out on) && on ? 1 : 0;
                int b = (int)d.Attribute("Byte"), bit = (int?)d.Attribute("Bit") ?? -1;
                if (bit >= 0) r[b] |= (byte)((value & 1) << bit);
                else r[b] = (byte)value;
            }
            return r;
        }

        /// <summary>
        /// Memory is kept in pages of 0x80 bytes: a read request is answered with one DumpEeprom
        /// report holding the bytes asked for (as many as fit), a write request stores its bytes.
        /// </summary>
        private void Memory(XElement command, byte[] data)
        {
            int page = Control(command, "Page", data), offset = Control(command, "Offset", data), length = Control(command, "Length", data);
            if (page < 0 || offset < 0 || length < 0) return;
            int address = data[page] * PageSize + data[offset];
            if (address >= memory.Length) return;
            if (command.Name.LocalName == "WriteMemory")
            {
                int from = Control(command, "Data", data);
                if (from >= 0) Array.Copy(data, from, memory, address, Math.Min(data[length], Math.Min(data.Length - from, memory.Length - address)));
                return;
            }
            byte[] r = Report("DumpEeprom", null);
            Dictionary<string, int> at = description.Element("Input").Element("DumpEeprom").Elements("DumpEepromDatas").Elements("DumpEepromData")
                .ToDictionary(e => (string)e.Attribute("Name"), e => (int)e.Attribute("Byte"));
            int count = Math.Min(data[length], Math.Min(r.Length - at["Data"], memory.Length - address));
            r[at["Page"]] = data[page];
            r[at["Offset"]] = data[offset];
            r[at["Length"]] = (byte)count;
            Array.Copy(memory, address, r, at["Data"], count);
            Queue(r);
        }

        internal void LedTest()
        {
            lock (sync) foreach (string name in leds.Keys.ToList()) leds[name] = false;
        }
        #endregion
    }
}
