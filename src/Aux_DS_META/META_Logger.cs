/*
 * Appends XML-style entries to a log file, by default DataLog.xml in the startup folder. Each
 * LogEntry call opens the file for appending and writes one Entry element. The element holds a
 * timestamp, the named group of Member lines and an Authenticator line. The writer is then closed
 * again, all under a lock on the logger. The authenticator defaults to the name of the first .auth
 * file in the startup folder, or Unknown.
 */
using System;
using System.Collections.Generic;

using System.IO;
using System.Windows.Forms;

namespace Aux_DS_META
{
    public class META_Logger : IDisposable
    {
        string log_file_address;
        StreamWriter fileWriter;
        string defaultAuthenticator = "Unknown";
        bool changes = false;
        bool disposing = false;

        public META_Logger()
        {
            log_file_address = Application.StartupPath + "\\DataLog.xml";
            Init();
        }

        public META_Logger(string address)
        {
            log_file_address = address;
            Init();
        }

        void Init()
        {
            GetDefaultAuth();
        }

        void GetDefaultAuth()
        {
            string[] files = Directory.GetFiles(Application.StartupPath, "*.auth", SearchOption.TopDirectoryOnly);
            if (files.Length > 0)
            {
                // Strips the folder and the .auth text, so a file named ops.auth in the startup
                // folder gives ops.
                defaultAuthenticator = files[0].Replace(Application.StartupPath + Path.DirectorySeparatorChar, "").Replace(".auth", "");
            }
        }

        /// <summary>
        /// An empty authenticator means the default one; each value is written between its tags
        /// exactly as given.
        /// </summary>
        public void LogEntry(string name, List<string> entries, string authenticator = "")
        {
            if (authenticator.Equals(""))
            {
                authenticator = defaultAuthenticator;
            }

            // Locking the logger keeps entries from the queue thread and other callers from
            // interleaving in the file.
            lock (this)
            {
                if (!File.Exists(log_file_address))
                {
                    File.Create(log_file_address).Close();
                }
                if (fileWriter == null)
                {
                    fileWriter = new StreamWriter(log_file_address, true);
                }
                // DateTime.Now.ToString uses the current culture, so the timestamp format follows
                // the machine's settings.
                fileWriter.WriteLine("<Entry timestamp=\"" + DateTime.Now.ToString() + "\">");
                fileWriter.WriteLine("<" + name + ">");
                foreach (string e in entries)
                {
                    fileWriter.WriteLine("<Member>" + e + "</Member>");
                }
                fileWriter.WriteLine("</" + name + ">");
                fileWriter.WriteLine("<Authenticator>" + authenticator + "</Authenticator>");
                fileWriter.WriteLine("</Entry>");

                // The writer is closed after every entry, so each entry is flushed and the file is
                // not held open between calls.
                fileWriter.Dispose();
                fileWriter = null;

                changes = true;
            }
        }

        /// <summary>
        /// Closes a writer only if one is still open, which after completed LogEntry calls it is
        /// not; errors while closing are ignored.
        /// </summary>
        public void Dispose()
        {
            disposing = true;

            if (fileWriter != null)
            {
                lock (this)
                {
                    try
                    {
                        fileWriter.Close();
                    }
                    catch  { }
                }
            }
        }
    }
}
