using UnityEngine;
using UnityEngine.UI;
using Freecell;
using static Player.SceneKit;

namespace Player
{
    // The pieces Freecell's and Klondike's scenes share. Positions are canvas pixels from the screen centre.
    public static class CommonPanels
    {
        // An inactive full-screen backdrop (raycast target, so it blocks card touches): the root of a panel.
        public static GameObject Backdrop(string name, Transform parent)
        {
            var go = Image(name, parent, 0, 0, 640, 1136, true).gameObject;
            go.SetActive(false);
            return go;
        }

        // The toast ("Toast"): a button near the bottom with an AudioSource and its Text "label" as middleText,
        // brought to the front when shown; inactive.
        public static ToastScript Toast(Transform parent)
        {
            var b = Button("Toast", parent, 0, -500, 560, 80, "", () => { });
            var t = b.gameObject.AddComponent<ToastScript>();
            t.middleText = b.transform.Find("label").GetComponent<Text>();
            b.gameObject.AddComponent<AudioSource>();
            b.gameObject.AddComponent<BringToFront>();
            b.gameObject.SetActive(false);
            return t;
        }

        // The modal dialog ("ModalPanel", brought to the front): backdrop with an AudioSource, "ModalBorder" holding
        // "ModalText" and the two buttons ModalBtn0/ModalBtn1 (labels and actions set by show); inactive.
        public static ModalPanelScript ModalPanel(Transform parent)
        {
            var go = Backdrop("ModalPanel", parent);
            go.AddComponent<AudioSource>();
            go.AddComponent<BringToFront>();
            var m = go.AddComponent<ModalPanelScript>();
            m.border = Image("ModalBorder", go.transform, 0, 0, 560, 420).transform;
            m.textContent = Text("ModalText", m.border, 0, 60, 520, 240);
            m.mBtns = new[] {
                Button("ModalBtn0", m.border, -140, -140, 240, 80, "", () => { }).gameObject,
                Button("ModalBtn1", m.border, 140, -140, 240, 80, "", () => { }).gameObject };
            return m;
        }

        // The text panel ("TextPanel"): backdrop, "TextTitle", "TextContent" and "TextPanelClose" (→ hide); inactive.
        public static TextPanelScript TextPanel(Transform parent)
        {
            var go = Backdrop("TextPanel", parent);
            var p = go.AddComponent<TextPanelScript>();
            p.text_title = Text("TextTitle", go.transform, 0, 460, 600, 80);
            p.text_content = Text("TextContent", go.transform, 0, 0, 600, 800);
            Button("TextPanelClose", go.transform, 0, -480, 240, 80, "Close", p.hide);
            return p;
        }

        // The bottom menu ("BottomMenu", brought to the front): backdrop with an AudioSource; "MenuBottom" at the
        // screen's bottom edge holds "MenuCancel" (→ buttonDown(""), closing without a choice), the title
        // "MenuTitle" and an empty 600x88 settings row "SettingsRow" (settingsBtn) for the caller's controls.
        // otherButton is the prefab "MenuButton" (a button with a Text "label"), not in the scene. Inactive.
        public static BottomMenuScript BottomMenu(Transform parent)
        {
            var go = Backdrop("BottomMenu", parent);
            go.AddComponent<AudioSource>();
            go.AddComponent<BringToFront>();
            var m = go.AddComponent<BottomMenuScript>();
            m.bottom = Node("MenuBottom", go.transform, 0, -568).transform;
            m.cancelButton = (RectTransform)Button("MenuCancel", m.bottom, 0, 46, 600, 88, "Cancel", () => m.buttonDown("")).transform;
            m.settingsBtn = Node("SettingsRow", m.bottom, 0, 136, 600, 88);
            m.settingsBtn.SetActive(false);
            m.titleTransform = Node("MenuTitle", m.bottom, 0, 0, 600, 88).transform;
            Text("MenuTitleText", m.titleTransform, 0, 0, 600, 88);
            m.otherButton = Button("MenuButton", null, 0, 0, 600, 88, "", () => { }).gameObject;
            return m;
        }

        // The win effect ("WinningEffect"): three particle systems and the text "WinLabel", no raycast target so a
        // tap reaches the game; inactive.
        public static WinningEffectScript WinningEffect(Transform parent)
        {
            var go = Node("WinningEffect", parent, 0, 0, 640, 1136);
            var w = go.AddComponent<WinningEffectScript>();
            w.pars = new ParticleSystem[3];
            for (int i = 0; i < 3; i++)
                w.pars[i] = Node("WinParticles" + i, go.transform, -200 + 200 * i, 300).AddComponent<ParticleSystem>();
            w.winningLabel = Text("WinLabel", go.transform, 0, 0, 600, 120).gameObject;
            go.SetActive(false);
            return w;
        }

        // Pivot at the top-left corner, as the cards and the places they go to have.
        public static RectTransform Corner(Component c)
        {
            var rt = (RectTransform)c.transform;
            rt.pivot = new Vector2(0, 1);
            return rt;
        }

        // The level bar NAME: a read-only 400x24 slider with two AudioSources and the texts NAMELv, NAMETitle, NAMEExp and
        // NAMEAdd (hidden) on T, the game's LevelUIScript (FreeCell's and Klondike's have the same fields).
        public static T LevelUI<T>(string name, Transform parent, float x, float y) where T : MonoBehaviour
        {
            var slider = Slider(name, parent, x, y, 400, 24, 0, null);
            slider.interactable = false;
            var go = slider.gameObject;
            go.AddComponent<AudioSource>();
            go.AddComponent<AudioSource>();
            dynamic level = go.AddComponent<T>();
            level.text_lv = Text(name + "Lv", go.transform, -170, 34, 120, 36);
            level.text_designation = Text(name + "Title", go.transform, 100, 34, 260, 36);
            level.text_exp = Text(name + "Exp", go.transform, 0, 0, 200, 24);
            level.text_addExp = Text(name + "Add", go.transform, 16, 0, 120, 30);
            level.text_addExp.gameObject.SetActive(false);
            level.audioClip_levelexpin = Clip("levelexpin");
            return level;
        }

        // The results rows of a win panel under the headers "This game" and BEST: the captions Score, Time and Moves,
        // each with "Win<row>" (this game) and "WinBest<row>" beside it; returned by row.
        public static Text[][] WinRows(Transform content, float y, string best)
        {
            Text("WinThisGame", content, 40, y + 70, 160, 40, "This game");
            Text("WinBest", content, 200, y + 70, 160, 40, best);
            string[] rows = { "Score", "Time", "Moves" };
            var labels = new Text[3][];
            for (int i = 0; i < 3; ++i)
            {
                float at = y - 70 * i;
                Text("Win" + rows[i] + "Caption", content, -180, at, 160, 40, rows[i]);
                labels[i] = new[] { Text("Win" + rows[i], content, 40, at, 160, 40), Text("WinBest" + rows[i], content, 200, at, 160, 40) };
            }
            return labels;
        }

        // The results panel's button row "WinButtons": "WinNext" (→ callback(true)) and "WinClose" (→ callback(false)),
        // under the BtnGroupScript it returns.
        public static BtnGroupScript WinButtons(Transform border, float y, System.Action<bool> callback)
        {
            var group = Node("WinButtons", border, 0, y, 560, 90);
            Button("WinNext", group.transform, 140, 0, 240, 80, "Next", () => callback(true));
            Button("WinClose", group.transform, -140, 0, 240, 80, "Close", () => callback(false));
            return group.AddComponent<BtnGroupScript>();
        }

        // The status bar ("StatusPanel"): a 640x88 raycast-target bar just below the screen's bottom edge;
        // moveStatus(true) raises it into view. The caller adds its buttons.
        public static StatusPanelScript StatusPanel(Transform parent)
        {
            return Image("StatusPanel", parent, 0, -612, 640, 88, true).gameObject.AddComponent<StatusPanelScript>();
        }
    }
}
