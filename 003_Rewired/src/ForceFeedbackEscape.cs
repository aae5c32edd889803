/*
 * Holds a command code, input and output buffer pointers with their byte lengths and a size field,
 * and prints them one per line.
 */
using System;

internal struct ForceFeedbackEscape {
    public uint Size;

    public uint Command;

    public IntPtr InputBuffer;

    public uint InputBufferLength;

    public IntPtr OutputBuffer;

    public uint OutputBufferLength;

    /// <summary>
    /// Labels each field with a dw, lpv or cb style name and leaves off the newline after the last
    /// one.
    /// </summary>
    public override string ToString() {
        string s = "";
        s += "dwSize = " + this.Size + "\n";
        s += "dwCommand = " + this.Command + "\n";
        s += "lpvInBuffer = " + this.InputBuffer + "\n";
        s += "cbInBuffer = " + this.InputBufferLength + "\n";
        s += "lpvOutBuffer = " + this.OutputBuffer + "\n";
        s += "cbOutBuffer = " + this.OutputBufferLength;
        return s;
    }
}
