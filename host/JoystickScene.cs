/*
 * Builds the joystick example scene: a Player-tagged character driven by a ThirdPersonSolution,
 * with two sticks on a canvas. The sticks share the game's stick radius and height and sit at x
 * 200 and x 1720. SetField assigns them to the solution's joystick1 and joystick2 fields.
 */
using ralnoTo.Example;
using ralnoTo.UI;
using UnityEngine;
using static Host.Build;

namespace Host
{
    /// <summary>The joystick example scene: a character driven by a move stick and an aim stick.</summary>
    static class JoystickScene
    {
        public static void Build()
        {
            var character = Make("Character");
            character.tag = "Player";
            character.AddComponent<CharacterController>();
            // ScreenText recognises this scene by this component and prints only the character
            // line.
            var solution = character.AddComponent<ThirdPersonSolution>();
            var canvas = Make("Canvas");
            SetField(solution, "joystick1", Stick("Joystick1", canvas, new Vector3(200, 200, 0)));
            SetField(solution, "joystick2", Stick("Joystick2", canvas, new Vector3(1720, 200, 0)));
        }

        static Joystick Stick(string name, GameObject canvas, Vector3 center)
        {
            var stick = Make(name, canvas.transform).AddComponent<Joystick>();
            stick.transform.position = center;
            stick.maxRadius = SceneValues.JoystickRadius;
            Make("DirectionArrow", stick.transform).AddComponent<DirectionArrow>();
            return stick;
        }
    }
}
