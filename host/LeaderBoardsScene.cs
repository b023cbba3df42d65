// The LeaderBoards scene: the scroll list of ranked players, the Top Global and Top Friends tabs and Back.
using UnityEngine;

namespace Host
{
    public static partial class Scenes
    {
        /// <summary>
        /// The fields are set here, before any Awake runs, because the scene is built first and its
        /// behaviours are woken afterwards; the controller's Awake logs through googleAnalytics
        /// straight away.
        /// </summary>
        public static void LeaderBoards()
        {
            GameObject camera = MainCamera();
            LeaderBoardController board = camera.AddComponent<LeaderBoardController>();
            board.googleAnalytics = Analytics();
            board.AudioManager = Audio();
            GameObject canvas = Obj("Canvas");

            // ScrollContent is shared: the controller's Update destroys its tagged children and
            // then refills it through the ScrollableList added on the next line.
            board.ScrollContent = Obj("ScrollContent", canvas);
            ScrollableList list = board.ScrollContent.AddComponent<ScrollableList>();
            list.CurrentUserMask = Sprite("CurrentUserMask");
            list.DefaultMask = Sprite("DefaultMask");
            list.LeaderBoardItem = LeaderBoardItemPrefab();

            Btn("TopGlobal", canvas, board.TopGlobal, "TopGlobal");
            Btn("TopFriends", canvas, board.TopFriends, "TopFriends");
            Btn("Back", canvas, board.BackButtonClick, "Back");
        }

        // A row: name, rating, place, the avatar's frame and the avatar.
        static GameObject LeaderBoardItemPrefab()
        {
            GameObject item = Prefab("LeaderBoardItem");
            // Update deletes old rows by this exact tag, so it must match the string there; rows
            // under any other tag would pile up each time a tab reloads the list.
            item.tag = "LeaderBoardItem";
            Label("Name", item, string.Empty);
            Label("Rating", item, string.Empty);
            Label("Order", item, string.Empty);
            Picture("AvatarMask", item, "DefaultMask");
            Obj("Image", item).GetComponent<UnityEngine.UI.RawImage>().texture = Art<Texture>("DefaultAvatar");
            return item;
        }
    }
}
