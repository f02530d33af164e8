/*
 * Builds the byte maps for outgoing device reports and routes incoming key, analog and string
 * events to each device's script interface. Each LookupOutputReport overload fills a SortedList
 * keyed by byte position. It starts with the report ID byte and the fixed bytes listed for the
 * named report in the device's OutputType; the PID-based overloads do this only once a matching
 * device is found. It then adds report-specific bytes taken from the device's control lists, from
 * the ControlBytes elements of the device's XML config file, or from the arguments. XKeyHit,
 * XKeyAnalog and XKeyString hand events to a ScriptAction on a new background thread, while the
 * Virtual variants call the script interface directly on the caller's thread. GetInputReportType
 * classifies a raw input buffer by testing it against per-report byte rules, using EvaluateString
 * for comparison rules.
 */
namespace MW3
{
    using ControlLib;
    using Interfaces;
    using Microsoft.JScript;
    using Convert = System.Convert;
    using Microsoft.VisualBasic;
    using PIEHid32Net;
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Drawing;
    using System.IO.Ports;
    using System.Linq;
    using System.Runtime.CompilerServices;
    using System.Security.Authentication;
    using System.Security.Cryptography;
    using System.Security.Cryptography.X509Certificates;
    using System.Text;
    using System.Threading;
    using System.Windows.Forms;
    using System.Xml.Linq;
    using System.Xml.XPath;

    public partial class FormMain : Form, PIEDataHandler, PIEErrorHandler, Interfaces.MW3
    {
        /// <summary>
        /// General overload: CID, state and value mean different things per report. They can be
        /// control IDs to light, intensity values, a color, an on/off flag or a data byte.
        /// SortedList.Add throws ArgumentException when a position is already present, so branches
        /// that use Add rely on config positions not repeating fixed ones. Branches that check
        /// ContainsKey first keep the existing value instead.
        /// </summary>
        private SortedList<byte, byte> LookupOutputReport(XKDevice xkd, List<int> CID, byte state, byte value, OutputReport r)
        {
            // Find all the Output Bytes, including the report ID byte. Create a sorted list of static bytes.
            SortedList<byte, byte> reportArray = new SortedList<byte, byte>();

            // add static report ID and future byte values
            reportArray.Add(xkd.OutputType.ReportIDByte, xkd.OutputType.ReportValue);

            // Only the OutputReport entry whose key equals the enum name of r contributes fixed
            // bytes.
            foreach (KeyValuePair<string, List<OutputByte>> o in xkd.OutputType.OutputReport)
            {
                if (o.Key == r.ToString())
                {
                    foreach (OutputByte b in o.Value)
                    {
                        // A negative Byte or Value marks a slot that is not fixed; the branches
                        // below fill those slots.
                        if (b.Byte > -1 && b.Value > -1)
                            reportArray.Add((byte)b.Byte, (byte)b.Value);
                    }
                }
            }

            // some reports need special look up tables
            if (r == OutputReport.SetLed)
            {
                // Every LED whose CID was requested sets its bit in its byte; LEDs not in CID are
                // left at 0.
                foreach (XKLed x in xkd.XKControl.XKled)
                {
                    if (CID.Count() > 0 && CID.Contains(x.CID))
                    {
                        byte byteIndex = (byte)x.Byte;
                        // The bit number becomes a mask, e.g. Bit 3 gives 2^3 = 8.
                        byte byteValue = (byte)Math.Pow(2, x.Bit);
                        // The first LED in a byte creates the entry and later ones add their mask.
                        // For example, LEDs on bits 0 and 2 of the same byte give 1 + 4 = 5.
                        if (!reportArray.ContainsKey(byteIndex))
                            reportArray.Add(byteIndex, byteValue);
                        else
                        {
                            byte existingByte = reportArray[byteIndex];
                            existingByte += byteValue;
                            reportArray[byteIndex] = existingByte;
                        }
                    }
                }
            }
            else if (r == OutputReport.SetDigOutput)
            {
                // Same bit-mask accumulation as the LED branch, applied to digital outputs.
                foreach (XKDigiOut d in xkd.XKControl.XKdigiout)
                {
                    // XKDigiOut objs that don't have a CID defined are ignored
                    if (CID.Count() > 0 && CID.Contains(d.CID))
                    {
                        byte byteIndex = (byte)d.Byte;
                        byte byteValue = (byte)Math.Pow(2, d.Bit);
                        if (!reportArray.ContainsKey(byteIndex))
                            reportArray.Add(byteIndex, byteValue);
                        else
                        {
                            byte existingByte = reportArray[byteIndex];
                            existingByte += byteValue;
                            reportArray[byteIndex] = existingByte;
                        }
                    }
                }
            }
            else if (r == OutputReport.SetBacklightIntensity)
            {
                // The config file is read from disk on every call and is not cached.
                XElement config = XElement.Load(xkd.Path_config);
                var query = from c in config.Elements("Output").Elements(r.ToString()).Elements("ControlBytes") select c;
                // Here CID carries intensity values, not control IDs, matched by order to the
                // ControlBytes elements. CID needs at least as many entries as there are elements,
                // or CID[i] throws. For example, CID {255, 128} puts 255 at the first element's
                // byte and 128 at the second's.
                for (int i = 0; i < query.Count(); i++)
                {
                    byte byteIndex = Convert.ToByte(query.ElementAt(i).Attribute("Byte").Value);
                    byte byteValue = (byte)CID[i];
                    // A position already set by the report ID or a fixed byte keeps its existing
                    // value.
                    if (!reportArray.ContainsKey(byteIndex))
                        reportArray.Add(byteIndex, byteValue);
                }
            }
            else if (r == OutputReport.BacklightRows)
            {
                XElement config = XElement.Load(xkd.Path_config);
                var query = from c in config.Elements("Output").Elements(r.ToString()).Elements("ControlBytes") select c;
                // value 1 switches the configured rows on and 0 switches them off; any other value
                // adds nothing beyond the fixed bytes.
                if (value == 1)
                {
                    foreach (XElement element in query)
                    {
                        // The element named Color receives state as the color byte; every other
                        // element is a row bit.
                        if (element.Attribute("Name").Value == "Color")
                        {
                            byte byteIndex = Convert.ToByte(element.Attribute("Byte").Value);
                            byte byteValue = state;
                            if (!reportArray.ContainsKey(byteIndex))
                                reportArray.Add(byteIndex, byteValue);
                        }
                        else
                        {
                            byte byteIndex = Convert.ToByte(element.Attribute("Byte").Value);
                            // Row bits that share a byte are summed, e.g. bits 1 and 3 give 2 + 8
                            // = 10. The Bit attribute must be 0–7, or Convert.ToByte throws
                            // OverflowException.
                            byte byteValue = Convert.ToByte(Math.Pow(2, Convert.ToDouble(element.Attribute("Bit").Value)));
                            if (!reportArray.ContainsKey(byteIndex))
                                reportArray.Add(byteIndex, byteValue);
                            else
                                reportArray[byteIndex] += byteValue;
                        }
                    }
                }
                else if (value == 0)
                {
                    foreach (XElement element in query)
                    {
                        if (element.Attribute("Name").Value == "Color")
                        {
                            byte byteIndex = Convert.ToByte(element.Attribute("Byte").Value);
                            byte byteValue = state;
                            if (!reportArray.ContainsKey(byteIndex))
                                reportArray.Add(byteIndex, byteValue);
                        }
                        else
                        {
                            byte byteIndex = Convert.ToByte(element.Attribute("Byte").Value);
                            // Turning rows off writes 0. Adding 0 to a byte already present leaves
                            // it unchanged.
                            byte byteValue = 0;
                            if (!reportArray.ContainsKey(byteIndex))
                                reportArray.Add(byteIndex, byteValue);
                            else
                                reportArray[byteIndex] += byteValue;
                        }
                    }
                }
            }
            else if (r == OutputReport.EnableScrLk)
            {
                // A state of 1 sets each configured bit; any other state writes 0 at that byte.
                XElement config = XElement.Load(xkd.Path_config);
                var query = from c in config.Elements("Output").Elements(r.ToString()).Elements("ControlBytes") select c;
                foreach (XElement e in query)
                {
                    if (state == 1)
                        reportArray.Add(Convert.ToByte(e.Attribute("Byte").Value), Convert.ToByte(Math.Pow(2, Convert.ToDouble(e.Attribute("Bit").Value))));
                    else
                        reportArray.Add(Convert.ToByte(e.Attribute("Byte").Value), 0);
                }
            }
            else if (r == OutputReport.SetBacklightP3)
            {
                // An empty CID list returns an empty map, without even the report ID byte.
                if (CID.Count() > 0)
                {
                    foreach (XKBacklight bl in xkd.XKControl.XKbacklight)
                    {
                        // Backlights are visited in list order. Those with no CID (0 or less) get
                        // state at their byte. The first one with a requested positive CID writes
                        // its own Val and ends the loop, so later entries are not visited.
                        if (bl.CID > 0 && CID.Contains(bl.CID))
                        {
                            byte byteIndex = (byte)bl.Byte;
                            byte byteValue = (byte)bl.Val;
                            if (!reportArray.ContainsKey(byteIndex))
                                reportArray.Add(byteIndex, byteValue);
                            break;
                        }
                        else if (bl.CID <= 0)
                        {
                            byte byteIndex = (byte)bl.Byte;
                            byte byteValue = state;
                            if (!reportArray.ContainsKey(byteIndex))
                                reportArray.Add(byteIndex, byteValue);
                        }
                    }
                }
                else
                    reportArray = new SortedList<byte, byte>();
            }
            else if (r == OutputReport.SetBacklight)
            {
                // XKBacklight obj that don't have a CID defined are ignored
                if (CID.Count() > 0)
                {
                    // Backlights whose CID is 0 or less never match here. Matching ones accumulate
                    // bit masks per byte, as in the LED branch.
                    foreach (XKBacklight bl in xkd.XKControl.XKbacklight)
                    {
                        if (bl.CID > 0 && CID.Contains(bl.CID))
                        {
                            byte byteIndex = (byte)bl.Byte;
                            byte byteValue = (byte)Math.Pow(2, bl.Bit);
                            if (!reportArray.ContainsKey(byteIndex))
                                reportArray.Add(byteIndex, byteValue);
                            else
                            {
                                byte existingByte = reportArray[byteIndex];
                                existingByte += byteValue;
                                reportArray[byteIndex] = existingByte;
                            }
                        }
                    }
                }
            }
            else if (r == OutputReport.SetTimeStamp)
            {
                // Same on/off bit pattern as EnableScrLk: state 1 sets each configured bit,
                // otherwise 0.
                XElement config = XElement.Load(xkd.Path_config);
                var query = from c in config.Elements("Output").Elements(r.ToString()).Elements("ControlBytes") select c;

                foreach (XElement e in query)
                {
                    if (state == 1)
                        reportArray.Add(Convert.ToByte(e.Attribute("Byte").Value), Convert.ToByte(Math.Pow(2, Convert.ToDouble(e.Attribute("Bit").Value))));
                    else
                        reportArray.Add(Convert.ToByte(e.Attribute("Byte").Value), 0);
                }
            }
            else if (r == OutputReport.SetUID)
            {
                // Every configured ControlBytes position receives the same value.
                XElement config = XElement.Load(xkd.Path_config);
                var query = from c in config.Elements("Output").Elements(r.ToString()).Elements("ControlBytes") select c;

                foreach (XElement e in query)
                    reportArray.Add(Convert.ToByte(e.Attribute("Byte").Value), value);
            }
            else if (r == OutputReport.SaveBLState)
            {
                // Every configured position is set to 1.
                XElement config = XElement.Load(xkd.Path_config);
                var query = from c in config.Elements("Output").Elements(r.ToString()).Elements("ControlBytes") select c;

                foreach (XElement e in query)
                    reportArray.Add(Convert.ToByte(e.Attribute("Byte").Value), 1);
            }
            else if (r == OutputReport.WriteLCD)
            {
                // Only the Option byte is changed. Other bytes come from the fixed-byte pass
                // above.
                foreach (KeyValuePair<string, List<OutputByte>> o in xkd.OutputType.OutputReport)
                {
                    if (o.Key == r.ToString())
                    {
                        foreach (OutputByte b in o.Value)
                        {
                            if (b.Name == "Option")
                            {
                                // Indexer assignment replaces any fixed Option value instead of
                                // throwing. A value outside '1'..'<' (49..60) leaves the byte as
                                // it was.
                                if (value >= (byte)'1' && value <= (byte)'<') // 12 pre-saved messages 
                                    reportArray[(byte)b.Byte] = value;

                            }
                        }
                    }
                }
            }
            else if (r == OutputReport.ShowPreSavedMessage)
            {
                // Every configured position receives value as the message selector.
                XElement config = XElement.Load(xkd.Path_config);
                var query = from c in config.Elements("Output").Elements(r.ToString()).Elements("ControlBytes") select c;

                foreach (XElement e in query)
                    reportArray.Add(Convert.ToByte(e.Attribute("Byte").Value), value);
            }
            else if (r == OutputReport.EnableDisableReader)
            {
                // enable or disable full time, Option defined banking byte
                byte optionValue = 0;
                // If no entry named Option is listed, the value is written at position 0.
                byte option = 0;
                string s = null;
                // A state of 1 selects the entry named Enable; any other state selects Disable.
                if (state == 1)// enable
                    s = "Enable";
                else
                    s = "Disable";
                foreach (KeyValuePair<string, List<OutputByte>> o in xkd.OutputType.OutputReport)
                {
                    if (o.Key == r.ToString())
                    {
                        foreach (OutputByte b in o.Value)
                        {
                            if (b.Name == "Option")
                                option = (byte)b.Byte;
                            // The chosen entry's Value is written at the Option entry's Byte. For
                            // example, Option at Byte 2 and Enable with Value 1 give {2: 1}.
                            if (b.Name == s)
                                optionValue = (byte)b.Value;

                        }
                    }
                }
                reportArray.Add(option, optionValue);
            }
            else if (r == OutputReport.ControlBeep)
            {
                // value is written unchanged at the Option position, which defaults to 0 if none
                // is listed.
                byte option = 0;
                foreach (KeyValuePair<string, List<OutputByte>> o in xkd.OutputType.OutputReport)
                {
                    if (o.Key == r.ToString())
                    {
                        foreach (OutputByte b in o.Value)
                        {
                            if (b.Name == "Option")
                                option = (byte)b.Byte;
                        }
                    }
                }
                reportArray.Add(option, value);

            }
            else if (r == OutputReport.SetReportRate)
            {
                // Every configured position receives value as the rate setting.
                XElement config = XElement.Load(xkd.Path_config);
                var query = from c in config.Elements("Output").Elements(r.ToString()).Elements("ControlBytes") select c;

                foreach (XElement e in query)
                    reportArray.Add(Convert.ToByte(e.Attribute("Byte").Value), value);
            }

            return reportArray;

        }
        /// <summary>
        /// Mode overload: after the shared fixed-byte pass, SetMode writes Reflector as 0, Hardware
        /// as 1 and Software as 2 at each configured ControlBytes position. Other modes add
        /// nothing.
        /// </summary>
        private SortedList<byte, byte> LookupOutputReport(XKDevice xkd, DeviceMode devmode, OutputReport r)
        {
            // Find all the Output Bytes, including the report ID byte. Create a sorted list of static bytes.
            SortedList<byte, byte> reportArray = new SortedList<byte, byte>();

            // add static report ID and future byte values
            reportArray.Add(xkd.OutputType.ReportIDByte, xkd.OutputType.ReportValue);

            foreach (KeyValuePair<string, List<OutputByte>> o in xkd.OutputType.OutputReport)
            {
                if (o.Key == r.ToString())
                {
                    foreach (OutputByte b in o.Value)
                    {
                        if (b.Byte > -1 && b.Value > -1)
                            reportArray.Add((byte)b.Byte, (byte)b.Value);
                    }
                }
            }
            if (r == OutputReport.SetMode)
            {
                XElement config = XElement.Load(xkd.Path_config);
                var query = from c in config.Elements("Output").Elements(r.ToString()).Elements("ControlBytes") select c;

                foreach (XElement e in query)
                {
                    // If devmode is none of the three modes, that position is simply not added.
                    if (devmode == DeviceMode.Reflector)
                        reportArray.Add(Convert.ToByte(e.Attribute("Byte").Value), 0);
                    else if (devmode == DeviceMode.Hardware)
                        reportArray.Add(Convert.ToByte(e.Attribute("Byte").Value), 1);
                    else if (devmode == DeviceMode.Software)
                        reportArray.Add(Convert.ToByte(e.Attribute("Byte").Value), 2);
                }
            }

            return reportArray;
        }
        /// <summary>
        /// Keyboard overload: looks up the device by PID in XKdevices instead of taking it
        /// directly. HID key positions come from config elements whose Name contains HID, in
        /// document order, and any other element gives the modifier position. HIDcodes are decimal
        /// strings paired by index with those positions, so there must not be more codes than HID
        /// positions.
        /// </summary>
        private SortedList<byte, byte> LookupOutputReport(int PID, SortedList<string, byte> OtherBytes, List<string> HIDcodes, byte modifier, OutputReport r)
        {
            // Find all the Output Bytes, including the report ID byte. Create a sorted list of static bytes.
            SortedList<byte, byte> reportArray = new SortedList<byte, byte>();
            List<string> HIDbytes = new List<string>();
            // Stays -1 if no device matches or no modifier element is found; the byte cast then
            // turns it into position 255.
            sbyte modIndex = -1;

            foreach (XKDevice d in XKdevices)
            {
                // DevID 0 or above marks an entry for a device that is present.
                if (d.PID == PID && d.DevID >= 0)// only want values populated
                {
                    // add static report ID and future byte values
                    reportArray.Add(d.OutputType.ReportIDByte, d.OutputType.ReportValue);

                    foreach (KeyValuePair<string, List<OutputByte>> o in d.OutputType.OutputReport)
                    {
                        if (o.Key == r.ToString())
                        {
                            foreach (OutputByte b in o.Value)
                            {
                                if (b.Byte > -1 && b.Value > -1)
                                    reportArray.Add((byte)b.Byte, (byte)b.Value);
                            }
                        }
                    }
                    // get HID bytes
                    if (r == OutputReport.SendKB)
                    {
                        XElement config = XElement.Load(d.Path_config);
                        var query = from c in config.Elements("Output").Elements(r.ToString()).Elements("ControlBytes") select c;

                        foreach (XElement e in query)
                        {
                            if (e.Attribute("Name").Value.Contains("HID"))
                                HIDbytes.Add(e.Attribute("Byte").Value);
                            else
                                modIndex = Convert.ToSByte(e.Attribute("Byte").Value);
                        }
                    }
                    // Only the first present device with this PID is used.
                    break;// ends look for PID
                }
            }
            // The modifier byte is added even when no device matched, so the map always holds this
            // entry.
            reportArray.Add((byte)modIndex, modifier);
            for (int i = 0; i < HIDcodes.Count(); i++)
            {
                // Example: HID positions {"3","4"} with codes {"4","5"} give {3: 4, 4: 5}.
                reportArray.Add(Convert.ToByte(HIDbytes[i]), Convert.ToByte(HIDcodes[i]));
            }
            return reportArray;
        }
        /// <summary>
        /// Joystick overload: axes, hat and a single button byte are placed at positions read from
        /// the config's SendJoy ControlBytes for the first present device with this PID.
        /// </summary>
        private SortedList<byte, byte> LookupOutputReport(int PID, sbyte x, sbyte y, sbyte z, List<byte> buttons, byte hat, OutputReport r)
        {
            // Find all the Output Bytes, including the report ID byte. Create a sorted list of static bytes.
            SortedList<byte, byte> reportArray = new SortedList<byte, byte>();
            // Collects the Bit of each Button element in document order; button numbers in buttons
            // index into it starting at 1.
            List<byte> BitIndexArray = new List<byte>();
            // Stays -1 if no Button element is found; the byte cast then gives position 255.
            sbyte ButtonIndex = -1;
            byte joyButtonByte = 0;

            foreach (XKDevice d in XKdevices)
            {
                if (d.PID == PID && d.DevID >= 0)// populated only
                {
                    // add static report ID and future byte values
                    reportArray.Add(d.OutputType.ReportIDByte, d.OutputType.ReportValue);

                    foreach (KeyValuePair<string, List<OutputByte>> o in d.OutputType.OutputReport)
                    {
                        if (o.Key == r.ToString())
                        {
                            foreach (OutputByte b in o.Value)
                            {
                                if (b.Byte > -1 && b.Value > -1)
                                    reportArray.Add((byte)b.Byte, (byte)b.Value);
                            }
                        }
                    }
                    // get joystick bytes
                    if (r == OutputReport.SendJoy)
                    {
                        // BlockCopy reinterprets the signed axes as raw bytes, e.g. -1 becomes 255
                        // and -128 becomes 128.
                        sbyte[] sarray = new sbyte[] { x, y, z };
                        Byte[] bb = new Byte[sarray.Length];
                        System.Buffer.BlockCopy(sarray, 0, bb, 0, sarray.Length);


                        XElement config = XElement.Load(d.Path_config);
                        var query = from c in config.Elements("Output").Elements(r.ToString()).Elements("ControlBytes") select c;

                        foreach (XElement e in query)
                        {
                            if (e.Attribute("Name").Value == "X")
                                reportArray.Add(Convert.ToByte(e.Attribute("Byte").Value), bb[0]);
                            else if (e.Attribute("Name").Value == "Y")
                                reportArray.Add(Convert.ToByte(e.Attribute("Byte").Value), bb[1]);
                            else if (e.Attribute("Name").Value == "Z")
                                reportArray.Add(Convert.ToByte(e.Attribute("Byte").Value), bb[2]);
                            else if (e.Attribute("Name").Value.Contains("Button"))// to allow 8 or 12 buttons
                            {
                                // Each Button element overwrites ButtonIndex, so the last one's
                                // byte is used for all buttons. All button bits are therefore
                                // taken to share one byte.
                                ButtonIndex = Convert.ToSByte(e.Attribute("Byte").Value);
                                BitIndexArray.Add(Convert.ToByte(e.Attribute("Bit").Value));
                            }
                            else if (e.Attribute("Name").Value == "Hat")
                                reportArray.Add(Convert.ToByte(e.Attribute("Byte").Value), hat);
                        }
                    }
                    break; // ends look for PID
                }
            } // foreach dev
            foreach (byte i in buttons)
            {
                // Example: bits {0,1,2,3} with buttons {1,3} give 2^0 + 2^2 = 5. A button number
                // of 0 or beyond the list throws.
                joyButtonByte += (byte)Math.Pow(2, BitIndexArray[i - 1]);
            }
            // The button byte is always added, as 0 when no buttons are pressed.
            reportArray.Add((byte)ButtonIndex, joyButtonByte);

            return reportArray;
        }

        /// <summary>
        /// Routes a key press or release either to the programming UI or to the device's script.
        /// The UI path only shows the macro panel for an unrestricted key on the device currently
        /// displayed. Events that are restricted, come from another device, or arrive while the
        /// main form is not in use go to the script instead.
        /// </summary>
        public void XKeyHit(XKDevice device, int cid, bool state, long timestamp)
        {
          
            bool restricted = false;
            Form form = Form.ActiveForm;
            bool wronglySelectedXKInFormMainUI = false;

            // The UI path applies when the main form is active outside large-key-set mode, or when
            // no form is active while programming is on.
            if ((form != null && form.Name == "FormMain" && !largeKeySetMode) || (form == null && programming))
          
            {
                // in mainform capture ui mode, respond only to xkey devices that are being programmed, ignores 
                // other xkey devices that don't match properties setting this mode
                if (device.PID == IM.actDevPID && device.UID == IM.actDevUID && device.DevID == IM.actDevID)// if we're looking at a UI page of the same device that generated the xkey message
                {
                    // In restricted programming mode the key is not captured, and the event falls
                    // through to the script.
                    if (progMode == ProgrammingMode.Restricted)
                        restricted = true;
                    else
                    {
                        // Looks up the button on the displayed device by CID; a null result means
                        // neither the panel nor the script is run.
                        XKButton btn = GetXKButtonByCID(IM.actDevPID, IM.actDevUID, true, (ushort)cid);
                        if (btn != null)
                        {
                            if (!btn.Restricted)
                            {
                                // Only the press (state true) opens the macro panel; the matching
                                // release does nothing here.
                                if (state)// up/down
                                {
                                    IM.PaintUpdate();// in case a key is already in capture mode, stop
                                    IMFull.PaintUpdate();
                                    // Opens the macro editor for the pressed button, with empty
                                    // strings for the remaining two arguments.
                                    SetMacroPanel(device.PID, device.UID, device.DevID, btn.Name, "", "");
                                }
                                // ignore up messages
                            }
                            else if (btn.Restricted)
                            {
                                // A restricted key repaints the displays and is marked for script
                                // handling.
                                IM.PaintUpdate();
                                IMFull.PaintUpdate();
                                restricted = true;
                            }
                        }
                    }
                }
                else
                    wronglySelectedXKInFormMainUI = true; // ignore messages    
            } 
            // && binds tighter than ||. The script runs when the main form is not active and
            // neither large-key-set mode nor programming is on, or when the UI path marked the
            // event restricted or from another device.
            if ((form == null || form.Name != "FormMain") && (!largeKeySetMode && !programming) || restricted ||  wronglySelectedXKInFormMainUI)
            {
                if (device.ScriptInterface != null)
                {
                    // Each event gets its own thread, so this method returns without waiting for
                    // the script. IsBackground keeps these threads from holding the process open.
                    ScriptAction a = new ScriptAction(device, cid, state, null, null, timestamp);
                    Thread thr = new Thread(new ThreadStart(a.DoWork));
                    thr.IsBackground = true;
                    // The name records PID, UID, CID and state so the thread can be identified
                    // while it runs.
                    thr.Name = device.PID+"/"+device.UID+"/"+cid+"/"+state;
                    thr.Start();
                }
            }
        }

        /// <summary>
        /// Errors from sending or from the progress bar go to the error log.
        /// </summary>
        private void SendLEDSausage(XKDevice device, List<string> messages, bool read)
        {
            try
            {
                // The device object is found by DevID in PIEdevices. If the send throws, the
                // progress bar is not started.
                PIEdevices[device.DevID].SendLEDSausage();
                StartProgressBar(this, device, messages, read);
            }
            catch (Exception ex)
            {
                ErrorLog.ErrorRoutine(ErrLogType, ex, true);
            }
        }

        /// <summary>
        /// Sends analog values to the script on a new background thread, but only when the main
        /// form is not active and large-key-set mode is off.
        /// </summary>
        private void XKeyAnalog(XKDevice device, int cid, byte[] value, long timestamp)
        {
            bool isAnalogMap = false;
            Form form = Form.ActiveForm;
            if (form != null && form.Name == "FormMain" && !largeKeySetMode)
            {
            }

            if ((form == null || form.Name != "FormMain") && !largeKeySetMode || isAnalogMap)
            {
                if (device.ScriptInterface != null)
                {
                    // Raw bytes are widened to ints for the script, and state is passed as false
                    // because analog events have no up or down.
                    ScriptAction a = new ScriptAction(device, cid, false, ByteArrayToIntArray(value), null, timestamp);
                    Thread thr = new Thread(new ThreadStart(a.DoWork));
                    thr.IsBackground = true;
                    thr.Name = device.PID+"/"+cid;
                    thr.Start();
                }
            }
        }
        /// <summary>
        /// Each byte maps to an int in 0–255 at the same index; an empty array gives an empty
        /// array.
        /// </summary>
        private int[] ByteArrayToIntArray(byte[] _byte)
        {
            int[] _int = new int[_byte.Count()];
            for (int i = 0; i < _byte.Count(); i++)
            {
                _int[i] = Convert.ToInt32(_byte[i]);
            }
            return _int;
        }
        /// <summary>
        /// Unlike the key and analog paths, this runs the script regardless of which form is
        /// active.
        /// </summary>
        private void XKeyString(XKDevice device, int cid, byte[] value, long timestamp)
        {

            // Encoding.ASCII turns bytes above 127 into '?'.
            string s = Encoding.ASCII.GetString(value);

            if (device.ScriptInterface != null)
            {
                ScriptAction a = new ScriptAction(device, cid, false, null, s, timestamp);
                Thread thr = new Thread(new ThreadStart(a.DoWork));
                thr.IsBackground = true;
                thr.Name = device.PID + "/" + cid;
                thr.Start();
            }
        }
        /// <summary>
        /// Virtual events call the script synchronously on the caller's thread, passing
        /// timercounter and zeros for the last two arguments.
        /// </summary>
        private void XKeyHitVirtual(XKDevice device, int cid, bool state, int timercounter)
        {
            if (device.ScriptInterface != null)
            {
                device.ScriptInterface.XKEvent(cid, state, timercounter,0, 0);
            }
        }
        /// <summary>
        /// Same direct call as XKeyHitVirtual, for analog values.
        /// </summary>
        private void XKeyAnalogVirtual(XKDevice device, int cid, int[] value, int timercounter)
        {
            if (device.ScriptInterface != null)
            {
                device.ScriptInterface.XKAnalogEvent(cid, value, timercounter, 0, 0);
            }
        }


        /// <summary>
        /// Same direct call as XKeyHitVirtual, for string data.
        /// </summary>
        private void XKeyStringVirtual(XKDevice device, int cid, string s, int timercounter)
        {
            if (device.ScriptInterface != null)
            {
                device.ScriptInterface.XKStringEvent(cid, s, timercounter,0, 0);
            }
        }

        /// <summary>
        /// Evaluates a comparison written as "left op right" with integer operands. The operands
        /// are split at the first and last space. For example, "7 &gt; 5" returns true. An unknown
        /// operator returns false, and a non-numeric operand makes Convert.ToInt32 throw.
        /// </summary>
        private static bool EvaluateString(string s)
        {
            int operandLeft = 0;
            int operandRight = 0;

            operandLeft = Convert.ToInt32((s.Substring(0, s.IndexOf(' '))));
            operandRight = Convert.ToInt32(s.Substring(s.LastIndexOf(' ') + 1));
            // " <= " does not contain " < " because "<=" has no space after the <, so the check
            // order does not confuse the two.
            if (s.Contains(" < "))
            {
                if (operandLeft < operandRight)
                    return true;
                else
                    return false;
            }
            else if (s.Contains(" > "))
            {
                if (operandLeft > operandRight)
                    return true;
                else
                    return false;
            }
            else if (s.Contains(" <= "))
            {
                if (operandLeft <= operandRight)
                    return true;
                else
                    return false;
            }
            else if (s.Contains(" >= "))
            {
                if (operandLeft >= operandRight)
                    return true;
                else
                    return false;
            }
            else
                return false;
        }

        /// <summary>
        /// Returns the first report, in the sorted order of its name, whose rules all hold for
        /// data. Each rule maps a byte position to an exact value, a "|" list of alternatives, or a
        /// comparison such as "&gt; 5". Returns InputReport.None when no report matches.
        /// </summary>
        private static InputReport GetInputReportType(SortedList<string, SortedList<byte, string>> InputReports, byte[] data)
        {
            List<string> log = new List<string>();
            InputReport inputReport = InputReport.None;
            foreach (var report in InputReports)
            {
                foreach (var subreport in report.Value)
                {
                    // The data byte is placed in front of the rule, e.g. data[3] = 7 and rule ">
                    // 5" give "7 > 5".
                    if (subreport.Value.Contains("< ") || subreport.Value.Contains("> ") || subreport.Value.Contains("<= ") || subreport.Value.Contains(">= "))
                    {
                        if (EvaluateString(data[subreport.Key] + " " + subreport.Value) == false)
                        {
                            log.Add("None");
                            // The first failed comparison stops checking this report.
                            break;
                        }
                        else
                            log.Add(report.Key);
                    }
                    else if (subreport.Value.Contains('|'))//eg 13|14|15
                    {
                        // Example: rule "13|14|15" matches when the byte is 14; Convert.ToByte
                        // throws on a non-numeric part.
                        string[] s = subreport.Value.Split('|');
                        bool contains = false;
                        foreach (var val in s)
                        {
                            if (Convert.ToByte(val) == data[subreport.Key])
                            {
                                log.Add(report.Key);
                                contains = true;
                                break;
                            }
                        }
                        // A failed alternative list logs None but does not break, so the remaining
                        // rules are still checked before the report is rejected.
                        if (!contains)
                            log.Add("None");
                    }
                    else if (data[subreport.Key] != Convert.ToByte(subreport.Value))
                    {
                        // A mismatch on an exact-value rule rejects the report at once.
                        log.Add("None");
                        break;
                    }
                    else
                        log.Add(report.Key);
                }
                bool success = true;
                string test = "";

                // A report with no rules leaves the log empty and never matches.
                if (log.Count() < 1)
                    success = false;
                foreach (string s in log)
                {
                    if (s == "None")
                    {
                        success = false;
                        break;
                    }
                    if (test == "")
                        test = s;
                    else if (s != test)
                    {
                        success = false;
                        break;
                    }
                }
                if (success)
                {
                    // Case-insensitive parse, so the report name must equal an InputReport member
                    // apart from letter case.
                    inputReport = (InputReport)Enum.Parse(typeof(InputReport), test, true);
                    break;
                }

                // A fresh log for the next report prevents entries from a rejected report carrying
                // over.
                log = new List<string>();
            }
            return inputReport;
        }
        /// <summary>
        /// Finds the position of dev in PIEdevices by comparing with ==, or returns -1 when it is
        /// absent.
        /// </summary>
        private int PIEdevicesIndex(PIEDevice dev)
        {
            for (int i = 0; i < PIEdevices.Count(); i++)
            {
                if (PIEdevices[i] == dev)
                    return i;
            }
            return -1;
        }
    }
}
