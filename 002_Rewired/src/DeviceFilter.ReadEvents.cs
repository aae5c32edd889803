using System;
using Rewired;

internal partial class DeviceFilter {
    /// <summary>
    /// Drains the non-blocking device up to EventBufferLength events per read, until read
    /// returns 0 or -1 (EAGAIN once the queue is empty). Codes without an element are skipped.
    /// </summary>
    private unsafe void ReadEvents() {
        float updateTime = ReInput.realTime;
        AnalogKeyState axis;
        ButtonInput button;
        StickInput hat;
        fixed (DeviceDescriptorLayouts.InputEvent* records = events) {
            int bytesRead;
            while ((bytesRead = PosixIo.Read(Handle, (IntPtr)records, eventsSize)) > 0) {
                int count = bytesRead / eventSize;
                for (int i = 0; i < count; i++) {
                    int code = records[i].Code;
                    int value = records[i].Value;
                    switch (records[i].Type) {
                        case DeviceDescriptorLayouts.EvKey:
                            if (buttonsByCode != null && buttonsByCode.TryGetValue(code, out button)) button.SetRawValue(value, updateTime);
                            break;
                        case DeviceDescriptorLayouts.EvAbs:
                            // Hats are keyed by their even X code; the odd Y code is axis 1 of the
                            // same hat.
                            if (axesByCode != null && axesByCode.TryGetValue(code, out axis)) axis.SetValue(value, updateTime);
                            else if (hatsByCode != null && hatsByCode.TryGetValue(code & ~1, out hat)) hat.SetAxisValue(value, code & 1, updateTime);
                            break;
                        case DeviceDescriptorLayouts.EvRel:
                            if (axesByCode != null && axesByCode.TryGetValue(~code, out axis)) axis.AddValue(value, updateTime);
                            break;
                        case DeviceDescriptorLayouts.EvSyn:
                            // Events were lost, so the whole state is read back from the device.
                            if (code == DeviceDescriptorLayouts.SynDropped) ReadState();
                            break;
                    }
                }
            }
        }
    }
}
