namespace Interfaces
{
    /// <summary>
    /// A compiled device script. The program calls it for every event of its keypad and of the
    /// computer; the script answers through the MW3 host it is given in Initialize.
    /// </summary>
    public interface IScript
    {
        void Initialize(MW3 host);
        void Initializing();
        void ScriptLoad();
        bool ScriptUnload();
        void XKEvent(int CID, bool State, int Repeat, long TimeStamp, int MessageData);
        void XKAnalogEvent(int CID, int[] Value, int Repeat, long TimeStamp, int data);
        void XKStringEvent(int CID, string s, int Repeat, long TimeStamp, int data);
        void SysPowerChange(byte PowerState);
        void ActiveAppChange(string ActiveAppTitle, string ActiveAppName);
        void DeviceChange(int[] DevInfo, bool plugged);
    }
}
