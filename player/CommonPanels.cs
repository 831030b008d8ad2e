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

        // The status bar ("StatusPanel"): a 640x88 raycast-target bar just below the screen's bottom edge;
        // moveStatus(true) raises it into view. The caller adds its buttons.
        public static StatusPanelScript StatusPanel(Transform parent)
        {
            return Image("StatusPanel", parent, 0, -612, 640, 88, true).gameObject.AddComponent<StatusPanelScript>();
        }
    }
}
