using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;

namespace DS4Control
{
    public static class ProfileHandler
    {
        /// <summary>
        /// The Profiles folder under the application data folder, created when ProfileHandler is
        /// first used.
        /// </summary>
        public static readonly string ProfileFolder = Directory.CreateDirectory(Path.Combine(Configuration.Paths.APP_DATA_DIR, "Profiles")).FullName;

        /// <summary>
        /// Each application path bound by a profile in ProfileFolder, to that profile's name.
        /// Filled by BuildAutoProfileSwitcherBindings.
        /// </summary>
        public static IReadOnlyDictionary<string, string> AutoProfileSwitcherBindings { get; private set; } = new Dictionary<string, string>();

        public static void BuildAutoProfileSwitcherBindings()
        {
            var bindings = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            foreach (string file in Directory.GetFiles(ProfileFolder, "*.xml"))
            {
                foreach (string application in LoadProfile.GetByPath(file).GetXMLValueArray("/Profile/ApplicationBindings/Application"))
                {
                    bindings[application] = Path.GetFileNameWithoutExtension(file);
                }
            }
            AutoProfileSwitcherBindings = bindings;
        }

        public static class LoadProfile
        {
            /// <param name="name">with or without ".xml" extension.</param>
            public static XmlDocument GetByName(string name)
            {
                return GetByPath(Path.Combine(ProfileFolder, name));
            }

            /// <param name="path">with or without ".xml" extension.</param>
            public static XmlDocument GetByPath(string path)
            {
                var document = new XmlDocument();
                document.Load(path.EndsWith(".xml", StringComparison.OrdinalIgnoreCase) ? path : path + ".xml");
                return document;
            }

            /// <summary>
            /// A new copy of the legacy template that ExportProfileToXML fills.
            /// </summary>
            public static XmlDocument GetDefault()
            {
                var document = new XmlDocument();
                using (Stream template = typeof(ProfileHandler).Assembly.GetManifestResourceStream("LegacyProfileTemplate.xml"))
                {
                    document.Load(template);
                }
                return document;
            }
        }
    }
}
