// The Menu scene: the four mode buttons, sound, the tutorial panel and the rated game's dialogs.
using UnityEngine;

namespace Host
{
    public static partial class Scenes
    {
        public static void Menu()
        {
            GameObject camera = MainCamera();
            // The audio object is made before the controller and later given to it as
            // menu.AudioManager.
            GameObject audio = Audio();
            // The "Parse" object is an empty root with no components added.
            Obj("Parse");
            MenuController menu = camera.AddComponent<MenuController>();
            menu.googleAnalytics = Analytics();
            menu.AudioManager = audio;
            menu.QuickPlayNetworkManager = Obj("QuickPlayNetworkManager");
            // The component is added here, and the wiring at the end fetches it back to give it
            // the menu's UI objects.
            menu.QuickPlayNetworkManager.AddComponent<QuickPlayNetworkManager>();

            GameObject canvas = Obj("Canvas");
            menu.Logo = Picture("Logo", canvas, "Logo");
            // The RatedGame button is stored as QuickPlayBtn and calls menu.RatedGame.
            menu.QuickPlayBtn = Btn("RatedGame", canvas, menu.RatedGame, "RatedGame");
            menu.LobbyBtn = Btn("Lobby", canvas, menu.Lobby, "Lobby");
            menu.PracticeBtn = Btn("Practice", canvas, menu.Practice, "Practice");
            menu.LeaderboardBtn = Btn("LeaderBoard", canvas, menu.LeaderBoard, "LeaderBoard");
            menu.SoundIsOn = Sprite("SoundIsOn");
            menu.SoundIsOff = Sprite("SoundIsOff");
            // menu.SoundIsOn is the same cached sprite the Sound button starts with, so the button
            // begins in the "on" look.
            menu.Sound = Btn("Sound", canvas, menu.SoundClick, "SoundIsOn");
            menu.DefaultAvatar = Art<Texture>("DefaultAvatar");

            menu.TutorialPanel = Obj("TutorialPanel", canvas, false);
            Label("TutorialText", menu.TutorialPanel, "Welcome! Press Practice to learn how to play.");

            // Loading starts hidden, and its CancelWaiting button calls menu.CancelWaiting.
            menu.Loading = Obj("Loading", canvas, false);
            Label("LoadingText", menu.Loading, "Searching for an opponent...");
            Btn("CancelWaiting", menu.Loading, menu.CancelWaiting, "Cancel");

            menu.OpponentFoundDialog = OpponentFoundDialog(canvas, menu.OpponentFoundAccept, menu.OpponentFoundDecline, out menu.OpponentFoundDialogPlayerFrame);
            menu.OpponnentDisconectedDialog = DisconnectedDialog(canvas, menu.OpponentDisconectedContinue, out menu.OpponentDiscnonectedDialogPlayerFrame);
            menu.ConnectionLostDialog = ConnectionLostDialog(canvas, menu.ConnectionLostContinue);

            // The quick-play manager shares the menu's Loading object, its found-opponent dialog
            // and its player frame. This wiring must come after those objects are built above;
            // otherwise it would copy nulls.
            QuickPlayNetworkManager quickPlay = menu.QuickPlayNetworkManager.GetComponent<QuickPlayNetworkManager>();
            quickPlay.Loading = menu.Loading;
            quickPlay.OpponentFoundDialog = menu.OpponentFoundDialog;
            quickPlay.OpponentFoundDialogPlayerFrame = menu.OpponentFoundDialogPlayerFrame;
        }
    }
}
