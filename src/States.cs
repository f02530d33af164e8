using System;

namespace MW3
{
    public enum ButtonState { Up, Down }

    public enum LedState { Unknown, On, Off }

    /// <summary>
    /// Kinds of input report; the names are those of the INPUT sections of the device description.
    /// </summary>
    public enum InputReport { None, GeneralData, DeviceState, Descriptor, Acknowledgement, DumpEeprom }

    /// <summary>
    /// Kinds of output report; the names are those of the OUTPUT commands of the device description.
    /// </summary>
    public enum OutputReport
    {
        SetLed, SetUID, SetMode, SetBacklight, SetBacklightP3, SetBacklightIntensity, EnableScrLk, BacklightRows,
        SaveBLState, SetTimeStamp, SendDescriptor, GetDeviceState, ClearLCD, ShowPreSavedMessage, WriteLCD,
        EnableDisableReader, ControlBeep, BlinkDisplay, InitializeDevice, BeepKeyPress, SendKB, SendJoy,
        SuppressParse, SetReportRate, SetDigOutput, ResetDevice
    }

    /// <summary>
    /// Values of the Type attribute of a device description (XKDevice.Type).
    /// </summary>
    public static class DeviceType
    {
        public const byte Keyboard = 0;
        public const byte GeneralPurpose = 1;
        public const byte GP1 = 2;
    }

    public enum STATUS_BAR { USE, DONT_USE }

    public enum GUIWidth { Normal, Full }

    public enum GUIHeight { High }
}
