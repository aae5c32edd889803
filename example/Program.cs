// The host's part: what the first scene would hold, frames run, the main menu entered, and what the game set up printed.
using System;
using System.Linq;
using core;
using Rewired;
using UnityEngine;

public static class Program {
    public static void Main() {
        Game game = FirstScene.Build();
        // Three frames run before OnMainMenuEnter is called, and one more after it, before
        // anything is printed.
        for (int i = 0; i < 3; i++) Engine.Frame();
        Game.Instance.OnMainMenuEnter();
        Engine.Frame();
        Console.WriteLine("Language: " + TextByLanguage.CurrentLanguage);
        foreach (player.PlayerProfile p in Game.Instance.CurrentPlayers) {
            // Each current player is listed with its index, input source type and controllers.
            Console.WriteLine("Player " + p.PlayerIndex + ": " + p.inputSourceType + " input from " + Controllers(p.rewiredPlayer));
        }
        Console.WriteLine("Menu player: " + Game.Instance.MenuPlayer.inputSource.GetType().Name + "; backup player: "
            + Controllers(Game.Instance.DefaultPlayerBackup.rewiredPlayer));
        Console.WriteLine("Controllers found by the " + ReInput.currentPlatform + " back-end: " + ReInput.controllers.joystickCount
            + string.Concat(ReInput.controllers.Joysticks.Select(j => ", " + j.name)));
        // Unity carries out Object.Destroy only after the current frame, so one more frame runs
        // after both destroys.
        UnityEngine.Object.Destroy(game.gameObject);
        UnityEngine.Object.Destroy(UnityEngine.Object.FindObjectOfType<InputManager>().gameObject);
        Engine.Frame();
    }

    private static string Controllers(Player player) {
        // Joystick names come first, then "keyboard" if the player has one; with neither, the text
        // is "no controller".
        string[] names = player.controllers.Joysticks.Select(j => j.name)
            .Concat(player.controllers.hasKeyboard ? new[] { "keyboard" } : new string[0]).ToArray();
        return names.Length == 0 ? "no controller" : string.Join(", ", names);
    }
}
