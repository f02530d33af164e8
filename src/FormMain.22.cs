using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using Microsoft.Win32;
using PIEHid32Net;

namespace MW3
{
    /// <summary>
    /// Starting a keypad (connected or opened from a script file) and the hardware-mode memory work.
    /// </summary>
    public partial class FormMain
    {
        // PENDING: all bodies below are skeletons for the owner to fill in.
        private void InitializeDevice(int pid, int index) { }
        private void InitializeDevice_Offline(int pid, int uid, string scriptSource) { }
        private bool isMW2HWModeDev(int pid) { return false; }
        private int GetDeviceDescriptor(XKDevice xkd, string name) { return -1; }
        private void FlashLEDTimerEvent1(object state) { }
        private void FlashLEDTimerEvent2(object state) { }
        private void GetDevices() { }
        private void ReGetDevices() { }
        private bool GetMemoryData(string path, bool b) { return false; }
        private void GetMemoryLegacy(int pid, int uid, int devId, STATUS_BAR statusBar) { }
        private void UpdateMemoryPage(int pid, int uid, int devId, int page, byte[] data) { }
        private void UpdateMemData(XKDevice xkd, string s) { }
        private void PDFilter(XKDevice xkd) { }
        private void ApplyToDevice(XKDevice xkd, string scriptSource) { }
        private void ConvertLegacyDev(int pid) { }
        private void ConvertFirmwareDev(int pid) { }
        private void GetSendAsyncHW(XKDevice xkd, STATUS_BAR statusBar) { }
        private void FSwReadDevice() { }
        private void FScr_gettoolwares_AL() { }
        private void FConvertScr_gettoolwares_AL() { }
        private void FConvertSw_gettoolwares_AL() { }
        private void FConvertHW_scr_getactivelayer() { }
        private void FormGUIDestroy() { }
        private void CleanUpOfflineScripts() { }
    }
}
