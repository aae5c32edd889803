// The first scene as the host builds it, in place of the scene file Unity would load: the Rewired input manager with
// its players' default maps, and the Game object with its components, their serialized fields set.
using System.Reflection;
using Rewired;
using UnityEngine;
using A = RewiredConsts.Action;

public static class FirstScene {
    public static core.Game Build() {
        var inputManager = new GameObject("Rewired Input Manager").AddComponent<InputManager>();
        inputManager.userData.keyboardMaps.Add(Map(Key(KeyCode.LeftArrow, A.Horizontal, Pole.Negative),
            Key(KeyCode.RightArrow, A.Horizontal), Key(KeyCode.DownArrow, A.Vertical, Pole.Negative),
            Key(KeyCode.UpArrow, A.Vertical), Key(KeyCode.Space, A.A_Button), Key(KeyCode.Backspace, A.B_Button),
            Key(KeyCode.Escape, A.Pause_Button)));
        inputManager.userData.joystickMaps.Add(Map(Element(ControllerElementType.Axis, 0, A.Horizontal),
            Element(ControllerElementType.Axis, 1, A.Vertical, true), Element(ControllerElementType.Button, 0, A.A_Button),
            Element(ControllerElementType.Button, 1, A.B_Button), Element(ControllerElementType.Button, 7, A.Pause_Button)));

        var gameObject = new GameObject("Game");
        var game = gameObject.AddComponent<core.Game>();
        Serialize(game, "save", gameObject.AddComponent<shared.Save>());
        Serialize(game, "time", gameObject.AddComponent<time.Time>());
        Serialize(game, "updater", gameObject.AddComponent<time.Updater>());
        Serialize(game, "sceneChanger", gameObject.AddComponent<shared.SceneChanger>());
        gameObject.AddComponent<SteamManager>();
        return game;
    }

    /// <summary>Sets a serialized field of a component as the scene file holds it.</summary>
    public static void Serialize(Component component, string field, object value) {
        component.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(component, value);
    }

    public static ControllerMap Map(params ActionElementMap[] elements) {
        var map = new ControllerMap { categoryId = RewiredConsts.Category.Default };
        map.AllMaps.AddRange(elements);
        return map;
    }

    public static ActionElementMap Element(ControllerElementType type, int index, int action, bool invert = false) {
        return new ActionElementMap { actionId = action, elementType = type, elementIndex = index, invert = invert };
    }

    private static ActionElementMap Key(KeyCode key, int action, Pole pole = Pole.Positive) {
        return new ActionElementMap { actionId = action, elementType = ControllerElementType.Button, keyCode = key, axisContribution = pole };
    }
}
