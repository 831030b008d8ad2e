using UnityEngine;
using UnityEngine.UI;
using Six;
using static Player.SceneKit;

namespace Player
{
    // The Six scene, laid out as a 1080x1920 design at 100 canvas units a world unit (orthographic size 9.6).
    // The physics canvas stays at the world origin and holds the hexagon and the stacks; the background and UI
    // canvases render with the camera (Screen Space - Camera), so they are its children and move with it.
    public static class SixScene
    {
        const float Edge = -900, HexY = 726, Scale = 0.01f;
        static readonly Color[] Outer = { new Color(0.96f, 0.62f, 0.15f), new Color(0.2f, 0.6f, 0.95f), new Color(0.9f, 0.3f, 0.4f), new Color(0.35f, 0.8f, 0.4f) };
        static readonly Color[] Inner = { new Color(1f, 0.85f, 0.4f), new Color(0.6f, 0.85f, 1f), new Color(1f, 0.65f, 0.7f), new Color(0.7f, 0.95f, 0.7f) };

        public static GameObject[] Build()
        {
            var camera = Camera("Main Camera", 9.6f);
            var bg = canvas("CanvasBg", camera);
            Image("Background", bg, 0, 0, 1080, 1920);
            // The top marker is level with the resting hexagon, so a dash line reaches it as the hexagon passes it.
            var topDash = Image("TopDash", bg, 0, HexY, 1080, 4).transform;

            var physics = Node("CanvasPhysics", null, 0, 0, 1080, 1920);
            physics.transform.localScale = new Vector3(Scale, Scale, 1);
            physics.AddComponent<Canvas>();
            physics.AddComponent<EdgeCollider2D>().points = new[] { new Vector2(-540, Edge), new Vector2(540, Edge) };

            var blockParticles = pool("BlockParticles", "blockParticle");
            var sparks = pool("Sparks", "spark");

            // The hexagon rests on the top of the third stack (Edge + 3 x 512) at the start of the scene.
            var hexImage = Image("Hexagon", physics.transform, 0, HexY, 180, 180);
            var hex = hexImage.gameObject;
            hex.AddComponent<Rigidbody2D>();
            hex.AddComponent<BoxCollider2D>();
            hex.AddComponent<AudioSource>();
            var hexScript = hex.AddComponent<HexagonScript>();
            hexScript.m_pool_particle = sparks;
            hexScript.m_imgInner = Image("inner", hex.transform, 0, 0, 110, 110);

            var go = Node("GameController", null);
            go.AddComponent<AudioSource>();
            var gc = go.AddComponent<GameControllerScript>();
            gc.m_camera = camera.transform;
            gc.m_canvasBg = bg;
            gc.m_canvasPhysics = physics.transform;
            gc.m_topDash = topDash;
            gc.m_hexagon = hex.transform;
            gc.m_pool_blockParticle = blockParticles;
            gc.m_stacks = new Transform[] {
                stack("Stack2", new[] { 0, 128f, 512, 256, 0, -128, 512, 256 }),
                stack("Stack4", new[] { -128, 128f, 256, 256, 128, 128, 256, 256, -128, -128, 256, 256, 128, -128, 256, 256 }),
                stack("Stack3", new[] { 0, 128f, 512, 256, -128, -128, 256, 256, 128, -128, 256, 256 }) };
            gc.m_dash_line = dashLine();
            gc.m_audioClip_pass = Clip("pass");
            gc.m_audioClip_remove = Clip("remove");
            gc.m_audioClip_fall = Clip("fall");
            gc.m_audioClip_play = Clip("play");
            gc.m_audioClip_tap = Clip("tap");
            gc.m_audioClip_newrecord = Clip("newrecord");

            var ui = canvas("CanvasUI", camera);
            gc.m_GR = ui.gameObject.AddComponent<GraphicRaycaster>();
            gc.m_text_score = Text("Score", ui, 0, 820, 400, 120, "0");
            Text("BestLabel", ui, 380, 860, 200, 50, "Best");
            gc.m_text_highScore = Text("Best", ui, 380, 800, 200, 70, "0");
            // Points at a block of the top stack.
            gc.m_tutoHand = Image("TutoHand", ui, 120, 300, 160, 160).gameObject;
            var popups = Node("ScorePopups", ui).AddComponent<ObjectPoolScript>();
            popups.m_prefab = Text("scorePopup", popups.transform, 0, 0, 200, 80, "+5").transform;
            popups.m_prefab.gameObject.SetActive(false);
            popups.m_iniCount = 2;
            gc.m_pool_score = popups;
            Button("Pause", ui, -440, 840, 120, 120, "II", gc.pauseBtn).gameObject.tag = "UI";

            gc.m_mainPanel = mainPanel(ui, gc);
            var toastImage = Image("Toast", ui, 0, 0, 800, 140, true);
            var toast = toastImage.gameObject;
            toast.tag = "UI";
            toast.AddComponent<Button>();
            toast.AddComponent<AudioSource>();
            gc.m_toast = toast.AddComponent<ToastScript>();
            gc.m_toast.middleText = Text("message", toast.transform, 0, 0, 760, 120);
            toast.SetActive(false);

            foreach (int side in new[] { -1, 1 })
            {
                var detector = Node(side < 0 ? "EdgeLeft" : "EdgeRight", camera.transform, side * 6, 0, 1, 19.2f);
                detector.AddComponent<BoxCollider2D>();
                detector.AddComponent<EdgeDetector>().m_gameController = gc;
            }
            return new[] { camera.gameObject, physics, blockParticles.gameObject, sparks.gameObject, go };
        }

        // A canvas rendered by the camera: a child of it, 10 in front, 1080x1920 canvas units.
        static Transform canvas(string name, Camera camera)
        {
            var go = Node(name, camera.transform, 0, 0, 1080, 1920);
            go.transform.localPosition = new Vector3(0, 0, 10);
            go.transform.localScale = new Vector3(Scale, Scale, 1);
            var canvas = go.AddComponent<Canvas>();
            canvas.referencePixelsPerUnit = 100;
            canvas.worldCamera = camera;
            return go.transform;
        }

        static ParticlePoolScript pool(string name, string particle)
        {
            var go = Node(name, null);
            var pool = go.AddComponent<ParticlePoolScript>();
            pool.m_prefab = Node(particle, go.transform).AddComponent<ParticleSystem>();
            pool.m_prefab.playOnAwake = false;
            pool.m_iniCount = 1;
            return pool;
        }

        // A prefab of 512x512 with blocks given as x, y, width, height.
        static Transform stack(string name, float[] blocks)
        {
            var go = Node(name, null, 0, 0, 512, 512);
            go.AddComponent<StackScript>();
            for (int i = 0; i < blocks.Length; i += 4)
            {
                var block = Image("Block", go.transform, blocks[i], blocks[i + 1], blocks[i + 2], blocks[i + 3]).gameObject;
                Image("inner", block.transform, 0, 0, blocks[i + 2] - 24, blocks[i + 3] - 24);
                block.AddComponent<BoxCollider2D>();
                block.AddComponent<BlockScript>();
            }
            return go.transform;
        }

        static Transform dashLine()
        {
            var line = Image("DashLine", null, 0, 0, 1080, 6);
            var script = line.gameObject.AddComponent<DashLineScript>();
            script.m_dashLines = new Image[4];
            for (int i = 0; i < 4; ++i) script.m_dashLines[i] = Image("dash" + i, line.transform, -405 + 270 * i, 0, 160, 6);
            script.m_textNum = Text("num", line.transform, -480, 40, 100, 70);
            return line.transform;
        }

        static MainPanelScript mainPanel(Transform ui, GameControllerScript gc)
        {
            var panelImage = Image("MainPanel", ui, 0, 0, 1080, 1920, true);
            var panel = panelImage.transform;
            panel.gameObject.tag = "UI";
            panel.gameObject.AddComponent<AudioSource>();
            var mp = panel.gameObject.AddComponent<MainPanelScript>();
            mp.m_gameController = gc;
            Text("Title", panel, 0, 600, 600, 160, "Six");
            Text("ScoreLabel", panel, -200, 360, 300, 70, "Score");
            mp.mText_score = Text("PanelScore", panel, -200, 270, 300, 100, "0");
            Text("BestLabel", panel, 200, 360, 300, 70, "Best");
            mp.mText_best = Text("PanelBest", panel, 200, 270, 300, 100, "0");

            // The colour samples are a toggle group: turning one on turns the others off and picks its colour;
            // the chosen one can't be switched off.
            mp.mToggle_hexs = new Toggle[Outer.Length];
            gc.m_chosenHexs = new ChosenHexScript[Outer.Length];
            for (int i = 0; i < Outer.Length; ++i)
            {
                int k = i;
                var t = mp.mToggle_hexs[i] = Toggle("Hex" + i, panel, -330 + 220 * i, 0, 180, 180, i == 0, on =>
                {
                    if (!on) { if (!System.Array.Exists(mp.mToggle_hexs, h => h.isOn)) mp.mToggle_hexs[k].isOn = true; return; }
                    foreach (var other in mp.mToggle_hexs) if (other != mp.mToggle_hexs[k]) other.isOn = false;
                    mp.hexChosen(k);
                });
                var sample = gc.m_chosenHexs[i] = t.gameObject.AddComponent<ChosenHexScript>();
                sample.mImgOuter = Image("outer", t.transform, 0, 0, 150, 150);
                sample.mImgOuter.color = Outer[i];
                sample.mImgInner = Image("inner", t.transform, 0, 0, 90, 90);
                sample.mImgInner.color = Inner[i];
            }

            mp.mToggle_sfx = Toggle("Sound", panel, 0, -260, 160, 160, true, mp.sfxToggle);
            mp.mToggle_sfx.gameObject.AddComponent<ToggleSingleImage>().graphic = Image("off", mp.mToggle_sfx.transform, 0, 0, 160, 160);
            Button("Play", panel, 0, -520, 400, 160, "Play", mp.playBtn);
            panel.gameObject.SetActive(false);
            return mp;
        }
    }
}
