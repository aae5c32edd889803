// Stand-in for the Steam client that the game's SteamManager and Steamworks.SteamMessageRecipient talk to: no Steam client
// runs here, so the manager reports that it could not start and the Steam language is unknown.
using UnityEngine;

public class SteamManager : MonoBehaviour {
    /// <summary>False: there is no Steam client to connect to.</summary>
    public bool TryInitialize() {
        Debug.Log("SteamManager: no Steam client runs here; going on without Steam.");
        return false;
    }
}

namespace Steamworks {
    public static class SteamMessageRecipient {
        /// <summary>The game's language index for Steam's language; 0 (unknown) without a Steam client.</summary>
        public static int GetSteamLanguage() {
            return 0;
        }
    }
}
