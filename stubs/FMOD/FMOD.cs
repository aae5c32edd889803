// Stand-in for FMOD Studio and FMODUnity: event instances that keep their state, parameters, volume, pitch and 3D
// position, with a timeline that runs on the engine's frame time. Events come from placeholder banks: text files
// (*.bank) in the StreamingAssets folder beside the program that describe each event and hold no sound.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using FMOD;
using FMOD.Studio;
using UnityEngine;

namespace FMOD {
    public enum RESULT {
        OK,
        ERR_EVENT_NOTFOUND,
        ERR_INVALID_HANDLE
    }

    public struct VECTOR {
        public float x, y, z;
    }

    public struct ATTRIBUTES_3D {
        public VECTOR position;
    }
}

namespace FMOD.Studio {
    public enum PLAYBACK_STATE {
        PLAYING,
        STOPPED
    }

    public enum STOP_MODE {
        ALLOWFADEOUT,
        IMMEDIATE
    }

    public struct USER_PROPERTY {
        public float floatvalue;
        public string stringvalue;
    }

    /// <summary>An event of a bank: its length, whether it is 3D or loops, its parameters and user properties.</summary>
    public class EventDescription {
        internal int length;
        internal bool is3DEvent, loops;
        internal readonly List<string> parameters = new List<string>();
        internal readonly Dictionary<string, string> userProperties = new Dictionary<string, string>();

        public RESULT getLength(out int length) {
            length = this.length;
            return RESULT.OK;
        }

        public RESULT is3D(ref bool is3D) {
            is3D = is3DEvent;
            return RESULT.OK;
        }

        /// <summary>An event that does not loop ends by itself at its length.</summary>
        public RESULT isOneshot(ref bool oneshot) {
            oneshot = !loops;
            return RESULT.OK;
        }

        public RESULT getUserProperty(string name, ref USER_PROPERTY property) {
            if (!userProperties.TryGetValue(name, out string value)) return RESULT.ERR_EVENT_NOTFOUND;
            float.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out property.floatvalue);
            property.stringvalue = value;
            return RESULT.OK;
        }
    }

    /// <summary>A parameter of one event instance; the default one (a name the event lacks) is not valid.</summary>
    public struct ParameterInstance {
        private readonly Dictionary<string, float> values;
        private readonly string name;

        internal ParameterInstance(Dictionary<string, float> values, string name) {
            this.values = values;
            this.name = name;
        }

        public RESULT setValue(float value) {
            if (values == null) return RESULT.ERR_INVALID_HANDLE;
            values[name] = value;
            return RESULT.OK;
        }

        public RESULT getValue(out float value) {
            value = values == null ? 0f : values[name];
            return values == null ? RESULT.ERR_INVALID_HANDLE : RESULT.OK;
        }
    }

    /// <summary>
    /// One playing of an event. Its timeline runs while it plays unpaused, at its pitch, by the engine's time; one that
    /// does not loop stops at its length, one that loops starts over. Once released, every call fails.
    /// </summary>
    public class EventInstance {
        private readonly EventDescription description;
        private readonly Dictionary<string, float> parameters = new Dictionary<string, float>();
        private PLAYBACK_STATE state = PLAYBACK_STATE.STOPPED;
        private bool paused, released;
        private float volume = 1f, pitch = 1f, lastTime;
        private double position;
        private ATTRIBUTES_3D attributes;
        internal Transform attachedTo;

        internal EventInstance(EventDescription description) {
            this.description = description;
            foreach (string name in description.parameters) parameters[name] = 0f;
        }

        /// <summary>Brings the timeline up to the engine's time; false once released.</summary>
        private bool Advance() {
            float now = Time.unscaledTime;
            if (state == PLAYBACK_STATE.PLAYING && !paused && !released) {
                position += (now - lastTime) * 1000.0 * pitch;
                if (description.length > 0 && Math.Round(position) >= description.length) {
                    if (description.loops) position %= description.length;
                    else Stop();
                }
            }
            lastTime = now;
            return !released;
        }

        private void Stop() {
            state = PLAYBACK_STATE.STOPPED;
            position = 0;
        }

        private static RESULT Result(bool valid) {
            return valid ? RESULT.OK : RESULT.ERR_INVALID_HANDLE;
        }

        public bool isValid() {
            return !released;
        }

        /// <summary>Starts from the position set while stopped; an instance already playing starts over.</summary>
        public RESULT start() {
            if (!Advance()) return RESULT.ERR_INVALID_HANDLE;
            if (state == PLAYBACK_STATE.PLAYING) position = 0;
            state = PLAYBACK_STATE.PLAYING;
            return RESULT.OK;
        }

        /// <summary>Either mode ends at once: a placeholder event has no fade-out of its own.</summary>
        public RESULT stop(STOP_MODE mode) {
            if (Advance()) Stop();
            return Result(!released);
        }

        public RESULT release() {
            bool valid = Advance();
            released = true;
            return Result(valid);
        }

        public RESULT setPaused(bool paused) {
            if (Advance()) this.paused = paused;
            return Result(!released);
        }

        public RESULT getPlaybackState(ref PLAYBACK_STATE state) {
            if (Advance()) state = this.state;
            return Result(!released);
        }

        public RESULT getTimelinePosition(ref int position) {
            if (Advance()) position = (int)Math.Round(this.position);
            return Result(!released);
        }

        public RESULT setTimelinePosition(int position) {
            if (Advance()) this.position = position;
            return Result(!released);
        }

        public RESULT setVolume(float volume) {
            if (Advance()) this.volume = volume;
            return Result(!released);
        }

        public RESULT getVolume(out float volume) {
            volume = this.volume;
            return Result(Advance());
        }

        public RESULT setPitch(float pitch) {
            if (Advance()) this.pitch = pitch;
            return Result(!released);
        }

        public RESULT getPitch(out float pitch) {
            pitch = this.pitch;
            return Result(Advance());
        }

        /// <summary>Sets the position once; an instance attached to an object stops following it.</summary>
        public RESULT set3DAttributes(ATTRIBUTES_3D attributes) {
            if (Advance()) {
                this.attributes = attributes;
                attachedTo = null;
            }
            return Result(!released);
        }

        public RESULT get3DAttributes(out ATTRIBUTES_3D attributes) {
            attributes = attachedTo != null ? FMODUnity.RuntimeUtils.To3DAttributes(attachedTo.position) : this.attributes;
            return Result(Advance());
        }

        public RESULT getDescription(out EventDescription description) {
            description = this.description;
            return Result(Advance());
        }

        public RESULT getParameter(string name, out ParameterInstance parameter) {
            bool found = name != null && parameters.ContainsKey(name);
            parameter = found ? new ParameterInstance(parameters, name) : default(ParameterInstance);
            return !Advance() ? RESULT.ERR_INVALID_HANDLE : found ? RESULT.OK : RESULT.ERR_EVENT_NOTFOUND;
        }
    }
}

namespace FMODUnity {
    /// <summary>Marks a string field that holds an event path.</summary>
    [AttributeUsage(AttributeTargets.Field)]
    public class EventRefAttribute : Attribute {
    }

    public static class RuntimeManager {
        private static Dictionary<string, EventDescription> events;

        /// <summary>A new instance of the event at a path of the banks; an empty or unknown path throws.</summary>
        public static EventInstance CreateInstance(string path) {
            if (events == null) events = LoadBanks(Path.Combine(AppContext.BaseDirectory, "StreamingAssets"));
            if (string.IsNullOrEmpty(path) || !events.TryGetValue(path, out EventDescription description)) {
                throw new ArgumentException("No bank holds the event \"" + path + "\".");
            }
            return new EventInstance(description);
        }

        /// <summary>The instance's 3D position follows the object from now on.</summary>
        public static void AttachInstanceToGameObject(EventInstance instance, Transform transform, Rigidbody rigidbody) {
            instance.attachedTo = transform;
        }

        /// <summary>
        /// Reads the placeholder banks: one event a line, its path then its properties after semicolons, for example
        /// "event:/Music/Theme; length=90000; loop; 3d; param=Volume; audioType=Music" (length in milliseconds; any
        /// other name=value is a user property). Lines starting with # are comments.
        /// </summary>
        private static Dictionary<string, EventDescription> LoadBanks(string folder) {
            var found = new Dictionary<string, EventDescription>();
            if (!Directory.Exists(folder)) return found;
            foreach (string file in Directory.GetFiles(folder, "*.bank")) {
                foreach (string line in File.ReadAllLines(file)) {
                    if (line.Trim().Length == 0 || line.TrimStart().StartsWith("#")) continue;
                    string[] parts = line.Split(';');
                    var description = new EventDescription();
                    for (int i = 1; i < parts.Length; i++) {
                        string[] pair = parts[i].Split(new[] { '=' }, 2);
                        string key = pair[0].Trim(), value = pair.Length > 1 ? pair[1].Trim() : null;
                        if (key == "length") description.length = int.Parse(value, CultureInfo.InvariantCulture);
                        else if (key == "loop") description.loops = true;
                        else if (key == "3d") description.is3DEvent = true;
                        else if (key == "param") description.parameters.Add(value);
                        else description.userProperties[key] = value;
                    }
                    found[parts[0].Trim()] = description;
                }
            }
            return found;
        }
    }

    public static class RuntimeUtils {
        public static ATTRIBUTES_3D To3DAttributes(Vector3 position) {
            return new ATTRIBUTES_3D { position = { x = position.x, y = position.y, z = position.z } };
        }
    }
}
