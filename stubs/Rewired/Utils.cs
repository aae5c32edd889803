// Stand-in for Rewired's core library (Rewired_Core): the helpers the platform back-ends call.
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Text;
using Rewired.Data.Mapping;
using Rewired.Platforms;

namespace Rewired.Utils {
    public static class UnityTools {
        /// <summary>The platform the program runs on; a host may set another to start that platform's back-end.</summary>
        public static Platform platform = RuntimeInformation.IsOSPlatform(OSPlatform.OSX) ? Platform.OSX
            : RuntimeInformation.IsOSPlatform(OSPlatform.Linux) ? Platform.Linux : Platform.Unknown;

        public static EditorPlatform editorPlatform = EditorPlatform.None;
    }

    public static class SystemInfo {
        public static bool is64Bit { get { return IntPtr.Size == 8; } }
    }

    public static class MathTools {
        public static float Clamp01(float value) {
            return value < 0f ? 0f : value > 1f ? 1f : value;
        }

        public static float Clamp(float value, float min, float max) {
            return value < min ? min : value > max ? max : value;
        }

        public static int Clamp(int value, int min, int max) {
            return value < min ? min : value > max ? max : value;
        }

        public static float ValueInNewRange(float value, float oldMin, float oldMax, float newMin, float newMax) {
            if (oldMax == oldMin) return newMin;
            return (value - oldMin) * (newMax - newMin) / (oldMax - oldMin) + newMin;
        }

        public static int Min(int a, int b) {
            return a < b ? a : b;
        }

        public static float Abs(float value) {
            return value < 0f ? -value : value;
        }

        public static int Abs(int value) {
            return value < 0 ? -value : value;
        }

        public static int Sign(int value) {
            return value < 0 ? -1 : 1;
        }

        public static bool Approximately(float a, float b) {
            return Math.Abs(a - b) < 1e-6f;
        }
    }

    public static class MiscTools {
        public static Guid CreateGuidHashSHA1(string text) {
            byte[] hash = SHA1.HashData(Encoding.UTF8.GetBytes(text ?? string.Empty));
            byte[] bytes = new byte[16];
            Array.Copy(hash, bytes, 16);
            return new Guid(bytes);
        }

        /// <summary>The HID product Guid: vendor and product in the first four bytes, "PIDVID" in the last six.</summary>
        public static Guid CreateHIDProductGuid(int vendorId, int productId) {
            byte[] bytes = new byte[16];
            BitConverter.GetBytes((ushort)vendorId).CopyTo(bytes, 0);
            BitConverter.GetBytes((ushort)productId).CopyTo(bytes, 2);
            Encoding.ASCII.GetBytes("PIDVID").CopyTo(bytes, 10);
            return new Guid(bytes);
        }
    }

    public static class StringTools {
        /// <summary>Drops control characters and surrounding white space from a name a device reports.</summary>
        public static string SanitizeDeviceString(string text) {
            if (text == null) return null;
            var sb = new StringBuilder(text.Length);
            foreach (char c in text) if (!char.IsControl(c)) sb.Append(c);
            return sb.ToString().Trim();
        }
    }

    public static class InputTools {
        /// <summary>Unknown controllers read their hats as four-way: a diagonal direction is never reported.</summary>
        public static bool HandleForced4WayHatsOnUnknownControllers(int hatDirection, ref HatType hatType) {
            hatType = HatType.FourWay;
            return hatDirection % 2 == 0;
        }

        /// <summary>An identifier made of letters, digits and dashes only.</summary>
        public static string FormatHardwareIdentifierString(string text) {
            var sb = new StringBuilder();
            foreach (char c in text ?? string.Empty) if (char.IsLetterOrDigit(c) || c == '-') sb.Append(c);
            return sb.ToString();
        }
    }

    public static class CollectionTools {
        /// <summary>The value under key cast to T, or T's default when the key is absent or holds another type.</summary>
        public static T GetDictionaryValueSafe<T>(Dictionary<string, object> dictionary, string key) {
            object value;
            if (dictionary == null || key == null || !dictionary.TryGetValue(key, out value) || !(value is T)) return default(T);
            return (T)value;
        }

        public static TValue GetDictionaryValueSafe<TKey, TValue>(Dictionary<TKey, TValue> dictionary, TKey key) {
            TValue value;
            if (dictionary == null || key == null || !dictionary.TryGetValue(key, out value)) return default(TValue);
            return value;
        }
    }

    public static class ArrayTools {
        public static void Fill<T>(T[] array, T value) {
            if (array != null) Array.Fill(array, value);
        }
    }
}

namespace Rewired.Utils.Attributes {
    /// <summary>Marks a static method that native code calls back through a delegate of the given type.</summary>
    [AttributeUsage(AttributeTargets.Method)]
    public sealed class MonoPInvokeCallbackAttribute : Attribute {
        public MonoPInvokeCallbackAttribute(Type delegateType) { }
    }
}

namespace Rewired.Utils.Classes.Utility {
    /// <summary>Hands out ids for objects so that native callbacks can carry an id as their context and find the object.</summary>
    public class ObjectInstanceTracker {
        public static readonly ObjectInstanceTracker Default = new ObjectInstanceTracker();

        private readonly Dictionary<uint, object> instances = new Dictionary<uint, object>();
        private uint nextId = 1;

        public uint Register(object instance) {
            lock (instances) {
                uint id = nextId++;
                instances[id] = instance;
                return id;
            }
        }

        public void Unregister(uint id) {
            lock (instances) instances.Remove(id);
        }

        public bool TryGetInstance<T>(uint id, out T instance) where T : class {
            object value;
            lock (instances) instances.TryGetValue(id, out value);
            instance = value as T;
            return instance != null;
        }
    }

    /// <summary>Seconds elapsed since it was created, on the engine's real-time clock.</summary>
    public class Stopwatch {
        public static readonly Stopwatch Global = new Stopwatch();

        private readonly double start = UnityEngine.Time.realtimeSinceStartup;

        public double elapsedSeconds { get { return UnityEngine.Time.realtimeSinceStartup - start; } }
    }

    /// <summary>Reuses objects: Get takes a returned one or makes a new one.</summary>
    public class ObjectPool<T> where T : class {
        private readonly Stack<T> pool = new Stack<T>();
        private readonly Func<T> create;

        public ObjectPool(int initialSize, Func<T> create, Action<T> onReturn) {
            this.create = create;
            for (int i = 0; i < initialSize; i++) pool.Push(create());
        }

        public T Get() {
            return pool.Count > 0 ? pool.Pop() : create();
        }

        public void Return(T item) {
            pool.Push(item);
        }
    }

    /// <summary>
    /// Processes messages on worker threads in the order they were queued; when full, Enqueue drops the oldest.
    /// The one caller neither sleeps between messages nor blocks when full, so neither is done here.
    /// </summary>
    public class ThreadedMessageQueue<T> : IDisposable {
        private readonly Queue<T> queue = new Queue<T>();
        private readonly int capacity;
        private readonly Action<T> process;
        private bool disposed;

        public ThreadedMessageQueue(int threadCount, int capacity, int sleepMilliseconds, bool blockWhenFull, Action<T> process) {
            this.capacity = capacity;
            this.process = process;
            for (int i = 0; i < threadCount; i++) new System.Threading.Thread(Run) { IsBackground = true }.Start();
        }

        public void Enqueue(T message) {
            lock (queue) {
                if (disposed) return;
                if (queue.Count >= capacity) queue.Dequeue();
                queue.Enqueue(message);
                System.Threading.Monitor.PulseAll(queue);
            }
        }

        private void Run() {
            while (true) {
                T message;
                lock (queue) {
                    while (queue.Count == 0 && !disposed) System.Threading.Monitor.Wait(queue);
                    if (disposed) return;
                    message = queue.Dequeue();
                }
                process(message);
            }
        }

        public void Dispose() {
            lock (queue) {
                disposed = true;
                System.Threading.Monitor.PulseAll(queue);
            }
        }
    }
}

namespace Rewired.Utils.Classes.Data {
    /// <summary>A zeroed block of unmanaged memory.</summary>
    public class NativeBuffer : IDisposable {
        private IntPtr pointer;
        private readonly int length;

        public NativeBuffer(int length) {
            this.length = length;
            pointer = Marshal.AllocHGlobal(Math.Max(length, 1));
            Clear();
        }

        ~NativeBuffer() {
            Dispose();
        }

        public int Length { get { return length; } }

        public IntPtr Pointer { get { return pointer; } }

        public byte this[int index] {
            get { return Marshal.ReadByte(pointer, index); }
            set { Marshal.WriteByte(pointer, index, value); }
        }

        public IntPtr GetPointer(int offset) {
            return pointer + offset;
        }

        public void Clear() {
            for (int i = 0; i < length; i++) Marshal.WriteByte(pointer, i, 0);
        }

        public ushort ReadUShort(int offset) {
            return (ushort)Marshal.ReadInt16(pointer, offset);
        }

        public short ReadShort(int offset) {
            return Marshal.ReadInt16(pointer, offset);
        }

        public void Write(byte value, int offset) {
            Marshal.WriteByte(pointer, offset, value);
        }

        public void Write(ushort value, int offset) {
            Marshal.WriteInt16(pointer, offset, (short)value);
        }

        public void Write(short value, int offset) {
            Marshal.WriteInt16(pointer, offset, value);
        }

        public void Write(int value, int offset) {
            Marshal.WriteInt32(pointer, offset, value);
        }

        public static explicit operator IntPtr(NativeBuffer buffer) {
            return buffer.pointer;
        }

        public void Dispose() {
            if (pointer == IntPtr.Zero) return;
            Marshal.FreeHGlobal(pointer);
            pointer = IntPtr.Zero;
            GC.SuppressFinalize(this);
        }
    }
}

namespace Rewired.HID {
    /// <summary>
    /// Devices that need special handling, such as relative axes read as absolute ones, keyed by vendor and
    /// product id. No such device is known to this stand-in, so every device gets the answers of an ordinary one.
    /// </summary>
    public static class SpecialDevices {
        public static bool IsSupportedSpecialDevice(ushort vendorId, ushort productId, object options) {
            return false;
        }

        public static bool RequiresRelativeToAbsoluteAxisConversion(ushort vendorId, ushort productId, object options) {
            return false;
        }

        public static float GetRelativeToAbsoluteAxisEventTimeout(ushort vendorId, ushort productId, object options) {
            return 0f;
        }

        public static void GetRelativeAxisRanges(ushort vendorId, ushort productId, out int min, out int max, out int center) {
            min = -1;
            max = 1;
            center = 0;
        }
    }
}
