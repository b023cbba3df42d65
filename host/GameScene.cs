// The GameScene: the practice board against the CPU, the colour buttons, the frames and the game's dialogs.
using UnityEngine;
using UnityEngine.UI;

namespace Host
{
    public static partial class Scenes
    {
        /// <summary>
        /// Index i names colour i twice: the sprite the boards use for it, and its Color_ buttons.
        /// GameScene and NetworkGameScene both fill their board sprite arrays and their button
        /// panels from this one order.
        /// </summary>
        static readonly string[] ColorNames = { "Light_Blue", "Blue", "Green", "Yellow", "Orange", "Red" };

        public static void GameScene()
        {
            GameObject camera = MainCamera();
            // Both controllers share the main camera object. Player.Board looks for
            // BoardController on Camera.main's object, so this component has to stay on the
            // camera.
            GameController game = camera.AddComponent<GameController>();
            BoardController board = camera.AddComponent<BoardController>();
            game.googleAnalytics = Analytics();
            game.AudioManager = Audio();
            // The four CPU pictures go in the order easy, medium, hard, expert. Art returns the
            // same cached Texture each time a name is asked for, in any scene.
            game.CpuImages = new[] { Art<Texture>("CpuEasy"), Art<Texture>("CpuMedium"), Art<Texture>("CpuHard"), Art<Texture>("CpuExpert") };
            game.Player = Obj("Player");
            game.Player.AddComponent<PlayerController>();
            GameObject canvas = Obj("Canvas");

            game.Player1Frame = Obj("Player1Frame", canvas);
            // Player 1 starts with AppData.DEFAULT_NAME and Player 2 with "CPU". The frames'
            // avatar children are left as blank named objects.
            Label("Player1Name", game.Player1Frame, AppData.DEFAULT_NAME);
            Obj("Player1Avatar", game.Player1Frame);
            game.Player2Frame = Obj("Player2Frame", canvas);
            Label("Player2Name", game.Player2Frame, "CPU");
            Obj("Player2Avatar", game.Player2Frame);
            game.Player1Score = Label("Player1Score", canvas, "0").GetComponent<Text>();
            game.ScoreDivisor = Label("ScoreDivisor", canvas, ":").GetComponent<Text>();
            game.Player2Score = Label("Player2Score", canvas, "0").GetComponent<Text>();
            // The tip label is created inactive, so Player.Show does not list it until something
            // activates it.
            game.PlayerTip = Label("PlayerTip", canvas, "Pick a colour to flood your corner and take the board.", false);
            game.ExitButton = Btn("Exit", canvas, game.Exit, "Exit");

            board.BoardPanel = Obj("BoardPanel", canvas);
            board.SmallBoardColors = new Sprite[6];
            for (int i = 0; i < 6; i++) board.SmallBoardColors[i] = Sprite(ColorNames[i]);
            // One array serves all three board sizes, so every size draws the same six sprites.
            // Changing an element of one array changes it for all three.
            board.MediumBoardColors = board.LargeBoardColors = board.SmallBoardColors;
            // Each board cell is made from this prefab. Player.Show later reads the sprite on each
            // cell's FloodObjectNew child.
            board.FloodObjectPrefabNew = FloodObjectPrefab();

            // The same panel object is assigned to both ColorButtons and ColorButtonPanel.
            game.ColorButtons = game.ColorButtonPanel = ColorButtonPanel(canvas, game.CollorClick);

            // Each dialog below starts inactive. Player.Show skips objects that aren't activeSelf,
            // so a dialog only shows up there once it has been activated.
            game.InvalidColorDialog = Obj("InvalidColorDialog", canvas, false);
            Label("ErrorText", game.InvalidColorDialog, string.Empty);

            game.RulesOfGameDialog = Obj("RulesOfGameDialog", canvas, false);
            Label("Rules", game.RulesOfGameDialog, "Flood your corner one colour at a time; whoever holds more cells when the board is shared out wins.");
            // This dialog and the after-the-move dialog each have a child named "Skip".
            // Player.Click presses the first active one it finds, so a click reaches the intended
            // dialog reliably only when just one of the two is active.
            Btn("Skip", game.RulesOfGameDialog, game.skipRulesOfTheGame, "Skip");
            game.AFterTheMoveDialog = Obj("AfterTheMoveDialog", canvas, false);
            Label("Text", game.AFterTheMoveDialog, "Your corner grew into every touching cell of that colour. Now the CPU moves.");
            Btn("Skip", game.AFterTheMoveDialog, game.skipAfterTheMoveDialog, "Skip");
            game.OverOrContinueDialog = Obj("OverOrContinueDialog", canvas, false);
            Label("Text", game.OverOrContinueDialog, "That is the game. Continue this one or start over?");
            Btn("Continue", game.OverOrContinueDialog, game.continuePlaying, "Continue");
            Btn("StartOver", game.OverOrContinueDialog, game.startOver, "StartOver");

            game.ExitDialog = Obj("ExitDialog", canvas, false);
            Label("Text", game.ExitDialog, "Quit the game?");
            Btn("Quit", game.ExitDialog, game.ExitDialogQuit, "Quit");
            Btn("Back", game.ExitDialog, game.ExitDialogBack, "Back");

            game.GameOverDialog = Obj("GameOverDialog", canvas, false);
            Label("GameResult", game.GameOverDialog, string.Empty);
            // The game-over dialog has its own copies of both frames: names, images and scores
            // starting at "0". These are separate from the frames on the board screen.
            game.DialogPlayer1Frame = Obj("DialogPlayer1Frame", game.GameOverDialog);
            Label("Player1Name", game.DialogPlayer1Frame, AppData.DEFAULT_NAME);
            Obj("Player1Image", game.DialogPlayer1Frame);
            Label("Player1Score", game.DialogPlayer1Frame, "0");
            game.DialogPlayer2Frame = Obj("DialogPlayer2Frame", game.GameOverDialog);
            Label("Player2Name", game.DialogPlayer2Frame, "CPU");
            Obj("Player2Image", game.DialogPlayer2Frame);
            Label("Player2Score", game.DialogPlayer2Frame, "0");
            Btn("Replay", game.GameOverDialog, game.Replay, "Replay");
            Btn("Menu", game.GameOverDialog, game.DialogMenu, "Menu");
            Btn("Share", game.GameOverDialog, game.DialogShare, "Share");

            game.ShareDialog = Obj("ShareDialog", canvas, false);
            Label("CallbackText", game.ShareDialog, string.Empty);
            // ChartboostOverlay is an empty, inactive object with no components added here.
            game.ChartboostOverlay = Obj("ChartboostOverlay", canvas, false);
        }

        // A board cell: the holder the board places, and FloodObjectNew with the colour, its image and animator.
        static GameObject FloodObjectPrefab()
        {
            // The holder is made through Prefab, so it stays out of the scene. FloodObject sits on
            // the child, not on the holder.
            GameObject cell = Prefab("FloodObject");
            Obj("FloodObjectNew", cell).AddComponent<FloodObject>();
            return cell;
        }

        // The six colour buttons and their inert "_Fake" copies; each click passes the pressed button.
        static GameObject ColorButtonPanel(GameObject canvas, System.Action<GameObject> click)
        {
            GameObject panel = Obj("ColorButtonPanel", canvas);
            foreach (string color in ColorNames)
            {
                // Each colour makes a real button and a "_Fake" one, and each button shows the
                // sprite of its own name. Six colours therefore give the panel twelve buttons.
                foreach (string name in new[] { "Color_" + color, "Color_" + color + "_Fake" })
                {
                    // No listener is passed to Btn, because the callback needs the button object
                    // itself, which only exists after Btn returns.
                    GameObject button = Btn(name, panel, null, name);
                    // button is declared inside the loop body, so each listener captures its own
                    // button. The click delegate receives the exact object pressed, for example
                    // Color_Red_Fake.
                    button.GetComponent<Button>().onClick.AddListener(() => click(button));
                }
            }
            return panel;
        }
    }
}
