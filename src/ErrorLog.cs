using System;
using System.IO;
using System.Configuration;
using System.Diagnostics;

namespace MW3
{
    /// <summary>
    /// All state is static, so every caller shares one log path. The instance constructor adds
    /// nothing.
    /// </summary>
    public class ErrorLog
    {
        #region Variables
        protected static string strLogFilePath = String.Empty;
        private static StreamWriter sw = null;
        #endregion

        #region Properties

        public static string LogFilePath
        {
            get { return ErrorLog.strLogFilePath; }
            set { ErrorLog.strLogFilePath = value; }
        }
        #endregion


        public ErrorLog() { }


        /// <summary>
        /// "2" writes to the event log and "1" to the log file. Any other logType writes nothing
        /// and still returns true. Failures return false instead of throwing.
        /// </summary>
        public static bool ErrorRoutine(string logType, System.Exception objException, bool handled)
        {

            try
            {
                if (logType == "2") //write to event log
                {
                    string sSource = "MacroWorks 3";

                    // Looking up or creating an event source can throw without administrative
                    // rights. The catch below turns that into false.
                    if (!EventLog.SourceExists(sSource))
                        EventLog.CreateEventSource(sSource, "Application");
                    EventLog Log = new EventLog();
                    Log.Source = sSource;

                    Log.WriteEntry(objException.Message, EventLogEntryType.Error);
                }
                else if (logType == "1") //file
                {
                    // Write the error to the log
                    if (!ErrorLog.CustomErrorRoutine(objException, handled)) return false;
                }

                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        private static bool CustomErrorRoutine(System.Exception objException, bool handled)
        {
            #region File Configuration
            string sPathName = String.Empty;

            FileStream oFileStream;


            //Check if path of the file is configured
            if (ErrorLog.strLogFilePath.Equals(String.Empty))
            {
                sPathName = GetLogFilePath();
            }
            else
            {
                //check if file exists at the given location
                if (!File.Exists(ErrorLog.strLogFilePath))
                {
                    //If directory structure does not exists
                    if (!CheckDirectory(ErrorLog.strLogFilePath))
                        return false;

                    //out file
                    oFileStream = new FileStream(ErrorLog.strLogFilePath, FileMode.OpenOrCreate, FileAccess.ReadWrite);
                    oFileStream.Close();
                }
                //update the global file path
                sPathName = ErrorLog.strLogFilePath;
            }

            #endregion

            bool functionReturnValue = true;
            //Log the error in the file
            if (!ErrorLog.WriteErrorLog(sPathName, objException, handled))
            {
                functionReturnValue = false;
            }
            return functionReturnValue;
        }



        /// <summary>
        /// Appends one block per error, then closes the writer. A null Source, TargetSite or
        /// StackTrace, as on an exception that was never thrown, throws here and yields false;
        /// the writer is closed either way.
        /// </summary>
        private static bool WriteErrorLog(String strPathName, System.Exception objException, bool handled)
        {
            bool functionReturnValue = false;

            String strLogText = String.Empty;

            try
            {
                // Create an instance of StreamWriter to write text to a file.
                sw = new StreamWriter(strPathName, true);
                // Write to the file
                //## Setting Date/Time Stamp whenever error occurs
                sw.WriteLine("Source       : " + objException.Source.ToString().Trim());
                sw.WriteLine("Method      : " + objException.TargetSite.Name.ToString());
                sw.WriteLine("Date          : " + System.DateTime.Now.ToShortDateString());
                sw.WriteLine("Time          : " + System.DateTime.Now.ToLongTimeString());
                sw.WriteLine("Computer   : " + System.Net.Dns.GetHostName().ToString());
                sw.WriteLine("Error          : " + objException.Message.ToString().Trim());
                sw.WriteLine("MW3          : v." + FormMain.APPVERSION);
                sw.WriteLine("Handled     : " + handled.ToString().Trim());
                sw.WriteLine("Stack Trace : " + objException.StackTrace.ToString().Trim());
                sw.WriteLine("<<--------------------------------------------------------------------------------------------------->>");
                sw.Flush();
                // Close the stream
                sw.Close();

                functionReturnValue = true;
            }
            catch (Exception)
            {
                functionReturnValue = false;
            }
            finally
            {
                // A failed write still releases the file.
                if (sw != null) sw.Close();
            }
            return functionReturnValue;
        }


        private static string GetLogFilePath()
        {
            try
            {
                // If RelativeSearchPath is null, concatenation treats it as empty.
                string sApplicationPath = System.AppDomain.CurrentDomain.BaseDirectory + System.AppDomain.CurrentDomain.RelativeSearchPath;

                // NO LOCALIZATION
                String strPath = sApplicationPath + "//" + "LogFile.txt";

                if (File.Exists(strPath))
                    return strPath;

                // If directory structure does not exists
                if (!CheckDirectory(strPath))
                    return String.Empty;

                FileStream oFileStream = new FileStream(strPath, FileMode.OpenOrCreate, FileAccess.ReadWrite);
                oFileStream.Close();
                return strPath;
            }
            catch (Exception)
            {
                return String.Empty;
            }
        }

        private static bool CheckDirectory(String strLogPath)
        {
            try
            {
                // The directory is the text before the last separator, so "C:\logs\err.txt" gives
                // "C:\logs". With no separator, Substring gets -1 and throws, so false is
                // returned.
                int iLastIndex = strLogPath.Trim().LastIndexOf(Path.DirectorySeparatorChar);
                String strDirectoryName = strLogPath.Trim().Substring(0, iLastIndex);
                if (!Directory.Exists(strDirectoryName))
                    Directory.CreateDirectory(strDirectoryName);

                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Cuts two trailing segments, then removes every "bin". "C:\App\bin\Debug\" becomes
        /// "C:\App\bin\Debug", then "C:\App\bin", then "C:\App\".
        /// </summary>
        private static string GetApplicationPath()
        {
            try
            {
                string strURI = AppDomain.CurrentDomain.BaseDirectory.ToString();
                int iPos1 = strURI.LastIndexOf(@"\");
                string strURI1 = String.Empty;
                // If the backslash is absent or only at index 0, the result stays empty.
                if (0 < iPos1)
                {
                    strURI1 = strURI.Substring(0, iPos1);
                }
                int iPos2 = strURI1.LastIndexOf(@"\");
                String strURI2 = String.Empty;
                if (0 < iPos2)
                    strURI2 = strURI1.Substring(0, iPos2);
                string strPath = strURI2.Replace("bin", "");
                return strPath;
            }
            catch (Exception)
            {
                return String.Empty;
            }
        }

    }
}
