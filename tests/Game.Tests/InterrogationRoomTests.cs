/*
 * Drives the interrogation room from the boot scene through its menu and voice sequences, checking
 * the story progress saved in PersistentData. BuildRoom is registered as the room scene's builder,
 * so Boot, which loads a scene holding only a Loader, reaches the room through the Loader. Tests
 * then click menu buttons from the controller's position and follow which detective clip is
 * playing. Saved progress and ComingFromGame are set before Boot, because the asserts depend on
 * them from the first frame the room runs.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// The boot scene, the start menu and the interrogations.
    /// </summary>
    public class InterrogationRoomTests : GameTest
    {
        /// <summary>
        /// The position every click is aimed from; the buttons lie ahead of it at z = 3 and the
        /// file at z = 2.
        /// </summary>
        private static readonly Vector3 Hand = new Vector3(0, 1, 0);
        private static readonly Vector3 NewGameButton = new Vector3(-1, 1, 3);
        private static readonly Vector3 ContinueButton = new Vector3(1, 1, 3);
        private static readonly Vector3 FilePosition = new Vector3(0, 1, 2);

        private AudioSource _Voice;
        private GameObject _Menu;
        private GameObject _Tutorial;
        private GameObject _RecorderCube;
        private GUITexture _Fade;
        private Animator _Hands;
        private Animation _FileAnimation;
        private InterrogationRoom_SelectableObject _File;
        private Transform _InspectionPoint;

        /// <summary>
        /// Builds inCount clips named inName plus the index, passing 2 + i as the second argument,
        /// so "First0" gets 2 and "First3" gets 5. The names are what Playing reports.
        /// </summary>
        private static List<AudioClip> Clips(string inName, int inCount)
        {
            List<AudioClip> clips = new List<AudioClip>();
            for (int i = 0; i < inCount; i++)
            {
                clips.Add(Clip(inName + i, 2f + i));
            }
            return clips;
        }

        /// <summary>
        /// The room as its scene holds it: the player's controller, the touch pad, the menu, the voice
        /// sources and clips, the hands, the recorder cube, the fade and the hidden tutorial with the file.
        /// </summary>
        private void BuildRoom()
        {
            GameObject controller = Make("Controller", Hand);
            controller.AddComponent<SimpleControllerOrientation>();
            Make("Touchpad").AddComponent<ControllerSwipe>();
            Add<InterrogationRoom_Player>(Make("Player"), ("_MenuInteractor", controller), ("_CursorRenderer", Make("Cursor").AddComponent<MeshRenderer>()));

            GameObject hands = Make("Hands");
            _Hands = Make("HandsModel", Vector3.zero, hands.transform).AddComponent<Animator>();
            _RecorderCube = Make("RecorderCube");
            _RecorderCube.SetActive(false);
            _Fade = Make("FadeToBlack").AddComponent<GUITexture>();
            _Fade.color = new Color(0, 0, 0, 0);
            _Voice = Source("Detective");
            _Tutorial = Make("Tutorial");
            // The sequences hold four, two and three clips. The later-visits test needs exactly
            // three house clips so that its index wraps from 2 to 0.
            InterrogationRoom room = Add<InterrogationRoom>(Make("InterrogationRoom"),
                ("_AudioSource", _Voice), ("_ThemeSource", Source("Theme")), ("_RecorderSource", Source("Recorder", Clip("Recording"))),
                ("_TutorialObject", _Tutorial), ("_FadeToBlack", _Fade), ("_HandsToAnims", hands), ("_FlashingRecorderCube", _RecorderCube),
                ("_FirstInterrogationSequence", Clips("First", 4)), ("_SecondInterrogationSequence", Clips("Second", 2)), ("_TransitionToHouseClips", Clips("ToHouse", 3)));

            // The file is a child of the tutorial, so it is hidden with it until the tutorial is
            // switched on.
            GameObject file = Make("File", FilePosition, _Tutorial.transform);
            file.AddComponent<BoxCollider>();
            _FileAnimation = AnimationWith(file, "FolderOpen", "FolderClose");
            _InspectionPoint = Make("FileInspectionPoint", new Vector3(0, 1, 0.6f)).transform;
            _File = Add<InterrogationRoom_SelectableObject>(file, ("_InspectionTransform", _InspectionPoint));
            InterrogationRoom_File fileScript = Add<InterrogationRoom_File>(file, ("_SelectableObject", _File), ("_FileAnimation", _FileAnimation));
            Add<InterrogationRoom_Tutorial>(_Tutorial, ("_File", fileScript), ("_InterrogationRoom", room));
            // Deactivated only after its components are added; the first interrogation test waits
            // for the room to switch it on.
            _Tutorial.SetActive(false);

            _Menu = Make("StartMenu");
            StartMenu menu = Add<StartMenu>(_Menu, ("_RoomScript", room));
            GameObject newGame = Make("NewGame", NewGameButton, _Menu.transform);
            newGame.AddComponent<BoxCollider>();
            Add<StartNewGame>(newGame, ("_StartMenu", menu));
            GameObject continueGame = Make("Continue", ContinueButton, _Menu.transform);
            continueGame.AddComponent<BoxCollider>();
            Add<ContinueGame>(continueGame, ("_StartMenu", menu));
        }

        private void Boot()
        {
            // Registering the builder lets the Loader's scene change build the room; after one
            // frame the active scene already reads InterrogationRoom.
            Host.RegisterScene("InterrogationRoom", BuildRoom);
            Load("Boot", () => Make("Loader").AddComponent<Loader>());
            Host.Frame(FrameTime);
        }

        private void Choose(Vector3 inButton)
        {
            PointFrom(Hand, inButton);
            Click();
        }

        private string Playing
        {
            // Name of the clip the detective's voice source is playing, or null when it is silent.
            get { return _Voice.isPlaying ? _Voice.clip.name : null; }
        }

        [Fact]
        public void BootOpensTheRoomAndNewGameClearsTheSaveAndStarts()
        {
            // A non-empty save, so the test can see New Game reset it.
            PersistentData.Instance.StoryProgress = LinearStoryProgress.IntroVOComplete;

            Boot();
            Assert.Equal("InterrogationRoom", ActiveScene);
            Assert.True(_Menu.activeSelf);

            Choose(NewGameButton);
            Assert.False(_Menu.activeSelf);
            Assert.Equal("First0", Playing);
            Assert.Equal(LinearStoryProgress.None, PersistentData.Instance.StoryProgress);
            // A freshly built PersistentData also reads None, so the reset reaches what a new
            // instance loads and not just the shared Instance.
            Assert.Equal(LinearStoryProgress.None, new PersistentData().StoryProgress);
        }

        /// <summary>
        /// HandleProgress's branches, chosen by the saved story and ComingFromGame: the clip that
        /// plays first (Continue is chosen unless the menu hides itself).
        /// </summary>
        [Theory]
        [InlineData(LinearStoryProgress.None, false, "First0")]
        [InlineData(LinearStoryProgress.TutorialComplete, false, "First1")]
        [InlineData(LinearStoryProgress.IntroVOComplete, false, "ToHouse0")]
        [InlineData(LinearStoryProgress.PostBathroomScare, false, "Second0")]
        [InlineData(LinearStoryProgress.SecondInterrogationComplete, false, "ToHouse0")]
        [InlineData(LinearStoryProgress.PostBathroomScare, true, "Second0")]
        [InlineData(LinearStoryProgress.IntroVOComplete, true, null)]
        public void ProgressChoosesWhatPlays(LinearStoryProgress inProgress, bool inComingFromGame, string inFirstClip)
        {
            // The rows read as follows. None starts the first sequence at its opening clip, and
            // TutorialComplete resumes it at its second. IntroVOComplete and
            // SecondInterrogationComplete go to the house clips, and PostBathroomScare starts the
            // second sequence. Coming from the game with IntroVOComplete, nothing plays on the
            // voice source.
            PersistentData.Instance.StoryProgress = inProgress;
            PersistentData.Instance.ComingFromGame = inComingFromGame;

            Boot();
            // Coming from the game, the menu hides itself one frame later, the recorder cube is
            // lit and the flag has been cleared.
            if (inComingFromGame)
            {
                Host.Frame(FrameTime);
                Assert.False(_Menu.activeSelf);
                Assert.True(_RecorderCube.activeSelf);
                Assert.False(PersistentData.Instance.ComingFromGame);
            }
            else
            {
                Choose(ContinueButton);
            }
            // House clips are checked 1.3 seconds in, by which point the hands animator's
            // recorder-press flag is already set.
            if (inFirstClip != null && inFirstClip.StartsWith("ToHouse"))
            {
                Run(1.3f);
                Assert.True(_Hands.GetBool("FlatOpen_RecorderPress"));
            }
            Assert.Equal(inFirstClip, Playing);
        }

        [Fact]
        public void FirstInterrogationRunsThroughTheTutorialToTheHouse()
        {
            Boot();
            Choose(NewGameButton);
            Assert.Equal("First0", Playing);
            Assert.False(_Tutorial.activeSelf);

            // The room switches the tutorial on as time runs, and by then the second clip is
            // playing.
            RunUntil(() => _Tutorial.activeSelf);
            Assert.Equal("First1", Playing);

            Choose(FilePosition);
            RunUntil(() => _File.CurrentState == InterrogationRoom_SelectableObject.State.Selected);
            Assert.Equal(_InspectionPoint.position, _File.transform.position);

            // A leftward swipe on the selected file plays its open animation. In the same step it
            // saves TutorialComplete and starts the third clip.
            Swipe(-0.4f, 0f);
            Assert.True(_FileAnimation.isPlaying);
            Assert.Equal(LinearStoryProgress.TutorialComplete, PersistentData.Instance.StoryProgress);
            Assert.Equal("First2", Playing);

            // The fourth clip comes with IntroVOComplete saved, and the house loads with the fade
            // nearly opaque.
            RunUntil(() => Playing == "First3");
            Assert.Equal(LinearStoryProgress.IntroVOComplete, PersistentData.Instance.StoryProgress);
            RunUntil(() => ActiveScene == "House");
            Assert.True(_Fade.color.a > 0.9f);
        }

        [Fact]
        public void LaterVisitsCycleTheGoingToHouseClips()
        {
            // Index 2 is the last of the three house clips.
            PersistentData.Instance.StoryProgress = LinearStoryProgress.IntroVOComplete;
            PersistentData.Instance.TransitionToHouseVOIndex = 2;

            Boot();
            Choose(ContinueButton);
            // The index names the clip to play and is then advanced with wrap-around. Here 2 plays
            // ToHouse2 and stores 0, and the next visit plays ToHouse0 and stores 1.
            RunUntil(() => Playing == "ToHouse2");
            Assert.Equal(0, PersistentData.Instance.TransitionToHouseVOIndex);
            RunUntil(() => ActiveScene == "House");

            // The room is loaded directly for a second visit; the saved progress is still
            // IntroVOComplete, so Continue goes to the house clips again.
            Load("InterrogationRoom", BuildRoom);
            Choose(ContinueButton);
            RunUntil(() => Playing == "ToHouse0");
            Assert.Equal(1, PersistentData.Instance.TransitionToHouseVOIndex);
        }

        [Fact]
        public void SecondInterrogationPlaysBothClipsAndLoadsTheHouse()
        {
            PersistentData.Instance.StoryProgress = LinearStoryProgress.PostBathroomScare;

            Boot();
            Choose(ContinueButton);
            Assert.Equal("Second0", Playing);
            RunUntil(() => Playing == "Second1");
            // Progress moves to SecondInterrogationComplete only once the house scene is active,
            // not when the last clip starts.
            Assert.Equal(LinearStoryProgress.PostBathroomScare, PersistentData.Instance.StoryProgress);
            RunUntil(() => ActiveScene == "House");
            Assert.Equal(LinearStoryProgress.SecondInterrogationComplete, PersistentData.Instance.StoryProgress);
        }
    }
}
