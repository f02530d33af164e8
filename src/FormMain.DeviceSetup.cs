using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Timers;
using System.Windows.Forms;
using System.Xml.Linq;
using System.Xml.Serialization;
using Microsoft.VisualBasic;
using PIEHid32Net;
using Interfaces;
using ControlLib;

using System.Threading;


namespace MW3
{
	public partial class FormMain : Form, PIEDataHandler, PIEErrorHandler, Interfaces.MW3
	{
		/// <summary>
		/// Loads the elements of the device description (images, inputs and outputs) into the X-keys device.
		/// </summary>
		private void LoadDeviceElements_2(ref XKDevice xkd, Device device)
		{
			//// Load Images
			foreach (XKImage _elem in device.images)
			{
				// Only the first image in the default or "other" group named "device" is used as
				// the device picture; any later match is ignored.
				if ((_elem.groupID == "" || _elem.groupID == "other") && _elem.name == "device")
				{
                    // The image path is resolved against the device folder before it is stored.
                    xkd.DeviceImgPath = ValidateImagePath2(_elem.path, xkd.DeviceFolderPath);
					break;
				}
			}
			//// Load Buttons
			foreach (Button xkb in device.input.generalData.buttons)
			{
				XKButton btn = new XKButton();
				btn.BS = ButtonState.Up;

				btn.CID = xkb.cid;
				btn.Byte = xkb.Byte;
				btn.GUI = xkb.GUIinterface;
				btn.Bit = xkb.Bit;
				btn.Name = xkb.Name;
				btn.Virtual = xkb.Virtual;
				btn.Text = xkb.Text;
				btn.MultiKey = "";
				btn.Coordinates = new List<ushort>(4) { xkb.x1, xkb.y1, xkb.x2, xkb.y2 };
				btn.MacroSW = null;
				btn.MacroHW_dev = null;
				btn.MacroHW_scr = null;
				btn.HWModeProgrammable = xkb.HardwareModeAvaliable;

				// Only non-virtual buttons that support hardware mode set the lowest row byte, so
				// scan codes count from the first hardware row.
				List<byte> hardwareButtonsBytes = new List<byte>();
				foreach (Button button1 in device.input.generalData.buttons)
				{
					if (!button1.Virtual && button1.HardwareModeAvaliable)
					{
						hardwareButtonsBytes.Add(button1.Byte);
					}
				}

				// Min throws on an empty list, so the description must contain at least one
				// non-virtual, hardware-capable button whenever it has any buttons.
				byte _minRow = hardwareButtonsBytes.Min();

				// Each row byte holds 8 bits, so the scan code is the bit index counted from the
				// lowest row. Example: Byte 5, lowest row 3, Bit 2 gives (5 - 3) * 8 + 2 = 18.
				btn.ScanCode = Convert.ToInt16(((xkb.Byte - _minRow) * 8) + xkb.Bit);
				SortedDictionary<string, string> imagePaths = new SortedDictionary<string, string>();
				foreach (XKImage _elem in device.images)
				{
					// Every image in the control's group is kept under its own name;
					// SortedDictionary.Add throws if two images in the group share a name.
					if (_elem.groupID == xkb.Image) //If we have a match of ids, load the image
					{
                        string path = ValidateImagePath2(_elem.path, xkd.DeviceFolderPath);
						imagePaths.Add(_elem.name, path);
					}
				}  //// End "foreach (XKImage _elem in device.images)"
				btn.ImagePaths = imagePaths;

				xkd.XKControl.XKbutton.Add(btn);
			} //// End "foreach (Button temp in device.input.generalData.buttons)"
			//// Load Analogs
			foreach (Analog temp in device.input.generalData.analogs)
			{
				XKAnalog analog = new XKAnalog();
				analog.CID = temp.CID;
				analog.Byte = temp.Byte;
				analog.GUI = temp.GUIinterface;
				analog.Cal = temp.Cal;
				analog.Val = temp.Val;
				analog.Name = temp.Name;
				analog.Coordinates = new List<ushort>(4) { temp.x1, temp.y1, temp.x2, temp.y2 };
				analog.Macro = null;

				SortedDictionary<string, string> imagePaths = new SortedDictionary<string, string>();
				foreach (XKImage _elem in device.images)
				{
					if (_elem.groupID == temp.Image) //If we have a match of ids, load the image
					{
                        string path = ValidateImagePath2(_elem.path, xkd.DeviceFolderPath);
						imagePaths.Add(_elem.name, path);
					}
					else //Maybe there is no match, because the button image has multiple name/value pairs (case: oval buttons)
					{
						// An image reference of the form "group/name" selects one image by group
						// and name. Example: "oval/left" gives group "oval" and name "left". The
						// split is at the first '/', so any later '/' stays in the name.
						if (temp.Image.Contains('/'))
						{
							string groupID = temp.Image.Substring(0, temp.Image.IndexOf('/'));
							string subGroup = temp.Image.Substring(temp.Image.IndexOf('/') + 1);
							if (_elem.groupID == groupID && _elem.name == subGroup)
							{
                                string path = ValidateImagePath2(_elem.path, xkd.DeviceFolderPath);
								imagePaths.Add(_elem.name, path);
							}
						}
					}
					//else image not found for this button
				}  //// End "foreach (XKImage _elem in device.images)"
				analog.ImagePaths = imagePaths;
				xkd.XKControl.XKanalog.Add(analog);
			} //// End "foreach (Analog temp in device.input.generalData.analogs)"
			//// Load Scrolls
			foreach (Scroller temp in device.input.generalData.scrollers)
			{
				XKScroller scroller = new XKScroller();
				scroller.CID = temp.CID;
				scroller.Byte = temp.Byte;
				scroller.GUI = temp.GUIinterface;
				scroller.Val = temp.Val;
				scroller.Name = temp.Name;
				scroller.Coordinates = new List<ushort>(4) { temp.x1, temp.y1, temp.x2, temp.y2 };
				scroller.Macro = null;

				SortedDictionary<string, string> imagePaths = new SortedDictionary<string, string>();
				foreach (XKImage _elem in device.images)
				{
					if (_elem.groupID == temp.Image) //If we have a match of ids, load the image
					{
                        string path = ValidateImagePath2(_elem.path, xkd.DeviceFolderPath);
						imagePaths.Add(_elem.name, path);
					}
					else //Maybe there is no match, because the button image has multiple name/value pairs (case: oval buttons)
					{
						if (temp.Image.Contains('/'))
						{
							string groupID = temp.Image.Substring(0, temp.Image.IndexOf('/'));
							string subGroup = temp.Image.Substring(temp.Image.IndexOf('/') + 1);
							if (_elem.groupID == groupID && _elem.name == subGroup)
							{
                                string path = ValidateImagePath2(_elem.path, xkd.DeviceFolderPath);
								imagePaths.Add(_elem.name, path);
							}
						}
					}
					//else image not found for this button
				}  //// End "foreach (XKImage _elem in device.images)"
				scroller.ImagePaths = imagePaths;
				xkd.XKControl.XKscroller.Add(scroller);
			} //// End "foreach (Scroller temp in device.input.generalData.scrollers)"
			//// Load StringDataBytes
			foreach (StringDataByte temp in device.input.generalData.stringDataBytes)
			{
				XKString xkstring = new XKString();
				xkstring.CID = temp.CID;
				xkstring.Byte = temp.Byte;
				xkstring.Name = temp.Name;
				xkstring.Value = temp.Value;
				xkd.XKControl.XKString.Add(xkstring);
			} //// End "foreach (StringDataByte temp in device.input.generalData.stringDataBytes)"
			//// Load Leds
			foreach (ControlByte temp in device.output.SetLed.ControlBytes)
			{
				XKLed led = new XKLed();
				led.CID = temp.Cid;
				led.LS = LedState.Unknown;
				led.Bit = temp.Bit;
				led.Byte = temp.Byte;
				led.Layer = temp.Layer;
				led.Name = temp.Name;
				led.Coordinates = new List<ushort>(4) { temp.x1, temp.y1, temp.x2, temp.y2 };

				SortedDictionary<string, string> imagePaths = new SortedDictionary<string, string>();
				foreach (XKImage _elem in device.images)
				{
					if (_elem.groupID == temp.Image) //If we have a match of ids, load the image
					{
                        string path = ValidateImagePath2(_elem.path, xkd.DeviceFolderPath);
						imagePaths.Add(_elem.name, path);
					}
					else //Maybe there is no match, because the button image has multiple name/value pairs (case: oval buttons)
					{
						if (temp.Image.Contains('/'))
						{
							string groupID = temp.Image.Substring(0, temp.Image.IndexOf('/'));
							string subGroup = temp.Image.Substring(temp.Image.IndexOf('/') + 1);
							if (_elem.groupID == groupID && _elem.name == subGroup)
							{
                                string path = ValidateImagePath2(_elem.path, xkd.DeviceFolderPath);
								imagePaths.Add(_elem.name, path);
							}
						}
					}
					//else image not found for this button
				}  //// End "foreach (XKImage _elem in device.images)"
				led.ImagePaths = imagePaths;
				xkd.XKControl.XKled.Add(led);
			} //// End "foreach (ContorlByte temp in device.output.SetLed.ControlBytes)"
			//// Load DigiOuts
			foreach (ControlByte temp in device.output.SetDigOutput.ControlBytes)
			{
				XKDigiOut digiout = new XKDigiOut();
				digiout.CID = temp.Cid;
				digiout.LS = LedState.Unknown;
				digiout.Bit = temp.Bit;
				digiout.Byte = temp.Byte;
				digiout.Layer = temp.Layer;
				digiout.Name = temp.Name;
				digiout.Coordinates = new List<ushort>(4) { temp.x1, temp.y1, temp.x2, temp.y2 };

				SortedDictionary<string, string> imagePaths = new SortedDictionary<string, string>();
				foreach (XKImage _elem in device.images)
				{
					if (_elem.groupID == temp.Image) //If we have a match of ids, load the image
					{
                        string path = ValidateImagePath2(_elem.path, xkd.DeviceFolderPath);
						imagePaths.Add(_elem.name, path);
					}
					else //Maybe there is no match, because the button image has multiple name/value pairs (case: oval buttons)
					{
						if (temp.Image.Contains('/'))
						{
							string groupID = temp.Image.Substring(0, temp.Image.IndexOf('/'));
							string subGroup = temp.Image.Substring(temp.Image.IndexOf('/') + 1);
							if (_elem.groupID == groupID && _elem.name == subGroup)
							{
                                string path = ValidateImagePath2(_elem.path, xkd.DeviceFolderPath);
								imagePaths.Add(_elem.name, path);
							}
						}
					}
					//else image not found for this button
				}  //// End "foreach(XKImage _elem in device.images)"
				digiout.ImagePaths = imagePaths;
				xkd.XKControl.XKdigiout.Add(digiout);
			} //// End "foreach (ControlByte temp in device.output.SetDigOutput.ControlBytes)"
			//// Load Joysticks
			foreach (ControlByte temp in device.output.SendJoy.ControlBytes)
			{
				// Names that contain "Button" are tested first, so a joystick button is never
				// taken for an axis or hat even if its name holds "X", "Y" or "Z".
				if (temp.Name.Contains("Button"))
				{
					XKJoystickButton joystickButton = new XKJoystickButton();

					joystickButton.Bit = temp.Bit;
					joystickButton.Byte = temp.Byte;
					joystickButton.Name = temp.Name;
					xkd.XKControl.XKJoystick.Buttons.Add(joystickButton);
				}
				else if (temp.Name == "X")
					xkd.XKControl.XKJoystick.X = temp.Byte;
				else if (temp.Name == "Y")
					xkd.XKControl.XKJoystick.Y = temp.Byte;
				else if (temp.Name == "Z")
					xkd.XKControl.XKJoystick.Z = temp.Byte;
				else if (temp.Name == "Hat")
					xkd.XKControl.XKJoystick.Hat = (byte)temp.Byte;
			} //// End "foreach (ControlByte temp in device.output.SendJoy.ControlBytes)"
			//// Load Beeper
			foreach (ControlByte temp in device.output.BeepKeyPress.ControlBytes)
			{
				XKBeeper beeper = new XKBeeper();
				beeper.CID = temp.Cid;
				beeper.Bit = temp.Bit;
				beeper.Byte = temp.Byte;
				beeper.Name = temp.Name;
				beeper.Coordinates = new List<ushort>(4) { temp.x1, temp.y1, temp.x2, temp.y2 };

				SortedDictionary<string, string> imagePaths = new SortedDictionary<string, string>();
				foreach (XKImage _elem in device.images)
				{
					if (_elem.groupID == temp.Image) //If we have a match of ids, load the image
					{
                        string path = ValidateImagePath2(_elem.path, xkd.DeviceFolderPath);
						imagePaths.Add(_elem.name, path);
					}
					else //Maybe there is no match, because the button image has multiple name/value pairs (case: oval buttons)
					{
						if (temp.Image.Contains('/'))
						{
							string groupID = temp.Image.Substring(0, temp.Image.IndexOf('/'));
							string subGroup = temp.Image.Substring(temp.Image.IndexOf('/') + 1);
							if (_elem.groupID == groupID && _elem.name == subGroup)
							{
                                string path = ValidateImagePath2(_elem.path, xkd.DeviceFolderPath);
								imagePaths.Add(_elem.name, path);
							}
						}
					}
					//else image not found for this button
				}  //// End "foreach(XKImage _elem in device.images)"
				beeper.ImagePaths = imagePaths;
				xkd.XKControl.XKBeeper.Add(beeper);
			} //// End "foreach (ControlByte temp in device.output.BeepKeyPress.ControlBytes)"
			//// Load Backlight
			if (xkd.Type == 1 || xkd.Type == 0)
			{
				foreach (ControlByte b in device.output.SetBacklight.ControlBytes)
				{
					XKBacklight backlight = new XKBacklight();
					backlight.CID = b.Cid;
					backlight.LS = LedState.Unknown;
					backlight.Bit = b.Bit;
					backlight.Byte = b.Byte;
					backlight.Name = b.Name;
					backlight.Val = b.Value;
					xkd.XKControl.XKbacklight.Add(backlight);
				} //// End "foreach (ControlByte b in device.output.SetBacklight.ControlBytes)"
			}
			else if (xkd.Type == 2)
			{
				foreach (ControlByte b in device.output.SetBacklightP3.ControlBytes)
				{
					XKBacklight backlight = new XKBacklight();
					backlight.CID = b.Cid;
					backlight.LS = LedState.Unknown;
					backlight.Bit = b.Bit;
					backlight.Byte = b.Byte;
					backlight.Name = b.Name;
					backlight.Val = b.Value;
					xkd.XKControl.XKbacklight.Add(backlight);
				} //// End "foreach (ControlByte b in device.output.SetBacklightP3.ControlBytes)"
			}
			//// Load LCD Displays
			foreach (ControlByte temp in device.output.WriteLCD.ControlBytes)
			{
				XKLCD lcd = new XKLCD();
				lcd.CID = temp.Cid;
				lcd.Byte = temp.Byte;
				lcd.Name = temp.Name;
				lcd.Coordinates = new List<ushort>(4) { temp.x1, temp.y1, temp.x2, temp.y2 };

				SortedDictionary<string, string> imagePaths = new SortedDictionary<string, string>();
				foreach (XKImage _elem in device.images)
				{
					if (_elem.groupID == temp.Image) //If we have a match of ids, load the image
					{
                        string path = ValidateImagePath2(_elem.path, xkd.DeviceFolderPath);
						imagePaths.Add(_elem.name, path);
					}
					else //Maybe there is no match, because the button image has multiple name/value pairs (case: oval buttons)
					{
						if (temp.Image.Contains('/'))
						{
							string groupID = temp.Image.Substring(0, temp.Image.IndexOf('/'));
							string subGroup = temp.Image.Substring(temp.Image.IndexOf('/') + 1);
							if (_elem.groupID == groupID && _elem.name == subGroup)
							{
                                string path = ValidateImagePath2(_elem.path, xkd.DeviceFolderPath);
								imagePaths.Add(_elem.name, path);
							}
						}
					}
					//else image not found for this button
				} //// End "foreach (XKImage _elem in device.images)"
				lcd.ImagePaths = imagePaths;
				xkd.XKControl.XKLCD.Add(lcd);
			} //// End "foreach (ControlByte temp in device.output.WriteLCD.ControlBytes)"
		} //// End "LoadDeviceElements_2(ref XKDevice xkd, Device device)"

		/// <summary>
		/// Only 0, 90, 180 and 270 map to a rotation; any other value gives no rotation.
		/// </summary>
		System.Drawing.RotateFlipType GetRotateType(int r)
		{
            System.Drawing.RotateFlipType newRotation = System.Drawing.RotateFlipType.RotateNoneFlipNone;
			switch (r)
			{
				case 0: newRotation = System.Drawing.RotateFlipType.RotateNoneFlipNone; break;
				case 90: newRotation = System.Drawing.RotateFlipType.Rotate90FlipNone; break;
				case 180: newRotation = System.Drawing.RotateFlipType.Rotate180FlipNone; break;
				case 270: newRotation = System.Drawing.RotateFlipType.Rotate270FlipNone; break;
			}
			return newRotation;
		}
		/// <summary>
		/// Rotates every clickable path a quarter turn clockwise to follow the rotated picture.
		/// Call it only after the image control has been resized, because the new width is used as
		/// the offset.
		/// </summary>
		private void rotateButtonCoordinates()
		{
			foreach (ButtonData _btndata in IM.ImageDataList)
			{
				System.Drawing.Drawing2D.GraphicsPath _path = _btndata.PathData;
				System.Drawing.Drawing2D.Matrix _matrix = new System.Drawing.Drawing2D.Matrix();
				// Rotating by 90 degrees about the origin maps (x, y) to (-y, x). Shifting by the
				// width then gives (Width - y, x), which keeps the paths on the picture.
				_matrix.Rotate(90, System.Drawing.Drawing2D.MatrixOrder.Append);
				_matrix.Translate(IM.Width, 0, System.Drawing.Drawing2D.MatrixOrder.Append);
				_path.Transform(_matrix);
			}
			foreach (ButtonData _btndata in IMFull.ImageDataList)
			{
				System.Drawing.Drawing2D.GraphicsPath _path = _btndata.PathData;
				System.Drawing.Drawing2D.Matrix _matrix = new System.Drawing.Drawing2D.Matrix();
				_matrix.Rotate(90, System.Drawing.Drawing2D.MatrixOrder.Append);
				_matrix.Translate(IMFull.Width, 0, System.Drawing.Drawing2D.MatrixOrder.Append);
				_path.Transform(_matrix);
			}
		}

		/// <summary>
		/// Turns both pictures and their clickable paths by a quarter turn. When loading is false,
		/// the stored rotation is also advanced and the scripts are updated to match.
		/// </summary>
		private void RotateCoordinates(XKDevice xkd, bool loading)
		{
			if (xkd != null && xkd.Rotatable)
			{
				Bitmap bmp1 = (Bitmap)IM.Image;
				// RotateFlip changes the bitmap in place, which is why both pictures have their
				// own bitmap.
				bmp1.RotateFlip(System.Drawing.RotateFlipType.Rotate90FlipNone);
				IM.Image = bmp1;

				// The rotated picture is fitted into the box by the smaller scale factor so the
				// aspect ratio is kept. Example: a 400x200 box and a 200x400 image give ratios 0.5
				// and 2, so the size becomes 100x200.
				double _ratioY = Convert.ToDouble(imageBoxheight) / Convert.ToDouble(IM.Image.Size.Height);
				double _ratioX = Convert.ToDouble(imageBoxwidth) / Convert.ToDouble(IM.Image.Size.Width);
				if (_ratioY > _ratioX)
				{
					IM.Height = Convert.ToInt32(Convert.ToDouble(IM.Image.Size.Height) * _ratioX);
					IM.Width = imageBoxwidth;
				}
				else
				{
					IM.Width = Convert.ToInt32(Convert.ToDouble(IM.Image.Size.Width) * _ratioY);
					IM.Height = imageBoxheight;
				}

				Bitmap bmp2 = (Bitmap)IMFull.Image;
				bmp2.RotateFlip(System.Drawing.RotateFlipType.Rotate90FlipNone); 
				IMFull.Image = bmp2;
				IMFull.Size = new Size(IMFull.Image.Width, IMFull.Image.Height);

				// The paths must be rotated after IM is resized, because the translation uses the
				// new IM.Width.
				rotateButtonCoordinates();

				if (!loading)
				{
					int newRotateDegree = xkd.RotationDegree;
					newRotateDegree += 90;
					// Wraps 270 + 90 back to 0, so the degree stays within 0, 90, 180 and 270.
					if (newRotateDegree == 360)
						newRotateDegree = 0;
					// The scripts are updated with the new degree before the device stores it.
					UpdateScriptRotation(newRotateDegree, xkd);
					xkd.RotationDegree = newRotateDegree;
				}
			}
		}

		/// <summary>
		/// Loads the picture, fits it into the box, draws every clickable area at the picture's
		/// unrotated scale, and then applies the saved rotation.
		/// </summary>
		private void LoadDeviceGraphics(XKDevice xkd)
		{
			string path = xkd.DeviceImgPath;
			int rotation = xkd.RotationDegree;
			//Bitmap
			Bitmap _bmp1 = null;
                if (path != null)
                    _bmp1 = new Bitmap(path);
                else
                {
                    string msg = "Device image could not be loaded for " + xkd.DeviceName;
                    string error = ControlLib.MyMessageBox.ShowBox(msg, APPNAME, "", "OK", "", "");
                    return;
                }
			IM.Image = _bmp1;
			double _ratioY = Convert.ToDouble(imageBoxheight) / Convert.ToDouble(IM.Image.Size.Height);
			double _ratioX = Convert.ToDouble(imageBoxwidth) / Convert.ToDouble(IM.Image.Size.Width);
			if (_ratioY > _ratioX)
			{
				IM.Height = Convert.ToInt32(Convert.ToDouble(IM.Image.Size.Height) * _ratioX);
				IM.Width = imageBoxwidth;
			}
			else
			{
				IM.Width = Convert.ToInt32(Convert.ToDouble(IM.Image.Size.Width) * _ratioY);
				IM.Height = imageBoxheight;
			}
			// A second bitmap is loaded from the same file so that rotating the full-size picture
			// does not rotate the scaled one a second time.
			Bitmap _bmp2 = new Bitmap(path);
			IMFull.Image = _bmp2;
			IMFull.Size = new Size(IMFull.Image.Width, IMFull.Image.Height);

			//Draw LEDs
			foreach (XKLed led in xkd.XKControl.XKled)
			{
				DrawShape(led.Coordinates, led.Layer, null, false, led.CID, led.ImagePaths, null, null, null);
				DrawShape2(led.Coordinates, led.Layer, null, false, led.CID, led.ImagePaths, null, null, null);
			}
			//Draw LCDs
			foreach (XKLCD lcd in xkd.XKControl.XKLCD)
			{
				DrawShape(lcd.Coordinates, lcd.Name, null, false, lcd.CID, lcd.ImagePaths, null, null, null);
				DrawShape2(lcd.Coordinates, lcd.Name, null, false, lcd.CID, lcd.ImagePaths, null, null, null);
			}
			//Draw Buttons
			foreach (XKButton btn in xkd.XKControl.XKbutton)
			{
				DrawShape(btn.Coordinates, btn.Name, btn.Text, btn.Virtual, btn.CID, btn.ImagePaths, btn.MacroSW, btn.MacroHW_dev, btn.MacroHW_scr);
				DrawShape2(btn.Coordinates, btn.Name, btn.Text, btn.Virtual, btn.CID, btn.ImagePaths, btn.MacroSW, btn.MacroHW_dev, btn.MacroHW_scr);
			}
			//Draw Ananogs
			foreach (XKAnalog analog in xkd.XKControl.XKanalog)
			{
				DrawShape(analog.Coordinates, analog.Name, null, false, analog.CID, analog.ImagePaths, analog.Macro, null, null);
				DrawShape2(analog.Coordinates, analog.Name, null, false, analog.CID, analog.ImagePaths, analog.Macro, null, null);
			}
			//Draw Beeper
			foreach (XKBeeper beeper in xkd.XKControl.XKBeeper)
			{
				DrawShape(beeper.Coordinates, beeper.Name, null, false, beeper.CID, beeper.ImagePaths, null, null, null);
				DrawShape2(beeper.Coordinates, beeper.Name, null, false, beeper.CID, beeper.ImagePaths, null, null, null);
			}
			//Rotate the device if needed
			int rotateTime = rotation / 90;
			if (rotateTime > 0)
			{
				for (int i = 0; i < rotateTime; i++)
				{
					RotateCoordinates(xkd, true);
				}
			}
		}

		private void InitializeProgSwitch(XKDevice xkd)
		{
			//read reports for a while to get back the most updated byte
			int j = 0;
			int t = 1;
			byte[] _inpprogbyte = new byte[PIEdevices[xkd.DevID].ReadLength];
			// The loop stops once ReadLast returns 0. It gives up after 501 tries and keeps
			// whatever the buffer last held.
			while (t != 0)
			{
				t = PIEdevices[xkd.DevID].ReadLast(ref _inpprogbyte);
				j++;
				if (j > 500)
				{
					break;
				}
			}
			//If the switch is down initially, give a 'normal report'
			foreach (XKButton progswitch in xkd.XKControl.XKbutton)
			{
				if (progswitch.Name == "ProgSwitch")
				{
					// The mask is 2 to the power of Bit. Example: Bit 3 gives 8.
					if ((_inpprogbyte[progswitch.Byte] & (byte)(Math.Pow(2, progswitch.Bit))) != 0)
					{
						progswitch.BS = ButtonState.Down;
						// Stores the switch bit plus 8 as the last report byte. Example: Bit 1
						// gives 2 + 8 = 10.
						xkd.LastInputReport[progswitch.Byte] = Convert.ToByte(Math.Pow(2, progswitch.Bit) + Math.Pow(2, 3));
					}
				}
			}
		}

		/// <summary>
		/// Returns only when the programming switch reads as set, so the result is always true.
		/// Each failed read flashes an LED and asks the user to flip the switch before reading
		/// again.
		/// </summary>
		private bool checkSwitchB4Write(XKDevice xkd)
		{
			byte[] _outByte = new byte[PIEdevices[xkd.DevID].WriteLength];
			bool setState = false;
			while (true)
			{
				byte[] _inpprogbyte = new byte[PIEdevices[xkd.DevID].ReadLength];
				int j = 0;
				int t = 1;
				while (t != 0)
				{
					t = PIEdevices[xkd.DevID].ReadLast(ref _inpprogbyte);
					j++;
					if (j > 700)
					{
						break;
					}
				}

				// Uses the loaded ProgSwitch button when there is one; otherwise the byte and bit
				// come from the device's config file.
				XKButton temp = GetXKButtonByName(xkd.PID, xkd.UID, "ProgSwitch");
				if (temp != null)
				{
					if ((_inpprogbyte[temp.Byte] & (byte)(Math.Pow(2, temp.Bit))) != 0)
					{
						setState = true;
						break;
					}
				}
				else
				{
					// Read Config to get Btn Info
					XElement config = XElement.Load(xkd.Path_config);
					var _elements = from e in config.Elements("Input").Elements("GeneralData").Elements("Buttons").Elements("Button")
									where (string)e.Attribute("Name") == "ProgSwitch"
									select e;
					foreach (XElement el in _elements)
					{
						byte _tbyte = Convert.ToByte(el.Attribute("Byte").Value);
						byte _tbit = Convert.ToByte(el.Attribute("Bit").Value);
						if ((_inpprogbyte[_tbyte] & (byte)(Math.Pow(2, _tbit))) != 0)
						{
							setState = true;
							break;
						}
					}
					if (setState)
					{
						break;
					}
				}
				// Any running flash timer is disposed before a new one starts, so only one flashes
				// at a time. The new one first fires after 500 ms and then every 300 ms.
				if (GUIflashLedTimer != null) GUIflashLedTimer.Dispose();
				// ignoreMe is true only while the dialog is open.
				ignoreMe = true;
				GUIflashLedTimer = new System.Threading.Timer(FlashLEDTimerEvent2, new Flasher(xkd, 3002), 500, 300);
				
				string msg2 = "Please flip the Programming Switch on the device: " + Environment.NewLine + xkd.DeviceName + "with the flashing LED (if avaliable).";
				string result = ControlLib.MyMessageBox.ShowBox(msg2, "Programming Switch Error", "", "OK", "", "");
				ignoreMe = false;
			}
			return setState;
		}

		/// <summary>
		/// A checkedUID of -1 means the current ID is read from the device; a value of 0 or above
		/// is used as given. Clashes with connected units are settled by prompts, and the result is
		/// written only when it differs from what was read.
		/// </summary>
		public void SetUnitID(ref XKDevice xkd, Device device, int checkedUID)
		{
			int UID = -1;
			int originalUID1 = -1;
			// if input is ok, skip this step.
			if (checkedUID == -1)
			{
				//read reports for a while to get the back the most updated byte
				int j = 0;
				int c = 1;
				byte[] _tmpByte = new byte[PIEdevices[xkd.DevID].ReadLength];
				if (xkd.Type == 1 || xkd.Type == 0)
				{
					// For types 0 and 1 a result counts only when the report is GeneralData; a
					// report of another type forces another read. The loop gives up after 500001
					// reads.
					while (c != 0)
					{
						c = PIEdevices[xkd.DevID].ReadLast(ref _tmpByte);
						j++;
						if (FormMain.GetInputReportType(xkd.InputType.InputReport, _tmpByte) != InputReport.GeneralData)
							c = 1;
						if (j > 500000)
						{
							break;
						}
					}
					UID = _tmpByte[xkd.InputFields.unitIDByte];
				}
				if (xkd.Type == 2)
				{
					UID = GetDeviceDescriptor(xkd, "UnitID");
				}

			}
			else if (checkedUID > -1)
				UID = checkedUID;

			originalUID1 = UID;
			int originalUID2;
			while (true)
			{
				// Checking against DevLevel
				originalUID2 = UID;
				XKDevice UIDConflictXKDevice = null;
				bool isConflictUID = CheckUID_DeviceLevel(xkd, originalUID2, ref UIDConflictXKDevice);

				if (!isConflictUID)
				{
					// Doesn't Conflict, break from while loop and write new UID
					UID = originalUID2;
					break;
				}
				else
				{
					// Conflict, Checking against ScriptLevel. Try to select a valid UID, Skip Used UID to save time...
					// Compute a useUID.
					originalUID2++;
					int useUID = originalUID2;
					int skipCount = 0;
					while (true)
					{
						bool isScriptConflictUID = CheckUID_ScriptLevel(xkd, useUID);
						if (!isScriptConflictUID)
						{
							// Doesn't conflict at ScriptLevel, select that UID to Set
							originalUID2 = useUID;
							break;
						}
						else
						{
							useUID++;
							string msg1 = "MW3 detected a script for " + xkd.DeviceName + " with the identical Unit ID: " + (useUID - 1) + Environment.NewLine 
                                + "Press 'YES' to create a new script with a newly selected Unit ID or" + Environment.NewLine
								+ "Press 'NO' to associate this script with this unit without changing its Unit ID.";
							string hStr = "(Enter a value from " + useUID + " - 255)";
							// The dialog can change useUID through the ref argument. Answer "1"
							// keeps searching from the entered value, and skipCount records how
							// far it moved.
							string result1 = ControlLib.MyMessageBox.ShowBox(msg1, "Keep the existing script?", "Yes", "No", "", "", hStr, useUID, ref useUID);
							if (result1.Equals("1"))
							{
								skipCount = useUID - originalUID2;
							}
							else if (result1.Equals("2"))
							{
								// useUID was moved past the existing script's ID above, so the
								// prefix decrement gives originalUID2 that script's ID.
								originalUID2 = --useUID;
								break;
							}
						}
					}  // end "while (true) #2"
					ignoreMe = true;
					// create ArbitratedDev
					detecteDevices = new List<ArbitratedDev>();
					// Both clashing units are listed so that the one the user presses can be
					// marked as selected.
					detecteDevices.Add(new ArbitratedDev(xkd, true));
					detecteDevices.Add(new ArbitratedDev(UIDConflictXKDevice, false));

					// callNever is false only while the conflict dialog is open and is set back to
					// true afterwards.
					if (xkd.DevID < PIEdevices.Count())
						PIEdevices[xkd.DevID].callNever = false;

                    // Shows the clashing ID: one below the candidate, less the user's skip when
                    // one was entered.
                    string contn = "Another connected " + xkd.DeviceName + " is detected with identical Unit ID: " + (originalUID2 - skipCount - 1) + Environment.NewLine
                                                    + "MW3 must assign a new Unit ID to one of these devices." + Environment.NewLine
                        + "Please press a button on the X-keys which will receive the new Unit ID." + Environment.NewLine
                        + "An indicator (if avaliable) will flash on the X-keys you select." + Environment.NewLine
                        + "Click OK to set the Unit ID.";
					string hStr2 = "(Enter a value from " + originalUID2 + " - 255)";
					string result2 = ControlLib.MyMessageBox.ShowBox(contn, "Unit ID Conflict!", "OK", "Cancel", "", "", hStr2, originalUID2, ref UID);
					if (result2.Equals("1"))
					{
						if (detecteDevices != null)
						{
							for (int i = 0; i < detecteDevices.Count(); i++)
							{
								if (detecteDevices[i].selected)
								{
									// Only the selected unit is written, and only when its ID is
									// known and differs. Its UID changes only when WriteDevUID
									// returns 0.
									if (detecteDevices[i].xkDevice.UID != -1 && detecteDevices[i].xkDevice.UID != UID)
									{
										int success = WriteDevUID(detecteDevices[i].xkDevice, (byte)UID);
										if (success == 0)
											detecteDevices[i].xkDevice.UID = UID;
										// The other keypad took the new ID, so this one keeps its own. The
										// other one is listed and runs the script of its old ID: once this
										// start is over, all keypads are built anew.
										if (detecteDevices[i].xkDevice != xkd)
										{
											UID = originalUID1;
											SynchronizationContext.Current.Post(delegate { mDeviceCount = 0; ReGetDevices(); }, null);
										}
									}
								}
							}
						}
					}
					else if (result2.Equals("2"))
					{
						// Cancel keeps the candidate ID and leaves the conflict loop.
						UID = originalUID2;
					}
					PIEdevices[xkd.DevID].callNever = true;
					ignoreMe = false;
                    detecteDevices = null;
					if (result2.Equals("2")) break;
				}
			}
			// The conflict check above never sees ID 0. It is kept only when a script uses 0;
			// otherwise the method runs again with 1 as the checked ID.
			if (UID == 0)
			{
				// Special aspects... UID 0 is not detected through checking conflict above
				bool ExistUID = CheckUID_ScriptLevel(xkd, 0);
				
				if (ExistUID)
					xkd.UID = UID;
				else
				{
					UID = UID + 1;
					SetUnitID(ref xkd, device, UID);
				}
			}
			else
			{
				// Nothing is written when the ID read from the device passed without change.
				if (checkedUID == -1 && originalUID1 == UID)
					xkd.UID = UID;
				else
				{
					int success = WriteDevUID(xkd, (byte)UID);
					if (success == 0)
						xkd.UID = UID;
				}
			}
		}

		/// <summary>
		/// Returns -1 in hardware mode, when no device index is set for types 0 and 1, or when no
		/// GeneralData report can be read within the read limit.
		/// </summary>
		private int GetUnitID(XKDevice xkd)
		{
			if (xkd.DeviceMode == DeviceMode.Hardware) return -1;
			int j = 0;
			int c = 1;
			int UID = -1;
			byte[] _tmpByte = null;
			if (xkd.DevID >= 0)
				_tmpByte = new byte[PIEdevices[xkd.DevID].ReadLength];
			if ((xkd.Type == 1 || xkd.Type == 0) && xkd.DevID >= 0)
			{
				while (c != 0)
				{
					// Unlike the other readers, this one uses ReadData.
					c = PIEdevices[xkd.DevID].ReadData(ref _tmpByte);
					j++;
					if (FormMain.GetInputReportType(xkd.InputType.InputReport, _tmpByte) != InputReport.GeneralData)
						c = 1;
					if (j > 500000)
					{
						break;
					}
				}
				// A c other than 0 here means no GeneralData report was read: the loop stopped at
				// the limit, or the keypad could not be read.
				if (c != 0)
					UID = -1;
				else
					UID = _tmpByte[xkd.InputFields.unitIDByte];
			}
			if (xkd.Type == 2)
			{
				UID = GetDeviceDescriptor(xkd, "UnitID");
			}
			return UID;
		}

        /// <summary>
        /// The last loaded device with this PID sets the byte position; -1 is returned when none
        /// matches.
        /// </summary>
        private int GetUnitID(int PID, byte[] data)
        {
            int UID = -1;
            sbyte b = -1;
            foreach (XKDevice xkd1 in XKdevices)
            {
                if (xkd1.PID == PID)
                    b = (sbyte)xkd1.InputFields.unitIDByte;
            }
            if (b >= 0)
                UID = data[b];
            return UID;
        }

		/// <summary>
		/// Reads the latest report of every connected device with this PID and returns the index of
		/// the first whose unit byte equals UID, or -1.
		/// </summary>
		private int GetDevIDbyUID(int PID, int UID, bool connected)
		{
			int unitIDByte = -1;
			XKDevice xkd = GetXKDevice(PID, UID, connected);
			if (xkd == null || xkd.DevID == -1) return -1;
			// This is a byte position in the report, not an ID.
			unitIDByte = xkd.InputFields.unitIDByte;
			for (int i = 0; i < PIEdevices.Count(); i++)
			{
				if (PIEdevices[i].Pid == PID)
				{
					byte[] _tmpByte = new byte[PIEdevices[i].ReadLength];
					int j = 0;
					int b = 1;
					int _unit = 0;
					while (b != 0)
					{
						b = PIEdevices[i].ReadLast(ref _tmpByte);
						j++;
						if (j > 500)
							break;
					}
					_unit = _tmpByte[unitIDByte];
					if (_unit == UID)
						return i;
				}
			}
			return -1;
		}

		/// <summary>
		/// Adds one clickable rectangle scaled from picture pixels to display pixels. Null or empty
		/// coordinates add nothing.
		/// </summary>
		private void DrawShape(List<ushort> coordinates, string index, string displayText, bool Virtual, int CID, SortedDictionary<string, string> ImagePaths, List<ButtonData.Macro> MacroPathsSW, List<ButtonData.Macro> MacroPathsHWdev, List<ButtonData.Macro> MacroPathsHWscr)
		{
			if (coordinates != null && coordinates.Count() > 0)
			{
				double origWidth = 0;
				double disWidth = 0;

				//Scale Width
				origWidth = IM.Image.Size.Width;
				disWidth = IM.Width;
				// Only the width sets the scale because the picture is fitted with its aspect
				// ratio kept. Example: a 1000 px image shown 500 px wide gives 0.5, so (100, 40,
				// 200, 80) becomes (50, 20, 100, 40).
				ratio = disWidth / origWidth;
                IM.ratio = ratio;

				int x1 = 0;
				int y1 = 0;
				int x2 = 0;
				int y2 = 0;
				x1 = (int)Math.Round(Convert.ToDouble(coordinates[0]) * ratio);
				y1 = (int)Math.Round(Convert.ToDouble(coordinates[1]) * ratio);
				x2 = (int)Math.Round(Convert.ToDouble(coordinates[2]) * ratio);
				y2 = (int)Math.Round(Convert.ToDouble(coordinates[3]) * ratio);
				ControlLib.ButtonData _btndata = new ControlLib.ButtonData();
				_btndata.AddRectangle(x1, y1, x2, y2);
				_btndata.ImageLib = ImagePaths;
				_btndata.Name = index;
				_btndata.Text = displayText;
				_btndata.ProgWndOpen = false;
				_btndata.MultiKey = "";
				_btndata.Press = false;
				_btndata.CID = CID;
				_btndata.Virtual = Virtual;
				_btndata.MacroLibSW = MacroPathsSW;
				_btndata.MacroLibHW_dev = MacroPathsHWdev;
				_btndata.MacroLibHW_scr = MacroPathsHWscr;

				IM.ImageDataList.Add(_btndata);
			}
		}

	}
}
