/*
 * Checks the bathroom scare along a line of waypoints, then the bathroom's layout and shower
 * curtain afterwards. BuildBathroom makes a doorway and three waypoints 1.39 apart, chained from
 * the doorway to the shower, builds the player on them and adds a screen fader, the ghost girl
 * beside the shower and the scare with its door, particles and sounds. One test walks through to
 * the scene change, one loads late in the story for the after-scare layout, and one drives the
 * curtain's frames.
 */
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// The bathroom scare, and the bathroom's layout after it.
    /// </summary>
    public class BathroomScareTests : HouseTest
    {
        private static readonly Vector3 GirlPlace = new Vector3(2, EyeHeight, 2.78f);

        private Waypoint _First;
        private Waypoint _Second;
        private Waypoint _Shower;
        private Animation _Door;
        private SpriteRenderer _Ghost;
        private GameObject _Walls;

        private void BuildBathroom()
        {
            Waypoint start = MakeWaypoint("BathroomDoorway", Vector3.zero, Waypoint.Room.Bathroom);
            _First = MakeWaypoint("BathroomWaypoint1", new Vector3(0, 0, 1.39f), Waypoint.Room.Bathroom);
            _Second = MakeWaypoint("BathroomWaypoint2", new Vector3(0, 0, 2.78f), Waypoint.Room.Bathroom);
            _Shower = MakeWaypoint("ShowerWaypoint", new Vector3(1.39f, 0, 2.78f), Waypoint.Room.Bathroom);
            // Connections run one way, doorway to first to second to shower.
            Connect(start, _First);
            Connect(_First, _Second);
            Connect(_Second, _Shower);
            BuildPlayer(start, start, _First, _Second, _Shower);
            GameObject fade = Make("FadeToBlack");
            fade.AddComponent<GUITexture>();
            fade.AddComponent<ScreenFadeManager>();

            GameObject girl = Make("ShowerGirl", GirlPlace);
            _Ghost = girl.AddComponent<SpriteRenderer>();
            girl.AddComponent<BoxCollider>();
            girl.AddComponent<LookCheckScare>();
            girl.AddComponent<Animator>();
            _Walls = Make("WallParticles");
            _Walls.SetActive(false);
            _Door = AnimationWith(Make("BathroomDoor"), "BathroomDoor_Slam");
            Add<BathroomScare>(Make("BathroomScare"), ("_UniqueName", "BathroomScare"), ("_FirstWaypoint", _First), ("_SecondWaypoint", _Second), ("_ShowerWaypoint", _Shower),
                ("_GhostAnimation", girl), ("_AmbienceAudio", Source("Ambience")), ("_DoorSlamAudio", Source("Slam", Clip("DoorSlam"))), ("_ShowerAudio", Source("Shower", Clip("Shower", 60f))),
                ("_WallParticles", new[] { Make("Wall", Vector3.zero, _Walls.transform).AddComponent<ParticleSystem>() }), ("_AwningParticles", Make("Awning").AddComponent<SpriteRenderer>()),
                ("_SteamParticles", Make("Steam").AddComponent<ParticleSystem>()), ("_BathroomDoor", _Door), ("_ShowerOffClip", Clip("ShowerOff")), ("_DripClip", Clip("Drip")),
                ("_MoaningAudio", Source("Moaning", Clip("Moan", 60f))), ("_AmbienceAudio2", Source("Ambience2", Clip("Ambience2", 60f))), ("_StingerAudio", Source("Stinger", Clip("Stinger"))));
        }

        /// <summary>
        /// Clicks the waypoint, waits up to 3 s for the player to arrive there, then runs one more
        /// frame after the arrival.
        /// </summary>
        private void WalkTo(Waypoint inWaypoint)
        {
            AimAndClick(inWaypoint.transform.position);
            RunUntil(() => _Player.CurrentWaypoint == inWaypoint, 3f);
            Host.Frame(FrameTime);
        }

        [Fact]
        public void DoorSlamsGhostFadesInAndTheGirlSeenEndsInTheInterrogationRoom()
        {
            // The interrogation room is registered with an empty builder so the scene load at the
            // end of the scare has a scene to switch to.
            Host.RegisterScene("InterrogationRoom", () => { });
            Load("House", BuildBathroom);
            WalkTo(_First);
            // Reaching the first waypoint slams the door; reaching the second shows the wall
            // particles and, within 0.5 s, starts the ghost fading in.
            Assert.True(_Door.isPlaying);
            WalkTo(_Second);
            Assert.True(_Walls.activeSelf);
            Run(0.5f);
            Assert.True(_Ghost.color.a > 0f);

            // The head faces the girl from the shower waypoint's eye point: GirlPlace minus (1.39,
            // EyeHeight, 2.78) is (0.61, 0, 0), straight along +x.
            Host.HeadRotation = Quaternion.LookRotation(GirlPlace - new Vector3(1.39f, EyeHeight, 2.78f));
            WalkTo(_Shower);
            // The story step and the girl's StateInt of 1 are reached while ComingFromGame is
            // still false; it turns true once the active scene is the interrogation room.
            RunUntil(() => PersistentData.Instance.StoryProgress == LinearStoryProgress.PostBathroomScare, 5f);
            Assert.Equal(1, _Ghost.GetComponent<Animator>().GetInteger("StateInt"));
            Assert.False(PersistentData.Instance.ComingFromGame);
            RunUntil(() => ActiveScene == "InterrogationRoom", 5f);
            Assert.True(PersistentData.Instance.ComingFromGame);
            Assert.True(PersistentData.Instance.GetScareSeen("BathroomScare"));
        }

        /// <summary>
        /// After the second interrogation the bathroom opens in its after-scare layout.
        /// </summary>
        [Fact]
        public void BathroomStartsInItsAfterScareLayout()
        {
            // Story progress is set before the load, so the first frame after it finds the story
            // past the second interrogation.
            PersistentData.Instance.StoryProgress = LinearStoryProgress.SecondInterrogationComplete;
            GameObject openCurtain = null;
            GameObject fullCurtain = null;
            GameObject spawner = null;
            GameObject scare = null;
            AudioSource shower = null;
            Waypoint fifth = null;
            // The locals are filled in by the builder while Load runs it, so they are set by the
            // time the asserts read them.
            Load("House", () =>
            {
                BuildBathroom();
                fifth = MakeWaypoint("BathroomWaypoint5", new Vector3(0, 0, -1.39f), Waypoint.Room.Bathroom);
                // The fifth waypoint joins the WaypointActivator on the object named Waypoints; if
                // that object is missing, Find returns null and GetComponent throws.
                GameObject.Find("Waypoints").GetComponent<WaypointActivator>().Waypoints.Add(fifth);
                fifth.IsEnabled = false;
                openCurtain = Make("OpenCurtain");
                openCurtain.SetActive(false);
                fullCurtain = Make("FullCurtain");
                spawner = Make("TubPieceSpawner");
                spawner.SetActive(false);
                shower = Source("ShowerAfter");
                scare = GameObject.Find("BathroomScare");
                Add<Bathroom>(Make("Bathroom"), ("_OpenCurtain", openCurtain), ("_FullCurtain", fullCurtain), ("_PreScareWaypoint", _First), ("_PostScareWaypoint", fifth),
                    ("_MosiacTubPieceSpawner", Add<ObjectStatePrefabSpawner>(spawner)), ("_ShowerAudio", shower), ("_PostScareBathroomAudio", Clip("DripAfter", 60f)),
                    ("_ToiletChain", Make("ToiletChain")), ("_ShowerCurtainOpenSound", Source("CurtainOpen", Clip("CurtainOpen"))), ("_ShowerScareObject", scare));
            });
            Host.Frame(FrameTime);
            Assert.True(openCurtain.activeSelf);
            Assert.False(fullCurtain.activeSelf);
            Assert.False(_First.IsEnabled);
            Assert.True(fifth.IsEnabled);
            Assert.True(spawner.activeSelf);
            Assert.Equal("DripAfter", shower.clip.name);
            // Checked with == rather than Assert.Null, because Unity's == on an object reports a
            // destroyed one as null while the C# reference is still set.
            Assert.True(scare == null);
        }

        /// <summary>
        /// The curtain steps through its frames while looked at and is back on its first frame when
        /// the player looks away.
        /// </summary>
        [Fact]
        public void ShowerCurtainAnimatesWhileLookedAt()
        {
            ShowerCurtainAnimation curtain = null;
            // Eight distinct textures, so Assert.Same can tell the first frame from any other.
            Texture[] frames = new Texture[8];
            for (int i = 0; i < frames.Length; i++)
            {
                frames[i] = Host.Asset<Texture>("Curtain" + i);
            }
            Load("Bathroom", () =>
            {
                GameObject go = Make("Curtain");
                go.AddComponent<MeshRenderer>().material = Host.Asset<Material>("Curtain");
                curtain = Add<ShowerCurtainAnimation>(go, ("showerAr", frames));
            });
            // The material is fetched once and the asserts compare references, so the curtain must
            // change this same material's texture.
            Material material = curtain.GetComponent<Renderer>().material;
            Host.Frame(FrameTime);
            Assert.Same(frames[0], material.mainTexture);
            curtain.lookingAtShower = true;
            Run(0.3f);
            Assert.NotSame(frames[0], material.mainTexture);
            curtain.lookingAtShower = false;
            Host.Frame(FrameTime);
            Assert.Same(frames[0], material.mainTexture);
        }
    }
}
