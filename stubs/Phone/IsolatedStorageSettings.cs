// Stand-in for the phone's IsolatedStorageSettings (System.Windows.dll): the app's settings,
// kept with their types in the app's isolated store, in a folder of their own that the app's
// root-file cleanup does not list, and read back at the next start.
using System.Collections.Generic;
using System.Globalization;

namespace System.IO.IsolatedStorage
{
    public sealed class IsolatedStorageSettings
    {
        private const string FileName = "IsolatedStorageSettings/ApplicationSettings";
        private static IsolatedStorageSettings applicationSettings;
        private readonly Dictionary<string, object> values = new Dictionary<string, object>();

        public static IsolatedStorageSettings ApplicationSettings
        {
            get { return applicationSettings = applicationSettings ?? new IsolatedStorageSettings(); }
        }

        /// <summary>
        /// Forgets the values read, so that the next start of the app reads them anew.
        /// </summary>
        internal static void Reset()
        {
            applicationSettings = null;
        }

        private IsolatedStorageSettings()
        {
            using (IsolatedStorageFile store = IsolatedStorageFile.GetUserStoreForApplication())
            {
                if (!store.FileExists(FileName))
                {
                    return;
                }
                using (var reader = new StreamReader(store.OpenFile(FileName, FileMode.Open)))
                {
                    string line;
                    while ((line = reader.ReadLine()) != null)
                    {
                        string[] fields = line.Split('\t');
                        values[fields[0]] = Convert.ChangeType(fields[2], Type.GetType(fields[1]), CultureInfo.InvariantCulture);
                    }
                }
            }
        }

        public object this[string key]
        {
            get { return values[key]; }
            set { values[key] = value; }
        }

        public bool Contains(string key)
        {
            return values.ContainsKey(key);
        }

        public void Add(string key, object value)
        {
            values.Add(key, value);
        }

        public void Save()
        {
            using (IsolatedStorageFile store = IsolatedStorageFile.GetUserStoreForApplication())
            {
                store.CreateDirectory(Path.GetDirectoryName(FileName));
                using (var writer = new StreamWriter(store.CreateFile(FileName)))
                {
                    foreach (KeyValuePair<string, object> value in values)
                    {
                        writer.WriteLine(value.Key + "\t" + value.Value.GetType().FullName + "\t" + Convert.ToString(value.Value, CultureInfo.InvariantCulture));
                    }
                }
            }
        }
    }
}
