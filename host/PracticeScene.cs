// The PracticeModeSelection scene: board size and CPU level buttons, Play, Back and the tutorial's copies.
using UnityEngine;

namespace Host
{
    public static partial class Scenes
    {
        public static void PracticeModeSelection()
        {
            GameObject camera = MainCamera();
            PracticeModeSelectionController practice = camera.AddComponent<PracticeModeSelectionController>();
            practice.googleAnalytics = Analytics();
            practice.AudioManager = Audio();
            GameObject canvas = Obj("Canvas");

            // Each button has a chosen and a not-chosen sprite. The buttons start with Small and
            // Easy chosen and the rest not chosen.
            practice.SmallBoardChosen = Sprite("SmallChosen");
            practice.SmallBoardNotChosen = Sprite("SmallNotChosen");
            practice.MediumBoardChosen = Sprite("MediumChosen");
            practice.MediumBoardNotChosen = Sprite("MediumNotChosen");
            practice.LargeBoardChosen = Sprite("LargeChosen");
            practice.LargeBoardNotChosen = Sprite("LargeNotChosen");
            practice.EasyChosen = Sprite("EasyChosen");
            practice.EasyNotChosen = Sprite("EasyNotChosen");
            practice.MediumChosen = Sprite("MediumModeChosen");
            practice.MediumNotChosen = Sprite("MediumModeNotChosen");
            practice.HardChosen = Sprite("HardChosen");
            practice.HardNotChosen = Sprite("HardNotChosen");
            practice.ExpertChosen = Sprite("ExpertChosen");
            practice.ExpertNotChosen = Sprite("ExpertNotChosen");

            GameObject boards = Obj("BoardSizes", canvas);
            // No listener is passed to Btn. The loop at the end attaches PracticeClicks, with the
            // button itself, to these buttons.
            practice.SmallBoard = Btn("Small", boards, null, "SmallChosen");
            practice.MediumBoard = Btn("Medium", boards, null, "MediumNotChosen");
            practice.LargeBoard = Btn("Large", boards, null, "LargeNotChosen");
            // RealMediumBoard and MediumBoard refer to the same object.
            practice.RealMediumBoard = practice.MediumBoard;

            GameObject modes = Obj("CpuModes", canvas);
            practice.EasyMode = Btn("EasyMode", modes, null, "EasyChosen");
            practice.MediumMode = Btn("MediumMode", modes, null, "MediumModeNotChosen");
            practice.HardMode = Btn("HardMode", modes, null, "HardNotChosen");
            practice.ExpertMode = Btn("ExpertMode", modes, null, "ExpertNotChosen");

            practice.RealPracticePlay = Btn("Play", canvas, practice.Play, "Play");
            Btn("Back", canvas, practice.BackButtonClick, "Back");

            // The tutorial's copies of the Medium board, Medium CPU and Play buttons, over the real ones.
            practice.ParentPanelTutorial = Obj("TutorialPanel", canvas);
            practice.MediumBoardTut = Picture("MediumBoardHighlight", practice.ParentPanelTutorial, "Highlight");
            // The tutorial copies reuse the names Medium, MediumMode and Play. Player.Click on one
            // of those names presses whichever active object of that name it finds first.
            practice.MediumTut = Btn("Medium", practice.ParentPanelTutorial, null, "MediumNotChosen");
            practice.MediumModeTut = Btn("MediumMode", practice.ParentPanelTutorial, null, "MediumModeNotChosen", false);
            // The tutorial MediumMode and Play copies start inactive. Play calls practice.Play
            // directly and is not in the PracticeClicks loop below.
            practice.PracticePlayTut = Btn("Play", practice.ParentPanelTutorial, practice.Play, "Play", false);

            foreach (GameObject button in new[] { practice.SmallBoard, practice.MediumBoard, practice.LargeBoard, practice.EasyMode,
                practice.MediumMode, practice.HardMode, practice.ExpertMode, practice.MediumTut, practice.MediumModeTut })
            {
                // Each listener passes the button it is attached to, so PracticeClicks can tell
                // which of the nine buttons was pressed.
                GameObject clicked = button;
                button.GetComponent<UnityEngine.UI.Button>().onClick.AddListener(() => practice.PracticeClicks(clicked));
            }
        }
    }
}
