// What the scene files hold in Unity, made in code: named objects, texts, images, buttons wired to their OnClick,
// input fields, blank named placeholders for art, and the objects every scene has.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Host
{
    public static partial class Scenes
    {
        /// <summary>
        /// Placeholder assets, cached by name and shared by every scene. Nothing in Scenes clears
        /// the cache, so a name gives the same object for as long as the process runs.
        /// </summary>
        static readonly Dictionary<string, UnityEngine.Object> art = new Dictionary<string, UnityEngine.Object>();

        // Every public static method of Scenes that takes nothing builds the scene of its name.
        public static void Register()
        {
            // Only public, static, void, parameterless methods are picked up: Facebook, GameScene,
            // Lobby, Menu, NetworkGameScene and PracticeModeSelection. The private builders and
            // Register itself are excluded. Calling it again, as every Player.Load does, just
            // overwrites the same keys.
            foreach (MethodInfo m in typeof(Scenes).GetMethods(BindingFlags.Public | BindingFlags.Static).Where(m => m.ReturnType == typeof(void) && m.GetParameters().Length == 0 && m.Name != "Register"))
                Engine.Scenes[m.Name] = () => m.Invoke(null, null);
        }

        static T Art<T>(string name) where T : UnityEngine.Object, new()
        {
            // The first request for a name creates a new T with that name. Later requests return
            // the cached object cast to T, so asking for one name as two different types throws
            // InvalidCastException at the cast.
            if (!art.TryGetValue(name, out UnityEngine.Object a)) art[name] = a = new T { name = name };
            return (T)a;
        }

        /// <summary>
        /// Sprites share the cache with textures and audio clips. A name such as "Exit" stands for
        /// one Sprite wherever it is used.
        /// </summary>
        static Sprite Sprite(string name) { return Art<Sprite>(name); }

        /// <summary>
        /// With no parent the object is a root. With active false it starts hidden, along with
        /// everything added under it.
        /// </summary>
        static GameObject Obj(string name, GameObject parent = null, bool active = true)
        {
            var g = new GameObject(name);
            if (parent != null) g.transform.SetParent(parent.transform);
            g.SetActive(active);
            return g;
        }

        static GameObject Label(string name, GameObject parent, string text, bool active = true)
        {
            GameObject g = Obj(name, parent, active);
            g.GetComponent<Text>().text = text;
            return g;
        }

        static GameObject Picture(string name, GameObject parent, string sprite, bool active = true)
        {
            GameObject g = Obj(name, parent, active);
            g.GetComponent<Image>().sprite = Sprite(sprite);
            return g;
        }

        /// <summary>
        /// click may be null when the caller adds its own listener, as the colour panel and the
        /// practice buttons do. sprite is both the art cache key and the image's sprite; leaving it
        /// null leaves the image unset.
        /// </summary>
        static GameObject Btn(string name, GameObject parent, UnityAction click, string sprite = null, bool active = true)
        {
            GameObject g = Obj(name, parent, active);
            Button button = g.AddComponent<Button>();
            if (click != null) button.onClick.AddListener(click);
            if (sprite != null) g.GetComponent<Image>().sprite = Sprite(sprite);
            return g;
        }

        /// <summary>
        /// A changed listener is attached to onValueChanged. Player.Type invokes that event itself
        /// after setting the text, so the listener sees the whole typed string at once.
        /// </summary>
        static GameObject Field(string name, GameObject parent, UnityAction<string> changed = null)
        {
            GameObject g = Obj(name, parent);
            InputField field = g.AddComponent<InputField>();
            if (changed != null) field.onValueChanged.AddListener(changed);
            return g;
        }

        // A prefab kept out of the scene, for Instantiate.
        static GameObject Prefab(string name)
        {
            // Callers add children after this returns, so those children become part of the
            // prefab.
            GameObject g = Obj(name);
            Engine.MakeAsset(g);
            return g;
        }

        static GameObject MainCamera()
        {
            GameObject g = Obj("Main Camera");
            // The MainCamera tag is what Camera.main matches. Player.Board reaches the scene's
            // board controller through Camera.main.
            g.tag = "MainCamera";
            return g;
        }

        static GameObject Audio()
        {
            // The two clips come from the art cache. Callers hand the controllers the
            // AudioManager's GameObject, not the component.
            AudioManager audio = Obj("AudioManager").AddComponent<AudioManager>();
            audio.buttonClick = Art<AudioClip>("ButtonClick");
            audio.bubbleClick = Art<AudioClip>("BubbleClick");
            return audio.gameObject;
        }

        static GoogleAnalyticsV3 Analytics() { return Obj("GAv3").AddComponent<GoogleAnalyticsV3>(); }

        // The dialogs of the network scenes: an opponent found (Menu, Lobby), the opponent disconnected and the connection lost.
        static GameObject OpponentFoundDialog(GameObject canvas, UnityAction accept, UnityAction decline, out GameObject frame)
        {
            // The dialog starts inactive, and its AcceptText child stays hidden even after the
            // dialog is shown. The caller gets the player frame back through out.
            GameObject dialog = Obj("OpponentFoundDialog", canvas, false);
            Label("Title", dialog, "Opponent found");
            frame = OpponentFrame("PlayerFrame", dialog, "Player1Name", "Rating", "Player1Image");
            Label("AcceptText", dialog, "Waiting for the opponent to accept...", false);
            Btn("Accept", dialog, accept, "Accept");
            Btn("Decline", dialog, decline, "Decline");
            return dialog;
        }

        static GameObject DisconnectedDialog(GameObject canvas, UnityAction onContinue, out GameObject frame)
        {
            // The object names here, misspellings included, are what Player.Click and Show match.
            // A click command has to spell them exactly as written.
            GameObject dialog = Obj("OpponnentDisconectedDialog", canvas, false);
            Label("Title", dialog, "Opponent disconnected");
            frame = OpponentFrame("PlayerFrame", dialog, "DisconectedPlayerName", "DisconectedRating", "DisconectedPlayerImage");
            Btn("DisconnectedContinue", dialog, onContinue, "Continue");
            return dialog;
        }

        static GameObject ConnectionLostDialog(GameObject canvas, UnityAction onContinue)
        {
            GameObject dialog = Obj("ConnectionLostDialog", canvas, false);
            Label("Title", dialog, "Connection lost");
            Btn("ConnectionLostContinue", dialog, onContinue, "Continue");
            return dialog;
        }

        // The opponent frames the network dialogs share: name, rating and picture.
        static GameObject OpponentFrame(string name, GameObject parent, string nameText, string ratingText, string image)
        {
            GameObject frame = Obj(name, parent);
            // Each frame starts with AppData's default name and rating and the shared
            // DefaultAvatar texture on a RawImage.
            Label(nameText, frame, AppData.DEFAULT_NAME);
            Label(ratingText, frame, AppData.DEFAULT_RATING.ToString());
            Obj(image, frame).GetComponent<RawImage>().texture = Art<Texture>("DefaultAvatar");
            return frame;
        }
    }
}
