/*
 * Builds a lazily created singleton that holds the available video codec profiles, keyed by GUID,
 * and the conversion presets, grouped by name. The singleton is created on first access to
 * `Instance`. `LoadConverterSettings` first collects the profiles from `VideoCodecManager`. It
 * then reads a profiles XML file located relative to this assembly, and drops or trims presets
 * that name an unknown codec profile or lack usable audio or file-format data.
 */
namespace VideoDownloader.Models
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.IO;
    using System.Linq;
    using System.Reflection;
    using System.Xml.Serialization;

    using Common.CodecProfiles;
    using Common.Presets;

    using VideoDownloader.Enums;


    public class ConverterSettings
    {
        private ConverterSettings()
        {
        }

        /// <summary>
        /// Reading this property first touches `SingletonNested`. The nested class's static
        /// initializer calls `LoadConverterSettings` once, at that moment, rather than when
        /// `ConverterSettings` itself is touched.
        /// </summary>
        public static ConverterSettings Instance
        {
            get { return SingletonNested.Instance; }
        }

        public const string AudioCodecMP3 = "libmp3lame";
        public VideoCodecManager CodecManager { get; set; }

        private Dictionary<string, VideoCodecProfile> _codecProfiles;
        public Dictionary<string, VideoCodecProfile> CodecProfiles
        {
            get { return this._codecProfiles; }
        }

        private Dictionary<string, List<Preset>> _codecPresets;
        public Dictionary<string, List<Preset>> Presets
        {
            get
            {
                return this._codecPresets;
            }
        }

        private static ConverterSettings LoadConverterSettings()
        {
            var result = new ConverterSettings();
            result.CodecManager = VideoCodecManager.Instance;
            result._codecProfiles = GetCodecProfiles();
            // Presets are checked against the dictionary built one line above, so the profiles
            // must be loaded first.
            result._codecPresets = LoadPresets(result._codecProfiles);
            return result;
        }

        private static Dictionary<string, VideoCodecProfile> GetCodecProfiles()
        {
            var codecProfiles = new Dictionary<string, VideoCodecProfile>();
            // `Where` is evaluated lazily while the loop adds entries. When two profiles share a
            // GUID, the first one wins and later duplicates are skipped rather than throwing on
            // `Add`.
            foreach (var codecProfile in VideoCodecManager.Instance.VideoCodecProfiles.Where(codecProfile => !codecProfiles.ContainsKey(codecProfile.GUID)))
            {
                codecProfiles.Add(codecProfile.GUID, codecProfile);
            }
            return codecProfiles;
        }

        private static Dictionary<string, List<Preset>> LoadPresets(Dictionary<string, VideoCodecProfile> profiles)
        {
            var presetsDictionary = new Dictionary<string, List<Preset>>();
            var rootFolder = Path.GetDirectoryName(Assembly.GetAssembly(typeof(ProfilesXML)).CodeBase);
            // `CodeBase` is a `file:` URI rather than a plain path. This step strips the `file:\`
            // prefix left in the directory name so that `Path.Combine` yields a file-system path.
            rootFolder = rootFolder.Replace("file:\\", "");
            var profilesXMLPath = Path.Combine(rootFolder, VideoCodecManager.DownloaderProfilesRelativePath);
            if (!File.Exists(profilesXMLPath))
            {
                // A missing profiles file is not an error: the application simply has no presets.
                return new Dictionary<string, List<Preset>>();
            }
            var profilesXML = LoadProfilesXML(profilesXMLPath);

            foreach (var profileList in profilesXML.Profiles)
            {
                for (var j = 0; j < profileList.Presets.Count; j++)
                {
                    // The group name is stamped before the validity checks, so every surviving
                    // preset knows which list it came from.
                    profileList.Presets[j].GroupName = profileList.Name;
                    if (profileList.Presets[j].Video != null)
                    {
                        // A video section with no codec profile is dropped, but the preset is
                        // kept, for example as an audio-only preset. A preset whose codec profile
                        // is not among the loaded profiles is removed entirely.
                        if (profileList.Presets[j].Video.CodecProfile == null)
                        {
                            profileList.Presets[j].Video = null;
                        } else
                        if (!profiles.Keys.Contains(profileList.Presets[j].Video.CodecProfile))
                        {
                            profileList.Presets.RemoveAt(j);
                            // After `RemoveAt`, the next preset shifts into slot `j`, so `j` is
                            // decremented to re-examine that slot on the next iteration.
                            j--;
                            continue;
                        }
                    }
                    
                    if (profileList.Presets[j].Audio != null && profileList.Presets[j].Audio.CodecSTR == null)
                    {
                        profileList.Presets[j].Audio = null;
                    }
                    
                    // A preset must have a file format with at least an extension or a format
                    // name; otherwise the output file type could not be determined.
                    if (profileList.Presets[j].FormatFile == null || 
                        (string.IsNullOrWhiteSpace(profileList.Presets[j].FormatFile.Extension) && string.IsNullOrWhiteSpace(profileList.Presets[j].FormatFile.Format)))
                    {
                        profileList.Presets.RemoveAt(j);
                        j--;
                        continue;
                    }

                    // Each missing field is copied from the other. For example, Format `"mp4"`
                    // with a blank Extension ends up with Extension `"mp4"`.
                    if (String.IsNullOrWhiteSpace(profileList.Presets[j].FormatFile.Extension))
                        profileList.Presets[j].FormatFile.Extension = profileList.Presets[j].FormatFile.Format;
                    if (String.IsNullOrWhiteSpace(profileList.Presets[j].FormatFile.Format))
                        profileList.Presets[j].FormatFile.Format = profileList.Presets[j].FormatFile.Extension;
                    
                }
                // Profile lists that share a name are merged into one group instead of overwriting
                // each other.
                if (presetsDictionary.Keys.Contains(profileList.Name))
                {
                    presetsDictionary[profileList.Name].AddRange(profileList.Presets);
                }
                else
                {
                    presetsDictionary.Add(profileList.Name, profileList.Presets);
                }
            }
            return presetsDictionary;
        }

        /// <summary>
        /// Any deserialization error yields an empty `ProfilesXML` instead of propagating. Unknown
        /// elements and attributes are only traced, so unrecognized XML parts are skipped without
        /// failing the load.
        /// </summary>
        private static ProfilesXML LoadProfilesXML(string profilesXMLPath)
        {
            ProfilesXML profilesXML;

            XmlSerializer serializer =
                new XmlSerializer(typeof(ProfilesXML));

            serializer.UnknownNode +=
                new       XmlNodeEventHandler(SerializerUnknownNode);
            serializer.UnknownAttribute +=
                new XmlAttributeEventHandler(SerializerUnknownAttribute);

            using (FileStream fs = File.Open(profilesXMLPath, FileMode.Open, FileAccess.Read))
            {
                try
                {
                    profilesXML = (ProfilesXML)serializer.Deserialize(fs);
                }
                catch (Exception)
                {                    
                    profilesXML = new ProfilesXML();
                }
            }
            return profilesXML;
        }

        private static void SerializerUnknownAttribute(object sender, XmlAttributeEventArgs e)
        {
            Trace.WriteLine("XML Deserialilzation. Unknown attribute");
        }

        private static void SerializerUnknownNode(object sender, XmlNodeEventArgs e)
        {
            Trace.WriteLine("XML Deserialilzation. Unknown node");
        }

        private class SingletonNested
        {
            internal static readonly ConverterSettings Instance = LoadConverterSettings();
        }
    }
}
