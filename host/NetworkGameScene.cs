// The NetworkGameScene: the shared board, the two players' frames with timers, the colour buttons, the game's dialogs,
// and the Player1 and Player2 prefabs that PhotonNetwork.Instantiate loads from Resources.
using UnityEngine;
using UnityEngine.UI;

namespace Host
{
    public static partial class Scenes
    {
        public static void NetworkGameScene()
        {
            GameObject camera = MainCamera();
            NetworkGameController game = camera.AddComponent<NetworkGameController>();
            NetworkBoard board = camera.AddComponent<NetworkBoard>();
            game.googleAnalytics = Analytics();
            game.AudioManager = Audio();
            // Both player prefabs are built and registered in Resources before any UI is made.
            game.Player1Prefab = PlayerPrefab("Player1");
            game.Player2Prefab = PlayerPrefab("Player2");
            GameObject canvas = Obj("Canvas");

            game.Player1Frame = OpponentFrame("Player1Frame", canvas, "Player1Name", "Rating", "Player1Image");
            // Find uses the image name just given to OpponentFrame. If the names differ, Find
            // returns null and GetComponent throws a NullReferenceException.
            game.Player1Image = game.Player1Frame.transform.Find("Player1Image").GetComponent<Image>();
            // Image and RawImage are both taken from the same object, the frame's picture child.
            game.RawPlayer1Image = game.Player1Image.GetComponent<RawImage>();
            // The timer is added to the frame after OpponentFrame returns, next to its name,
            // rating and picture.
            game.Player1Timer = Picture("Player1Timer", game.Player1Frame, "Timer").GetComponent<Image>();
            game.Player2Frame = OpponentFrame("Player2Frame", canvas, "Player2Name", "Rating", "Player2Image");
            game.Player2Image = game.Player2Frame.transform.Find("Player2Image").GetComponent<Image>();
            game.RawPlayer2Image = game.Player2Image.GetComponent<RawImage>();
            game.Player2Timer = Picture("Player2Timer", game.Player2Frame, "Timer").GetComponent<Image>();
            game.Player1Score = Label("Player1Score", canvas, "0").GetComponent<Text>();
            game.ScoreDivisor = Label("ScoreDivisor", canvas, ":").GetComponent<Text>();
            game.Player2Score = Label("Player2Score", canvas, "0").GetComponent<Text>();
            game.ExitButton = Btn("Exit", canvas, game.Exit, "Exit");

            // The network board's size is set to AppData.BoardSizes.Small, cast to int.
            board.BoardSize = (int)AppData.BoardSizes.Small;
            board.BoardPanel = Obj("BoardPanel", canvas);
            board.LargeBoardColors = new Sprite[6];
            // LargeBoardColors and MeidumBoadColors share one array of the six colour sprites, in
            // ColorNames order.
            for (int i = 0; i < 6; i++) board.LargeBoardColors[i] = Sprite(ColorNames[i]);
            board.MeidumBoadColors = board.LargeBoardColors;
            board.FloodObjectPrefabNew = FloodObjectPrefab();

            // Unlike GameScene, only ColorButtons receives the panel here.
            game.ColorButtons = ColorButtonPanel(canvas, game.CollorClick);

            game.ExitDialog = Obj("ExitDialog", canvas, false);
            Label("Text", game.ExitDialog, "Quit the game? It counts as a loss.");
            Btn("Quit", game.ExitDialog, game.ExitDialogQuit, "Quit");
            Btn("Back", game.ExitDialog, game.ExitDialogBack, "Back");

            game.GameOverDialog = Obj("GameOverDialog", canvas, false);
            Label("GameResult", game.GameOverDialog, string.Empty);
            // The rating change label starts hidden inside the game-over dialog.
            game.RatingChangeObject = Label("RatingChange", game.GameOverDialog, string.Empty, false);
            // The dialog's frames are full opponent frames, with name, rating and picture, and
            // each gets a score label added at "0".
            game.DialogPlayer1Frame = OpponentFrame("DialogPlayer1Frame", game.GameOverDialog, "Player1Name", "Rating", "Player1Image");
            Label("Player1Score", game.DialogPlayer1Frame, "0");
            game.DialogPlayer2Frame = OpponentFrame("DialogPlayer2Frame", game.GameOverDialog, "Player2Name", "Rating", "Player2Image");
            Label("Player2Score", game.DialogPlayer2Frame, "0");
            Btn("Menu", game.GameOverDialog, game.DialogMenu, "Menu");
            Btn("Share", game.GameOverDialog, game.DialogShare, "Share");

            // The out argument writes the disconnected dialog's frame straight into the game's
            // field.
            game.OpponnentDisconectedDialog = DisconnectedDialog(canvas, game.OpponentLeftContinueClick, out game.OpponentDiscnonectedDialogPlayerFrame);
            game.ConnectionLostDialog = ConnectionLostDialog(canvas, game.ConnectionLostContinue);

            game.ShareDialog = Obj("ShareDialog", canvas, false);
            Label("CallbackText", game.ShareDialog, string.Empty);
            game.ChartboostOverlay = Obj("ChartboostOverlay", canvas, false);
        }

        // A networked player: its PhotonView and PlayerTest, in Resources under its name.
        static GameObject PlayerPrefab(string name)
        {
            GameObject player = Prefab(name);
            player.AddComponent<PhotonView>();
            player.AddComponent<PlayerTest>();
            // Each prefab is registered in Resources under its own name, "Player1" or "Player2".
            Resources.Register(name, player);
            return player;
        }
    }
}
