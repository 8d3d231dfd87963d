/*
 * Checks room music, touch swipes, the controller's pointer ray, recentring and the connection
 * state, each in a small scene built inline in Load. The music test moves between two waypoints
 * under a MusicFader with three room clips and two sources; the controller tests set touch,
 * pointer orientation, head rotation, recentre and connection state through Host and read the
 * results back, one through an event and one through reflection.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// Room music and the controller.
    /// </summary>
    public class ControllerAndMusicTests : HouseTest
    {
        [Fact]
        public void BedroomIsSilentUntilTheDollScareThenTheHallwayCrossfades()
        {
            Waypoint bedroom = null;
            Waypoint hallway = null;
            AudioSource[] sources = null;
            // Bedroom and hallway stand 0.695 apart and are joined both ways; the builder fills
            // the sources array that the asserts read.
            Load("House", () =>
            {
                bedroom = MakeWaypoint("Bedroom", Vector3.zero);
                hallway = MakeWaypoint("Hallway", new Vector3(0, 0, 0.695f), Waypoint.Room.Hallway);
                Connect(bedroom, hallway);
                Connect(hallway, bedroom);
                BuildPlayer(bedroom, bedroom, hallway);
                sources = new[] { Source("Music0"), Source("Music1") };
                Add<MusicFader>(Make("Music"), ("RoomAmbiences", new[] { Clip("BedroomAmbience", 60), Clip("HallwayAmbience", 60), Clip("BathroomAmbience", 60) }),
                    ("_AudioSources", sources));
            });
            // The bedroom stays silent until DollOnBedScare is seen; within 1.5 s of that its
            // ambience plays on the first source at about full volume.
            Run(0.5f);
            Assert.False(sources[0].isPlaying);

            PersistentData.Instance.AddScaresSeen("DollOnBedScare");
            Run(1.5f);
            Assert.Equal("BedroomAmbience", sources[0].clip.name);
            Assert.True(sources[0].isPlaying);
            Assert.InRange(sources[0].volume, 0.9f, 1.01f);

            // Moving to the hallway starts its clip on the second source and the first stops
            // within the next 1.2 s, so the two sources take turns in the crossfade.
            AimAndClick(hallway.transform.position);
            Run(1.2f);
            Assert.Equal("HallwayAmbience", sources[1].clip.name);
            Assert.True(sources[1].isPlaying);
            Run(1.2f);
            Assert.False(sources[0].isPlaying);

            // Back to the hallway before the hallway's own fade-down has ended: its music plays on.
            AimAndClick(bedroom.transform.position);
            Run(0.5f);
            AimAndClick(hallway.transform.position);
            Run(2f);
            Assert.Equal("HallwayAmbience", sources[1].clip.name);
            Assert.True(sources[1].isPlaying);
        }

        [Theory]
        [InlineData(0.3f, 0.1f, SwipeType.HorizontalPositive)]
        [InlineData(-0.3f, 0.1f, SwipeType.HorizontalNegative)]
        [InlineData(0.1f, 0.3f, SwipeType.VertivalPositive)]
        [InlineData(0.2f, -0.2f, SwipeType.VerticalNegative)]
        public void TouchMovementPastATenthRaisesOneSwipe(float inDeltaX, float inDeltaY, SwipeType inExpected)
        {
            Load("Room", () => Make("Touchpad").AddComponent<ControllerSwipe>());
            List<SwipeType> swipes = new List<SwipeType>();
            GameInstance.Instance.ControllerSwipeEvent += swipes.Add;

            // A quarter of each row's delta is at most 0.075 on either axis, under a tenth, so no
            // swipe is raised yet.
            Host.Touch(new Vector2(0.5f, 0.5f));
            Host.Frame(FrameTime);
            Host.Touch(new Vector2(0.5f + inDeltaX / 4, 0.5f + inDeltaY / 4));
            Host.Frame(FrameTime);
            Assert.Empty(swipes);
            // The full delta then passes a tenth on at least one axis; in the last row both axes
            // move 0.2 and the swipe expected is VerticalNegative.
            Host.Touch(new Vector2(0.5f + inDeltaX, 0.5f + inDeltaY));
            Run(0.2f);
            Host.ReleaseTouch();
            Host.Frame(FrameTime);
            Assert.Equal(new[] { inExpected }, swipes);
        }

        [Fact]
        public void PointerRayFollowsTheControllerWithItsCorrection()
        {
            SimpleControllerOrientation straight = null;
            SimpleControllerOrientation corrected = null;
            Load("Room", () =>
            {
                straight = Make("Straight", new Vector3(0, 1, 0)).AddComponent<SimpleControllerOrientation>();
                corrected = Add<SimpleControllerOrientation>(Make("Corrected"), ("_DoCorrectiveRotation", true));
            });
            // Yaw 90 turns the forward axis onto +x, so the plain ray points right from its
            // object's position (0, 1, 0), while the corrected ray points forward.
            Host.PointController(Quaternion.Euler(0, 90, 0));
            Host.Frame(FrameTime);
            Ray ray = straight.GetRay();
            Assert.True(new Vector3(0, 1, 0) == ray.origin);
            Assert.True(Vector3.right == ray.direction);
            Assert.True(Vector3.forward == corrected.GetRay().direction);
        }

        /// <summary>
        /// A recentre turns the player by the head's yaw of five frames before it.
        /// </summary>
        [Fact]
        public void RecentreTurnsThePlayerByTheEarlierHeadYaw()
        {
            Load("House", () =>
            {
                Waypoint a = MakeWaypoint("A", Vector3.zero);
                BuildPlayer(a, a);
            });
            // The head is held at yaw 30, then straight for 0.2 s before the recentre; the player
            // still ends at yaw 30, and a second recentre adds no further turn.
            Host.HeadRotation = Quaternion.Euler(0, 30, 0);
            Run(0.5f);
            Host.HeadRotation = Quaternion.identity;
            Run(0.2f);
            Host.Recenter();
            Host.Frame(FrameTime);
            Assert.InRange(_Player.transform.rotation.eulerAngles.y, 29.99f, 30.01f);
            Host.Recenter();
            Host.Frame(FrameTime);
            Assert.InRange(_Player.transform.rotation.eulerAngles.y, 29.99f, 30.01f);
        }

        [Fact]
        public void ConnectionManagerKeepsTheLastConnectedState()
        {
            ControllerConnectionManager manager = null;
            Load("Room", () => manager = Make("Connection").AddComponent<ControllerConnectionManager>());
            // State is a private field read by reflection; if it is renamed, GetField returns null
            // and GetValue throws.
            System.Reflection.FieldInfo state = typeof(ControllerConnectionManager).GetField("State", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic);
            Host.SetControllerState(GvrConnectionState.Connecting);
            Host.Frame(FrameTime);
            Assert.Equal("Other", state.GetValue(manager).ToString());
            Host.SetControllerState(GvrConnectionState.Connected);
            Host.Frame(FrameTime);
            Assert.Equal("Connected", state.GetValue(manager).ToString());
            Host.SetControllerState(GvrConnectionState.Disconnected);
            Host.Frame(FrameTime);
            Assert.Equal("Connected", state.GetValue(manager).ToString());
        }
    }
}
