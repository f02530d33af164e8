/*
 * Small carrier types that pair an XKDevice, or a device-info array, with a control ID (CID) and a
 * value. There is also ScriptAction, which passes one captured control event to a device's script
 * interface. Typer reads its control's current state on demand: it resolves the device through
 * FormMain.GetXKDevice and then scans that device's controls by CID. ScriptAction takes all its
 * data at construction and sends nothing until DoWork is called.
 */
using System;
using PIEHid32Net;
using System.Timers;

namespace MW3
{
    public class Flasher
    {
        public XKDevice xkDevice;
        public int CID;
        public Flasher(XKDevice xkd, int _CID) { xkDevice = xkd; CID = _CID; }
    }

    public class ArbitratedDev
    {
        public XKDevice xkDevice;
        public bool selected;
        public ArbitratedDev(XKDevice _xkd, bool _selected) { xkDevice = _xkd; selected = _selected; }
    }

    public class PieMsg
    {
        public int[] _DevInfo;
        public int _CID;
        public int _Val;
        public object _StateVal;

        public PieMsg(int[] DevInfo, int CID, int val, object StateVal)
        {
            _DevInfo = DevInfo;
            _CID = CID;
            _Val = val;
            _StateVal = StateVal;
        }
    }

    public class Typer
    {
        /// <summary>
        /// The code this event was made with; each Typer keeps its own.
        /// </summary>
        public object _code;
        public ButtonState _KeyState;
        /// <summary>
        /// Only entries 0 and 2 are read, as the lookup arguments to FormMain.GetXKDevice, so the
        /// array needs at least three entries or the lookups throw.
        /// </summary>
        public int[] _DevInfo;
        public int _CID;
        public int[] _Val;

        public Typer(int[] DevInfo, int CID, int[] val, object Code)
        {
            _code = Code;
            _DevInfo = DevInfo;
            _CID = CID;
            _Val = val;
        }

        /// <summary>
        /// Starts from Up and overwrites the result for every button whose CID matches. With
        /// duplicate CIDs the last match wins, and with no match the result is Up.
        /// </summary>
        public ButtonState GetButtState()
        {
            ButtonState state = ButtonState.Up;
            XKDevice device = FormMain.GetXKDevice(_DevInfo[0], _DevInfo[2], true);
            foreach (XKButton b in device.XKControl.XKbutton)
            {
                if (b.CID == _CID) { state = b.BS; }
            }
            return state;
        }

        /// <summary>
        /// Returns the Value array of the first analog with a matching CID and stops there. It
        /// returns null when none matches, so callers must check for null.
        /// </summary>
        public int[] GetAnalogVal()
        {
            XKDevice device = FormMain.GetXKDevice(_DevInfo[0], _DevInfo[2], true);
            foreach (XKAnalog b in device.XKControl.XKanalog)
            {
                if (b.CID == _CID) { return b.Value; }
            }
            return null;
        }
    }

    public class ScriptAction
    {
        private XKDevice _device;
        private int _cid;
        private bool _state;
        private long _timeStamp;
        private int[] _value;
        private string _s;

        public ScriptAction(XKDevice device, int cid, bool state, int[] value, string s, long timeStamp)
        {
            _device = device;
            _cid = cid;
            _state = state;
            _timeStamp = timeStamp;
            _value = value;
            _s = s;
        }

        /// <summary>
        /// The event kind comes from which fields are null. Neither _value nor _s set sends a
        /// button event with _state, _value alone sends an analog event, and _s alone sends a
        /// string event. With both set, no event is sent.
        /// </summary>
        public void DoWork()
        {

            try
            {
                if (_device.ScriptInterface != null)
                {
                    if ((_value == null) && (_s == null)) _device.ScriptInterface.XKEvent(_cid, _state, 0, _timeStamp, 0);
                    if ((_value != null) && (_s == null)) _device.ScriptInterface.XKAnalogEvent(_cid, _value, 0, _timeStamp, 0);
                    if ((_value == null) && (_s != null)) _device.ScriptInterface.XKStringEvent(_cid, _s, 0, _timeStamp, 0);
                }
            }
            catch (Exception _ex)
            {
                // Exceptions from the script interface are written to the error log and not
                // rethrown, so they never reach the caller of DoWork.
                ErrorLog.ErrorRoutine(FormMain.ErrLogType, _ex, false);
            }
        }
    }

}
