/*
 * Keeps application settings in one private instance behind static properties and persists it as
 * indented JSON in settings.json under the app data folder. Setters route through SetField, which
 * raises the static StaticPropertyChanged event only when a value actually changes. Save and Load
 * serialize the private fields marked JsonProperty, so the JSON keys are the field names, not the
 * property names.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace Configuration
{
    public sealed class Global
    {
        [JsonIgnore]
        static readonly Global _instance = new Global();

        public static event System.EventHandler<System.ComponentModel.PropertyChangedEventArgs> StaticPropertyChanged = delegate { };

        void CallPropChanged(String propertyName = null)
        {
            StaticPropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// CallerMemberName fills in the calling setter's name, so assigning setting1 = 5 raises
        /// the event with "setting1", while assigning an equal value returns false and raises
        /// nothing.
        /// </summary>
        bool SetField<T>(ref T field, T value, [CallerMemberName] string propertyName = null)
        {
            if (EqualityComparer<T>.Default.Equals(field, value)) return false;
            field = value;
            CallPropChanged(propertyName);
            return true;
        }

        [JsonProperty]
        int _setting1 = 0;

        [JsonProperty]
        int _setting2 = 0;

        [JsonProperty]
        String _setting3 = "TEST";

        public static int setting1
        {
            get { return _instance._setting1; }
            set { _instance.SetField(ref _instance._setting1, value); }
        }

        public static int setting2
        {
            get { return _instance._setting2; }
            set { _instance.SetField(ref _instance._setting2, value); }
        }

        public static String setting3
        {
            get { return _instance._setting3; }
            set { _instance.SetField(ref _instance._setting3, value); }
        }

        Global() { }



        public static Boolean Save()
        {
            System.IO.Directory.CreateDirectory(Paths.APP_DATA_DIR);
            System.IO.File.WriteAllText(System.IO.Path.Combine(Paths.APP_DATA_DIR, "settings.json"), JsonConvert.SerializeObject(_instance, Formatting.Indented));
            return true;
        }

        public static Boolean Load()
        {
            // PopulateObject writes straight into the fields and bypasses SetField, so loading
            // raises no change events.
            JsonConvert.PopulateObject(System.IO.File.ReadAllText(System.IO.Path.Combine(Paths.APP_DATA_DIR, "settings.json")), _instance);
            return true;
        }
    }
}
