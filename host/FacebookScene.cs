// The Facebook scene: FBController's account panel, its status field, a button a method and the fields they read.
using UnityEngine;
using UnityEngine.UI;

namespace Host
{
    public static partial class Scenes
    {
        public static void Facebook()
        {
            // The FBController goes on the main camera, and every field and button is parented to
            // the canvas. fb.field is given the Status field's GameObject, not its InputField
            // component.
            FBController fb = MainCamera().AddComponent<FBController>();
            GameObject canvas = Obj("Canvas");
            fb.field = Field("Status", canvas);
            InputField score = Field("Score", canvas).GetComponent<InputField>();
            InputField name = Field("Name", canvas).GetComponent<InputField>();
            InputField userId = Field("UserId", canvas).GetComponent<InputField>();

            Btn("FacebookLogin", canvas, fb.FacebookLogin);
            // The score is parsed when the button is clicked, and any text that isn't an int,
            // empty text included, becomes 0. For example, "42" calls UpdateScore(42) and "12a"
            // calls UpdateScore(0).
            Btn("UpdateScore", canvas, () => fb.UpdateScore(int.TryParse(score.text, out int s) ? s : 0));
            Btn("UpdateName", canvas, () => fb.UpdateName(name.text));
            Btn("UpdateData", canvas, fb.UpdateData);
            Btn("Logout", canvas, fb.Logout);
            Btn("LoginTest", canvas, fb.LoginTest);
            // Both texts are read when the button is clicked, so the values sent are whatever was
            // last typed into the Name and UserId fields.
            Btn("SaveUserInfo", canvas, () => fb.SaveUserInfo(name.text, userId.text));
            Btn("GetUserInfo", canvas, fb.GetUserInfo);
            Btn("PutData", canvas, fb.PutData);
        }
    }
}
