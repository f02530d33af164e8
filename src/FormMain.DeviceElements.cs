/*
 * Copies one parsed device definition into the XKDevice record for a connected unit.
 * LoadDeviceElements first copies the header fields. It then picks the device mode and its
 * endpoint list by matching xkd.PID against the definition's modes, and falls back to the
 * hardware, software and reflector PIDs. Next it builds the input-report tables, each keyed by the
 * type name of an input section and mapping byte offset to a value string, along with the
 * timestamp byte order and the descriptor bit list. Last it builds the output-report table, one
 * list of OutputByte per command section, in definition order, so xkd.PID must be set before the
 * call.
 */
using System;
using System.Windows.Forms;
using PIEHid32Net;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace MW3
{
	public partial class FormMain : Form, PIEDataHandler, PIEErrorHandler, Interfaces.MW3
	{
		/// <summary>
		/// Fills xkd in place from device and returns nothing. It throws if a mode or endpoint name
		/// in the definition is not a DeviceMode or EndPoint member. It also throws if an input
		/// section lists the same byte offset twice, because SortedList.Add rejects duplicate keys.
		/// </summary>
		private void LoadDeviceElements(ref XKDevice xkd, Device device)
		{
			xkd.InputFields.unitIDByte = device.input.generalData.unitID.Byte; //set the unit ID byte to be recognized by the KB. This will always be the first byte
            xkd.OutputType.ReportIDByte = device.output.IDByte; //set the output report ID byte
            xkd.OutputType.ReportValue = device.output.Value; //set the output report ID value
            xkd.Type = device.Type; //Determines if the device is a 'general purpose' device(mice, joysticks, etc) or a keyboard
            xkd.Rotatable = device.Rotatable; //Determines if the layout of the keyboard can be rotated 90 degrees
            xkd.MultiKey = device.MultiKey; //Determines it the submit button has multiple keys
            xkd.DeviceName = device.Name; //Human-readable name for the device family(X-keys Pro, for example).
            xkd.MemoryCapacity = device.MemoryCapacity; //Determines the type of memory available for macros and other functions
			
            // A fresh list is created before each input section, so no two sections share a table
            // object.
            SortedList<byte, string> bytevalue;
			// Only the first mode whose PID matches is used. The break stops a later mode with the
			// same PID from setting the mode again or appending more endpoints.
			foreach (Mode mode in device.modes)
			{
				if (mode.PID == xkd.PID)
				{
					// Enum.Parse with a Type and a string is case-sensitive, so the mode name in
					// the definition must match a DeviceMode member exactly or an
					// ArgumentException is thrown.
					xkd.DeviceMode = (DeviceMode)Enum.Parse(typeof(DeviceMode), mode.Name);
					xkd.DeviceModeDisplay = mode.Display;
					foreach (Endpoint endpoint in mode.Endpoints)
					{
						// Endpoints are appended in the order the definition lists them, and each
						// ID must parse as an EndPoint member.
						EndPoint ep = (EndPoint)Enum.Parse(typeof(EndPoint), endpoint.ID);
						xkd.Endpoints.Add(ep);
					}
					break;
				}
			}
			// Runs when the mode loop left the mode Unknown with no endpoints. The PID checks go
			// hardware, then software, then reflector, so a PID shared by two of them resolves to
			// the earlier branch. A PID that matches none of the three leaves the mode Unknown and
			// the endpoint list empty.
			if (xkd.DeviceMode == DeviceMode.Unknown && xkd.Endpoints.Count() == 0)
			{
				// In hardware mode a Keyboard type gets Keyboard and Mouse, and a GeneralPurpose
				// type gets four endpoints. Any other type, GP1 for example, becomes Hardware but
				// keeps an empty endpoint list.
				if (device.HardwareModePID == xkd.PID)
				{
					xkd.DeviceMode = DeviceMode.Hardware;
					if (xkd.Type == DeviceType.Keyboard)
						xkd.Endpoints = new List<EndPoint> { EndPoint.Keyboard, EndPoint.Mouse};
					else if (xkd.Type == DeviceType.GeneralPurpose)
						xkd.Endpoints = new List<EndPoint> { EndPoint.Keyboard, EndPoint.Mouse, EndPoint.Joystick, EndPoint.SplatOutput };
				}
				else if (device.SoftwareModePID == xkd.PID)
				{
					xkd.DeviceMode = DeviceMode.Software;
					// GP1 is grouped with Keyboard here, so both get only the two Splat endpoints.
					// In the hardware branch above, GP1 gets none.
					if (xkd.Type == DeviceType.Keyboard || xkd.Type == DeviceType.GP1)
						xkd.Endpoints = new List<EndPoint> { EndPoint.SplatInput, EndPoint.SplatOutput };
					else if (xkd.Type == DeviceType.GeneralPurpose)
						xkd.Endpoints = new List<EndPoint> { EndPoint.Keyboard, EndPoint.Mouse, EndPoint.Joystick, EndPoint.SplatOutput };
				}
				else if (device.ReflectorModePID == xkd.PID)
				{
					xkd.DeviceMode = DeviceMode.Reflector;
					// Reflector mode sets the same four endpoints for every device type, without
					// checking xkd.Type.
					xkd.Endpoints = new List<EndPoint> { EndPoint.Keyboard, EndPoint.Joystick, EndPoint.SplatInput, EndPoint.SplatOutput };
				}
			}
			
			#region Input Elements
			//
			//General Data
			//
			foreach (TimeStampByte tsb in device.input.generalData.TimeStamp) //add the timestamp bytes in order
				xkd.InputFields.TimeStampData.BytesInOrder.Insert((int)tsb.Order, tsb.Byte);

			// Holds the key of the input section being processed, shared by the five loops below.
			string classname;
			// Each input table maps a byte offset to its value string. For bytes listed as 3 then
			// 1, the SortedList keeps them as 1, 3, so enumeration follows offset rather than
			// definition order.
			bytevalue = new SortedList<byte, string>(); //Input report general data
			foreach (DataTypeByte dtb in device.input.generalData.datatypebytes)
			{
				// The key is the runtime type name of the section object, not a name from the
				// definition, so it is the same on every pass of this loop.
				classname = device.input.generalData.GetType().Name;
				bytevalue.Add(dtb.Byte, dtb.Value);
				// The list object is stored on the first pass and keeps growing through later
				// Adds, so the stored table ends up holding every byte of the section. The else
				// branch reassigns that same list, or replaces a table that an earlier call on
				// this xkd left under the key.
				if (!xkd.InputType.InputReport.ContainsKey(classname))
					xkd.InputType.InputReport.Add(classname, bytevalue);
				else //The 'unitid' class in the kb2.dev file is populated for all input reports. We only need this data for GeneralData. So we override it here.
					xkd.InputType.InputReport[classname] = bytevalue;
			}
			//
			//Device state
			//
			bytevalue = new SortedList<byte, string>();

			// An empty datatypebytes list adds no key for this section, so InputReport has no
			// entry for it.
			foreach (DataTypeByte dtb in device.input.deviceState.datatypebytes)
			{
				// Same keying as general data: the type name of the deviceState object.
				classname = device.input.deviceState.GetType().Name;
				bytevalue.Add(dtb.Byte, dtb.Value);
				if (!xkd.InputType.InputReport.ContainsKey(classname))
					xkd.InputType.InputReport.Add(classname, bytevalue);
                else
                    xkd.InputType.InputReport[classname] = bytevalue;
			}
			//
			//Device descriptor
			//
			bytevalue = new SortedList<byte, string>(); //Device Descriptor
			// Descriptor bytes form their own table, separate from the bit-level entries built
			// below.
			foreach (DataTypeByte dtb in device.input.descriptor.datatypebytes)
			{
				// If two input sections share a runtime type, they map to one key, and the later
				// section's table replaces the earlier one.
				classname = device.input.descriptor.GetType().Name;
				bytevalue.Add(dtb.Byte, dtb.Value);
				if (!xkd.InputType.InputReport.ContainsKey(classname))
					xkd.InputType.InputReport.Add(classname, bytevalue);
                else
                    xkd.InputType.InputReport[classname] = bytevalue;
			}
			//
			//Eeprom Dump
			//
			bytevalue = new SortedList<byte, string>();

			// The EEPROM dump table follows the same offset-to-value pattern, and a repeated
			// offset throws here too.
			foreach (DataTypeByte dtb in device.input.dumpEeprom.datatypebytes)
			{
				classname = device.input.dumpEeprom.GetType().Name;
				bytevalue.Add(dtb.Byte, dtb.Value);
				if (!xkd.InputType.InputReport.ContainsKey(classname))
					xkd.InputType.InputReport.Add(classname, bytevalue);
                else
                    xkd.InputType.InputReport[classname] = bytevalue;
			}
			//
			//Acknowledgement
			//
			bytevalue = new SortedList<byte, string>();
			// The acknowledgement section is the last table added to InputReport.
			foreach (DataTypeByte dtb in device.input.acknowledgement.datatypebytes)
			{
				classname = device.input.acknowledgement.GetType().Name;
				bytevalue.Add(dtb.Byte, dtb.Value);
				if (!xkd.InputType.InputReport.ContainsKey(classname))
					xkd.InputType.InputReport.Add(classname, bytevalue);
                else
                    xkd.InputType.InputReport[classname] = bytevalue;
			}

			// This list is never filled or stored. The descriptor bits go straight into
			// InputFields.DescriptorData as DescriptorInfo entries.
			bytevalue = new SortedList<byte, string>(); //DescriptorData Collection
			// Each descriptor bit becomes one DescriptorInfo holding its byte, bit and name.
			// Entries keep definition order, and repeated byte and bit pairs are not merged.
			foreach (DescriptorData d in device.input.descriptor.DescriptorByte)
			{
				DescriptorInfo di = new DescriptorInfo();
				di.Bit = d.Bit;
				di.Byte = d.Byte;
				di.Name = d.Name;
				xkd.InputFields.DescriptorData.Add(di);
			}
			#endregion

			#region Output Elements
			//
			//SetLED
			//
			foreach (CommandByte cb in device.output.SetLed.CommandBytes)
			{
				// Unlike the input tables, output commands keep every CommandByte in a List in
				// listing order, with no duplicate check. For example, if SetLed lists offsets 1
				// and 2, the first pass creates the list [1] and the second appends 2 to give [1,
				// 2].
				string nameClass = device.output.SetLed.GetType().Name;
				if (!xkd.OutputType.OutputReport.ContainsKey(nameClass))
					xkd.OutputType.OutputReport.Add(nameClass, new List<OutputByte>() { new OutputByte(cb.Byte, cb.Value, cb.Name) });
				else
					xkd.OutputType.OutputReport[nameClass].Add(new OutputByte(cb.Byte, cb.Value, cb.Name));
			}
			//
			//SetUID
			//
			foreach (CommandByte uid in device.output.SetUID.CommandBytes)
			{
				// Same pattern as SetLed, keyed by the SetUID section's runtime type name.
				string nameClass = device.output.SetUID.GetType().Name;
				if (!xkd.OutputType.OutputReport.ContainsKey(nameClass))
					xkd.OutputType.OutputReport.Add(nameClass, new List<OutputByte>() { new OutputByte(uid.Byte, uid.Value, uid.Name) });
				else
					xkd.OutputType.OutputReport[nameClass].Add(new OutputByte(uid.Byte, uid.Value, uid.Name));
			}
			//
			//SetTimestamp
			//
			foreach (CommandByte ts in device.output.SetTimeStamp.CommandBytes)
			{
				// An empty CommandBytes list leaves no entry for that command in OutputReport.
				string nameClass = device.output.SetTimeStamp.GetType().Name;
				if (!xkd.OutputType.OutputReport.ContainsKey(nameClass))
					xkd.OutputType.OutputReport.Add(nameClass, new List<OutputByte>() { new OutputByte(ts.Byte, ts.Value, ts.Name) });
				else
					xkd.OutputType.OutputReport[nameClass].Add(new OutputByte(ts.Byte, ts.Value, ts.Name));
			}
			//
			//SetMode
			//
			foreach (CommandByte mode in device.output.SetMode.CommandBytes)
			{
				// SetMode bytes are kept in the order they are listed, which is the order callers
				// get when they read the list.
				string nameClass = device.output.SetMode.GetType().Name;
				if (!xkd.OutputType.OutputReport.ContainsKey(nameClass))
					xkd.OutputType.OutputReport.Add(nameClass, new List<OutputByte>() { new OutputByte(mode.Byte, mode.Value, mode.Name) });
				else
					xkd.OutputType.OutputReport[nameClass].Add(new OutputByte(mode.Byte, mode.Value, mode.Name));
			}
			//
			//SendDescriptor
			//
			foreach (CommandByte sd in device.output.SendDescriptor.CommandBytes)
			{
				// OutputReport is not cleared here, so a second call on the same xkd appends the
				// bytes again to any list already under this key.
				string nameClass = device.output.SendDescriptor.GetType().Name;
				if (!xkd.OutputType.OutputReport.ContainsKey(nameClass))
					xkd.OutputType.OutputReport.Add(nameClass, new List<OutputByte>() { new OutputByte(sd.Byte, sd.Value, sd.Name) });
				else
					xkd.OutputType.OutputReport[nameClass].Add(new OutputByte(sd.Byte, sd.Value, sd.Name));
			}
			//
			//GetState
			//
			foreach (CommandByte gs in device.output.GetDeviceState.CommandBytes)
			{
				// Keyed by the GetDeviceState object's type name, so lookups use that name and not
				// the GetState heading above.
				string nameClass = device.output.GetDeviceState.GetType().Name;
				if (!xkd.OutputType.OutputReport.ContainsKey(nameClass))
					xkd.OutputType.OutputReport.Add(nameClass, new List<OutputByte>() { new OutputByte(gs.Byte, gs.Value, gs.Name) });
				else
					xkd.OutputType.OutputReport[nameClass].Add(new OutputByte(gs.Byte, gs.Value, gs.Name));
			}
			//
			//SetBacklight
			//
			foreach (CommandByte sb in device.output.SetBacklight.CommandBytes)
			{
				// The loop variable sb is scoped to this foreach, so reusing the name in the
				// SaveBLState loop does not clash.
				string nameClass = device.output.SetBacklight.GetType().Name;
				if (!xkd.OutputType.OutputReport.ContainsKey(nameClass))
					xkd.OutputType.OutputReport.Add(nameClass, new List<OutputByte>() { new OutputByte(sb.Byte, sb.Value, sb.Name) });
				else
					xkd.OutputType.OutputReport[nameClass].Add(new OutputByte(sb.Byte, sb.Value, sb.Name));
			}
			//
			//SetBacklightP3
			//
			foreach (CommandByte p3 in device.output.SetBacklightP3.CommandBytes)
			{
				// SetBacklightP3 gets its own list only if its type name differs from
				// SetBacklight's. Otherwise its bytes are appended to the same list after the
				// SetBacklight bytes.
				string nameClass = device.output.SetBacklightP3.GetType().Name;
				if (!xkd.OutputType.OutputReport.ContainsKey(nameClass))
					xkd.OutputType.OutputReport.Add(nameClass, new List<OutputByte>() { new OutputByte(p3.Byte, p3.Value, p3.Name) });
				else
					xkd.OutputType.OutputReport[nameClass].Add(new OutputByte(p3.Byte, p3.Value, p3.Name));
			}
			//
			//SetBacklightIntensity
			//
			foreach (CommandByte it in device.output.SetBacklightIntensity.CommandBytes)
			{
				// The intensity command is stored the same way, one OutputByte per listed byte,
				// holding its offset, value and name.
				string nameClass = device.output.SetBacklightIntensity.GetType().Name;
				if (!xkd.OutputType.OutputReport.ContainsKey(nameClass))
					xkd.OutputType.OutputReport.Add(nameClass, new List<OutputByte>() { new OutputByte(it.Byte, it.Value, it.Name) });
				else
					xkd.OutputType.OutputReport[nameClass].Add(new OutputByte(it.Byte, it.Value, it.Name));
			}
			//
			//EnableScrLk
			//
			foreach (CommandByte sl in device.output.EnableScrLk.CommandBytes)
			{
				// Keyed by the EnableScrLk section's type name, with bytes in definition order.
				string nameClass = device.output.EnableScrLk.GetType().Name;
				if (!xkd.OutputType.OutputReport.ContainsKey(nameClass))
					xkd.OutputType.OutputReport.Add(nameClass, new List<OutputByte>() { new OutputByte(sl.Byte, sl.Value, sl.Name) });
				else
					xkd.OutputType.OutputReport[nameClass].Add(new OutputByte(sl.Byte, sl.Value, sl.Name));
			}
			//
			//BacklightRows
			//
			foreach (CommandByte br in device.output.BacklightRows.CommandBytes)
			{
				// Row bytes are appended in listing order.
				string nameClass = device.output.BacklightRows.GetType().Name;
				if (!xkd.OutputType.OutputReport.ContainsKey(nameClass))
					xkd.OutputType.OutputReport.Add(nameClass, new List<OutputByte>() { new OutputByte(br.Byte, br.Value, br.Name) });
				else
					xkd.OutputType.OutputReport[nameClass].Add(new OutputByte(br.Byte, br.Value, br.Name));
			}
			//
			//SaveBacklight
			//
			foreach (CommandByte sb in device.output.SaveBLState.CommandBytes)
			{
				// Keyed by the SaveBLState object's type name, so lookups use that name and not
				// the SaveBacklight heading.
				string nameClass = device.output.SaveBLState.GetType().Name;
				if (!xkd.OutputType.OutputReport.ContainsKey(nameClass))
					xkd.OutputType.OutputReport.Add(nameClass, new List<OutputByte>() { new OutputByte(sb.Byte, sb.Value, sb.Name) });
				else
					xkd.OutputType.OutputReport[nameClass].Add(new OutputByte(sb.Byte, sb.Value, sb.Name));
			}
			//
			//LcdClear
			//
			foreach (CommandByte lc in device.output.ClearLCD.CommandBytes)
			{
				// Keyed by the ClearLCD object's type name rather than the LcdClear heading.
				string nameClass = device.output.ClearLCD.GetType().Name;
				if (!xkd.OutputType.OutputReport.ContainsKey(nameClass))
					xkd.OutputType.OutputReport.Add(nameClass, new List<OutputByte>() { new OutputByte(lc.Byte, lc.Value, lc.Name) });
				else
					xkd.OutputType.OutputReport[nameClass].Add(new OutputByte(lc.Byte, lc.Value, lc.Name));
			}
			//
			//LcdDisplayPreSavedMessage
			//
			foreach (CommandByte lp in device.output.ShowPreSavedMessage.CommandBytes)
			{
				// Keyed by the ShowPreSavedMessage object's type name, with bytes in definition
				// order.
				string nameClass = device.output.ShowPreSavedMessage.GetType().Name;
				if (!xkd.OutputType.OutputReport.ContainsKey(nameClass))
					xkd.OutputType.OutputReport.Add(nameClass, new List<OutputByte>() { new OutputByte(lp.Byte, lp.Value, lp.Name) });
				else
					xkd.OutputType.OutputReport[nameClass].Add(new OutputByte(lp.Byte, lp.Value, lp.Name));
			}
			//
			//LcdWrite
			//
			foreach (CommandByte lw in device.output.WriteLCD.CommandBytes)
			{
				// Keyed by the WriteLCD object's type name, with one OutputByte per listed byte.
				string nameClass = device.output.WriteLCD.GetType().Name;
				if (!xkd.OutputType.OutputReport.ContainsKey(nameClass))
					xkd.OutputType.OutputReport.Add(nameClass, new List<OutputByte>() { new OutputByte(lw.Byte, lw.Value, lw.Name) });
				else
					xkd.OutputType.OutputReport[nameClass].Add(new OutputByte(lw.Byte, lw.Value, lw.Name));
			}
			//
			//EnableDisableReader
			//
			foreach (CommandByte ed in device.output.EnableDisableReader.CommandBytes)
			{
				// Keyed by the EnableDisableReader object's type name, with bytes kept in listing
				// order.
				string nameClass = device.output.EnableDisableReader.GetType().Name;
				if (!xkd.OutputType.OutputReport.ContainsKey(nameClass))
					xkd.OutputType.OutputReport.Add(nameClass, new List<OutputByte>() { new OutputByte(ed.Byte, ed.Value, ed.Name) });
				else
					xkd.OutputType.OutputReport[nameClass].Add(new OutputByte(ed.Byte, ed.Value, ed.Name));
			}
			//
			//ControlBeep
			//
			foreach (CommandByte cbp in device.output.ControlBeep.CommandBytes)
			{
				// Keyed by the ControlBeep object's type name, with bytes in listing order.
				string nameClass = device.output.ControlBeep.GetType().Name;
				if (!xkd.OutputType.OutputReport.ContainsKey(nameClass))
					xkd.OutputType.OutputReport.Add(nameClass, new List<OutputByte>() { new OutputByte(cbp.Byte, cbp.Value, cbp.Name) });
				else
					xkd.OutputType.OutputReport[nameClass].Add(new OutputByte(cbp.Byte, cbp.Value, cbp.Name));
			}
			//
			//BlinkDisplay
			//
			foreach (CommandByte bd in device.output.BlinkDisplay.CommandBytes)
			{
				// Keyed by the BlinkDisplay object's type name, with one OutputByte per listed
				// byte.
				string nameClass = device.output.BlinkDisplay.GetType().Name;
				if (!xkd.OutputType.OutputReport.ContainsKey(nameClass))
					xkd.OutputType.OutputReport.Add(nameClass, new List<OutputByte>() { new OutputByte(bd.Byte, bd.Value, bd.Name) });
				else
					xkd.OutputType.OutputReport[nameClass].Add(new OutputByte(bd.Byte, bd.Value, bd.Name));
			}
			//
			//InitializeDevice
			//
			foreach (CommandByte id in device.output.InitializeDevice.CommandBytes)
			{
				// Keyed by the InitializeDevice object's type name, with bytes in definition
				// order.
				string nameClass = device.output.InitializeDevice.GetType().Name;
				if (!xkd.OutputType.OutputReport.ContainsKey(nameClass))
					xkd.OutputType.OutputReport.Add(nameClass, new List<OutputByte>() { new OutputByte(id.Byte, id.Value, id.Name) });
				else
					xkd.OutputType.OutputReport[nameClass].Add(new OutputByte(id.Byte, id.Value, id.Name));
			}
			//
			//SendKB
			//
			foreach (CommandByte idkb in device.output.SendKB.CommandBytes)
			{
				// SendKB and SendJoy below each get their own key, unless their section objects
				// share a runtime type.
				string nameClass = device.output.SendKB.GetType().Name;
				if (!xkd.OutputType.OutputReport.ContainsKey(nameClass))
					xkd.OutputType.OutputReport.Add(nameClass, new List<OutputByte>() { new OutputByte(idkb.Byte, idkb.Value, idkb.Name) });
				else
					xkd.OutputType.OutputReport[nameClass].Add(new OutputByte(idkb.Byte, idkb.Value, idkb.Name));
			}
			//
			//SendJoy
			//
			foreach (CommandByte idj in device.output.SendJoy.CommandBytes)
			{
				// Keyed by the SendJoy object's type name, with bytes in definition order.
				string nameClass = device.output.SendJoy.GetType().Name;
				if (!xkd.OutputType.OutputReport.ContainsKey(nameClass))
					xkd.OutputType.OutputReport.Add(nameClass, new List<OutputByte>() { new OutputByte(idj.Byte, idj.Value, idj.Name) });
				else
					xkd.OutputType.OutputReport[nameClass].Add(new OutputByte(idj.Byte, idj.Value, idj.Name));
			}
			//
			//SuppressParse
			//
			foreach (CommandByte idsp in device.output.SuppressParse.CommandBytes)
			{
				// Keyed by the SuppressParse object's type name, with one OutputByte per listed
				// byte.
				string nameClass = device.output.SuppressParse.GetType().Name;
				if (!xkd.OutputType.OutputReport.ContainsKey(nameClass))
					xkd.OutputType.OutputReport.Add(nameClass, new List<OutputByte>() { new OutputByte(idsp.Byte, idsp.Value, idsp.Name) });
				else
					xkd.OutputType.OutputReport[nameClass].Add(new OutputByte(idsp.Byte, idsp.Value, idsp.Name));
			}
			//
			//SetReportRate
			//
			foreach (CommandByte idrr in device.output.SetReportRate.CommandBytes)
			{
				// Keyed by the SetReportRate object's type name, with bytes in listing order.
				string nameClass = device.output.SetReportRate.GetType().Name;
				if (!xkd.OutputType.OutputReport.ContainsKey(nameClass))
					xkd.OutputType.OutputReport.Add(nameClass, new List<OutputByte>() { new OutputByte(idrr.Byte, idrr.Value, idrr.Name) });
				else
					xkd.OutputType.OutputReport[nameClass].Add(new OutputByte(idrr.Byte, idrr.Value, idrr.Name));
			}
			//
			//WriteDigitalOutput
			//
			foreach (CommandByte wdo in device.output.SetDigOutput.CommandBytes)
			{
				// Keyed by the SetDigOutput object's type name, not the WriteDigitalOutput
				// heading. This is the last table filled before the method returns.
				string nameClass = device.output.SetDigOutput.GetType().Name;
				if (!xkd.OutputType.OutputReport.ContainsKey(nameClass))
					xkd.OutputType.OutputReport.Add(nameClass, new List<OutputByte>() { new OutputByte(wdo.Byte, wdo.Value, wdo.Name) });
				else
					xkd.OutputType.OutputReport[nameClass].Add(new OutputByte(wdo.Byte, wdo.Value, wdo.Name));
			}
			#endregion
		}
	}
}
