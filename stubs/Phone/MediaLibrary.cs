// Stand-in for the phone's music library (Microsoft.Xna.Framework.dll): the tracks are the lines
// of PHONE_ROOT/music.txt, the twelve fields of ZuneLib's AddMusicToZuneLibrary, tab-separated.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using PhoneStandIn;

namespace Microsoft.Xna.Framework.Media
{
    public sealed class Artist
    {
        internal Artist(string name)
        {
            Name = name;
        }

        public string Name { get; private set; }
    }

    public sealed class MediaLibrary
    {
        /// <summary>
        /// Each track artist and album artist once, by name.
        /// </summary>
        public IEnumerable<Artist> Artists
        {
            get
            {
                string music = PhoneStorage.PathOf("music.txt");
                if (!File.Exists(music))
                {
                    return new Artist[0];
                }
                return File.ReadAllLines(music)
                    .Select(line => line.Split('\t'))
                    .Where(fields => fields.Length == 12)
                    .SelectMany(fields => new[] { fields[4], fields[7] })
                    .Where(name => name.Length > 0)
                    .Distinct()
                    .OrderBy(name => name, StringComparer.CurrentCultureIgnoreCase)
                    .Select(name => new Artist(name))
                    .ToList();
            }
        }
    }
}
