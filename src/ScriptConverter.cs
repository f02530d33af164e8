/*
 * Converts an MW2 script file into MW3 script text through a five-page wizard that ShowConverter
 * shows modally. The browse page stores the chosen path in the static MW2ScriptFile and reads
 * PID_s and UID_s from the folder and file names. The confirm page sets PID_d through the radio
 * buttons or the device list, and while the timer runs it enables Next only when PID_d is above 0.
 * Leaving that page with Next runs ParseScript, which fills Converted, ConvReport and LargeKeys
 * from the file's function block, toggle and shift keys and KeyCaps lists. The main form then
 * builds the text that ShowConverter returns, and PrintReport writes the summary shown on the
 * report page.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using ControlLib;
using System.Diagnostics;
using MW3;
using System.Runtime.InteropServices;
using MW3.XML;
using PIETools.UI.Input;

namespace MW3
{
    /// <summary>
    /// Holds the state of one conversion run. The destination choice and the maps built by
    /// ParseScript belong to each instance, while the script path and the result are static and
    /// shared with ShowConverter. The page handlers run the steps in page order: the browse page
    /// sets the path, the confirm page picks the destination and then parses and builds, and the
    /// report page shows the outcome.
    /// </summary>
    public class ScriptConverter : Form
    {
        /// <summary>
        /// Large keys read from the KeyCaps lists. Each entry holds the destination CIDs that one
        /// key cap covers and its size type. ParseScript replaces the list at the start of every
        /// parse. wpConfirm_CloseFromNext turns each entry into one AddMultiKey call and into one
        /// converted report entry per CID.
        /// </summary>
        List<LargeKey> LargeKeys = new List<LargeKey>();

        /// <summary>
        /// The field is static, so every instance shares it and it keeps its value between
        /// ShowConverter calls. A new run sees the previous path until the browse page overwrites
        /// it.
        /// </summary>
        private static string MW2ScriptFile = "";
        /// <summary>
        /// Static result returned by ShowConverter. Each run starts it empty; a confirmed cancel
        /// sets it to null.
        /// </summary>
        private static string ConvertedScriptSource = "";
        private static ScriptConverter newConverter;
        /// <summary>
        /// Main window given to the constructor. Device names, device PIDs, the button layout used
        /// by GetCID, the script assembly and the multi-key step are all reached through it.
        /// </summary>
        private FormMain formMain;
        /// <summary>
        /// Converted macros keyed first by destination CID, then by Scope (layer plus app), then by
        /// keystate "Press" or "Release". ParseScript creates the map anew on each parse and sets
        /// it to null when the file cannot be read, and wpConfirm_CloseFromNext builds a script
        /// only when it is not null. Scope is a SortedDictionary key, so it has to be comparable
        /// once a CID holds more than one scope.
        /// </summary>
        private SortedDictionary<int, SortedDictionary<Scope, SortedDictionary<string, List<MacroLine>>>> Converted;
        /// <summary>
        /// Holds one Conversion per "//MWII:" marker line and one per toggle or shift key; after
        /// the build, one is added for each large-key CID. Each entry starts with Converted false,
        /// and only a branch that adds a MacroLine sets it true. PrintReport counts the entries and
        /// lists both kinds.
        /// </summary>
        private List<Conversion> ConvReport;
        /// <summary>
        /// Filled through the ref argument of formMain.ConstructScriptConvert. PrintReport lists
        /// every entry whose Translated is false as a button out of range for the destination
        /// device, and it also uses these entries to decide which converted macros appear in the
        /// converted section.
        /// </summary>
        private List<Translation> TranslationReport;

        /// <summary>
        /// Marker strings the parser looks for in the MW2 text. The function block runs from the
        /// first line matching MW2FUNCBLOCK_START to the last line matching MW2FUNC_END. Each
        /// function inside it sits between MW2FUNC_START and MW2FUNC_END, with its header on the
        /// line right after MW2FUNC_START.
        /// </summary>
        private string MW2FUNCBLOCK_START = "BEGINNING OF FUNCTIONS";
        private string MW2FUNC_START = "//fstart";
        private string MW2FUNC_END = "//fend";
        /// <summary>
        /// A line containing this marker starts one macro step. Its quoted text becomes the report
        /// description, and the line right after it holds the MW2 command that gets translated.
        /// </summary>
        private string MACROLINE_START = "//MWII: ";
        /// <summary>
        /// Ends each KeyCaps list. When it stands on the line right after the toggle or shift
        /// marker, it means that no such key is defined.
        /// </summary>
        private string MW2SCRIPT_END = "//MWII: End";
        /// <summary>
        /// The toggle and shift markers are searched for only from the end of the function block
        /// onward. The line after each marker carries the key as "//&lt;number&gt;".
        /// </summary>
        private string MW2TOGGLEKEYS = "//MWII: Toggle Keys";
        private string MW2SHIFTKEYS = "//MWII: Shift Keys";
        /// <summary>
        /// Each line matching this marker opens a large-key list, which runs to the next
        /// MW2SCRIPT_END line.
        /// </summary>
        private string MW2KEYCAPS = "//MWII: KeyCaps";
        /// <summary>
        /// Source device values read from the script's folder and file names, or -1 when they are
        /// not found. PID_s is shown on the confirm page and offered as the destination. UID_s is
        /// shown as well, and together with PID_s it decides whether that offer is enabled.
        /// </summary>
        private int PID_s = -1;
        private int UID_s = -1;
        /// <summary>
        /// Destination PID chosen on the confirm page, or -1 when none is chosen.
        /// ResetDestScriptInfo and an unchecked rbTarget set it back to -1. The timer enables Next
        /// only while it is above 0, ParseScript refuses to run at -1, and GetCID reads the button
        /// layout of this device.
        /// </summary>
        private int PID_d = -1;

        /// <summary>
        /// Designer container for components that need disposal, here the timer. Dispose releases
        /// it.
        /// </summary>
        private IContainer components = null;
        private Wizard wizardCoverter;
        private WizardPage wpStart;
        private WizardPage wpBrowse;
        private WizardPage wpConfirm;
        private WizardPage wpReport;
        private WizardPage wpFinish;
        private InfoPage infoPageStart;
        private Header headerBrowse;
        private OpenFileDialog openFileDialogScript;
        private GroupBox groupBox1;
        private TextBox textBoxSourcePath;
        private System.Windows.Forms.Button buttonOpen;
        private Header headerSaveAs;
        private Header headerSelect;
        private SaveFileDialog saveFileDialogScript;
        private InfoPage infoPage1;
        private GroupBox groupBox3;
        private GroupBox groupBoxDestination;
        private Label labelSource;
        private RadioButton rbCustom;
        private RadioButton rbTarget;
        private ListBox listBoxDevices;
        private Timer timerCheckPIDUID;
        private LinkLabel linkLabelConvReport;
        private TextBox textBoxReport;

        /// <summary>
        /// InitializeComponent creates the controls and wires their events. The main form is kept
        /// afterwards for the later device lookups and script building.
        /// </summary>
        public ScriptConverter(FormMain MainForm)
        {
            InitializeComponent();
            formMain = MainForm;
        }

        /// <summary>
        /// Shows the wizard modally and returns the converted script text. It returns null after a
        /// confirmed cancel, and an empty string if this run produced none.
        /// </summary>
        public static string ShowConverter(FormMain MainForm)
        {
            ConvertedScriptSource = "";
            // A new form is made for each call, so the per-instance maps and PID_s, UID_s and
            // PID_d start fresh. The static path and result keep their values from earlier calls.
            newConverter = new ScriptConverter(MainForm);
            // Blocks until the wizard closes. The page handlers and the cancel handler write
            // ConvertedScriptSource during this call, so the return below sees their last write.
            newConverter.ShowDialog();
            return ConvertedScriptSource;
        }

        private void wizardCoverter_Load(object sender, EventArgs e)
        {   
        }

        /// <summary>
        /// Opens the MW2 script picker. The path is taken in openFileDialogScript_FileOk, which
        /// runs only when the user accepts a file, so a cancelled dialog changes nothing on the
        /// page.
        /// </summary>
        private void button1_Click(object sender, EventArgs e)
        {
            DialogResult Result = openFileDialogScript.ShowDialog();
        }

        /*Translate an MW2 key ID to the corresponding MW3 key ID*/
        private int GetCID(string Raw)
        {
            // Turns an MW2 key number into the CID of a button on the destination device. It
            // returns -1 when no destination is set, when the main form has no device for PID_d,
            // or when no button matches. The function-block pass skips any result that is not
            // above 0.
            int CID = -1;
            if (PID_d > -1)
            {
                Device device = formMain.GetDevice(PID_d);
                if (device == null) return CID;
                // Raw is read as a decimal Int16, so text that is not a number throws. The low
                // nibble is the bit and the high nibble a byte offset, and only the low eight bits
                // are used. "35" is 0x23, which gives offset 2 and bit 3; "291" (0x123) gives the
                // same pair.
                int num = Convert.ToInt16(Raw);
                int High = (num & 0xF0) >> 4;
                int Low = (num & 0x0F);
                // Buttons[0] is indexed below, so a device with an empty button list throws here.
                List<Button> Buttons = device.input.generalData.buttons;
                //the byte from the MW ID = minimum byte for a key + the byte from the MW2 ID
                High = Buttons[0].Byte + High;
                // The first button whose Byte and Bit both match wins. With a Buttons[0].Byte of 4
                // and Raw "35", the search looks for Byte 6 and Bit 3.
                for (int j = 0; j < Buttons.Count(); j++)
                {
                    if ((High == Buttons[j].Byte) && (Low == Buttons[j].Bit))
                    {
                        CID = Buttons[j].cid;
                        break;
                    }
                }
            }
            return CID;
        }

        /// <summary>
        /// Reads MW2ScriptFile and fills Converted, ConvReport and LargeKeys in three passes over
        /// its lines: the function block first, then the toggle and shift keys, then the KeyCaps
        /// lists. Every MW2 key number is mapped through GetCID for the chosen destination, and
        /// every template step loads a scriplet file from the macros folder.
        /// </summary>
        private void ParseScript()
        {
            // Without a destination, every GetCID call would return -1. This return comes before
            // the collections are replaced, so they keep their earlier values. On a fresh instance
            // Converted is still null, and wpConfirm_CloseFromNext then builds nothing.
            if (PID_d == -1)
            {
                string message = "No destination device selected!" + Environment.NewLine +
                    Environment.NewLine +
                    "Can not convert the script without a destionation device selected. Please run the wizard again!";
                string buttonpressed = MyMessageBox.ShowBox(message, "No Destination Device", "", "OK", "", "");
                return;
            }
            
            // Matches a function header and captures the key state, the MW2 key number, the shift
            // colour and the app name. For "void KeyDown_35_Red_Pnr()" the groups are "Down",
            // "35", "Red" and "Pnr". The match may sit anywhere in the line.
            string regex_func = "void Key(Down|Up)_([0-9]+)_(Red|Green)_([A-Za-z0-9]+)\\(\\)";
            // Captures the quoted description after the marker. Because ".+" is greedy, a line
            // with several quotes runs to the last one, and a line with no quotes gives an empty
            // description.
            string regex_uncommented = @"//MWII: ""(.+)""";
            // Folder searched, subfolders included, for every scriplet template used below. For
            // each template name, the first file that Directory.GetFiles returns is the one used.
            string path = System.IO.Path.Combine(FormMain.STARTDIR, FormMain.MACROS_FOLDER);
            try
            {
                // All result collections are replaced here. Going Back and then Next again
                // therefore parses the file anew instead of adding to an earlier run.
                ConvReport = new List<Conversion>();
                Converted = new SortedDictionary<int, SortedDictionary<Scope, SortedDictionary<string, List<MacroLine>>>>();
                LargeKeys = new List<LargeKey>();
                TranslationReport = new List<Translation>();
                // Errors derived from IOException end in the catch at the end of the method. These
                // include FileNotFoundException here and the DirectoryNotFoundException a template
                // search raises when the macros folder is not found.
                String rawScriptContents = File.ReadAllText(MW2ScriptFile);
                // Lines are split only on "\r\n". A file with bare "\n" endings stays a single
                // element, so the per-line searches below see only one line.
                List<string> contents = new List<string>(Regex.Split(rawScriptContents, "\r\n"));
                // The block starts at the first line matching MW2FUNCBLOCK_START and ends at the
                // last line matching MW2FUNC_END, so every function body lies between the two.
                int fblockstart = contents.FindIndex(0, new Predicate<string>(new stringMatcher(MW2FUNCBLOCK_START).Match));
                int fblockend = contents.FindLastIndex(new Predicate<string>(new stringMatcher(MW2FUNC_END).Match));
                // Without either marker nothing is converted. Converted is already a new empty
                // map, so the caller still builds a script, only with no keys. The toggle, shift
                // and KeyCaps passes are skipped as well.
                if (fblockstart < 0 || fblockend < 0) return;
                // Each pass searches from i for the next MW2FUNC_START line and tests the line
                // after it.
                for (int i = fblockstart; i < fblockend; i = i + 1)
                {
                    // The header sits on the line after MW2FUNC_START. When no further marker
                    // exists, FindIndex returns -1 and fstart becomes 0, so the first line of the
                    // file is tested against the header pattern.
                    int fstart = 1 + contents.FindIndex(i, new Predicate<string>(new stringMatcher(MW2FUNC_START).Match));
                    if (Regex.IsMatch(contents[fstart], regex_func))
                    {
                        // Groups[1] to Groups[4] hold the key state, the MW2 key number, the shift
                        // colour and the app name. Groups[0] is the whole match.
                        Match m = Regex.Match(contents[fstart], regex_func);
                        string funcname = m.Groups[0].Value;
                        string keystate = m.Groups[1].Value;
                        // The key number is mapped once per header. A key that the destination
                        // cannot place gives -1 and is filtered out below.
                        int CID = GetCID(m.Groups[2].Value);
                        string shift = m.Groups[3].Value;
                        string appname = m.Groups[4].Value;

                        //set layer
                        Layer layer = new Layer();
                        // The pattern allows only Red or Green, so one of these two always
                        // replaces the default Layer. Red becomes the layer built from "Red",
                        // "Layer_Red" and 3. Green becomes the "<Default>" layer built from "" and
                        // -1.
                        if (shift == "Red") layer = new Layer("Red", "Layer_Red", 3);
                        else if (shift == "Green") layer = new Layer("<Default>", "", -1);

                        //set app
                        App app = new App();
                        // The app name "Pnr" becomes App("", ""), the same app the toggle and
                        // shift passes use. Any other name is passed as both App arguments, so
                        // "Edit1" gives App("Edit1", "Edit1").
                        if (appname == "Pnr") app = new App("", "");
                        else app = new App(appname, appname);

                        //set scope
                        Scope scope = new Scope(layer, app);

                        //MW3 keystates : Up/Press/Release 
                        if (keystate == "Down") keystate = "Press";
                        else if (keystate == "Up") keystate = "Release";

                        //convert it's macrolines
                        List<MacroLine> maclines = new List<MacroLine>();
                        // After a pattern match, the key state is "Press" or "Release" and both
                        // names are non-empty, so CID > 0 is the test that decides. A header whose
                        // key is not placed adds no macro lines and no report entries, but i still
                        // moves past it.
                        if (keystate != null && keystate != "" && CID > 0 && shift != null && shift != "" && appname != null && appname != "")
                        {
                            //get macro lines
                            int fend = contents.FindIndex(fstart, new Predicate<string>(new stringMatcher(MW2FUNC_END).Match));
                            // Walks the body from the header up to the line before the first
                            // MW2FUNC_END found at or after the header.
                            for (int j = fstart; j < fend; j++)
                            {
                                // Only marker lines start a step. Each command line is read
                                // through contents[j + 1] from its marker, not on its own.
                                if (contents[j].Contains(MACROLINE_START))
                                {
                                    //Get the text of this proceduer
                                    string funcdesc = Regex.Match(contents[j], regex_uncommented).Groups[1].Value;

                                    // Starts as not converted, and only a branch that adds a
                                    // MacroLine sets Converted. A command that matches no branch,
                                    // or a name that no branch lists, is therefore reported as
                                    // non-converted.
                                    Conversion conv = new Conversion(funcdesc, CID.ToString(), false);

                                    // The command must be on the line right after its marker. The
                                    // branches below are tried in the order SendString,
                                    // SendMouseMove, ShellExecute, sleep, and the first one that
                                    // matches decides.
                                    string tocheckline = contents[j + 1];
                                    // The SendString text is a greedy capture between quotes. Its
                                    // first characters choose the form: "/" is typed text, "_/" or
                                    // "-/" is one key down or up, "<...>" is a named key or
                                    // action, and "{...}" is a key or key combination.
                                    if (Regex.IsMatch(tocheckline, @"SendString\(""(.+)""\)"))
                                    {
                                        string tranlatedString = Regex.Match(tocheckline, @"SendString\(""(.+)""\)").Groups[1].Value;
                                        if (tranlatedString.StartsWith("/"))
                                        {
                                            // For typed text the slash is dropped and the rest is
                                            // quoted. SendString("/hello") becomes "\"hello\"",
                                            // which replaces "text" in the Text.xml template and
                                            // gives the Display Text["hello"].
                                            tranlatedString = tranlatedString.Substring(1);
                                            Scriplet scr = new Scriplet();
                                            // scrFiles[0] assumes the template is found. When no
                                            // file of that name exists under the folder, indexing
                                            // the empty array throws, and that exception is not an
                                            // IOException; the same holds for every template
                                            // search below.
                                            string[] scrFiles = Directory.GetFiles(path, "Text.xml", SearchOption.AllDirectories);
                                            scr = MW3.XML.ObjectXMLSerializer<MW3.Scriplet>.Load(scrFiles[0]);
                                            tranlatedString = tranlatedString.Insert(0, "\"");
                                            tranlatedString = tranlatedString.Insert(tranlatedString.Length, "\"");
                                            foreach (Section s in scr.sections)
                                            {
                                                // String.Replace is ordinal and case-sensitive. It
                                                // replaces every "text" in the template code,
                                                // including any that sits inside a longer word.
                                                s.Code = s.Code.Replace("text", tranlatedString);
                                            }
                                            // Lines built from a template carry the Scriplet, an
                                            // empty Details and KeyboardCaptured false. Lines
                                            // built from scan codes carry a null Scriplet, the
                                            // scan codes in Details, and KeyboardCaptured true.
                                            MacroLine macline = new MacroLine();
                                            macline.Display = "Text[" + tranlatedString + "]";
                                            macline.Details = "";
                                            macline.KeyboardCaptured = false;
                                            macline.Scriplet = scr;
                                            maclines.Add(macline);

                                            conv.Converted = true;
                                        }
                                        else if (tranlatedString.StartsWith("_/") || tranlatedString.StartsWith("-/"))
                                        {
                                            // Only the last character counts, and it is
                                            // lower-cased, so "_/A" and "_/xa" both give 'a'.
                                            // PIKeyboard.VkKeyScan's short result is cast straight
                                            // to PIKeyVirtualCodes before the scan code lookup.
                                            char key = tranlatedString.Substring(tranlatedString.Length - 1).ToLower()[0];
                                            short KeyVirtualCode = PIKeyboard.VkKeyScan(key);
                                            int scancode = (int)PISendInput.VKtoScanCode((PIKeyVirtualCodes)KeyVirtualCode);
                                            MacroLine macline = new MacroLine();
                                            macline.Display = key.ToString();
                                            macline.KeyboardCaptured = true;
                                            // The prefix picks one edge. "_" gives Details
                                            // "\"<scan code>:1\"" and "-" gives ":0", the same
                                            // press and release pairing the combination builder
                                            // uses. The other edge is not added.
                                            if (tranlatedString.StartsWith("_"))
                                                macline.Details = "\"" + scancode + ":1\"";
                                            else if (tranlatedString.StartsWith("-"))
                                                macline.Details = "\"" + scancode + ":0\"";
                                            macline.Scriplet = null;
                                            maclines.Add(macline);
                                            conv.Converted = true;
                                        }
                                        else if (Regex.IsMatch(tranlatedString, @"^(-?_?)<(.+)>$"))
                                        {
                                            // For "_<F5>" the groups give the keystatus "_" and
                                            // the name "F5". The pattern runs once for the test
                                            // and once per group.
                                            string functiontoexecute = Regex.Match(tranlatedString, @"^(-?_?)<(.+)>$").Groups[2].Value;
                                            // The prefix can be "", "_", "-" or "-_". The key
                                            // branches below handle the first three, and "-_"
                                            // leaves Details at the empty value set below. A name
                                            // that no branch lists adds nothing and leaves the
                                            // step non-converted.
                                            string keystatus = Regex.Match(tranlatedString, @"^(-?_?)<(.+)>$").Groups[1].Value;
                                            Scriplet scr = new Scriplet();
                                            MacroLine macline = new MacroLine();
                                            macline.Details = "";
                                            macline.KeyboardCaptured = false;

                                            // Media and mouse actions load a template by file name
                                            // and show its macroname. The prefix is not read for
                                            // them, so "_<Volume Up>" gives the same step as
                                            // "<Volume Up>".
                                            if (functiontoexecute == "Stop Media")
                                            {
                                                string[] scrFiles = Directory.GetFiles(path, "Stop.xml", SearchOption.AllDirectories);
                                                scr = MW3.XML.ObjectXMLSerializer<MW3.Scriplet>.Load(scrFiles[0]);
                                                macline.Display = scr.macroname;
                                                macline.Scriplet = scr;
                                                maclines.Add(macline);
                                                conv.Converted = true;
                                            }
                                            else if (functiontoexecute == "Play/Pause Media")
                                            {
                                                // The MW2 name contains a slash, while the template
                                                // file name uses a space instead.
                                                string[] scrFiles = Directory.GetFiles(path, "Play Pause.xml", SearchOption.AllDirectories);
                                                scr = MW3.XML.ObjectXMLSerializer<MW3.Scriplet>.Load(scrFiles[0]);
                                                macline.Display = scr.macroname;
                                                macline.Scriplet = scr;
                                                maclines.Add(macline);
                                                conv.Converted = true;
                                            }
                                            else if (functiontoexecute == "Volume Up")
                                            {
                                                string[] scrFiles = Directory.GetFiles(path, "Volume Up.xml", SearchOption.AllDirectories);
                                                scr = MW3.XML.ObjectXMLSerializer<MW3.Scriplet>.Load(scrFiles[0]);
                                                macline.Display = scr.macroname;
                                                macline.Scriplet = scr;
                                                maclines.Add(macline);
                                                conv.Converted = true;
                                            }
                                            else if (functiontoexecute == "Volume Down")
                                            {
                                                string[] scrFiles = Directory.GetFiles(path, "Volume Down.xml", SearchOption.AllDirectories);
                                                scr = MW3.XML.ObjectXMLSerializer<MW3.Scriplet>.Load(scrFiles[0]);
                                                macline.Display = scr.macroname;
                                                macline.Scriplet = scr;
                                                maclines.Add(macline);
                                                conv.Converted = true;
                                            }
                                            else if (functiontoexecute == "Next Track")
                                            {
                                                string[] scrFiles = Directory.GetFiles(path, "Next Track.xml", SearchOption.AllDirectories);
                                                scr = MW3.XML.ObjectXMLSerializer<MW3.Scriplet>.Load(scrFiles[0]);
                                                macline.Display = scr.macroname;
                                                macline.Scriplet = scr;
                                                maclines.Add(macline);
                                                conv.Converted = true;
                                            }
                                            else if (functiontoexecute == "Prev Track")
                                            {
                                                // The MW2 name and the template file name differ
                                                // here, so each pair must stay as written or the
                                                // search finds no file.
                                                string[] scrFiles = Directory.GetFiles(path, "Previous Track.xml", SearchOption.AllDirectories);
                                                scr = MW3.XML.ObjectXMLSerializer<MW3.Scriplet>.Load(scrFiles[0]);
                                                macline.Display = scr.macroname;
                                                macline.Scriplet = scr;
                                                maclines.Add(macline);
                                                conv.Converted = true;
                                            }
                                            else if (functiontoexecute == "Volume Mute")
                                            {
                                                string[] scrFiles = Directory.GetFiles(path, "Mute.xml", SearchOption.AllDirectories);
                                                scr = MW3.XML.ObjectXMLSerializer<MW3.Scriplet>.Load(scrFiles[0]);
                                                macline.Display = scr.macroname;
                                                macline.Scriplet = scr;
                                                maclines.Add(macline);
                                                conv.Converted = true;
                                            }
                                            else if (functiontoexecute == "Mouse Click")
                                            {
                                                // A plain "Mouse Click" maps to the left-click
                                                // template. "Mouse Center Click" further down maps
                                                // to the middle-click one.
                                                string[] scrFiles = Directory.GetFiles(path, "Mouse Left Click.xml", SearchOption.AllDirectories);
                                                scr = MW3.XML.ObjectXMLSerializer<MW3.Scriplet>.Load(scrFiles[0]);
                                                macline.Display = scr.macroname;
                                                macline.Scriplet = scr;
                                                maclines.Add(macline);
                                                conv.Converted = true;
                                            }
                                            else if (functiontoexecute == "Mouse Double Click")
                                            {
                                                string[] scrFiles = Directory.GetFiles(path, "Mouse Double Click.xml", SearchOption.AllDirectories);
                                                scr = MW3.XML.ObjectXMLSerializer<MW3.Scriplet>.Load(scrFiles[0]);
                                                macline.Display = scr.macroname;
                                                macline.Scriplet = scr;
                                                maclines.Add(macline);
                                                conv.Converted = true;
                                            }
                                            else if (functiontoexecute == "Mouse Right Click")
                                            {
                                                string[] scrFiles = Directory.GetFiles(path, "Mouse Right Click.xml", SearchOption.AllDirectories);
                                                scr = MW3.XML.ObjectXMLSerializer<MW3.Scriplet>.Load(scrFiles[0]);
                                                macline.Display = scr.macroname;
                                                macline.Scriplet = scr;
                                                maclines.Add(macline);
                                                conv.Converted = true;
                                            }
                                            else if (functiontoexecute == "Mouse Center Click")
                                            {
                                                string[] scrFiles = Directory.GetFiles(path, "Mouse Middle Click.xml", SearchOption.AllDirectories);
                                                scr = MW3.XML.ObjectXMLSerializer<MW3.Scriplet>.Load(scrFiles[0]);
                                                macline.Display = scr.macroname;
                                                macline.Scriplet = scr;
                                                maclines.Add(macline);
                                                conv.Converted = true;
                                            }
                                            else if (functiontoexecute == "F1")
                                            {
                                                // Named keys become scan code Details. With no
                                                // prefix both edges are sent, so "<F1>" gives
                                                // "\"<scan code>:1,<scan code>:0\"", a full press
                                                // and release. "_<F1>" sends only ":1" and "-<F1>"
                                                // only ":0". The same rule holds for every named key
                                                // below.
                                                int scancode = (int)PISendInput.VKtoScanCode(PIKeyVirtualCodes.VK_F1);
                                                macline.Display = "<F1>";
                                                macline.KeyboardCaptured = true;
                                                if (string.IsNullOrEmpty(keystatus)) macline.Details = "\"" + scancode + ":1," + scancode + ":0\"";
                                                else if (keystatus == "_") macline.Details = "\"" + scancode + ":1\"";
                                                else if (keystatus == "-") macline.Details = "\"" + scancode + ":0\"";
                                                macline.Scriplet = null;
                                                maclines.Add(macline);
                                                conv.Converted = true;
                                            }
                                            else if (functiontoexecute == "F2")
                                            {
                                                int scancode = (int)PISendInput.VKtoScanCode(PIKeyVirtualCodes.VK_F2);
                                                macline.Display = "<F2>";
                                                macline.KeyboardCaptured = true;
                                                if (string.IsNullOrEmpty(keystatus)) macline.Details = "\"" + scancode + ":1," + scancode + ":0\"";
                                                else if (keystatus == "_") macline.Details = "\"" + scancode + ":1\"";
                                                else if (keystatus == "-") macline.Details = "\"" + scancode + ":0\"";
                                                macline.Scriplet = null;
                                                maclines.Add(macline);
                                                conv.Converted = true;
                                            }
                                            else if (functiontoexecute == "F3")
                                            {
                                                int scancode = (int)PISendInput.VKtoScanCode(PIKeyVirtualCodes.VK_F3);
                                                macline.Display = "<F3>";
                                                macline.KeyboardCaptured = true;
                                                if (string.IsNullOrEmpty(keystatus)) macline.Details = "\"" + scancode + ":1," + scancode + ":0\"";
                                                else if (keystatus == "_") macline.Details = "\"" + scancode + ":1\"";
                                                else if (keystatus == "-") macline.Details = "\"" + scancode + ":0\"";
                                                macline.Scriplet = null;
                                                maclines.Add(macline);
                                                conv.Converted = true;
                                            }
                                            else if (functiontoexecute == "F4")
                                            {
                                                int scancode = (int)PISendInput.VKtoScanCode(PIKeyVirtualCodes.VK_F4);
                                                macline.Display = "<F4>";
                                                macline.KeyboardCaptured = true;
                                                if (string.IsNullOrEmpty(keystatus)) macline.Details = "\"" + scancode + ":1," + scancode + ":0\"";
                                                else if (keystatus == "_") macline.Details = "\"" + scancode + ":1\"";
                                                else if (keystatus == "-") macline.Details = "\"" + scancode + ":0\"";
                                                macline.Scriplet = null;
                                                maclines.Add(macline);
                                                conv.Converted = true;
                                            }
                                            else if (functiontoexecute == "F5")
                                            {
                                                int scancode = (int)PISendInput.VKtoScanCode(PIKeyVirtualCodes.VK_F5);
                                                macline.Display = "<F5>";
                                                macline.KeyboardCaptured = true;
                                                if (string.IsNullOrEmpty(keystatus)) macline.Details = "\"" + scancode + ":1," + scancode + ":0\"";
                                                else if (keystatus == "_") macline.Details = "\"" + scancode + ":1\"";
                                                else if (keystatus == "-") macline.Details = "\"" + scancode + ":0\"";
                                                macline.Scriplet = null;
                                                maclines.Add(macline);
                                                conv.Converted = true;
                                            }
                                            else if (functiontoexecute == "F6")
                                            {
                                                int scancode = (int)PISendInput.VKtoScanCode(PIKeyVirtualCodes.VK_F6);
                                                macline.Display = "<F6>";
                                                macline.KeyboardCaptured = true;
                                                if (string.IsNullOrEmpty(keystatus)) macline.Details = "\"" + scancode + ":1," + scancode + ":0\"";
                                                else if (keystatus == "_") macline.Details = "\"" + scancode + ":1\"";
                                                else if (keystatus == "-") macline.Details = "\"" + scancode + ":0\"";
                                                macline.Scriplet = null;
                                                maclines.Add(macline);
                                                conv.Converted = true;
                                            }
                                            else if (functiontoexecute == "F7")
                                            {
                                                int scancode = (int)PISendInput.VKtoScanCode(PIKeyVirtualCodes.VK_F7);
                                                macline.Display = "<F7>";
                                                macline.KeyboardCaptured = true;
                                                if (string.IsNullOrEmpty(keystatus)) macline.Details = "\"" + scancode + ":1," + scancode + ":0\"";
                                                else if (keystatus == "_") macline.Details = "\"" + scancode + ":1\"";
                                                else if (keystatus == "-") macline.Details = "\"" + scancode + ":0\"";
                                                macline.Scriplet = null;
                                                maclines.Add(macline);
                                                conv.Converted = true;
                                            }
                                            else if (functiontoexecute == "F8")
                                            {
                                                int scancode = (int)PISendInput.VKtoScanCode(PIKeyVirtualCodes.VK_F8);
                                                macline.Display = "<F8>";
                                                macline.KeyboardCaptured = true;
                                                if (string.IsNullOrEmpty(keystatus)) macline.Details = "\"" + scancode + ":1," + scancode + ":0\"";
                                                else if (keystatus == "_") macline.Details = "\"" + scancode + ":1\"";
                                                else if (keystatus == "-") macline.Details = "\"" + scancode + ":0\"";
                                                macline.Scriplet = null;
                                                maclines.Add(macline);
                                                conv.Converted = true;
                                            }
                                            else if (functiontoexecute == "F9")
                                            {
                                                int scancode = (int)PISendInput.VKtoScanCode(PIKeyVirtualCodes.VK_F9);
                                                macline.Display = "<F9>";
                                                macline.KeyboardCaptured = true;
                                                if (string.IsNullOrEmpty(keystatus)) macline.Details = "\"" + scancode + ":1," + scancode + ":0\"";
                                                else if (keystatus == "_") macline.Details = "\"" + scancode + ":1\"";
                                                else if (keystatus == "-") macline.Details = "\"" + scancode + ":0\"";
                                                macline.Scriplet = null;
                                                maclines.Add(macline);
                                                conv.Converted = true;
                                            }
                                            else if (functiontoexecute == "F10")
                                            {
                                                int scancode = (int)PISendInput.VKtoScanCode(PIKeyVirtualCodes.VK_F10);
                                                macline.Display = "<F10>";
                                                macline.KeyboardCaptured = true;
                                                if (string.IsNullOrEmpty(keystatus)) macline.Details = "\"" + scancode + ":1," + scancode + ":0\"";
                                                else if (keystatus == "_") macline.Details = "\"" + scancode + ":1\"";
                                                else if (keystatus == "-") macline.Details = "\"" + scancode + ":0\"";
                                                macline.Scriplet = null;
                                                maclines.Add(macline);
                                                conv.Converted = true;
                                            }
                                            else if (functiontoexecute == "F11")
                                            {
                                                int scancode = (int)PISendInput.VKtoScanCode(PIKeyVirtualCodes.VK_F11);
                                                macline.Display = "<F11>";
                                                macline.KeyboardCaptured = true;
                                                if (string.IsNullOrEmpty(keystatus)) macline.Details = "\"" + scancode + ":1," + scancode + ":0\"";
                                                else if (keystatus == "_") macline.Details = "\"" + scancode + ":1\"";
                                                else if (keystatus == "-") macline.Details = "\"" + scancode + ":0\"";
                                                macline.Scriplet = null;
                                                maclines.Add(macline);
                                                conv.Converted = true;
                                            }
                                            else if (functiontoexecute == "F12")
                                            {
                                                int scancode = (int)PISendInput.VKtoScanCode(PIKeyVirtualCodes.VK_F12);
                                                macline.Display = "<F12>";
                                                macline.KeyboardCaptured = true;
                                                if (string.IsNullOrEmpty(keystatus)) macline.Details = "\"" + scancode + ":1," + scancode + ":0\"";
                                                else if (keystatus == "_") macline.Details = "\"" + scancode + ":1\"";
                                                else if (keystatus == "-") macline.Details = "\"" + scancode + ":0\"";
                                                macline.Scriplet = null;
                                                maclines.Add(macline);
                                                conv.Converted = true;
                                            }
                                            else if (functiontoexecute == "Applications")
                                            {
                                                // The MW2 name "Applications" becomes the Apps key,
                                                // shown as "<Application>". For several keys below,
                                                // Display differs from the MW2 name; "Snapshot", for
                                                // example, is shown as "<PrintScreen>".
                                                int scancode = (int)PISendInput.VKtoScanCode(PIKeyVirtualCodes.VK_Apps);
                                                macline.Display = "<Application>";
                                                macline.KeyboardCaptured = true;
                                                if (string.IsNullOrEmpty(keystatus)) macline.Details = "\"" + scancode + ":1," + scancode + ":0\"";
                                                else if (keystatus == "_") macline.Details = "\"" + scancode + ":1\"";
                                                else if (keystatus == "-") macline.Details = "\"" + scancode + ":0\"";
                                                macline.Scriplet = null;
                                                maclines.Add(macline);
                                                conv.Converted = true;
                                            }
                                            else if (functiontoexecute == "Snapshot")
                                            {
                                                int scancode = (int)PISendInput.VKtoScanCode(PIKeyVirtualCodes.VK_PrintScreen);
                                                macline.Display = "<PrintScreen>";
                                                macline.KeyboardCaptured = true;
                                                if (string.IsNullOrEmpty(keystatus)) macline.Details = "\"" + scancode + ":1," + scancode + ":0\"";
                                                else if (keystatus == "_") macline.Details = "\"" + scancode + ":1\"";
                                                else if (keystatus == "-") macline.Details = "\"" + scancode + ":0\"";
                                                macline.Scriplet = null;
                                                maclines.Add(macline);
                                                conv.Converted = true;
                                            }
                                            else if (functiontoexecute == "Pause")
                                            {
                                                int scancode = (int)PISendInput.VKtoScanCode(PIKeyVirtualCodes.VK_Pause);
                                                macline.Display = "<PauseKey>";
                                                macline.KeyboardCaptured = true;
                                                if (string.IsNullOrEmpty(keystatus)) macline.Details = "\"" + scancode + ":1," + scancode + ":0\"";
                                                else if (keystatus == "_") macline.Details = "\"" + scancode + ":1\"";
                                                else if (keystatus == "-") macline.Details = "\"" + scancode + ":0\"";
                                                macline.Scriplet = null;
                                                maclines.Add(macline);
                                                conv.Converted = true;
                                            }
                                            else if (functiontoexecute == "Tab")
                                            {
                                                int scancode = (int)PISendInput.VKtoScanCode(PIKeyVirtualCodes.VK_Tab);
                                                macline.Display = "<Tab>";
                                                macline.KeyboardCaptured = true;
                                                if (string.IsNullOrEmpty(keystatus)) macline.Details = "\"" + scancode + ":1," + scancode + ":0\"";
                                                else if (keystatus == "_") macline.Details = "\"" + scancode + ":1\"";
                                                else if (keystatus == "-") macline.Details = "\"" + scancode + ":0\"";
                                                macline.Scriplet = null;
                                                maclines.Add(macline);
                                                conv.Converted = true;
                                            }
                                            else if (functiontoexecute == "CAPS")
                                            {
                                                // "CAPS" maps to VK_Capital and is shown as
                                                // "<CapsLock>".
                                                int scancode = (int)PISendInput.VKtoScanCode(PIKeyVirtualCodes.VK_Capital);
                                                macline.Display = "<CapsLock>";
                                                macline.KeyboardCaptured = true;
                                                if (string.IsNullOrEmpty(keystatus)) macline.Details = "\"" + scancode + ":1," + scancode + ":0\"";
                                                else if (keystatus == "_") macline.Details = "\"" + scancode + ":1\"";
                                                else if (keystatus == "-") macline.Details = "\"" + scancode + ":0\"";
                                                macline.Scriplet = null;
                                                maclines.Add(macline);
                                                conv.Converted = true;
                                            }
                                            else if (functiontoexecute == "Num Lock")
                                            {
                                                int scancode = (int)PISendInput.VKtoScanCode(PIKeyVirtualCodes.VK_NumLock);
                                                macline.Display = "<NumLock>";
                                                macline.KeyboardCaptured = true;
                                                if (string.IsNullOrEmpty(keystatus)) macline.Details = "\"" + scancode + ":1," + scancode + ":0\"";
                                                else if (keystatus == "_") macline.Details = "\"" + scancode + ":1\"";
                                                else if (keystatus == "-") macline.Details = "\"" + scancode + ":0\"";
                                                macline.Scriplet = null;
                                                maclines.Add(macline);
                                                conv.Converted = true;
                                            }
                                            else if (functiontoexecute == "Scroll Lock")
                                            {
                                                int scancode = (int)PISendInput.VKtoScanCode(PIKeyVirtualCodes.VK_Scroll);
                                                macline.Display = "<ScrollLock>";
                                                macline.KeyboardCaptured = true;
                                                if (string.IsNullOrEmpty(keystatus)) macline.Details = "\"" + scancode + ":1," + scancode + ":0\"";
                                                else if (keystatus == "_") macline.Details = "\"" + scancode + ":1\"";
                                                else if (keystatus == "-") macline.Details = "\"" + scancode + ":0\"";
                                                macline.Scriplet = null;
                                                maclines.Add(macline);
                                                conv.Converted = true;
                                            }
                                            else if (functiontoexecute == "Return")
                                            {
                                                // "Return" is shown as "<Enter>".
                                                int scancode = (int)PISendInput.VKtoScanCode(PIKeyVirtualCodes.VK_Return);
                                                macline.Display = "<Enter>";
                                                macline.KeyboardCaptured = true;
                                                if (string.IsNullOrEmpty(keystatus)) macline.Details = "\"" + scancode + ":1," + scancode + ":0\"";
                                                else if (keystatus == "_") macline.Details = "\"" + scancode + ":1\"";
                                                else if (keystatus == "-") macline.Details = "\"" + scancode + ":0\"";
                                                macline.Scriplet = null;
                                                maclines.Add(macline);
                                                conv.Converted = true;
                                            }
                                            else if (functiontoexecute == "Backspace")
                                            {
                                                int scancode = (int)PISendInput.VKtoScanCode(PIKeyVirtualCodes.VK_Back);
                                                macline.Display = "<Backspace>";
                                                macline.KeyboardCaptured = true;
                                                if (string.IsNullOrEmpty(keystatus)) macline.Details = "\"" + scancode + ":1," + scancode + ":0\"";
                                                else if (keystatus == "_") macline.Details = "\"" + scancode + ":1\"";
                                                else if (keystatus == "-") macline.Details = "\"" + scancode + ":0\"";
                                                macline.Scriplet = null;
                                                maclines.Add(macline);
                                                conv.Converted = true;
                                            }
                                            else if (functiontoexecute == "Insert")
                                            {
                                                int scancode = (int)PISendInput.VKtoScanCode(PIKeyVirtualCodes.VK_Insert);
                                                macline.Display = "<Insert>";
                                                macline.KeyboardCaptured = true;
                                                if (string.IsNullOrEmpty(keystatus)) macline.Details = "\"" + scancode + ":1," + scancode + ":0\"";
                                                else if (keystatus == "_") macline.Details = "\"" + scancode + ":1\"";
                                                else if (keystatus == "-") macline.Details = "\"" + scancode + ":0\"";
                                                macline.Scriplet = null;
                                                maclines.Add(macline);
                                                conv.Converted = true;
                                            }
                                            else if (functiontoexecute == "Home")
                                            {
                                                int scancode = (int)PISendInput.VKtoScanCode(PIKeyVirtualCodes.VK_Home);
                                                macline.Display = "<Home>";
                                                macline.KeyboardCaptured = true;
                                                if (string.IsNullOrEmpty(keystatus)) macline.Details = "\"" + scancode + ":1," + scancode + ":0\"";
                                                else if (keystatus == "_") macline.Details = "\"" + scancode + ":1\"";
                                                else if (keystatus == "-") macline.Details = "\"" + scancode + ":0\"";
                                                macline.Scriplet = null;
                                                maclines.Add(macline);
                                                conv.Converted = true;
                                            }
                                            else if (functiontoexecute == "Pg Up")
                                            {
                                                // "Pg Up" and "Pg Dn" map to VK_Prior and VK_Next
                                                // and are shown as "<PageUp>" and "<PageDown>".
                                                int scancode = (int)PISendInput.VKtoScanCode(PIKeyVirtualCodes.VK_Prior);
                                                macline.Display = "<PageUp>";
                                                macline.KeyboardCaptured = true;
                                                if (string.IsNullOrEmpty(keystatus)) macline.Details = "\"" + scancode + ":1," + scancode + ":0\"";
                                                else if (keystatus == "_") macline.Details = "\"" + scancode + ":1\"";
                                                else if (keystatus == "-") macline.Details = "\"" + scancode + ":0\"";
                                                macline.Scriplet = null;
                                                maclines.Add(macline);
                                                conv.Converted = true;
                                            }
                                            else if (functiontoexecute == "Pg Dn")
                                            {
                                                int scancode = (int)PISendInput.VKtoScanCode(PIKeyVirtualCodes.VK_Next);
                                                macline.Display = "<PageDown>";
                                                macline.KeyboardCaptured = true;
                                                if (string.IsNullOrEmpty(keystatus)) macline.Details = "\"" + scancode + ":1," + scancode + ":0\"";
                                                else if (keystatus == "_") macline.Details = "\"" + scancode + ":1\"";
                                                else if (keystatus == "-") macline.Details = "\"" + scancode + ":0\"";
                                                macline.Scriplet = null;
                                                maclines.Add(macline);
                                                conv.Converted = true;
                                            }
                                            else if (functiontoexecute == "Delete")
                                            {
                                                int scancode = (int)PISendInput.VKtoScanCode(PIKeyVirtualCodes.VK_Delete);
                                                macline.Display = "<Delete>";
                                                macline.KeyboardCaptured = true;
                                                if (string.IsNullOrEmpty(keystatus)) macline.Details = "\"" + scancode + ":1," + scancode + ":0\"";
                                                else if (keystatus == "_") macline.Details = "\"" + scancode + ":1\"";
                                                else if (keystatus == "-") macline.Details = "\"" + scancode + ":0\"";
                                                macline.Scriplet = null;
                                                maclines.Add(macline);
                                                conv.Converted = true;
                                            }
                                            else if (functiontoexecute == "End")
                                            {
                                                int scancode = (int)PISendInput.VKtoScanCode(PIKeyVirtualCodes.VK_End);
                                                macline.Display = "<End>";
                                                macline.KeyboardCaptured = true;
                                                if (string.IsNullOrEmpty(keystatus)) macline.Details = "\"" + scancode + ":1," + scancode + ":0\"";
                                                else if (keystatus == "_") macline.Details = "\"" + scancode + ":1\"";
                                                else if (keystatus == "-") macline.Details = "\"" + scancode + ":0\"";
                                                macline.Scriplet = null;
                                                maclines.Add(macline);
                                                conv.Converted = true;
                                            }
                                            else if (functiontoexecute == "Left")
                                            {
                                                // The MW2 arrow names "Left", "Down", "Right" and
                                                // "Up" are shown with a "Cursor" prefix.
                                                int scancode = (int)PISendInput.VKtoScanCode(PIKeyVirtualCodes.VK_Left);
                                                macline.Display = "<CursorLeft>";
                                                macline.KeyboardCaptured = true;
                                                if (string.IsNullOrEmpty(keystatus)) macline.Details = "\"" + scancode + ":1," + scancode + ":0\"";
                                                else if (keystatus == "_") macline.Details = "\"" + scancode + ":1\"";
                                                else if (keystatus == "-") macline.Details = "\"" + scancode + ":0\"";
                                                macline.Scriplet = null;
                                                maclines.Add(macline);
                                                conv.Converted = true;
                                            }
                                            else if (functiontoexecute == "Down")
                                            {
                                                int scancode = (int)PISendInput.VKtoScanCode(PIKeyVirtualCodes.VK_Down);
                                                macline.Display = "<CursorDown>";
                                                macline.KeyboardCaptured = true;
                                                if (string.IsNullOrEmpty(keystatus)) macline.Details = "\"" + scancode + ":1," + scancode + ":0\"";
                                                else if (keystatus == "_") macline.Details = "\"" + scancode + ":1\"";
                                                else if (keystatus == "-") macline.Details = "\"" + scancode + ":0\"";
                                                macline.Scriplet = null;
                                                maclines.Add(macline);
                                                conv.Converted = true;
                                            }
                                            else if (functiontoexecute == "Right")
                                            {
                                                int scancode = (int)PISendInput.VKtoScanCode(PIKeyVirtualCodes.VK_Right);
                                                macline.Display = "<CursorRight>";
                                                macline.KeyboardCaptured = true;
                                                if (string.IsNullOrEmpty(keystatus)) macline.Details = "\"" + scancode + ":1," + scancode + ":0\"";
                                                else if (keystatus == "_") macline.Details = "\"" + scancode + ":1\"";
                                                else if (keystatus == "-") macline.Details = "\"" + scancode + ":0\"";
                                                macline.Scriplet = null;
                                                maclines.Add(macline);
                                                conv.Converted = true;
                                            }
                                            else if (functiontoexecute == "Up")
                                            {
                                                int scancode = (int)PISendInput.VKtoScanCode(PIKeyVirtualCodes.VK_Up);
                                                macline.Display = "<CursorUp>";
                                                macline.KeyboardCaptured = true;
                                                if (string.IsNullOrEmpty(keystatus)) macline.Details = "\"" + scancode + ":1," + scancode + ":0\"";
                                                else if (keystatus == "_") macline.Details = "\"" + scancode + ":1\"";
                                                else if (keystatus == "-") macline.Details = "\"" + scancode + ":0\"";
                                                macline.Scriplet = null;
                                                maclines.Add(macline);
                                                conv.Converted = true;
                                            }
                                            else if (functiontoexecute == "# /")
                                            {
                                                // Names starting with "#" are keypad keys. The four
                                                // operators and the decimal point are shown without
                                                // the "#", so in Display the keypad "/" looks like
                                                // the main "/", while Details holds the keypad scan
                                                // code.
                                                int scancode = (int)PISendInput.VKtoScanCode(PIKeyVirtualCodes.VK_Divide);
                                                macline.Display = "/";
                                                macline.KeyboardCaptured = true;
                                                if (string.IsNullOrEmpty(keystatus)) macline.Details = "\"" + scancode + ":1," + scancode + ":0\"";
                                                else if (keystatus == "_") macline.Details = "\"" + scancode + ":1\"";
                                                else if (keystatus == "-") macline.Details = "\"" + scancode + ":0\"";
                                                macline.Scriplet = null;
                                                maclines.Add(macline);
                                                conv.Converted = true;
                                            }
                                            else if (functiontoexecute == "# *")
                                            {
                                                int scancode = (int)PISendInput.VKtoScanCode(PIKeyVirtualCodes.VK_Multiply);
                                                macline.Display = "*";
                                                macline.KeyboardCaptured = true;
                                                if (string.IsNullOrEmpty(keystatus)) macline.Details = "\"" + scancode + ":1," + scancode + ":0\"";
                                                else if (keystatus == "_") macline.Details = "\"" + scancode + ":1\"";
                                                else if (keystatus == "-") macline.Details = "\"" + scancode + ":0\"";
                                                macline.Scriplet = null;
                                                maclines.Add(macline);
                                                conv.Converted = true;
                                            }
                                            else if (functiontoexecute == "# -")
                                            {
                                                int scancode = (int)PISendInput.VKtoScanCode(PIKeyVirtualCodes.VK_Subtract);
                                                macline.Display = "-";
                                                macline.KeyboardCaptured = true;
                                                if (string.IsNullOrEmpty(keystatus)) macline.Details = "\"" + scancode + ":1," + scancode + ":0\"";
                                                else if (keystatus == "_") macline.Details = "\"" + scancode + ":1\"";
                                                else if (keystatus == "-") macline.Details = "\"" + scancode + ":0\"";
                                                macline.Scriplet = null;
                                                maclines.Add(macline);
                                                conv.Converted = true;
                                            }
                                            else if (functiontoexecute == "# +")
                                            {
                                                int scancode = (int)PISendInput.VKtoScanCode(PIKeyVirtualCodes.VK_Add);
                                                macline.Display = "+";
                                                macline.KeyboardCaptured = true;
                                                if (string.IsNullOrEmpty(keystatus)) macline.Details = "\"" + scancode + ":1," + scancode + ":0\"";
                                                else if (keystatus == "_") macline.Details = "\"" + scancode + ":1\"";
                                                else if (keystatus == "-") macline.Details = "\"" + scancode + ":0\"";
                                                macline.Scriplet = null;
                                                maclines.Add(macline);
                                                conv.Converted = true;
                                            }
                                            else if (functiontoexecute == "# .")
                                            {
                                                int scancode = (int)PISendInput.VKtoScanCode(PIKeyVirtualCodes.VK_Decimal);
                                                macline.Display = ".";
                                                macline.KeyboardCaptured = true;
                                                if (string.IsNullOrEmpty(keystatus)) macline.Details = "\"" + scancode + ":1," + scancode + ":0\"";
                                                else if (keystatus == "_") macline.Details = "\"" + scancode + ":1\"";
                                                else if (keystatus == "-") macline.Details = "\"" + scancode + ":0\"";
                                                macline.Scriplet = null;
                                                maclines.Add(macline);
                                                conv.Converted = true;
                                            }
                                            else if (functiontoexecute == "#0")
                                            {
                                                // "#0" to "#9" keep the "#" in Display and map to
                                                // VK_NumPad0 to VK_NumPad9.
                                                int scancode = (int)PISendInput.VKtoScanCode(PIKeyVirtualCodes.VK_NumPad0);
                                                macline.Display = "#0";
                                                macline.KeyboardCaptured = true;
                                                if (string.IsNullOrEmpty(keystatus)) macline.Details = "\"" + scancode + ":1," + scancode + ":0\"";
                                                else if (keystatus == "_") macline.Details = "\"" + scancode + ":1\"";
                                                else if (keystatus == "-") macline.Details = "\"" + scancode + ":0\"";
                                                macline.Scriplet = null;
                                                maclines.Add(macline);
                                                conv.Converted = true;
                                            }
                                            else if (functiontoexecute == "#1")
                                            {
                                                int scancode = (int)PISendInput.VKtoScanCode(PIKeyVirtualCodes.VK_NumPad1);
                                                macline.Display = "#1";
                                                macline.KeyboardCaptured = true;
                                                if (string.IsNullOrEmpty(keystatus)) macline.Details = "\"" + scancode + ":1," + scancode + ":0\"";
                                                else if (keystatus == "_") macline.Details = "\"" + scancode + ":1\"";
                                                else if (keystatus == "-") macline.Details = "\"" + scancode + ":0\"";
                                                macline.Scriplet = null;
                                                maclines.Add(macline);
                                                conv.Converted = true;
                                            }
                                            else if (functiontoexecute == "#2")
                                            {
                                                int scancode = (int)PISendInput.VKtoScanCode(PIKeyVirtualCodes.VK_NumPad2);
                                                macline.Display = "#2";
                                                macline.KeyboardCaptured = true;
                                                if (string.IsNullOrEmpty(keystatus)) macline.Details = "\"" + scancode + ":1," + scancode + ":0\"";
                                                else if (keystatus == "_") macline.Details = "\"" + scancode + ":1\"";
                                                else if (keystatus == "-") macline.Details = "\"" + scancode + ":0\"";
                                                macline.Scriplet = null;
                                                maclines.Add(macline);
                                                conv.Converted = true;
                                            }
                                            else if (functiontoexecute == "#3")
                                            {
                                                int scancode = (int)PISendInput.VKtoScanCode(PIKeyVirtualCodes.VK_NumPad3);
                                                macline.Display = "#3";
                                                macline.KeyboardCaptured = true;
                                                if (string.IsNullOrEmpty(keystatus)) macline.Details = "\"" + scancode + ":1," + scancode + ":0\"";
                                                else if (keystatus == "_") macline.Details = "\"" + scancode + ":1\"";
                                                else if (keystatus == "-") macline.Details = "\"" + scancode + ":0\"";
                                                macline.Scriplet = null;
                                                maclines.Add(macline);
                                                conv.Converted = true;
                                            }
                                            else if (functiontoexecute == "#4")
                                            {
                                                int scancode = (int)PISendInput.VKtoScanCode(PIKeyVirtualCodes.VK_NumPad4);
                                                macline.Display = "#4";
                                                macline.KeyboardCaptured = true;
                                                if (string.IsNullOrEmpty(keystatus)) macline.Details = "\"" + scancode + ":1," + scancode + ":0\"";
                                                else if (keystatus == "_") macline.Details = "\"" + scancode + ":1\"";
                                                else if (keystatus == "-") macline.Details = "\"" + scancode + ":0\"";
                                                macline.Scriplet = null;
                                                maclines.Add(macline);
                                                conv.Converted = true;
                                            }
                                            else if (functiontoexecute == "#5")
                                            {
                                                int scancode = (int)PISendInput.VKtoScanCode(PIKeyVirtualCodes.VK_NumPad5);
                                                macline.Display = "#5";
                                                macline.KeyboardCaptured = true;
                                                if (string.IsNullOrEmpty(keystatus)) macline.Details = "\"" + scancode + ":1," + scancode + ":0\"";
                                                else if (keystatus == "_") macline.Details = "\"" + scancode + ":1\"";
                                                else if (keystatus == "-") macline.Details = "\"" + scancode + ":0\"";
                                                macline.Scriplet = null;
                                                maclines.Add(macline);
                                                conv.Converted = true;
                                            }
                                            else if (functiontoexecute == "#6")
                                            {
                                                int scancode = (int)PISendInput.VKtoScanCode(PIKeyVirtualCodes.VK_NumPad6);
                                                macline.Display = "#6";
                                                macline.KeyboardCaptured = true;
                                                if (string.IsNullOrEmpty(keystatus)) macline.Details = "\"" + scancode + ":1," + scancode + ":0\"";
                                                else if (keystatus == "_") macline.Details = "\"" + scancode + ":1\"";
                                                else if (keystatus == "-") macline.Details = "\"" + scancode + ":0\"";
                                                macline.Scriplet = null;
                                                maclines.Add(macline);
                                                conv.Converted = true;
                                            }
                                            else if (functiontoexecute == "#7")
                                            {
                                                int scancode = (int)PISendInput.VKtoScanCode(PIKeyVirtualCodes.VK_NumPad7);
                                                macline.Display = "#7";
                                                macline.KeyboardCaptured = true;
                                                if (string.IsNullOrEmpty(keystatus)) macline.Details = "\"" + scancode + ":1," + scancode + ":0\"";
                                                else if (keystatus == "_") macline.Details = "\"" + scancode + ":1\"";
                                                else if (keystatus == "-") macline.Details = "\"" + scancode + ":0\"";
                                                macline.Scriplet = null;
                                                maclines.Add(macline);
                                                conv.Converted = true;
                                            }
                                            else if (functiontoexecute == "#8")
                                            {
                                                int scancode = (int)PISendInput.VKtoScanCode(PIKeyVirtualCodes.VK_NumPad8);
                                                macline.Display = "#8";
                                                macline.KeyboardCaptured = true;
                                                if (string.IsNullOrEmpty(keystatus)) macline.Details = "\"" + scancode + ":1," + scancode + ":0\"";
                                                else if (keystatus == "_") macline.Details = "\"" + scancode + ":1\"";
                                                else if (keystatus == "-") macline.Details = "\"" + scancode + ":0\"";
                                                macline.Scriplet = null;
                                                maclines.Add(macline);
                                                conv.Converted = true;
                                            }
                                            else if (functiontoexecute == "#9")
                                            {
                                                int scancode = (int)PISendInput.VKtoScanCode(PIKeyVirtualCodes.VK_NumPad9);
                                                macline.Display = "#9";
                                                macline.KeyboardCaptured = true;
                                                if (string.IsNullOrEmpty(keystatus)) macline.Details = "\"" + scancode + ":1," + scancode + ":0\"";
                                                else if (keystatus == "_") macline.Details = "\"" + scancode + ":1\"";
                                                else if (keystatus == "-") macline.Details = "\"" + scancode + ":0\"";
                                                macline.Scriplet = null;
                                                maclines.Add(macline);
                                                conv.Converted = true;
                                            }
                                        }
                                        else if (Regex.IsMatch(tranlatedString, @"^(-?_?){(.+)}$"))
                                        {
                                            // For "{Ctrl+Shift+s}" the name is "Ctrl+Shift+s" and
                                            // the prefix is empty. The name is split on '+', so a
                                            // combination is written as key names joined by plus
                                            // signs.
                                            string functiontoexecute = Regex.Match(tranlatedString, @"^(-?_?){(.+)}$").Groups[2].Value;
                                            string keystatus = Regex.Match(tranlatedString, @"^(-?_?){(.+)}$").Groups[1].Value;
                                            string[] keys = functiontoexecute.Split('+');
                                            //convert individual keys
                                            for (int k = 0; k < keys.Count(); k++)
                                            {
                                                // A one-character part is upper-cased, so "s"
                                                // becomes "S". Each doubled backslash from the MW2
                                                // text is reduced to a single "\".
                                                if (keys[k].Length == 1) keys[k] = keys[k].ToUpper();
                                                keys[k] = keys[k].Replace(@"\\", @"\");
                                            }
                                            MacroLine macline = new MacroLine();
                                            macline.KeyboardCaptured = true;
                                            // A single part is converted only for Esc, WinKey,
                                            // Ctrl, Alt or Shift, compared with the text before
                                            // splitting. Any other single key, such as "{a}", adds
                                            // nothing and stays non-converted.
                                            if (keys.Count() == 1)
                                            {
                                                // Esc becomes the Escape key, shown as "Escape". The
                                                // prefix picks press, release or both, as it does
                                                // for named keys.
                                                if (functiontoexecute == "Esc")
                                                {
                                                    int scancode = (int)PISendInput.VKtoScanCode(PIKeyVirtualCodes.VK_Escape);
                                                    macline.Display = "Escape";
                                                    if (string.IsNullOrEmpty(keystatus)) macline.Details = "\"" + scancode + ":1," + scancode + ":0\"";
                                                    else if (keystatus == "_") macline.Details = "\"" + scancode + ":1\"";
                                                    else if (keystatus == "-") macline.Details = "\"" + scancode + ":0\"";
                                                    macline.Scriplet = null;
                                                    maclines.Add(macline);
                                                    conv.Converted = true;
                                                }
                                                else if (functiontoexecute == "WinKey")
                                                {
                                                    // Modifiers map to their left-hand keys: WinKey to
                                                    // VK_WinLeft shown as "LWin", Ctrl to "LCtrl", Alt
                                                    // through VK_LMENU to "LAlt", and Shift to "LShift".
                                                    int scancode = (int)PISendInput.VKtoScanCode(PIKeyVirtualCodes.VK_WinLeft);
                                                    macline.Display = "LWin";
                                                    if (string.IsNullOrEmpty(keystatus)) macline.Details = "\"" + scancode + ":1," + scancode + ":0\"";
                                                    else if (keystatus == "_") macline.Details = "\"" + scancode + ":1\"";
                                                    else if (keystatus == "-") macline.Details = "\"" + scancode + ":0\"";
                                                    macline.Scriplet = null;
                                                    maclines.Add(macline);
                                                    conv.Converted = true;
                                                }
                                                else if (functiontoexecute == "Ctrl")
                                                {
                                                    int scancode = (int)PISendInput.VKtoScanCode(PIKeyVirtualCodes.VK_LCONTROL);
                                                    macline.Display = "LCtrl";
                                                    if (string.IsNullOrEmpty(keystatus)) macline.Details = "\"" + scancode + ":1," + scancode + ":0\"";
                                                    else if (keystatus == "_") macline.Details = "\"" + scancode + ":1\"";
                                                    else if (keystatus == "-") macline.Details = "\"" + scancode + ":0\"";
                                                    macline.Scriplet = null;
                                                    maclines.Add(macline);
                                                    conv.Converted = true;
                                                }
                                                else if (functiontoexecute == "Alt")
                                                {
                                                    int scancode = (int)PISendInput.VKtoScanCode(PIKeyVirtualCodes.VK_LMENU);
                                                    macline.Display = "LAlt";
                                                    if (string.IsNullOrEmpty(keystatus)) macline.Details = "\"" + scancode + ":1," + scancode + ":0\"";
                                                    else if (keystatus == "_") macline.Details = "\"" + scancode + ":1\"";
                                                    else if (keystatus == "-") macline.Details = "\"" + scancode + ":0\"";
                                                    macline.Scriplet = null;
                                                    maclines.Add(macline);
                                                    conv.Converted = true;
                                                }
                                                else if (functiontoexecute == "Shift")
                                                {
                                                    int scancode = (int)PISendInput.VKtoScanCode(PIKeyVirtualCodes.VK_LSHIFT);
                                                    macline.Display = "LShift";
                                                    if (string.IsNullOrEmpty(keystatus)) macline.Details = "\"" + scancode + ":1," + scancode + ":0\"";
                                                    else if (keystatus == "_") macline.Details = "\"" + scancode + ":1\"";
                                                    else if (keystatus == "-") macline.Details = "\"" + scancode + ":0\"";
                                                    macline.Scriplet = null;
                                                    maclines.Add(macline);
                                                    conv.Converted = true;
                                                }
                                            }
                                            else if (keys.Count() > 1)
                                            {
                                                // Combinations ignore the prefix. Every part is
                                                // pressed in order and then released in reverse. For
                                                // "{Ctrl+Shift+S}" Details becomes
                                                // "\"<Ctrl>:1,<Shift>:1,<S>:1,<S>:0,<Shift>:0,<Ctrl>:0\""
                                                // and Display becomes "[Ctrl+Shift+S]".
                                                StringBuilder ScanCodesBuilder = new StringBuilder();
                                                StringBuilder KeyStringBuilder = new StringBuilder();
                                                string ScanCodesString = "";
                                                string KeyString = "";
                                                //convert keys to scancodes
                                                for (int k = 0; k < keys.Count(); k++)
                                                {
                                                    // Modifiers are matched by their exact MW2 names
                                                    // before any enum lookup, and each adds its press
                                                    // edge with a trailing comma.
                                                    if (keys[k] == "Shift") ScanCodesBuilder.Append(PISendInput.VKtoScanCode(PIKeyVirtualCodes.VK_LSHIFT) + ":1,");
                                                    else if (keys[k] == "Alt") ScanCodesBuilder.Append(PISendInput.VKtoScanCode(PIKeyVirtualCodes.VK_LMENU) + ":1,");
                                                    else if (keys[k] == "Ctrl") ScanCodesBuilder.Append(PISendInput.VKtoScanCode(PIKeyVirtualCodes.VK_LCONTROL) + ":1,");
                                                    else if (keys[k] == "WinKey") ScanCodesBuilder.Append(PISendInput.VKtoScanCode(PIKeyVirtualCodes.VK_WinLeft) + ":1,");
                                                    else
                                                    {
                                                        // A part in angle brackets, such as "<F4>" in
                                                        // "{Alt+<F4>}", is a named key. Its inner text is
                                                        // looked up in the enum and then among the MW2 names
                                                        // below.
                                                        if (Regex.IsMatch(keys[k], @"^<(.+)>$"))
                                                        {
                                                            string temp = Regex.Match(keys[k], @"^<(.+)>$").Groups[1].Value;
                                                            // A value of 0 stands for not found, and only a
                                                            // nonzero keycode adds a scan code. Enum.Parse also
                                                            // accepts a numeric string, so "<65>" gives the
                                                            // value 65 whether or not a member has it.
                                                            PIKeyVirtualCodes keycode = 0;
                                                            try
                                                            {
                                                                // The case-insensitive enum lookup is tried first.
                                                                // Only an ArgumentException falls back to the keypad
                                                                // and MW2 key names, and any other exception leaves
                                                                // this method.
                                                                keycode = (PIKeyVirtualCodes)Enum.Parse(typeof(PIKeyVirtualCodes), temp, true);
                                                            }
                                                            catch(ArgumentException)
                                                            {
                                                                // MW2 names that contain spaces or are spelled
                                                                // differently from the enum members are mapped here
                                                                // by hand.
                                                                switch(temp)
                                                                {
                                                                    case "# /": keycode = PIKeyVirtualCodes.VK_Divide; break;
                                                                    case "# *": keycode = PIKeyVirtualCodes.VK_Multiply; break;
                                                                    case "# -": keycode = PIKeyVirtualCodes.VK_Subtract; break;
                                                                    case "# +": keycode = PIKeyVirtualCodes.VK_Add; break;
                                                                    case "# .": keycode = PIKeyVirtualCodes.VK_Decimal; break;
                                                                    case "Pg Up": keycode = PIKeyVirtualCodes.VK_Prior; break;
                                                                    case "Pg Dn": keycode = PIKeyVirtualCodes.VK_Next; break;
                                                                    case "Return": keycode = PIKeyVirtualCodes.VK_Return; break;
                                                                    case "Esc": keycode = PIKeyVirtualCodes.VK_Escape; break;
                                                                    case "CAPS": keycode = PIKeyVirtualCodes.VK_Capital; break;
                                                                    case "Num Lock": keycode = PIKeyVirtualCodes.VK_NumLock; break;
                                                                    case "Scroll Lock": keycode = PIKeyVirtualCodes.VK_Scroll; break;
                                                                    case "Applications": keycode = PIKeyVirtualCodes.VK_Apps; break;
                                                                    case "Snapshot": keycode = PIKeyVirtualCodes.VK_PrintScreen; break;
                                                                    // "#n" adds n to VK_NumPad0, so "#7" gives
                                                                    // VK_NumPad0 + 7. This relies on VK_NumPad0 to
                                                                    // VK_NumPad9 being consecutive in PIKeyVirtualCodes.
                                                                    default: if (Regex.IsMatch(temp, "^#[0-9]$")) keycode = PIKeyVirtualCodes.VK_NumPad0 + (temp[1] - '0'); break;
                                                                }
                                                            }
                                                            finally
                                                            {
                                                                // The append sits in finally, so it follows either
                                                                // the enum parse or the fallback switch. A part left
                                                                // at 0 is dropped from Details but still shows in
                                                                // Display, because Display is built from keys
                                                                // separately.
                                                                if (keycode != 0) ScanCodesBuilder.Append(PISendInput.VKtoScanCode(keycode) + ":1,");
                                                            }
                                                        }
                                                        else
                                                        {
                                                            PIKeyVirtualCodes keycode = 0;
                                                            try
                                                            {
                                                                // A digit is looked up as its key (D0 to D9), not as
                                                                // a number. When the enum name does not match, a single
                                                                // punctuation character is mapped to its key. A name
                                                                // found in neither place is skipped.
                                                                keycode = (PIKeyVirtualCodes)Enum.Parse(typeof(PIKeyVirtualCodes), Regex.IsMatch(keys[k], "^[0-9]$") ? "D" + keys[k] : keys[k], true);
                                                            }
                                                            catch(ArgumentException)
                                                            {
                                                                switch(keys[k])
                                                                {
                                                                    // Punctuation falls back to the OEM keys, while "*",
                                                                    // "-" and "+" go to the keypad operator keys.
                                                                    case ",": keycode = PIKeyVirtualCodes.VK_OEM_COMMA; break;
                                                                    case ".": keycode = PIKeyVirtualCodes.VK_OEM_PERIOD; break;
                                                                    case "/": keycode = PIKeyVirtualCodes.VK_OEM_2; break;
                                                                    case ";": keycode = PIKeyVirtualCodes.VK_OEM_1; break;
                                                                    case "'": keycode = PIKeyVirtualCodes.VK_OEM_7; break;
                                                                    case "[": keycode = PIKeyVirtualCodes.VK_OEM_4; break;
                                                                    case "]": keycode = PIKeyVirtualCodes.VK_OEM_6; break;
                                                                    case @"\": keycode = PIKeyVirtualCodes.VK_OEM_5; break;
                                                                    case "*": keycode = PIKeyVirtualCodes.VK_Multiply; break;
                                                                    case "-": keycode = PIKeyVirtualCodes.VK_Subtract; break;
                                                                    case "+": keycode = PIKeyVirtualCodes.VK_Add; break;
                                                                    default: break;
                                                                }
                                                            }
                                                            finally
                                                            {
                                                                if (keycode != 0) ScanCodesBuilder.Append(PISendInput.VKtoScanCode(keycode) + ":1,");
                                                            }
                                                        }
                                                    }
                                                }
                                                // Releases walk the parts backwards, so the last key
                                                // pressed comes up first and the modifiers come up
                                                // last.
                                                for (int k = keys.Count() - 1; k >= 0; k--)
                                                {
                                                    if (keys[k] == "Shift") ScanCodesBuilder.Append(PISendInput.VKtoScanCode(PIKeyVirtualCodes.VK_LSHIFT) + ":0,");
                                                    else if (keys[k] == "Alt") ScanCodesBuilder.Append(PISendInput.VKtoScanCode(PIKeyVirtualCodes.VK_LMENU) + ":0,");
                                                    else if (keys[k] == "Ctrl") ScanCodesBuilder.Append(PISendInput.VKtoScanCode(PIKeyVirtualCodes.VK_LCONTROL) + ":0,");
                                                    else if (keys[k] == "WinKey") ScanCodesBuilder.Append(PISendInput.VKtoScanCode(PIKeyVirtualCodes.VK_WinLeft) + ":0,");
                                                    else
                                                    {
                                                        // This is the same lookup as in the press loop, but
                                                        // it adds ":0". A change to one loop must be made in
                                                        // the other too, or a pressed key gets no matching
                                                        // release.
                                                        if (Regex.IsMatch(keys[k], @"^<(.+)>$"))
                                                        {
                                                            string temp = Regex.Match(keys[k], @"^<(.+)>$").Groups[1].Value;
                                                            PIKeyVirtualCodes keycode = 0;
                                                            try
                                                            {
                                                                keycode = (PIKeyVirtualCodes)Enum.Parse(typeof(PIKeyVirtualCodes), temp, true);
                                                            }
                                                            catch(ArgumentException)
                                                            {
                                                                switch(temp)
                                                                {
                                                                    case "# /": keycode = PIKeyVirtualCodes.VK_Divide; break;
                                                                    case "# *": keycode = PIKeyVirtualCodes.VK_Multiply; break;
                                                                    case "# -": keycode = PIKeyVirtualCodes.VK_Subtract; break;
                                                                    case "# +": keycode = PIKeyVirtualCodes.VK_Add; break;
                                                                    case "# .": keycode = PIKeyVirtualCodes.VK_Decimal; break;
                                                                    case "Pg Up": keycode = PIKeyVirtualCodes.VK_Prior; break;
                                                                    case "Pg Dn": keycode = PIKeyVirtualCodes.VK_Next; break;
                                                                    case "Return": keycode = PIKeyVirtualCodes.VK_Return; break;
                                                                    case "Esc": keycode = PIKeyVirtualCodes.VK_Escape; break;
                                                                    case "CAPS": keycode = PIKeyVirtualCodes.VK_Capital; break;
                                                                    case "Num Lock": keycode = PIKeyVirtualCodes.VK_NumLock; break;
                                                                    case "Scroll Lock": keycode = PIKeyVirtualCodes.VK_Scroll; break;
                                                                    case "Applications": keycode = PIKeyVirtualCodes.VK_Apps; break;
                                                                    case "Snapshot": keycode = PIKeyVirtualCodes.VK_PrintScreen; break;
                                                                    default: if (Regex.IsMatch(temp, "^#[0-9]$")) keycode = PIKeyVirtualCodes.VK_NumPad0 + (temp[1] - '0'); break;
                                                                }
                                                            }
                                                            finally
                                                            {
                                                                if (keycode != 0) ScanCodesBuilder.Append(PISendInput.VKtoScanCode(keycode) + ":0,");
                                                            }
                                                        }
                                                        else
                                                        {
                                                            PIKeyVirtualCodes keycode = 0;
                                                            try
                                                            {
                                                                // Same digit rule as the press loop: "5" is looked
                                                                // up as D5.
                                                                keycode = (PIKeyVirtualCodes)Enum.Parse(typeof(PIKeyVirtualCodes), Regex.IsMatch(keys[k], "^[0-9]$") ? "D" + keys[k] : keys[k], true);
                                                            }
                                                            catch(ArgumentException)
                                                            {
                                                                switch(keys[k])
                                                                {
                                                                    case ",": keycode = PIKeyVirtualCodes.VK_OEM_COMMA; break;
                                                                    case ".": keycode = PIKeyVirtualCodes.VK_OEM_PERIOD; break;
                                                                    case "/": keycode = PIKeyVirtualCodes.VK_OEM_2; break;
                                                                    case ";": keycode = PIKeyVirtualCodes.VK_OEM_1; break;
                                                                    case "'": keycode = PIKeyVirtualCodes.VK_OEM_7; break;
                                                                    case "[": keycode = PIKeyVirtualCodes.VK_OEM_4; break;
                                                                    case "]": keycode = PIKeyVirtualCodes.VK_OEM_6; break;
                                                                    case @"\": keycode = PIKeyVirtualCodes.VK_OEM_5; break;
                                                                    case "*": keycode = PIKeyVirtualCodes.VK_Multiply; break;
                                                                    case "-": keycode = PIKeyVirtualCodes.VK_Subtract; break;
                                                                    case "+": keycode = PIKeyVirtualCodes.VK_Add; break;
                                                                    default: break;
                                                                }
                                                            }
                                                            finally
                                                            {
                                                                if (keycode != 0) ScanCodesBuilder.Append(PISendInput.VKtoScanCode(keycode) + ":0,");
                                                            }
                                                        }
                                                    }
                                                }
                                                // The trailing comma is trimmed and the list is
                                                // quoted. When no part was recognised, Details stays
                                                // an unquoted empty string, and the step is still
                                                // added and marked converted.
                                                ScanCodesString = ScanCodesBuilder.ToString();
                                                ScanCodesString = ScanCodesString.TrimEnd(new char[] { ',' });
                                                if (ScanCodesString.Length > 0)
                                                {
                                                    ScanCodesString = ScanCodesString.Insert(0, "\"");
                                                    ScanCodesString = ScanCodesString.Insert(ScanCodesString.Length, "\"");
                                                }
                                                //check if the strings are single alphanumeric and convert it to upper case
                                                for (int k = 0; k < keys.Count(); k++)
                                                {
                                                    // Display names: a single letter or digit is
                                                    // upper-cased, and punctuation gets a spelled-out
                                                    // name, so "," becomes "Comma" and "`" becomes
                                                    // "BackTick".
                                                    if (keys[k].Length == 1)
                                                    {
                                                        // IsValidAlphaNumeric accepts any Unicode letter or
                                                        // number, so a single accented letter is upper-cased
                                                        // as well.
                                                        if (IsValidAlphaNumeric(keys[k])) keys[k] = keys[k].ToUpper();
                                                        else
                                                        {
                                                            switch(keys[k])
                                                            {
                                                                case ",": keys[k] = "Comma"; break;
                                                                case ".": keys[k] = "Period"; break;
                                                                case "/": keys[k] = "Slash"; break;
                                                                case ";": keys[k] = "SemiColon"; break;
                                                                case "'": keys[k] = "Quotes"; break;
                                                                case "[": keys[k] = "OpenBrackets"; break;
                                                                case "]": keys[k] = "CloseBrackets"; break;
                                                                case @"\": keys[k] = "Backslash"; break;
                                                                case "*": keys[k] = "Multiply"; break;
                                                                case "-": keys[k] = "Subtract"; break;
                                                                case "+": keys[k] = "Add"; break;
                                                                case "=": keys[k] = "Equals"; break;
                                                                case "`": keys[k] = "BackTick"; break;
                                                                default: break;
                                                            }
                                                        }
                                                    }
                                                    //trim the brackets from function keys
                                                    else if (Regex.IsMatch(keys[k], @"^<(.+)>$"))
                                                    {
                                                        // Brackets are stripped from named keys. Only the
                                                        // whole names Right, Left, Up, Down and Esc are
                                                        // renamed, so "<Pg Up>" shows as "Pg Up".
                                                        keys[k] = Regex.Match(keys[k], @"^<(.+)>$").Groups[1].Value;
                                                        keys[k] = Regex.Replace(keys[k], "^Right$", "CursorRight");
                                                        keys[k] = Regex.Replace(keys[k], "^Left$", "CursorLeft");
                                                        keys[k] = Regex.Replace(keys[k], "^Up$", "CursorUp");
                                                        keys[k] = Regex.Replace(keys[k], "^Down$", "CursorDown");
                                                        keys[k] = Regex.Replace(keys[k], "^Esc$", "Escape");
                                                    }
                                                    // Parts that are neither single characters nor
                                                    // bracketed, such as "Ctrl", are added unchanged.
                                                    // The trailing '+' is trimmed below.
                                                    KeyStringBuilder.Append(keys[k] + '+');
                                                }
                                                KeyString = KeyStringBuilder.ToString();
                                                KeyString = KeyString.TrimEnd(new char[] { '+' });
                                                if (KeyString.Length > 0)
                                                {
                                                    // The joined names are wrapped in square brackets.
                                                    // When every part is empty, Display stays "".
                                                    KeyString = KeyString.Insert(0, "[");
                                                    KeyString = KeyString.Insert(KeyString.Length, "]");
                                                }
                                                macline.Display = KeyString;
                                                macline.Details = ScanCodesString;
                                                macline.Scriplet = null;
                                                maclines.Add(macline);
                                                conv.Converted = true;
                                            }
                                        }
                                    }
                                    //translate mouse scroll wheel
                                    else if (Regex.IsMatch(tocheckline, @"SendMouseMove\(([0-9]+),([0-9]+),(-[0-9]+|[0-9]+)\)"))
                                    {
                                        Scriplet scr = new Scriplet();
                                        MacroLine macline = new MacroLine();
                                        macline.Details = "";
                                        macline.KeyboardCaptured = false;
                                        // Only the third argument, the scroll amount, is used. The
                                        // two coordinates must be non-negative integers for the
                                        // pattern to match, while the third may be negative.
                                        // SendMouseMove(0,0,-3) puts "-3" in place of "notch" in
                                        // the Mouse Scroll template and shows "<macroname>[-3]".
                                        Match temp = Regex.Match(tocheckline, @"SendMouseMove\(([0-9]+),([0-9]+),(-[0-9]+|[0-9]+)\)");

                                        string tranlatedString = temp.Groups[3].Value;

                                        string[] scrFiles = Directory.GetFiles(path, "Mouse Scroll.xml", SearchOption.AllDirectories);
                                        scr = MW3.XML.ObjectXMLSerializer<MW3.Scriplet>.Load(scrFiles[0]);
                                        foreach (Section s in scr.sections)
                                        {
                                            s.Code = s.Code.Replace("notch", tranlatedString);
                                        }
                                        macline.Display = scr.macroname + "[" + tranlatedString + "]";
                                        macline.Scriplet = scr;
                                        maclines.Add(macline);

                                        conv.Converted = true;
                                    }
                                    //translate .exe file execution
                                    else if (Regex.IsMatch(tocheckline, @"ShellExecute\((.+)\)"))
                                    {
                                        // The test above needs only "ShellExecute(...)", while
                                        // this pattern needs six arguments, four of them quoted.
                                        // When this pattern fails, Groups[3] is empty and the path
                                        // becomes "\"\"". Group 3 is the third argument, so
                                        // ShellExecute(0,"open","C:\\app.exe","","",1) gives
                                        // C:\app.exe.
                                        Match temp = Regex.Match(tocheckline, @"ShellExecute\(([0-9]+),""(.+)"",""(.+)"",""(.*)"",""(.*)"",([0-9]+)\)");
                                        string tranlatedString = temp.Groups[3].Value;
                                        // Doubled backslashes from the MW2 text become single ones
                                        // before the path is quoted.
                                        tranlatedString = tranlatedString.Replace(@"\\", @"\");

                                        Scriplet scr = new Scriplet();
                                        string[] scrFiles = Directory.GetFiles(path, "Shortcut.xml", SearchOption.AllDirectories);
                                        scr = MW3.XML.ObjectXMLSerializer<MW3.Scriplet>.Load(scrFiles[0]);
                                        tranlatedString = tranlatedString.Insert(0, "\"");
                                        tranlatedString = tranlatedString.Insert(tranlatedString.Length, "\"");
                                        foreach (Section s in scr.sections)
                                        {
                                            // The quoted path replaces "Path" and an empty quoted
                                            // string replaces "Switch", so the arguments of the
                                            // MW2 call are not carried over.
                                            s.Code = s.Code.Replace("Path", tranlatedString);
                                            s.Code = s.Code.Replace("Switch", "\"\"");
                                        }
                                        MacroLine macline = new MacroLine();
                                        macline.Display = "Shortcut[" + tranlatedString + "]";
                                        macline.Details = "";
                                        macline.KeyboardCaptured = false;
                                        macline.Scriplet = scr;
                                        maclines.Add(macline);
                                        conv.Converted = true;
                                    }
                                    //translate sleep time
                                    else if (Regex.IsMatch(tocheckline, @"sleep\((.+)\)"))
                                    {
                                        // The whole text inside sleep( ) replaces "delay" in the
                                        // Delay template, so "sleep(250)" gives insertDelay[250].
                                        // The match is case-sensitive, and the value is not
                                        // checked to be a number.
                                        string tranlatedString = Regex.Match(tocheckline, @"sleep\((.+)\)").Groups[1].Value;
                                        Scriplet scr = new Scriplet();
                                        string[] scrFiles = Directory.GetFiles(path, "Delay.xml", SearchOption.AllDirectories);
                                        scr = MW3.XML.ObjectXMLSerializer<MW3.Scriplet>.Load(scrFiles[0]);
                                        foreach (Section s in scr.sections)
                                        {
                                            s.Code = s.Code.Replace("delay", tranlatedString);
                                        }
                                        MacroLine macline = new MacroLine();
                                        macline.Display = "insertDelay[" + tranlatedString + "]";
                                        macline.Details = "";
                                        macline.KeyboardCaptured = false;
                                        macline.Scriplet = scr;
                                        maclines.Add(macline);
                                        conv.Converted = true;
                                    }

                                    // Every marker line adds exactly one report entry, whichever
                                    // branch ran.
                                    ConvReport.Add(conv);
                                }
                            }
                            // Creates the CID, scope and keystate levels the first time each is
                            // used.
                            if (!Converted.ContainsKey(CID))
                            {
                                SortedDictionary<Scope, SortedDictionary<string, List<MacroLine>>> disp =
                                    new SortedDictionary<Scope, SortedDictionary<string, List<MacroLine>>>();
                                Converted.Add(CID, disp);
                            }
                            if (!Converted[CID].ContainsKey(scope))
                            {
                                SortedDictionary<string, List<MacroLine>> keys = new SortedDictionary<string, List<MacroLine>>();
                                Converted[CID].Add(scope, keys);
                            }
                            if (!Converted[CID][scope].ContainsKey(keystate))
                            {
                                List<MacroLine> mls = new List<MacroLine>();
                                Converted[CID][scope].Add(keystate, mls);
                            }
                            // The assignment replaces the list rather than adding to it, so a
                            // later function with the same CID, scope and keystate overwrites an
                            // earlier one.
                            Converted[CID][scope][keystate] = maclines;
                        }
                        // Moves i to the header, and the loop's increment then starts the next
                        // MW2FUNC_START search just after it. A header that does not match the
                        // pattern leaves i unchanged, so the loop steps on line by line.
                        i = fstart;
                    }
                }
                //Converting toggle and shift keys
                int tgl = 1 + contents.FindIndex(fblockend, new Predicate<string>(new stringMatcher(MW2TOGGLEKEYS).Match));
                // "1 +" points at the line after each marker. A marker that is not found gives -1
                // + 1 = 0, which the > 0 tests below treat as absent. Both searches start at the
                // end of the function block.
                int shiftt = 1 + contents.FindIndex(fblockend, new Predicate<string>(new stringMatcher(MW2SHIFTKEYS).Match));
                // A marker followed directly by the end marker means no toggle key. Only the line
                // right after the marker is read.
                if (tgl > 0 && !contents[tgl].Contains(MW2SCRIPT_END))
                {
                    // The key is the number after "//", for example "//35". The line has to
                    // contain one, because an empty string makes GetCID's Int16 conversion throw
                    // FormatException.
                    Match temp = Regex.Match(contents[tgl], @"//([0-9]+)");
                    int CID = GetCID(temp.Groups[1].Value);
                    // Toggle and shift keys always use the default layer and App("", ""), whatever
                    // the file says. The toggle step fires on "Press" only.
                    string keystate = "Press";
                    //set scope
                    Scope scope = new Scope(new Layer("<Default>", "", -1), new App("", ""));

                    //convert it's macrolines
                    List<MacroLine> maclines = new List<MacroLine>();
                    
                    Scriplet scr = new Scriplet();
                    string[] scrFiles = Directory.GetFiles(path, "Red Layer Toggle.xml", SearchOption.AllDirectories);
                    scr = MW3.XML.ObjectXMLSerializer<MW3.Scriplet>.Load(scrFiles[0]);

                    MacroLine macline = new MacroLine();
                    // The report entry is described as "Toggle Key" and marked converted, because
                    // the template step is always added.
                    Conversion conv = new Conversion("Toggle Key", CID.ToString(), false);
                    macline.Display = "Red Layer Toggle";
                    macline.Details = "";
                    macline.KeyboardCaptured = false;
                    macline.Scriplet = scr;
                    maclines.Add(macline);
                    conv.Converted = true;
                    ConvReport.Add(conv);
                    if (!Converted.ContainsKey(CID))
                    {
                        SortedDictionary<Scope, SortedDictionary<string, List<MacroLine>>> disp =
                            new SortedDictionary<Scope, SortedDictionary<string, List<MacroLine>>>();
                        Converted.Add(CID, disp);
                    }
                    if (!Converted[CID].ContainsKey(scope))
                    {
                        SortedDictionary<string, List<MacroLine>> keys = new SortedDictionary<string, List<MacroLine>>();
                        Converted[CID].Add(scope, keys);
                    }
                    if (!Converted[CID][scope].ContainsKey(keystate))
                    {
                        List<MacroLine> mls = new List<MacroLine>();
                        Converted[CID][scope].Add(keystate, mls);
                    }
                    // As in the function pass, an existing list is replaced. This pass runs after
                    // that one, so a default-layer, all-apps "Press" function on the same key is
                    // overwritten by the toggle step.
                    Converted[CID][scope][keystate] = maclines;
                }
                if (shiftt > 0 && !contents[shiftt].Contains(MW2SCRIPT_END))
                {
                    Match temp = Regex.Match(contents[shiftt], @"//([0-9]+)");
                    // The shift key number is read the same way as the toggle key number.
                    int CID = GetCID(temp.Groups[1].Value);
                    //set scope
                    Scope scope = new Scope(new Layer("<Default>", "", -1), new App("", ""));

                    //convert it's macrolines
                    List<MacroLine> maclines = new List<MacroLine>();

                    Scriplet scr = new Scriplet();
                    // The shift key uses the Red Layer Shift template, and the same step is stored
                    // for both Press and Release.
                    string[] scrFiles = Directory.GetFiles(path, "Red Layer Shift.xml", SearchOption.AllDirectories);
                    scr = MW3.XML.ObjectXMLSerializer<MW3.Scriplet>.Load(scrFiles[0]);

                    MacroLine macline = new MacroLine();
                    Conversion conv = new Conversion("Shift Key", CID.ToString(), false);
                    macline.Display = "Red Layer Shift";
                    macline.Details = "";
                    macline.KeyboardCaptured = false;
                    macline.Scriplet = scr;
                    maclines.Add(macline);
                    conv.Converted = true;
                    ConvReport.Add(conv);
                    string keystate = "Press";
                    if (!Converted.ContainsKey(CID))
                    {
                        SortedDictionary<Scope, SortedDictionary<string, List<MacroLine>>> disp =
                            new SortedDictionary<Scope, SortedDictionary<string, List<MacroLine>>>();
                        Converted.Add(CID, disp);
                    }
                    if (!Converted[CID].ContainsKey(scope))
                    {
                        SortedDictionary<string, List<MacroLine>> keys = new SortedDictionary<string, List<MacroLine>>();
                        Converted[CID].Add(scope, keys);
                    }
                    if (!Converted[CID][scope].ContainsKey(keystate))
                    {
                        List<MacroLine> mls = new List<MacroLine>();
                        Converted[CID][scope].Add(keystate, mls);
                    }
                    Converted[CID][scope][keystate] = maclines;
                    // Release gets the very same list object as Press, so a later change to either
                    // list also shows under the other keystate.
                    string keystate2 = "Release";
                    if (!Converted.ContainsKey(CID))
                    {
                        SortedDictionary<Scope, SortedDictionary<string, List<MacroLine>>> disp =
                            new SortedDictionary<Scope, SortedDictionary<string, List<MacroLine>>>();
                        Converted.Add(CID, disp);
                    }
                    if (!Converted[CID].ContainsKey(scope))
                    {
                        SortedDictionary<string, List<MacroLine>> keys = new SortedDictionary<string, List<MacroLine>>();
                        Converted[CID].Add(scope, keys);
                    }
                    if (!Converted[CID][scope].ContainsKey(keystate2))
                    {
                        List<MacroLine> mls = new List<MacroLine>();
                        Converted[CID][scope].Add(keystate2, mls);
                    }
                    Converted[CID][scope][keystate2] = maclines;
                }

                // KeyCaps markers are searched across the whole file, not only after the function
                // block.
                int kcapstart = contents.FindIndex(0, new Predicate<string>(new stringMatcher(MW2KEYCAPS).Match));
                int kcapend = contents.FindLastIndex(new Predicate<string>(new stringMatcher(MW2SCRIPT_END).Match));
                // The > 0 tests ignore a marker on the very first line, and the end marker has to
                // come after it.
                if (kcapstart > 0 && kcapend > 0 && kcapend > kcapstart)
                {
                    // Each KeyCaps marker between the first one and the last end marker opens its
                    // own list, which closes at the next end marker at or after it.
                    for (int i = kcapstart; i <= kcapend; i++)
                    {
                        if (contents[i].Contains(MW2KEYCAPS))
                        {
                            int j = contents.FindIndex(i, new Predicate<string>(new stringMatcher(MW2SCRIPT_END).Match));
                            List<string> cids_initial = new List<string>();
                            List<int> cids_finals = new List<int>();
                            LargeKeyType type = LargeKeyType.None;
                            LargeKey lk = new LargeKey();
                            // Each line between the marker and its end marker gives the number
                            // after "//", or an empty string when it has none.
                            for (int k = i + 1; k < j; k++)
                            {
                                cids_initial.Add(Regex.Match(contents[k], "//([0-9]+)").Groups[1].Value);
                            }
                            // The first number is the size: "2" wide, "3" tall, "4" quad, and
                            // anything else None. A marker followed directly by its end leaves the
                            // list empty, and indexing it throws.
                            switch (cids_initial[0])
                            {
                                case "2": type = LargeKeyType.WideKey; break;
                                case "3": type = LargeKeyType.TallKey; break;
                                case "4": type = LargeKeyType.QuadKey; break;
                                default: break;
                            }
                            if (type == LargeKeyType.WideKey || type == LargeKeyType.TallKey)
                            {
                                // Wide and tall keys take the last two numbers and quad keys the
                                // last four, each mapped through GetCID. For //2, //35, //36 the
                                // key is WideKey with the CIDs of "35" and "36". With too few
                                // numbers, the start index falls to the size entry or below zero.
                                for (int k = cids_initial.Count() - 2; k < cids_initial.Count(); k++)
                                {
                                    cids_finals.Add(GetCID(cids_initial[k]));
                                }
                            }
                            if (type == LargeKeyType.QuadKey)
                            {
                                for (int k = cids_initial.Count() - 4; k < cids_initial.Count(); k++)
                                {
                                    cids_finals.Add(GetCID(cids_initial[k]));
                                }
                            }
                            // A list with an unknown size is still added, with type None and no
                            // CIDs.
                            lk.CIDS = cids_finals;
                            lk.Type = type;
                            LargeKeys.Add(lk);
                        }
                    }
                }
            }
            catch (IOException ex)
            {
                // An unreadable file builds nothing, and the user is told why.
                Converted = null;
                MyMessageBox.ShowBox("Can not read the script file!" + Environment.NewLine + Environment.NewLine + ex.Message, "Script Not Read", "", "OK", "", "");
            }
        }

        /// <summary>
        /// Accepting a file copies its path into the text box and enables Next. Typing a path by
        /// hand does not enable Next on the first visit of the page.
        /// </summary>
        private void openFileDialogScript_FileOk(object sender, CancelEventArgs e)
        {
            if (!string.IsNullOrEmpty(openFileDialogScript.FileName))
            {
                textBoxSourcePath.Text = openFileDialogScript.FileName;
                wizardCoverter.NextEnabled = true;
            }
        }

        private void buttonSaveAs_Click(object sender, EventArgs e)
        {
        }

        private void infoPage1_Load(object sender, EventArgs e)
        {
        }

        private void ScriptConverter_Load(object sender, EventArgs e)
        {

        }

        private void ScriptConverter_FormClosed(object sender, FormClosedEventArgs e)
        {
            
        }

        private void ScriptConverter_FormClosing(object sender, FormClosingEventArgs e)
        {
            
        }

        /// <summary>
        /// Yes lets the close go on with a null result. Even a script already built on the confirm
        /// page is discarded when the user cancels from the report page. No sets e.Cancel, which
        /// keeps the wizard open on its current page.
        /// </summary>
        private void wizardCoverter_CloseFromCancel(object sender, CancelEventArgs e)
        {
            DialogResult Confirmation = MessageBox.Show(this, "Are you sure you want to close this?", "Wizard Cancelled", MessageBoxButtons.YesNo);
            if (Confirmation == DialogResult.Yes)
            {
                ConvertedScriptSource = null;
            }
            else if (Confirmation == DialogResult.No)
            {
                e.Cancel = true;
            }
        }

        /// <summary>
        /// ParseScript reads this static path, so it has to be copied before the confirm page runs;
        /// the source device IDs in the path are read here, for the confirm page to show.
        /// </summary>
        private void wpBrowse_CloseFromNext(object sender, PageEventArgs e)
        {
            MW2ScriptFile = textBoxSourcePath.Text;
            // Matches a folder name such as "Vid00ABPid0123". Both captured values are parsed as
            // hexadecimal, so "0123" gives 291, and a captured letter outside 0-9 and A-F throws
            // FormatException.
            string regex_PidVid = "Vid([A-Za-z0-9]+)Pid([A-Za-z0-9]+)";
            string regex_devicefilename = "Script_([0-9]+).mws";
            string HwDet_str = "";
            // The parent folder name of the script carries the source device IDs. The path must
            // contain at least one folder separator, or the index becomes -1 and this throws.
            string[] HwDet1_ar = MW2ScriptFile.Split('\\', '/');
            HwDet_str = HwDet1_ar[HwDet1_ar.Count() - 2];
            // Neither PID_s nor UID_s is reset here, so when a new path does not match, the values
            // from an earlier pass on this instance remain.
            if (Regex.IsMatch(HwDet_str, regex_PidVid))
            {
                Match m = Regex.Match(HwDet_str, regex_PidVid);
                int Vid_s = Int32.Parse(m.Groups[1].Value, System.Globalization.NumberStyles.AllowHexSpecifier);
                // PID_s is taken only when the vendor value equals 1523. For any other vendor it
                // keeps its previous value.
                if (Vid_s == 1523) PID_s = Int32.Parse(m.Groups[2].Value, System.Globalization.NumberStyles.AllowHexSpecifier);
            }
            if (Regex.IsMatch(MW2ScriptFile, regex_devicefilename))
            {
                Match m = Regex.Match(MW2ScriptFile, regex_devicefilename);
                // The number in "Script_<n>.mws" becomes the unit ID, so "Script_2.mws" gives 2. A
                // number above the Int16 range throws.
                UID_s = Convert.ToInt16(m.Groups[1].Value);
            }
        }

        /// <summary>
        /// Unchecking raises CheckedChanged on the button that was checked. That handler then
        /// resets PID_d through rbTarget_CheckedChanged or clears the device list through
        /// rbCustom_CheckedChanged.
        /// </summary>
        private void UncheckAllradioButtons()
        {
            foreach (Control myControl in groupBoxDestination.Controls)
            {
                if (myControl is RadioButton)
                {

                    RadioButton radioBtn = (RadioButton)myControl;
                    radioBtn.Checked = false;
                }
            }
        }

        /// <summary>
        /// Runs each time the page is reached with Next. All buttons are unchecked first, so that
        /// checking one below raises CheckedChanged even when it was already checked on an earlier
        /// visit; that handler then sets PID_d or fills the device list. Next starts disabled, and
        /// the timer turns it on once PID_d is above 0.
        /// </summary>
        private void wpConfirm_ShowFromNext(object sender, EventArgs e)
        {
            ResetDestScriptInfo();
            UncheckAllradioButtons();
            wizardCoverter.NextEnabled = false;
            timerCheckPIDUID.Enabled = true;
            if (PID_s > 0)
            {
                // Source details are shown only when the main form knows a name for PID_s. The
                // unit ID line appears only when UID_s is 0 or more.
                string Name = formMain.GetDeviceName(PID_s);
                if (!string.IsNullOrEmpty(Name))
                {
                    string details = "Device PID: " + PID_s + Environment.NewLine;
                    if (UID_s >= 0) details = details + "Device Unit ID: " + UID_s + Environment.NewLine;
                    details = details +
                        "Device Name: " + Name + Environment.NewLine;
                    if (details.Length > 0) labelSource.Text = details;
                    else labelSource.Text = "No information available!";
                }
                else
                    labelSource.Text = "No information available!";
            }
            else
                labelSource.Text = "No information available!";

            // The source device can be offered only when both IDs were read. Checking rbTarget
            // copies PID_s into PID_d only if the main form names that device, so Next can stay
            // disabled even with rbTarget selected. Otherwise the device list is opened.
            if (PID_s > 0 && UID_s >= 0)
            {
                rbTarget.Enabled = true;
                rbTarget.Checked = true;
            }
            else
            {
                rbTarget.Enabled = false;
                rbCustom.Checked = true;
            }
        }

        /// <summary>
        /// Sets PID_d back to -1, so the timer disables Next, and empties the list so that
        /// rbCustom_CheckedChanged can fill it again without duplicates.
        /// </summary>
        private void ResetDestScriptInfo()
        {
            PID_d = -1;
            listBoxDevices.Visible = false;
            listBoxDevices.Items.Clear();
        }

        /// <summary>
        /// Checking fills the list with every device name and preselects one. Unchecking clears the
        /// list through ResetDestScriptInfo, which is why it can be refilled on every check.
        /// </summary>
        private void rbCustom_CheckedChanged(object sender, EventArgs e)
        {
            if (rbCustom.Checked)
            {
                List<string> devicenames = formMain.GetAllDeviceNames();
                if (devicenames.Count() > 0)
                {
                    foreach (string name in devicenames)
                    {
                        listBoxDevices.Items.Add(name);
                    }
                }
                // The first item whose text contains formMain.IM.actDevName is selected, which
                // raises listBoxDevices_SelectedIndexChanged and sets PID_d. An empty name matches
                // the first item. With no match nothing is selected, and Next stays disabled until
                // the user picks a device.
                string tobeselected = formMain.IM.actDevName;
                int j = 0;
                for (j = 0; j < listBoxDevices.Items.Count; j++)
                {
                    if (listBoxDevices.Items[j].ToString().Contains(tobeselected))
                    {
                        listBoxDevices.SelectedIndex = j;
                        break;
                    }
                }
                listBoxDevices.Visible = true;
            }
            else
                ResetDestScriptInfo();
        }

        private void rbTarget_CheckedChanged(object sender, EventArgs e)
        {
            // Without a known name for PID_s, PID_d is left as it was, which after
            // ResetDestScriptInfo is -1.
            if (rbTarget.Checked == true)
            {
                string temp_Name = formMain.GetDeviceName(PID_s);
                if (temp_Name == null || temp_Name == "") return;
                PID_d = PID_s;
            }
            else
            {
                PID_d = -1;
            }
        }

        /// <summary>
        /// The selected item's text is used to ask the main form for the PID of a device with the
        /// given endpoints. A null, empty or non-numeric answer leaves PID_d unchanged, and a
        /// numeric answer is read as a decimal Int16. Selections count only while rbCustom is
        /// checked.
        /// </summary>
        private void listBoxDevices_SelectedIndexChanged(object sender, EventArgs e)
        {
            ListBox temp = (ListBox)sender;
            string itemselected = temp.Text;
            if (rbCustom.Checked == true)//use desitnation from dropdown
            {
                FormMain.EndPoint[] desiredEndpoints = { FormMain.EndPoint.SplatInput, FormMain.EndPoint.SplatOutput };
                string PID_realtemp = formMain.GetDevicePID(itemselected, desiredEndpoints);
                if (PID_realtemp != null && PID_realtemp != "" && formMain.IsNumber(PID_realtemp))
                    PID_d = Convert.ToInt16(PID_realtemp);
            }
        }

        /// <summary>
        /// PID_d is polled because several handlers change it. While the timer runs, Next follows
        /// whether a destination above 0 is chosen, whichever page is showing.
        /// </summary>
        private void timerCheckPIDUID_Tick(object sender, EventArgs e)
        {
            if (PID_d > 0)
            {
                wizardCoverter.NextEnabled = true;
            }
            else
                wizardCoverter.NextEnabled = false;
        }

        /// <summary>
        /// Returning from the report page keeps the earlier destination. Next starts disabled, and
        /// the timer enables it again on its first tick if PID_d is still above 0.
        /// </summary>
        private void wpConfirm_ShowFromBack(object sender, EventArgs e)
        {
            wizardCoverter.NextEnabled = false;
            timerCheckPIDUID.Enabled = true;
        }

        private void ScriptConverter_Shown(object sender, EventArgs e)
        {
            
        }

        /// <summary>
        /// The timer must stop before the browse page shows. Otherwise it would keep setting Next
        /// there, where Next depends on the chosen file instead.
        /// </summary>
        private void wpConfirm_CloseFromBack(object sender, PageEventArgs e)
        {
            timerCheckPIDUID.Enabled = false;
            timerCheckPIDUID.Enabled = false;
        }

        /// <summary>
        /// Next stays off on the browse page until a file is accepted in the picker.
        /// </summary>
        private void wpBrowse_ShowFromNext(object sender, EventArgs e)
        {
            wizardCoverter.NextEnabled = false;
        }

        /// <summary>
        /// Coming back keeps the chosen path, so Next is enabled whenever the text box holds one.
        /// </summary>
        private void wpBrowse_ShowFromBack(object sender, EventArgs e)
        {
            if (!string.IsNullOrEmpty(textBoxSourcePath.Text))
                wizardCoverter.NextEnabled = true;
            else
                wizardCoverter.NextEnabled = false;
        }

        /// <summary>
        /// Parses the file, builds the script and fills the report before the wizard moves on,
        /// showing the wait cursor meanwhile. The timer is stopped after parsing, so it cannot
        /// change Next on the report page.
        /// </summary>
        private void wpConfirm_CloseFromNext(object sender, PageEventArgs e)
        {
            formMain.SetMouseCursor(this, Cursors.WaitCursor);
            ParseScript();
            timerCheckPIDUID.Enabled = false;

            // A null map means the file could not be read, or no parse ran on this instance. In
            // that case nothing is built and ConvertedScriptSource keeps its value.
            if (Converted != null)
            {
                //construct the script
                string result = formMain.ConstructScriptConvert(PID_d, -1, Converted, ref TranslationReport);
                // Large keys are added to the text one after another: each AddMultiKey call
                // receives the result of the previous one. Every CID of a key adds a converted
                // report entry named after the key's type.
                foreach (LargeKey lk in LargeKeys)
                {
                    List<int> cids = new List<int>();
                    foreach (int cid in lk.CIDS)
                    {
                        cids.Add(cid);
                        Conversion tempconv = new Conversion(lk.Type.ToString(), cid.ToString(), true);
                        ConvReport.Add(tempconv);
                    }
                    result = formMain.AddMultiKey(PID_d, -1, result, cids);
                }
                // An empty result leaves ConvertedScriptSource as it is.
                if (!string.IsNullOrEmpty(result)) ConvertedScriptSource = result;
            }
            // PrintReport does nothing while ConvertedScriptSource is empty, so a failed or empty
            // build leaves the report box as it was.
            PrintReport();
            formMain.SetMouseCursor(this, Cursors.Default);
        }

        /// <summary>
        /// Writes two sections into the report box: the converted macros, and the non-converted
        /// ones together with the CIDs that the translation step could not place.
        /// </summary>
        private void PrintReport()
        {
            if (!string.IsNullOrEmpty(ConvertedScriptSource))
            {
                int countconverted = 0;
                int countnonconverted = 0;
                int TransCountConverted = 0;
                int TransCountNotConverted = 0;
                
                // The counts decide only which fallback lines appear. The lists themselves are
                // written by the loops below.
                foreach (Conversion conv in ConvReport)
                {
                    if (conv.Converted == true) countconverted++;
                    else if (conv.Converted == false) countnonconverted++;
                }
                foreach (Translation tran in TranslationReport)
                {
                    if (tran.Translated) TransCountConverted++;
                    else if (!tran.Translated) TransCountNotConverted++;
                }
                StringBuilder ConvReportString =  new StringBuilder();
                ConvReportString.AppendLine("Converted Macros:");
                ConvReportString.AppendLine();
                if (countconverted > 0)
                {
                    foreach (Conversion conv in ConvReport)
                    {
                        if (conv.Converted == true)
                        {
                            // A converted macro is listed only when the loop ends with
                            // IsTranslated true. The loop stops at false on the first untranslated
                            // entry with the same CID, and otherwise sets true on each entry it
                            // passes.
                            bool IsTranslated = false;
                            foreach (Translation Tran in TranslationReport)
                            {
                                if (conv.CID == Tran.CID && !Tran.Translated)
                                {
                                    IsTranslated = false;
                                    break;
                                }
                                IsTranslated = true;
                            }
                            if (IsTranslated)
                            {
                                // Each line reads "Button ID: <CID>", then a tab, then "Macro :
                                // <description>".
                                ConvReportString.AppendLine("Button ID: " + conv.CID + "\tMacro : " + conv.MacroDescription + '\r');
                            }
                        }
                    }
                }
                else
                {
                    ConvReportString.AppendLine("No macros converted!");
                }
                ConvReportString.AppendLine();
                ConvReportString.AppendLine("Non-converted Macros:");
                ConvReportString.AppendLine();
                // Lists the report entries still marked not converted, then every untranslated
                // CID. When there are none, the all-converted line appears only if something was
                // converted.
                if (countnonconverted > 0 || TransCountNotConverted > 0)
                {
                    foreach (Conversion conv in ConvReport)
                    {
                        if (conv.Converted == false)
                            ConvReportString.AppendLine("Button ID: " + conv.CID + "\tMacro : " + conv.MacroDescription + '\r');
                    }
                    foreach (Translation Tran in TranslationReport)
                    {
                        if (!Tran.Translated)
                            ConvReportString.AppendLine("Button ID: " + Tran.CID + " is out of range for the destination device.");
                    }
                }
                else
                {
                    if (countconverted > 0)
                        ConvReportString.AppendLine("All buttons are converted!");
                }
                
                textBoxReport.Text = ConvReportString.ToString();
            }
        }

        /// <summary>
        /// Returns true only for a non-empty string made entirely of characters that char.IsLetter
        /// or char.IsNumber accepts. "a1" gives true, "a-" gives false, and null or "" give false.
        /// </summary>
        public static bool IsValidAlphaNumeric(string inputStr)
        {
            if (string.IsNullOrEmpty(inputStr))
            {
                return false;
            }

            for (int i = 0; i < inputStr.Length; i++)
            {
                if (!char.IsLetter(inputStr[i]) && !char.IsNumber(inputStr[i]))
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Releases the designer components, the timer among them, before the base form disposes
        /// its controls.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Creates the five wizard pages in the order start, browse, confirm, report, finish. It
        /// also wires the page, dialog, list, radio button and timer events to the handlers above,
        /// so a renamed handler has to be rewired here.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ScriptConverter));
            this.openFileDialogScript = new System.Windows.Forms.OpenFileDialog();
            this.saveFileDialogScript = new System.Windows.Forms.SaveFileDialog();
            this.timerCheckPIDUID = new System.Windows.Forms.Timer(this.components);
            this.wizardCoverter = new ControlLib.Wizard();
            this.wpReport = new ControlLib.WizardPage();
            this.linkLabelConvReport = new System.Windows.Forms.LinkLabel();
            this.textBoxReport = new System.Windows.Forms.TextBox();
            this.headerSaveAs = new ControlLib.Header();
            this.wpConfirm = new ControlLib.WizardPage();
            this.groupBoxDestination = new System.Windows.Forms.GroupBox();
            this.listBoxDevices = new System.Windows.Forms.ListBox();
            this.rbCustom = new System.Windows.Forms.RadioButton();
            this.rbTarget = new System.Windows.Forms.RadioButton();
            this.groupBox3 = new System.Windows.Forms.GroupBox();
            this.labelSource = new System.Windows.Forms.Label();
            this.headerSelect = new ControlLib.Header();
            this.wpBrowse = new ControlLib.WizardPage();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.textBoxSourcePath = new System.Windows.Forms.TextBox();
            this.buttonOpen = new System.Windows.Forms.Button();
            this.headerBrowse = new ControlLib.Header();
            this.wpStart = new ControlLib.WizardPage();
            this.infoPageStart = new ControlLib.InfoPage();
            this.wpFinish = new ControlLib.WizardPage();
            this.infoPage1 = new ControlLib.InfoPage();
            this.wizardCoverter.SuspendLayout();
            this.wpReport.SuspendLayout();
            this.wpConfirm.SuspendLayout();
            this.groupBoxDestination.SuspendLayout();
            this.groupBox3.SuspendLayout();
            this.wpBrowse.SuspendLayout();
            this.groupBox1.SuspendLayout();
            this.wpStart.SuspendLayout();
            this.wpFinish.SuspendLayout();
            this.SuspendLayout();
            // 
            // openFileDialogScript
            // 
            this.openFileDialogScript.Filter = "MW2 Script|*.mws";
            this.openFileDialogScript.Title = "Select the MW2 Script you wish to convert.";
            this.openFileDialogScript.FileOk += new System.ComponentModel.CancelEventHandler(this.openFileDialogScript_FileOk);
            // 
            // saveFileDialogScript
            // 
            this.saveFileDialogScript.CheckFileExists = true;
            this.saveFileDialogScript.Filter = "MW3 Script|*.mw3";
            this.saveFileDialogScript.RestoreDirectory = true;
            this.saveFileDialogScript.Title = "Save the converted script.";
            // 
            // timerCheckPIDUID
            // 
            this.timerCheckPIDUID.Tick += new System.EventHandler(this.timerCheckPIDUID_Tick);
            // 
            // wizardCoverter
            // 
            this.wizardCoverter.Controls.Add(this.wpStart);
            this.wizardCoverter.Controls.Add(this.wpFinish);
            this.wizardCoverter.Controls.Add(this.wpReport);
            this.wizardCoverter.Controls.Add(this.wpConfirm);
            this.wizardCoverter.Controls.Add(this.wpBrowse);
            this.wizardCoverter.Dock = System.Windows.Forms.DockStyle.Fill;
            this.wizardCoverter.Font = new System.Drawing.Font("Tahoma", 8.25F);
            this.wizardCoverter.Location = new System.Drawing.Point(0, 0);
            this.wizardCoverter.Name = "wizardCoverter";
            this.wizardCoverter.Pages.AddRange(new ControlLib.WizardPage[] {
            this.wpStart,
            this.wpBrowse,
            this.wpConfirm,
            this.wpReport,
            this.wpFinish});
            this.wizardCoverter.Size = new System.Drawing.Size(465, 321);
            this.wizardCoverter.TabIndex = 0;
            this.wizardCoverter.Load += new System.EventHandler(this.wizardCoverter_Load);
            this.wizardCoverter.CloseFromCancel += new System.ComponentModel.CancelEventHandler(this.wizardCoverter_CloseFromCancel);
            // 
            // wpReport
            // 
            this.wpReport.Controls.Add(this.linkLabelConvReport);
            this.wpReport.Controls.Add(this.textBoxReport);
            this.wpReport.Controls.Add(this.headerSaveAs);
            this.wpReport.Dock = System.Windows.Forms.DockStyle.Fill;
            this.wpReport.IsFinishPage = false;
            this.wpReport.Location = new System.Drawing.Point(0, 0);
            this.wpReport.Name = "wpReport";
            this.wpReport.Size = new System.Drawing.Size(465, 273);
            this.wpReport.TabIndex = 4;
            // 
            // linkLabelConvReport
            // 
            this.linkLabelConvReport.AutoSize = true;
            this.linkLabelConvReport.Location = new System.Drawing.Point(3, 251);
            this.linkLabelConvReport.Name = "linkLabelConvReport";
            this.linkLabelConvReport.Size = new System.Drawing.Size(82, 13);
            this.linkLabelConvReport.TabIndex = 16;
            this.linkLabelConvReport.TabStop = true;
            this.linkLabelConvReport.Text = "Detailed Report";
            // 
            // textBoxReport
            // 
            this.textBoxReport.Dock = System.Windows.Forms.DockStyle.Top;
            this.textBoxReport.Location = new System.Drawing.Point(0, 64);
            this.textBoxReport.Multiline = true;
            this.textBoxReport.Name = "textBoxReport";
            this.textBoxReport.ReadOnly = true;
            this.textBoxReport.ScrollBars = System.Windows.Forms.ScrollBars.Both;
            this.textBoxReport.Size = new System.Drawing.Size(465, 184);
            this.textBoxReport.TabIndex = 15;
            // 
            // headerSaveAs
            // 
            this.headerSaveAs.BackColor = System.Drawing.SystemColors.Control;
            this.headerSaveAs.CausesValidation = false;
            this.headerSaveAs.Description = "This page allows you to view the results of the conversion process.";
            this.headerSaveAs.Dock = System.Windows.Forms.DockStyle.Top;
            this.headerSaveAs.Image = ((System.Drawing.Image)(resources.GetObject("headerSaveAs.Image")));
            this.headerSaveAs.Location = new System.Drawing.Point(0, 0);
            this.headerSaveAs.Name = "headerSaveAs";
            this.headerSaveAs.Size = new System.Drawing.Size(465, 64);
            this.headerSaveAs.TabIndex = 3;
            this.headerSaveAs.Title = "Conversion Results";
            // 
            // wpConfirm
            // 
            this.wpConfirm.Controls.Add(this.groupBoxDestination);
            this.wpConfirm.Controls.Add(this.groupBox3);
            this.wpConfirm.Controls.Add(this.headerSelect);
            this.wpConfirm.Dock = System.Windows.Forms.DockStyle.Fill;
            this.wpConfirm.IsFinishPage = false;
            this.wpConfirm.Location = new System.Drawing.Point(0, 0);
            this.wpConfirm.Name = "wpConfirm";
            this.wpConfirm.Size = new System.Drawing.Size(465, 273);
            this.wpConfirm.TabIndex = 3;
            this.wpConfirm.CloseFromNext += new ControlLib.PageEventHandler(this.wpConfirm_CloseFromNext);
            this.wpConfirm.CloseFromBack += new ControlLib.PageEventHandler(this.wpConfirm_CloseFromBack);
            this.wpConfirm.ShowFromBack += new System.EventHandler(this.wpConfirm_ShowFromBack);
            this.wpConfirm.ShowFromNext += new System.EventHandler(this.wpConfirm_ShowFromNext);
            // 
            // groupBoxDestination
            // 
            this.groupBoxDestination.Controls.Add(this.listBoxDevices);
            this.groupBoxDestination.Controls.Add(this.rbCustom);
            this.groupBoxDestination.Controls.Add(this.rbTarget);
            this.groupBoxDestination.Location = new System.Drawing.Point(12, 163);
            this.groupBoxDestination.Name = "groupBoxDestination";
            this.groupBoxDestination.Size = new System.Drawing.Size(441, 95);
            this.groupBoxDestination.TabIndex = 4;
            this.groupBoxDestination.TabStop = false;
            this.groupBoxDestination.Text = "Destination Device";
            // 
            // listBoxDevices
            // 
            this.listBoxDevices.FormattingEnabled = true;
            this.listBoxDevices.Location = new System.Drawing.Point(217, 33);
            this.listBoxDevices.Name = "listBoxDevices";
            this.listBoxDevices.Size = new System.Drawing.Size(191, 43);
            this.listBoxDevices.TabIndex = 3;
            this.listBoxDevices.Visible = false;
            this.listBoxDevices.SelectedIndexChanged += new System.EventHandler(this.listBoxDevices_SelectedIndexChanged);
            // 
            // rbCustom
            // 
            this.rbCustom.AutoSize = true;
            this.rbCustom.Location = new System.Drawing.Point(13, 56);
            this.rbCustom.Name = "rbCustom";
            this.rbCustom.Size = new System.Drawing.Size(107, 17);
            this.rbCustom.TabIndex = 2;
            this.rbCustom.Text = "Select the device";
            this.rbCustom.UseVisualStyleBackColor = true;
            this.rbCustom.CheckedChanged += new System.EventHandler(this.rbCustom_CheckedChanged);
            // 
            // rbTarget
            // 
            this.rbTarget.AutoSize = true;
            this.rbTarget.Location = new System.Drawing.Point(13, 33);
            this.rbTarget.Name = "rbTarget";
            this.rbTarget.Size = new System.Drawing.Size(185, 17);
            this.rbTarget.TabIndex = 0;
            this.rbTarget.Text = "Generate from source device info";
            this.rbTarget.UseVisualStyleBackColor = true;
            this.rbTarget.CheckedChanged += new System.EventHandler(this.rbTarget_CheckedChanged);
            // 
            // groupBox3
            // 
            this.groupBox3.Controls.Add(this.labelSource);
            this.groupBox3.Location = new System.Drawing.Point(12, 72);
            this.groupBox3.Name = "groupBox3";
            this.groupBox3.Size = new System.Drawing.Size(441, 77);
            this.groupBox3.TabIndex = 3;
            this.groupBox3.TabStop = false;
            this.groupBox3.Text = "Source Device";
            // 
            // labelSource
            // 
            this.labelSource.AutoSize = true;
            this.labelSource.Location = new System.Drawing.Point(11, 20);
            this.labelSource.Name = "labelSource";
            this.labelSource.Size = new System.Drawing.Size(39, 13);
            this.labelSource.TabIndex = 0;
            this.labelSource.Text = "Details";
            // 
            // headerSelect
            // 
            this.headerSelect.BackColor = System.Drawing.SystemColors.Control;
            this.headerSelect.CausesValidation = false;
            this.headerSelect.Description = "Choose the destionation device from the options provided and then click \'Next\' fo" +
                "r conversion.";
            this.headerSelect.Dock = System.Windows.Forms.DockStyle.Top;
            this.headerSelect.Image = ((System.Drawing.Image)(resources.GetObject("headerSelect.Image")));
            this.headerSelect.Location = new System.Drawing.Point(0, 0);
            this.headerSelect.Name = "headerSelect";
            this.headerSelect.Size = new System.Drawing.Size(465, 64);
            this.headerSelect.TabIndex = 2;
            this.headerSelect.Title = "Confirm the Conversion";
            // 
            // wpBrowse
            // 
            this.wpBrowse.Controls.Add(this.groupBox1);
            this.wpBrowse.Controls.Add(this.headerBrowse);
            this.wpBrowse.Dock = System.Windows.Forms.DockStyle.Fill;
            this.wpBrowse.IsFinishPage = false;
            this.wpBrowse.Location = new System.Drawing.Point(0, 0);
            this.wpBrowse.Name = "wpBrowse";
            this.wpBrowse.Size = new System.Drawing.Size(465, 273);
            this.wpBrowse.TabIndex = 2;
            this.wpBrowse.CloseFromNext += new ControlLib.PageEventHandler(this.wpBrowse_CloseFromNext);
            this.wpBrowse.ShowFromBack += new System.EventHandler(this.wpBrowse_ShowFromBack);
            this.wpBrowse.ShowFromNext += new System.EventHandler(this.wpBrowse_ShowFromNext);
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.textBoxSourcePath);
            this.groupBox1.Controls.Add(this.buttonOpen);
            this.groupBox1.Location = new System.Drawing.Point(21, 116);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(428, 101);
            this.groupBox1.TabIndex = 8;
            this.groupBox1.TabStop = false;
            // 
            // textBoxSourcePath
            // 
            this.textBoxSourcePath.Location = new System.Drawing.Point(18, 63);
            this.textBoxSourcePath.Name = "textBoxSourcePath";
            this.textBoxSourcePath.Size = new System.Drawing.Size(386, 21);
            this.textBoxSourcePath.TabIndex = 9;
            // 
            // buttonOpen
            // 
            this.buttonOpen.Location = new System.Drawing.Point(18, 22);
            this.buttonOpen.Name = "buttonOpen";
            this.buttonOpen.Size = new System.Drawing.Size(386, 23);
            this.buttonOpen.TabIndex = 8;
            this.buttonOpen.Text = "Browse...";
            this.buttonOpen.UseVisualStyleBackColor = true;
            this.buttonOpen.Click += new System.EventHandler(this.button1_Click);
            // 
            // headerBrowse
            // 
            this.headerBrowse.BackColor = System.Drawing.SystemColors.Control;
            this.headerBrowse.CausesValidation = false;
            this.headerBrowse.Description = "Select the MW2 file to be converted, then hit \'Next\' to convert.";
            this.headerBrowse.Dock = System.Windows.Forms.DockStyle.Top;
            this.headerBrowse.Image = ((System.Drawing.Image)(resources.GetObject("headerBrowse.Image")));
            this.headerBrowse.Location = new System.Drawing.Point(0, 0);
            this.headerBrowse.Name = "headerBrowse";
            this.headerBrowse.Size = new System.Drawing.Size(465, 64);
            this.headerBrowse.TabIndex = 1;
            this.headerBrowse.Title = "Select the MW2 Script";
            // 
            // wpStart
            // 
            this.wpStart.Controls.Add(this.infoPageStart);
            this.wpStart.Dock = System.Windows.Forms.DockStyle.Fill;
            this.wpStart.IsFinishPage = false;
            this.wpStart.Location = new System.Drawing.Point(0, 0);
            this.wpStart.Name = "wpStart";
            this.wpStart.Size = new System.Drawing.Size(465, 273);
            this.wpStart.TabIndex = 6;
            // 
            // infoPageStart
            // 
            this.infoPageStart.BackColor = System.Drawing.Color.White;
            this.infoPageStart.Dock = System.Windows.Forms.DockStyle.Fill;
            this.infoPageStart.Image = ((System.Drawing.Image)(resources.GetObject("infoPageStart.Image")));
            this.infoPageStart.Location = new System.Drawing.Point(0, 0);
            this.infoPageStart.Name = "infoPageStart";
            this.infoPageStart.PageText = "This wizard enables you to convert a MW2 device script to a MW3 device script.";
            this.infoPageStart.PageTitle = "MW2 - MW3 Script Conversion Wizard";
            this.infoPageStart.Size = new System.Drawing.Size(465, 273);
            this.infoPageStart.TabIndex = 2;
            // 
            // wpFinish
            // 
            this.wpFinish.Controls.Add(this.infoPage1);
            this.wpFinish.Dock = System.Windows.Forms.DockStyle.Fill;
            this.wpFinish.IsFinishPage = true;
            this.wpFinish.Location = new System.Drawing.Point(0, 0);
            this.wpFinish.Name = "wpFinish";
            this.wpFinish.Size = new System.Drawing.Size(465, 273);
            this.wpFinish.TabIndex = 5;
            // 
            // infoPage1
            // 
            this.infoPage1.BackColor = System.Drawing.Color.White;
            this.infoPage1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.infoPage1.Image = ((System.Drawing.Image)(resources.GetObject("infoPage1.Image")));
            this.infoPage1.Location = new System.Drawing.Point(0, 0);
            this.infoPage1.Name = "infoPage1";
            this.infoPage1.PageText = "You successfully converted the MW2 script to a MW3 Script.";
            this.infoPage1.PageTitle = "MW2 - MW3 Script Conversion Wizard";
            this.infoPage1.Size = new System.Drawing.Size(465, 273);
            this.infoPage1.TabIndex = 3;
            this.infoPage1.Load += new System.EventHandler(this.infoPage1_Load);
            // 
            // ScriptConverter
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(465, 321);
            this.Controls.Add(this.wizardCoverter);
            this.Name = "ScriptConverter";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Script Conversion Wizard";
            this.Load += new System.EventHandler(this.ScriptConverter_Load);
            this.Shown += new System.EventHandler(this.ScriptConverter_Shown);
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.ScriptConverter_FormClosed);
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.ScriptConverter_FormClosing);
            this.wizardCoverter.ResumeLayout(false);
            this.wpReport.ResumeLayout(false);
            this.wpReport.PerformLayout();
            this.wpConfirm.ResumeLayout(false);
            this.groupBoxDestination.ResumeLayout(false);
            this.groupBoxDestination.PerformLayout();
            this.groupBox3.ResumeLayout(false);
            this.groupBox3.PerformLayout();
            this.wpBrowse.ResumeLayout(false);
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.wpStart.ResumeLayout(false);
            this.wpFinish.ResumeLayout(false);
            this.ResumeLayout(false);

        }
    }
}
