/*
 * Loaded configuration for one module: its location, settings, manifest and event source names.
 * Name is derived from the location path each time it is read, and the two force flags read
 * booleans from Settings.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml.Linq;
using Newtonsoft.Json.Linq;

namespace Eldatix.CD.Configuration
{
    public sealed class CDModuleInfo
    {
        public const string DefaultProfileName = "Default";

        /// <summary>
        /// An ordinal set, so names differing only in case are both kept and exact repeats
        /// collapse.
        /// </summary>
        public ICollection<string> EventSources { get;  } = new HashSet<string>(StringComparer.Ordinal);

        public CDModuleInfo(DirectoryInfo location)
        {
            if (location == null) throw new ArgumentNullException(nameof(location));
            Location = location;
        }

        public DirectoryInfo Location { get; }

        public JObject Settings { get; internal set; }

        public XElement ManifestContent { get; internal set; }

        /// <summary>
        /// Matches a path segment followed by a bin segment, so C:\Mods\Foo\bin\Debug\ gives Foo.
        /// </summary>
        private static readonly Regex ModuleNameRegex = new Regex(@"(?x)
            (
                   (?<Name> [^\\]+ ) \\ bin \\ .* |
                \\ (?<Name> [^\\]+ )
            )
            $");

        public string Name
        {
            get
            {
                // The patterns are written for '\' separators, so others are turned into '\' first.
                var path = Location.FullName.Replace(Path.DirectorySeparatorChar, '\\');
                // The trailing separator lets a path ending in bin match too: C:\Mods\Foo\bin
                // becomes C:\Mods\Foo\bin\ and yields Foo.
                if (path.Last() != '\\')
                {
                    path += "\\";
                }

                var match = ModuleNameRegex.Match(path);
                if (match.Success)
                {
                    return match.Groups["Name"].Value;
                }
                // With no match, the directory's own name is used, for example Foo for
                // C:\Env\Modules\Foo.
                return Location.Name;
            }
        }
        
        /// <summary>
        /// False while Settings is null.
        /// </summary>
        public bool ForceHostProcess => Settings?.Value<bool>("forceHostProcess") ?? false;

        public bool Force32BitProcess => Settings?.Value<bool>("force32BitProcess") ?? false;
    }
}
