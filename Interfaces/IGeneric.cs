namespace Interfaces
{
    /// <summary>
    /// A script that runs beside the device scripts, for no keypad in particular.
    /// </summary>
    public interface IGeneric
    {
        void Initialize(MW3 host);
        void ScriptLoad();
        void DeviceChange(int[] DevInfo, bool plugged);
    }
}
