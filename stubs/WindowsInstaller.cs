// Stand-in for Windows Installer's managed API (Microsoft.Deployment.WindowsInstaller): only the
// members the custom actions call. The session prints what it logs and shows, and keeps it for a
// caller to read.
using System;
using System.Collections.Generic;

namespace Microsoft.Deployment.WindowsInstaller
{
    public enum ActionResult { Success = 0, UserExit = 1, Failure = 2 }

    public enum InstallMessage { Error = 0x01000000, Warning = 0x02000000 }

    [AttributeUsage(AttributeTargets.Method)]
    public sealed class CustomActionAttribute : Attribute
    {
    }

    public class Record
    {
        private readonly string[] fields;

        public Record(int fieldCount)
        {
            this.fields = new string[fieldCount + 1];
        }

        public void SetString(int field, string value)
        {
            this.fields[field] = value;
        }

        public string GetString(int field)
        {
            return this.fields[field];
        }
    }

    public class CustomActionData
    {
        private readonly Dictionary<string, string> values = new Dictionary<string, string>();

        /// <summary>Reads "KEY=value;KEY=value", as the installer passes it.</summary>
        public CustomActionData(string keyValueList)
        {
            // Pairs are split at every ';', so a value cannot hold one here; the real
            // CustomActionData writes a ';' inside a value as ';;'.
            foreach (string pair in (keyValueList ?? string.Empty).Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries))
            {
                int equals = pair.IndexOf('=');
                if (equals > 0)
                {
                    this.values[pair.Substring(0, equals)] = pair.Substring(equals + 1);
                }
            }
        }

        public string this[string key]
        {
            get
            {
                string value;
                if (!this.values.TryGetValue(key, out value))
                {
                    throw new KeyNotFoundException("CustomActionData has no key " + key);
                }
                return value;
            }
        }
    }

    public class Session
    {
        public Session(string customActionData)
        {
            this.CustomActionData = new CustomActionData(customActionData);
            this.Shown = new List<string>();
        }

        public CustomActionData CustomActionData { get; private set; }

        public List<string> Shown { get; private set; }

        public void Log(string msg)
        {
            Console.WriteLine("log: " + msg);
        }

        /// <summary>
        /// This only records and prints the text, unlike the real Session.Message, which returns a
        /// MessageResult.
        /// </summary>
        public void Message(InstallMessage messageType, Record record)
        {
            string text = messageType + ": " + record.GetString(0);
            this.Shown.Add(text);
            Console.WriteLine("shown: " + text);
        }
    }
}
