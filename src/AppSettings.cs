/*
 * Wraps the application-wide isolated storage settings dictionary in typed properties, each tied
 * to a string key and a default constant. Getters read through GetValueOrDefault, which returns
 * the default until the key has been written. Setters go through AddOrUpdateValue and call Save
 * whenever it reports a change, so each assignment is written to storage at once. Every instance
 * works on the same ApplicationSettings store, so a value set through one AppSettings object is
 * seen by any other. Reset writes defaults back for seven of the nine keys.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media.Animation;
using System.IO.IsolatedStorage;

namespace MPAtool2
{
    public class AppSettings
    {
        /// <summary>
        /// These strings are the storage keys. Renaming one leaves values saved under the old name
        /// unread, and the getter then returns its default.
        /// </summary>
        private const string ResolutionSettingKeyName = "ResolutionSetting";
        private const string CompressionSettingKeyName = "CompressionSetting";
        private const string ThumbnailPreviewSettingKeyName = "ThumbnailPreviewSetting";
        private const string UpdateSettingKeyName = "UpdateSetting";
        private const string BrowseDatabaseSettingKeyName = "BrowseDatabaseSetting";
        private const string HTTPSSettingKeyName = "HTTPSSetting";
        private const string ChangesKeyName = "Changes";
        private const string isFirstLaunchKeyName = "isFirstLaunch";
        private const string ShowDonePromptKeyName = "ShowDonePrompt";

        // Defaults
        private const bool ThumbnailPreviewSettingDefault = true;
        /// <summary>
        /// These defaults are what a getter returns for a key that was never stored, and what Reset
        /// writes back.
        /// </summary>
        private const bool UpdateSettingDefault = true;
        private const bool BrowseDatabaseSettingDefault = true;
        private const bool HTTPSSettingDefault = false;
        private const int CompressionSettingDefault = 70;
        private const int ResolutionSettingDefault = 500;
        private const int ChangesDefault = 0;
        private const bool isFirstLaunchDefault = true;
        private const bool ShowDonePromptDefault = true;

        /// <summary>
        /// Stays null when running in the design tool, because the constructor assigns it only
        /// outside the designer.
        /// </summary>
        public IsolatedStorageSettings settings;

        public AppSettings()
        {
            // Outside the designer this picks up the shared application store. Inside the
            // designer, any member that touches settings would throw NullReferenceException.
            if (!System.ComponentModel.DesignerProperties.IsInDesignTool)
            {
                settings = IsolatedStorageSettings.ApplicationSettings;
            }
        }

        /// <summary>
        /// Only changes the in-memory dictionary; the value reaches storage only after Save.
        /// Returns true for a new key or when the comparison finds the stored object different, and
        /// the property setters use that flag to decide whether to save.
        /// </summary>
        public bool AddOrUpdateValue(string Key, Object value)
        {
            bool valueChanged = false;

            if (settings.Contains(Key))
            {
                if (settings[Key] != value)
                {
                    settings[Key] = value;
                    valueChanged = true;
                }
            }
            else
            {
                settings.Add(Key, value);
                valueChanged = true;
            }

            return valueChanged;
        }

        /// <summary>
        /// The cast to T throws InvalidCastException when the stored object is of another type, for
        /// example an int read back as bool. The default is used only when the key is absent, not
        /// when the cast fails.
        /// </summary>
        public T GetValueOrDefault<T>(string Key, T defaultValue)
        {
            T value;

            if(settings.Contains(Key))
            {
                value = (T)settings[Key];
            }
            else
            {
                value = defaultValue;
            }

            return value;
        }

        public void Save()
        {
            settings.Save();
        }

        /// <summary>
        /// Changes and isFirstLaunch are left as they are. Each assignment may already save on its
        /// own, and the closing Save writes the dictionary even when no setter saved.
        /// </summary>
        public void Reset()
        {
            ThumbnailPreviewSetting = ThumbnailPreviewSettingDefault;
            HTTPSSetting = HTTPSSettingDefault;
            UpdateSetting = UpdateSettingDefault;
            BrowseDatabaseSetting = BrowseDatabaseSettingDefault;
            CompressionSetting = CompressionSettingDefault;
            ResolutionSetting = ResolutionSettingDefault;
            ShowDonePrompt = ShowDonePromptDefault;
            settings.Save();
        }

        /// <summary>
        /// Reads true until some caller stores false, so a fresh install or cleared storage counts
        /// as a first launch.
        /// </summary>
        public bool isFirstLaunch
        {
            get
            {
                return this.GetValueOrDefault(isFirstLaunchKeyName, isFirstLaunchDefault);
            }

            set
            {
                if (AddOrUpdateValue(isFirstLaunchKeyName, value))
                {
                    Save();
                }
            }
        }

        public bool ShowDonePrompt
        {
            get
            {
                return this.GetValueOrDefault(ShowDonePromptKeyName, ShowDonePromptDefault);
            }

            set
            {
                if (AddOrUpdateValue(ShowDonePromptKeyName, value))
                {
                    Save();
                }
            }
        }
            
        public bool ThumbnailPreviewSetting
        {
            get
            {
                return this.GetValueOrDefault(ThumbnailPreviewSettingKeyName, ThumbnailPreviewSettingDefault);
            }

            set
            {
                if (AddOrUpdateValue(ThumbnailPreviewSettingKeyName, value))
                {
                    Save();
                }
            }
        }

        public bool UpdateSetting
        {
            get
            {
                return this.GetValueOrDefault(UpdateSettingKeyName, UpdateSettingDefault);
            }

            set
            {
                if (AddOrUpdateValue(UpdateSettingKeyName, value))
                {
                    Save();
                }
            }
        }

        public bool BrowseDatabaseSetting
        {
            get
            {
                return this.GetValueOrDefault(BrowseDatabaseSettingKeyName, BrowseDatabaseSettingDefault);
            }

            set
            {
                if (AddOrUpdateValue(BrowseDatabaseSettingKeyName, value))
                {
                    Save();
                }
            }
        }

        public bool HTTPSSetting
        {
            get
            {
                return this.GetValueOrDefault(HTTPSSettingKeyName, HTTPSSettingDefault);
            }

            set
            {
                if (AddOrUpdateValue(HTTPSSettingKeyName, value))
                {
                    Save();
                }
            }
        }

        public int CompressionSetting
        {
            get
            {
                return this.GetValueOrDefault(CompressionSettingKeyName, CompressionSettingDefault);
            }

            set
            {
                if (AddOrUpdateValue(CompressionSettingKeyName, value))
                {
                    Save();
                }
            }
        }

        public int ResolutionSetting
        {
            get
            {
                return this.GetValueOrDefault(ResolutionSettingKeyName, ResolutionSettingDefault);
            }

            set
            {
                if (AddOrUpdateValue(ResolutionSettingKeyName, value))
                {
                    Save();
                }
            }
        }
        
        /// <summary>
        /// Starts at 0 when never stored. Like the other setters, each successful write saves
        /// immediately.
        /// </summary>
        public int Changes
        {
            get
            {
                return this.GetValueOrDefault(ChangesKeyName, ChangesDefault);
            }

            set
            {
                if (AddOrUpdateValue(ChangesKeyName, value))
                {
                    Save();
                }
            }
        }

    }
}
