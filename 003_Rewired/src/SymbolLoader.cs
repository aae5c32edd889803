/*
 * Resolves a named export in a native library and returns the pointer stored there, wrapped with
 * the symbol's name.
 */
using System;
using System.Runtime.InteropServices;

internal static class SymbolLoader
{
  public static NativeStringHandle LoadSymbol(string libraryPath, string symbolName)
  {
    IntPtr handle = NativeLibrary.Load(libraryPath, typeof(SymbolLoader).Assembly, null);
    if (handle == IntPtr.Zero) { throw new Exception("Unable to open library: " + libraryPath); }
    IntPtr symbol = IntPtr.Zero;
    // GetExport gives the symbol's address; ReadIntPtr dereferences it.
    try { symbol = Marshal.ReadIntPtr(NativeLibrary.GetExport(handle, symbolName)); }
    finally { NativeLibrary.Free(handle); }
    return new NativeStringHandle(symbol, symbolName);
  }
}
