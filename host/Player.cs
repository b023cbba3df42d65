// The player's commands, shared by the console and the tests: load a scene, run frames, click, type, back, show.
using System;
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

namespace Host
{
    public static class Player
    {
        // Starts the player afresh on the named scene.
        public static void Load(string scene)
        {
            // The scenes are registered first, so LoadScene can find one by name. Engine.Reset and
            // the PlayerPrefs reload both run before the new scene loads.
            Scenes.Register();
            Engine.Reset();
            PlayerPrefs.Reload();
            Engine.LoadScene(scene);
        }

        /// <summary>
        /// Each frame advances by seconds, 1/30 by default, so Frames(90) is three seconds of game
        /// time. The loop stops early once a quit has been requested.
        /// </summary>
        public static void Frames(int count, float seconds = 1f / 30)
        {
            for (int i = 0; i < count && !Engine.QuitRequested; i++) Engine.Frame(seconds);
        }

        public static string Run(string command)
        {
            // The command splits into at most three words, so typed text keeps its spaces. For
            // example, "type Name Ann Lee" gives type, Name and "Ann Lee".
            string[] words = command.Trim().Split(' ', 3);
            switch (words[0])
            {
                case "click": return Click(words[1]) ? "clicked " + words[1] : "no active button " + words[1];
                // With no text given, the field is set to empty.
                case "type": return Type(words[1], words.Length > 2 ? words[2] : string.Empty) ? "typed" : "no input field " + words[1];
                // back is simulated as a press of the Escape key.
                case "back": Input.Press(KeyCode.Escape); return "back";
                case "show": return Show();
                case "quit": Application.Quit(); return "quit";
                // wait appears in this help text because Program.Main handles it before a command
                // ever reaches Run.
                default: return "commands: click NAME, type NAME TEXT, back, wait SECONDS, show, quit";
            }
        }

        static GameObject Active(string name)
        {
            // This returns the first object with that name that is active in the hierarchy, in the
            // order FindObjects returns them.
            return FindObjects().FirstOrDefault(g => g.name == name && g.activeInHierarchy);
        }

        static GameObject[] FindObjects()
        {
            return UnityEngine.Object.FindObjectsOfType<Transform>().Select(t => t.gameObject).ToArray();
        }

        // Presses the active button of that name; a disabled button does nothing.
        public static bool Click(string name)
        {
            // Unlike Active, this skips same-named objects that have no Button and takes the first
            // active one that does.
            Button button = FindObjects().Where(g => g.name == name && g.activeInHierarchy)
                .Select(g => g.GetComponents<Button>().FirstOrDefault()).FirstOrDefault(b => b != null);
            if (button == null) return false;
            // A disabled Button still counts as found: it returns true without calling its
            // listeners.
            if (button.enabled) button.onClick.Invoke();
            return true;
        }

        // Types into an input field; its change listeners fire.
        public static bool Type(string name, string text)
        {
            GameObject g = Active(name);
            InputField field = g == null ? null : g.GetComponents<InputField>().FirstOrDefault();
            if (field == null) return false;
            field.text = text;
            // Setting text does not invoke the listeners here, so the event is invoked explicitly,
            // once, with the whole string.
            field.onValueChanged.Invoke(text);
            return true;
        }

        // The scene's name, then each active object that shows something, indented by hierarchy.
        public static string Show()
        {
            var screen = new StringBuilder(Application.loadedLevelName + "\n");
            // The walk starts only from root objects that are activeSelf, and descends only into
            // children that are activeSelf.
            foreach (GameObject root in FindObjects().Where(g => g.transform.parent == null && g.activeSelf)) Show(root, 1, screen);
            return screen.ToString().TrimEnd();
        }

        static void Show(GameObject g, int depth, StringBuilder screen)
        {
            string indent = new string(' ', depth * 2);
            var parts = new StringBuilder();
            foreach (Component c in g.GetComponents<Component>())
            {
                // Disabled behaviours are skipped, so a disabled Text or Button adds nothing to
                // the line.
                if (c is Behaviour b && !b.enabled) continue;
                if (c is Text t && t.text != null) parts.Append(" \"" + t.text + "\"");
                if (c is Image i && i.sprite != null) parts.Append(" <" + i.sprite.name + ">");
                if (c is InputField f) parts.Append(" [input \"" + f.text + "\"]");
                if (c is Button) parts.Append(" [button]");
            }
            // An object that shows nothing gets no line, but its children are still walked one
            // level deeper.
            if (parts.Length > 0) screen.Append(indent + g.name + ":" + parts + "\n");
            // Only an object named BoardPanel prints a board, and only when the camera has a board
            // controller.
            GameObject[,] board = g.name == "BoardPanel" ? Board() : null;
            if (board != null)
            {
                // One line a board row; Board[i, j] has i along x and j down y.
                for (int j = 0; j < board.GetLength(1); j++)
                {
                    screen.Append(indent + "  ");
                    for (int i = 0; i < board.GetLength(0); i++)
                        screen.Append(board[i, j].transform.Find("FloodObjectNew").GetComponent<Image>().sprite.name[0]);
                    screen.Append("\n");
                }
                // Once the board is printed, the panel's child objects are not listed.
                return;
            }
            foreach (Transform child in g.transform)
            {
                if (child.gameObject.activeSelf) Show(child.gameObject, depth + 1, screen);
            }
        }

        static GameObject[,] Board()
        {
            Camera main = Camera.main;
            if (main == null) return null;
            BoardController practice = main.gameObject.GetComponents<BoardController>().FirstOrDefault();
            NetworkBoard network = main.gameObject.GetComponents<NetworkBoard>().FirstOrDefault();
            // A practice BoardController takes precedence over a NetworkBoard. With neither
            // present the result is null, and the panel's children are walked normally.
            return practice != null ? practice.Board : network != null ? network.Board : null;
        }
    }
}
