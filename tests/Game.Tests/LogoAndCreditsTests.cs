/*
 * Drives the logo intro, the screen fade and the credits scene through the test host, and checks
 * their timing by advancing simulated time in steps. Each test builds its scene inside a Load
 * callback. MakeFade stores the fade's tint and manager in the shared _Tint and _Fade fields so
 * the assertions can read them once the scene is up. Scenes that a test only moves to are first
 * registered as empty with the host, so a load into them can complete. Timings are pinned by
 * running to just short of an expected moment and then just past it.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// The logo intro, the credits and the screen fade they end with.
    /// </summary>
    public class LogoAndCreditsTests : GameTest
    {
        /// <summary>
        /// Set by MakeFade inside a scene builder and read by the assertions afterwards; each call
        /// of MakeFade replaces both.
        /// </summary>
        private GUITexture _Tint;
        private ScreenFadeManager _Fade;

        /// <summary>
        /// The "FadeToBlack" object: a screen tint with its fade manager, off until enabled.
        /// </summary>
        private void MakeFade()
        {
            GameObject fadeObject = Make("FadeToBlack");
            _Tint = fadeObject.AddComponent<GUITexture>();
            _Fade = fadeObject.AddComponent<ScreenFadeManager>();
            // Starting disabled means the fade begins only when something enables it. The intro
            // test watches for the moment it turns on, and the fade tests enable it by hand.
            _Fade.enabled = false;
        }

        [Fact]
        public void LogoIntroGigglesAndActivatesTheRoomBehindTheFade()
        {
            AudioSource giggle = null;
            // An empty registered scene gives the intro's final load a target to activate.
            Host.RegisterScene("InterrogationRoom", () => { });
            Load("Logo", () =>
            {
                MakeFade();
                giggle = Source("Giggle", Clip("Giggle", 2f));
                Add<LogoIntroManager>(Make("Logo"), ("fade", _Fade), ("giggle", giggle), ("music", Source("Music", Clip("LogoMusic", 30f))));
            });

            // The fade must turn on at about 3 s: it is still off at 2.9 s and on by 3.1 s. Half a
            // second later the tint's alpha is already below 1, so the black screen has begun to
            // clear.
            Run(2.9f);
            Assert.False(_Fade.enabled);
            Run(0.2f);
            Assert.True(_Fade.enabled);
            Run(0.5f);
            Assert.True(_Tint.color.a < 1f);

            // Elapsed time here is 2.9 + 0.2 + 0.5 + 4.2 = 7.8 s with no giggle yet. By 8.2 s it
            // is playing, so the giggle starts between those two moments.
            Run(4.2f);
            Assert.False(giggle.isPlaying);
            Run(0.4f);
            Assert.True(giggle.isPlaying);

            // At 14.8 s the logo scene is still active. The room must take over within the next 3
            // s, and the fully black tint at that point shows the fade to black finished before
            // the switch.
            Run(6.6f);
            Assert.Equal("Logo", ActiveScene);
            RunUntil(() => ActiveScene == "InterrogationRoom", 3f);
            Assert.Equal(1f, _Tint.color.a);
        }

        /// <summary>
        /// Enabled, the fade starts black and clears; End fades to black from where the timer is and
        /// only then lets the given load activate; SetToColor stops a running fade.
        /// </summary>
        [Fact]
        public void FadeClearsThenFadesToBlackBeforeTheLoadActivates()
        {
            Host.RegisterScene("Next", () => { });
            Load("Here", MakeFade);
            _Fade.enabled = true;
            // A single frame is enough for the enabled fade to enter FadeOut. About 1.1 s later it
            // is back to Disabled with the tint fully clear.
            Host.Frame(FrameTime);
            Assert.Equal(ScreenFadeManager.FadeState.FadeOut, _Fade.State);
            Run(1.1f);
            Assert.Equal(ScreenFadeManager.FadeState.Disabled, _Fade.State);
            Assert.Equal(0f, _Tint.color.a);

            AsyncOperation load = SceneManager.LoadSceneAsync("Next");
            // Holding activation back lets the test show that End, not the load itself, decides
            // when the next scene appears.
            load.allowSceneActivation = false;
            _Fade.End(load);
            // Half a second into End the fade is still in FadeIn and activation is still held.
            // Unity's async load waits at 0.9 progress until allowSceneActivation becomes true.
            Run(0.5f);
            Assert.Equal(ScreenFadeManager.FadeState.FadeIn, _Fade.State);
            Assert.False(load.allowSceneActivation);
            Assert.Equal(0.9f, load.progress);
            // Within another second the load completes, the tint is fully black and Next is the
            // active scene.
            RunUntil(() => load.isDone, 1f);
            Assert.Equal(1f, _Tint.color.a);
            Assert.Equal("Next", ActiveScene);
        }

        /// <summary>
        /// SetToColor stops a running fade; FadeIn, with no load given, ends black with no error.
        /// </summary>
        [Fact]
        public void SetToColorStopsARunningFadeAndFadeInEndsBlack()
        {
            Load("Here", MakeFade);
            _Fade.enabled = true;
            // Stopping after 0.3 s catches the fade partway through clearing.
            Run(0.3f);
            _Fade.SetToColor(Color.black);
            // Another 0.3 s after SetToColor leaves the state Disabled and alpha at 1, so the
            // interrupted fade did not carry on clearing.
            Run(0.3f);
            Assert.Equal(ScreenFadeManager.FadeState.Disabled, _Fade.State);
            Assert.Equal(1f, _Tint.color.a);

            _Fade.FadeIn();
            // Console output is captured while FadeIn runs with no load, so the test can check
            // that no exception text is written. The finally restores the real writer even if Run
            // throws.
            TextWriter console = System.Console.Out;
            StringWriter log = new StringWriter();
            System.Console.SetOut(log);
            try
            {
                Run(1.2f);
            }
            finally
            {
                System.Console.SetOut(console);
            }
            Assert.Equal(1f, _Tint.color.a);
            Assert.DoesNotContain("Exception", log.ToString());
        }

        [Fact]
        public void CreditsShowTheLinesInPairsThenTheLogoAndReturnToTheRoom()
        {
            GameObject camera = null;
            GameObject[] positions = new GameObject[3];
            SpriteRenderer logo = null;
            GameObject secondMessage = null;
            Host.RegisterScene("InterrogationRoom", () => { });
            // The credits file, saved with CRLF line endings, reads the same.
            string file = Path.Combine(System.AppContext.BaseDirectory, "Resources", "Credits.txt");
            // The original text is kept so the finally can put it back. The CRLF version is on
            // disk only until after the first frame, so the credits must have read the file by
            // then.
            string saved = File.ReadAllText(file);
            File.WriteAllText(file, saved.Replace("\n", "\r\n"));
            try
            {
                Load("Credits", () =>
                {
                    MakeFade();
                    camera = Make("Camera");
                    camera.tag = "MainCamera";
                    GameObject credit = Make("CreditName");
                    credit.AddComponent<TMPro.TextMeshPro>();
                    credit.AddComponent<CreditsName>();
                    Host.RegisterPrefab("CreditName", credit);
                    for (int i = 0; i < positions.Length; i++)
                    {
                        // Three positions side by side at x = -1, 0 and 1, four units ahead. Each
                        // card's position is later matched against them by exact equality.
                        positions[i] = Make("CreditPosition" + i, new Vector3(i - 1, 0, 4));
                    }
                    logo = Make("Logo").AddComponent<SpriteRenderer>();
                    // Starts fully transparent. The logo reaching alpha 1 is the test's signal
                    // that the credits have finished.
                    logo.color = new Color(0.67f, 0, 0, 0);
                    // Placed three units behind the start, so the player must look along -z to see
                    // it. The collider and LookCheckScare let that look be detected.
                    GameObject firstMessage = Make("ToBeContinued", new Vector3(0, 0, -3));
                    firstMessage.AddComponent<BoxCollider>();
                    firstMessage.AddComponent<LookCheckScare>();
                    secondMessage = Make("ToBeContinued2");
                    // Inactive at first; the credits are expected to turn it on once the logo is
                    // shown.
                    secondMessage.SetActive(false);
                    Add<CreditsManager>(Make("Credits"), ("_Clock", Source("Clock", Clip("Clock", 60f))), ("_BurkeNina", Source("Voices", Clip("EndVoices", 2f))),
                        ("_Music", Source("Music", Clip("CreditsMusic", 60f))), ("_AmbienceClip", Clip("Ambience", 10f)), ("fadeManager", _Fade),
                        ("_CreditPrefab", credit), ("_CreditPositions", positions), ("_Logo", logo), ("_TBC", firstMessage), ("_TBC2", secondMessage));
                });
                Host.Frame(FrameTime);
            }
            finally
            {
                File.WriteAllText(file, saved);
            }
            // Looking at the message before the credits end moves nothing on.
            Host.HeadRotation = Quaternion.LookRotation(new Vector3(0, 0, -1));
            // Five seconds of looking at the first message while the credits still run must not
            // switch scenes.
            Run(5f);
            Host.HeadRotation = Quaternion.identity;
            Assert.Equal("Credits", ActiveScene);

            List<GameObject> cards = new List<GameObject>();
            List<string> texts = new List<string>();
            List<int> places = new List<int>();
            // Each poll records a newly found clone once, with its text and the index of the
            // position it sits on (-1 if none matches exactly). Polling stops when the logo is
            // opaque, or after 80 s.
            RunUntil(() =>
            {
                GameObject card = GameObject.Find("CreditName(Clone)");
                if (card != null && !cards.Contains(card))
                {
                    cards.Add(card);
                    texts.Add(card.GetComponent<TMPro.TextMeshPro>().text);
                    places.Add(System.Array.FindIndex(positions, p => p.transform.position == card.transform.position));
                }
                return logo.color.a >= 1f;
            }, 80f);
            // Each card joins two lines of the file with "\n" even though the file was saved with
            // CRLF, so the "\r" must not reach the text. Positions cycle 0, 1, 2, 0, 1.
            Assert.Equal(new[] { "Game Design\nThe Design Team", "Programming\nThe Programming Team", "Art\nThe Art Team", "Sound\nThe Audio Team", "Thank You\nFor Playing" }, texts);
            Assert.Equal(new[] { 0, 1, 2, 0, 1 }, places);
            // Unity's overloaded == reports destroyed objects as null, so every card must be gone
            // by the time the logo is opaque.
            Assert.All(cards, c => Assert.True(c == null));

            Host.Frame(FrameTime);
            // One more frame after the logo becomes opaque brings up the second message.
            Assert.True(secondMessage.activeSelf);
            Host.HeadRotation = Quaternion.LookRotation(new Vector3(0, 0, -1));
            // After the credits, looking back for 2.5 s still leaves the credits scene active, but
            // the room must load within 3 s after that.
            Run(2.5f);
            Assert.Equal("Credits", ActiveScene);
            RunUntil(() => ActiveScene == "InterrogationRoom", 3f);
        }
    }
}
