/*
 * Drives the Six scene through the GameTest harness's Start, Run, Label and P helpers, then checks
 * the scene objects, labels and controller fields that result. Each fact starts the scene and
 * issues text commands such as tap, wait, move, collide, click and key. It then asserts stack and
 * block counts under CanvasPhysics, score labels, panels, time scale and audio. Some facts call
 * Start again partway through to check what carries over between starts: the best score, sound,
 * hexagon colour and the hidden tutorial hand. Logged captures standard error around a run so
 * tests can assert on logged text.
 */
using System;
using System.IO;
using System.Linq;
using Six;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    // Six through its scene and the player's commands. Canvas units are 1/100 of a world unit; the tower's
    // middle stack covers the screen point (330, 600), where the Exit toast also shows.
    public class SixTests : GameTest
    {
        /// <summary>
        /// Looked up again on every access, so the counts see objects created or destroyed by the
        /// latest commands.
        /// </summary>
        Transform Physics { get { return P.Find("CanvasPhysics").transform; } }
        int Stacks() { return Physics.GetComponentsInChildren<StackScript>().Length; }
        int Blocks() { return Physics.GetComponentsInChildren<BlockScript>().Length; }
        GameControllerScript Gc { get { return P.Find("GameController").GetComponent<GameControllerScript>(); } }

        /// <summary>
        /// True when any playing particle system sits on or beneath the object; false when there
        /// are none.
        /// </summary>
        static bool Playing(GameObject pool)
        {
            return pool.GetComponentsInChildren<ParticleSystem>().Any(p => p.isPlaying);
        }

        // Runs the commands and returns what they logged.
        string Logged(params string[] commands)
        {
            // Standard error is swapped for a buffer and restored in finally, so a throwing
            // command cannot leave later output going into this buffer.
            var log = new StringWriter();
            var err = Console.Error;
            Console.SetError(log);
            try { Run(commands); } finally { Console.SetError(err); }
            return log.ToString();
        }

        [Fact]
        public void StartShowsThreeStacksLineOneAndTheHandUntilTheFirstTap()
        {
            Start("Six");
            Assert.Equal(3, Stacks());
            Assert.Equal("1", Label("num"));
            Assert.Equal("0", Label("Best"));
            Assert.NotNull(P.Find("TutoHand"));
            Run("tap Block", "wait 0.1");
            Assert.Null(P.Find("TutoHand"));
            // A fresh start after the first tap still has no hand, so the dismissal outlasts the
            // scene.
            Start("Six");
            Assert.Null(P.Find("TutoHand"));
        }

        [Fact]
        public void TapRemovesABlockForFiveButNotThroughUi()
        {
            Start("Six");
            int blocks = Blocks();
            Run("tap Block", "wait 0.1");
            Assert.Equal(blocks - 1, Blocks());
            // The scene's BlockScript count and the controller's m_blocks list must drop together.
            Assert.Equal(blocks - 1, Gc.m_blocks.Count);
            Assert.Equal("+5", Label("scorePopup"));
            Assert.True(Playing(P.Find("BlockParticles")));
            // By 1.7 seconds the popup is gone and its +5 has reached the Score label.
            Run("wait 1.7");
            Assert.Equal("5", Label("Score"));
            Assert.Null(P.Find("scorePopup"));

            // Escape with no panel open shows the exit toast over the middle stack, so this tap
            // lands on UI and removes nothing; once the toast has gone, the same point removes a
            // block.
            Run("key escape", "wait 0.5", "tap 330 600", "wait 0.1");
            Assert.Equal(blocks - 1, Blocks());
            Run("wait 6", "tap 330 600", "wait 0.1");
            Assert.Equal(blocks - 2, Blocks());
        }

        [Fact]
        public void CameraFollowsStacksAreAddedAndAPassedLineScoresTen()
        {
            Start("Six");
            var camera = Camera.main.transform;
            // Moving the hexagon down 2 units pulls the camera below -0.5 and adds a fourth stack
            // and a first dash line.
            Run("move Hexagon 0 -2", "wait 0.5");
            Assert.True(camera.position.y < -0.5f);
            Assert.Equal(4, Stacks());
            Assert.Single(Gc.m_dashLines);

            Run("move Hexagon 0 -16", "wait 0.5");
            Assert.Equal(7, Stacks());
            Assert.Equal(new[] { "1", "2" }, Gc.m_dashLines.Select(l => l.m_textNum.text));
            Assert.Equal("0", Label("Score"));

            Run("wait 6");
            Assert.Equal("10", Label("Score"));
            Assert.Equal("2", Gc.m_dashLines.Single().m_textNum.text);
            Run("wait 1.1");
            Assert.Equal(new[] { "2" }, P.Find("CanvasBg").GetComponentsInChildren<DashLineScript>().Select(l => l.m_textNum.text));
        }

        [Fact]
        public void GameOverSavesTheBestAndOpensThePanelTwoSecondsLater()
        {
            Start("Six");
            // A fall at vertical speed 31 ends the game within 1.5 seconds, yet the panel only
            // appears after 0.6 seconds more.
            Run("tap Block", "wait 1", "move Hexagon 0 0 0 -31", "wait 1.5");
            Assert.True(Gc.m_isGameOver);
            Assert.Null(P.Find("MainPanel"));
            Run("wait 0.6");
            Assert.Equal("5", Label("PanelScore"));
            Assert.Equal("5", Label("PanelBest"));

            Run("click Play", "wait 0.1");
            Assert.Null(P.Find("MainPanel"));
            Assert.False(Gc.m_isGameOver);
            Assert.Equal("0", Label("Score"));
            Assert.Equal(3, Stacks());

            // Beyond the side only counts while falling faster than 16; a lower score keeps the best.
            Run("move Hexagon 5 0 0 -10", "wait 0.1");
            Assert.False(Gc.m_isGameOver);
            // A fall at speed 17 ends a game scoring 0, and the restart still shows Best 5.
            Run("move Hexagon 0 0 0 -17", "wait 2.1");
            Assert.Equal("0", Label("PanelScore"));
            Start("Six");
            Assert.Equal("5", Label("Best"));
        }

        [Fact]
        public void PausePanelStopsTheGameAndKeepsSoundAndColour()
        {
            Start("Six");
            // Pausing this soon after start logs no interstitial.
            string log = Logged("click Pause", "wait 0.1");
            Assert.Equal(0f, Time.timeScale);
            Assert.DoesNotContain("interstitial", log);
            // Two clicks on Hex2 leave it on; the hexagon takes that choice's outer colour and
            // sound off gives volume 0.
            Run("click Sound", "click Hex2", "click Hex2", "wait 0.1");
            Assert.True(P.Find("Hex2").GetComponent<Toggle>().isOn);
            Assert.Equal(0f, AudioListener.volume);
            Assert.Equal(Gc.m_chosenHexs[2].mImgOuter.color, P.Find("Hexagon").GetComponent<Image>().color);
            Run("click Play", "wait 0.1");
            Assert.Equal(1f, Time.timeScale);

            Start("Six");
            Assert.Equal(0f, AudioListener.volume);
            Assert.Equal(Gc.m_chosenHexs[2].mImgOuter.color, P.Find("Hexagon").GetComponent<Image>().color);
            // After 41 seconds a pause logs an interstitial, but pausing again 10 seconds later
            // does not.
            Assert.Contains("interstitial", Logged("wait 41", "click Pause", "wait 0.1"));
            Assert.False(P.Find("Sound").GetComponent<Toggle>().isOn);
            Assert.DoesNotContain("interstitial", Logged("click Play", "wait 10", "click Pause", "wait 0.1"));
        }

        [Fact]
        public void CollisionsSparkSoundOncePerBodyAndEdgesDropOuterBlocks()
        {
            Start("Six");
            var audio = P.Find("Hexagon").GetComponent<AudioSource>();
            Run("move Hexagon 0 0 1 0", "collide Hexagon Block");
            Assert.Equal(0.5f, audio.volume, 3);
            Assert.True(Playing(P.Find("Sparks")));
            // A second hit on the same block within 2 seconds keeps the volume at 0.5 even at
            // speed 4; after the wait, a new hit sets 1.
            Run("move Hexagon 0 0 4 0", "collide Hexagon Block");
            Assert.Equal(0.5f, audio.volume, 3);
            Run("wait 2", "collide Hexagon Block");
            Assert.Equal(1f, audio.volume, 3);

            int blocks = Blocks();
            // The right edge drops a block only once it has moved out to x 7, and the hexagon
            // touching the edge must log no exception.
            Run("collide EdgeRight Block");
            Assert.Equal(blocks, Blocks());
            Run("move Block 7 0", "collide EdgeRight Block");
            Assert.Equal(blocks - 1, Blocks());
            Assert.Equal(blocks - 1, Gc.m_blocks.Count);
            Assert.DoesNotContain("Exception", Logged("collide EdgeRight Hexagon"));
        }

        [Fact]
        public void BackKeyClosesThePanelThenTwiceWithinThreeSecondsQuits()
        {
            Start("Six");
            // Escape first closes an open panel, then shows the toast; only a second press within
            // 3 seconds sets P.Quit.
            Run("click Pause", "key escape");
            Assert.Null(P.Find("MainPanel"));
            Run("key escape");
            Assert.NotNull(P.Find("Press back again to exit"));
            Run("wait 3.1", "key escape");
            Assert.False(P.Quit);
            Run("key escape");
            Assert.True(P.Quit);
        }
    }
}
