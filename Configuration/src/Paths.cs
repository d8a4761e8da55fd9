/*
 * Builds the InputMapper folder path under the user's roaming application data directory.
 */
using System;
using System.Security.Policy;

namespace Configuration {
    public static class Paths {
        public static readonly String APP_DATA_DIR = System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "InputMapper");
    }
}
