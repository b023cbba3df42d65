// The Lobby scene: the host and join tabs, the server list with its search, the password dialog and the match dialogs.
using UnityEngine;

namespace Host
{
    public static partial class Scenes
    {
        public static void Lobby()
        {
            GameObject camera = MainCamera();
            // LobbyController goes on the camera, and NetworkManager goes on its own object. Both
            // are then handed the same Loading object and found-opponent dialog objects below.
            LobbyController lobby = camera.AddComponent<LobbyController>();
            lobby.googleAnalytics = Analytics();
            lobby.AudioManager = Audio();
            lobby.NetworkGameObject = Obj("NetworkManager");
            NetworkManager network = lobby.NetworkGameObject.AddComponent<NetworkManager>();
            lobby.DefaultAvatar = Art<Texture>("DefaultAvatar");
            GameObject canvas = Obj("Canvas");

            // Both tabs call HostGameFrame: true for the host tab, false for the join tab.
            lobby.CreateGame = Btn("CreateGame", canvas, () => lobby.HostGameFrame(true));
            Label("Text", lobby.CreateGame, "Host game");
            lobby.JoinGame = Btn("JoinGame", canvas, () => lobby.HostGameFrame(false));
            Label("Text", lobby.JoinGame, "Join game");
            Btn("Back", canvas, lobby.BackButtonClick, "Back");

            // CreateGameFrame starts active and JoinGameFrame starts inactive, so the lobby opens
            // on the host tab.
            lobby.CreateGameFrame = Obj("CreateGameFrame", canvas);
            // The lobby receives the GameObjects Field returns for the server name and password
            // inputs, not their InputField components.
            lobby.ServerNameInput = Field("ServerName", lobby.CreateGameFrame);
            lobby.PasswordInput = Field("Password", lobby.CreateGameFrame);
            Btn("Create", lobby.CreateGameFrame, lobby.CreateGameClick, "Create");

            lobby.JoinGameFrame = Obj("JoinGameFrame", canvas, false);
            // Typing into Search fires OnSearchValueChange with the full text. The Filter button,
            // which shows the "Search" sprite, calls FilterServerList.
            Field("Search", lobby.JoinGameFrame, lobby.OnSearchValueChange);
            Btn("Filter", lobby.JoinGameFrame, lobby.FilterServerList, "Search");
            lobby.ScrollContent = Obj("ScrollContent", lobby.JoinGameFrame);
            ScrollableList list = lobby.ScrollContent.AddComponent<ScrollableList>();
            // The ScrollableList and the lobby hold the same two prefab objects.
            list.ServerItemLocked = lobby.ServerItemLocked = ServerItem("ServerItemLocked", "Locked");
            list.ServerItemUnlocked = lobby.ServerItemUnlocked = ServerItem("ServerItemUnlocked", "Unlocked");

            lobby.PasswordDialog = Obj("PasswordDialog", canvas, false);
            // The password dialog's server name starts empty, and its "Wrong password" label
            // starts hidden.
            lobby.PassworedServerName = Label("ServerName", lobby.PasswordDialog, string.Empty).GetComponent<UnityEngine.UI.Text>();
            lobby.PasswordDialogInputField = Field("PasswordField", lobby.PasswordDialog).GetComponent<UnityEngine.UI.InputField>();
            lobby.PasswordLabel = Label("PasswordLabel", lobby.PasswordDialog, "Wrong password", false);
            Btn("OK", lobby.PasswordDialog, lobby.PasswordDialogOK, "OK");

            // One Loading object is shared by the network manager and the lobby.
            network.Loading = lobby.Loading = Obj("Loading", canvas, false);
            Label("LoadingText", lobby.Loading, "Waiting for an opponent...");
            Btn("Cancel", lobby.Loading, lobby.LobbyLoadingCancel, "Cancel");

            // The out argument sets lobby.OpponentFoundDialogPlayerFrame. The next line copies
            // that frame to the network manager, so it has to run after this call.
            network.OpponentFoundDialog = lobby.OpponentFoundDialog = OpponentFoundDialog(canvas, lobby.OpponentFoundAcceptClick, lobby.OpponentFoundDeclineClick, out lobby.OpponentFoundDialogPlayerFrame);
            network.OpponentFoundDialogPlayerFrame = lobby.OpponentFoundDialogPlayerFrame;
            // The disconnected dialog's frame is written straight into the lobby field named by
            // the out argument.
            lobby.OpponnentDisconectedDialog = DisconnectedDialog(canvas, lobby.OpponentDisconectedContinue, out lobby.OpponentDiscnonectedDialogPlayerFrame);
            lobby.ConnectionLostDialog = ConnectionLostDialog(canvas, lobby.ConnectionLostContinue);
        }

        // A server list item: tagged by whether it asks for a password, with the room it joins.
        static GameObject ServerItem(string name, string sprite)
        {
            GameObject item = Prefab(name);
            // Each item's tag is its own name, ServerItemLocked or ServerItemUnlocked.
            item.tag = name;
            item.AddComponent<UnityEngine.UI.Button>();
            item.GetComponent<UnityEngine.UI.Image>().sprite = Sprite(sprite);
            item.AddComponent<ServerItemInfo>();
            // The item's ServerName label starts empty.
            Label("ServerName", item, string.Empty);
            return item;
        }
    }
}
