using System;
using System.Runtime.CompilerServices;
using Xunit;

// The engine, Rewired's core and the game keep static state, as they do in the program: tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

internal static class TestSetup {
    // Both back-ends read Steam's SDL ignore list once per process: it names the pads the ignore-list tests plug in.
    [ModuleInitializer]
    internal static void SetIgnoreList() {
        Environment.SetEnvironmentVariable("SDL_GAMECONTROLLER_IGNORE_DEVICES", "0x1234/0x5678,0x1234/0x028e");
    }
}
