/*
 * Tests walking across a small waypoint graph and the rules for highlighting pointed-at items.
 * BuildHouse creates waypoints A, B and a disabled C, links them and places the player at A. It
 * runs as the Load callback, or inside one, and it refills the waypoint fields each time, so after
 * a reload they refer to the new scene's objects. The tests cover a timed walk whose end point is
 * saved and resumed, a pathfinder route through an intermediate waypoint, selections that are
 * ignored, and highlights that follow the aim ray.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// Walking between waypoints, and the player's pointing rules.
    /// </summary>
    public class WalkingTests : HouseTest
    {
        /// <summary>
        /// Reassigned by every BuildHouse call; after a reload these point at the new scene's
        /// waypoints.
        /// </summary>
        private Waypoint _A;
        private Waypoint _B;
        private Waypoint _C;

        private void BuildHouse()
        {
            _A = MakeWaypoint("A", new Vector3(0, 0, 0));
            // B lies 2.78 units ahead of A, and C lies 3 units to the side and starts disabled.
            _B = MakeWaypoint("B", new Vector3(0, 0, 2.78f));
            _C = MakeWaypoint("C", new Vector3(3, 0, 0));
            _C.IsEnabled = false;
            Connect(_A, _B, _C);
            Connect(_B, _A);
            BuildPlayer(_A, _A, _B, _C);
        }

        [Fact]
        public void ASelectedWaypointIsWalkedToSavedAndResumed()
        {
            Load("House", BuildHouse);
            Host.Frame(FrameTime);
            // Standing at A, the enabled neighbour B is shown, while the disabled C and the
            // current waypoint A are hidden.
            Assert.True(_B.gameObject.activeSelf);
            Assert.False(_C.gameObject.activeSelf);
            Assert.False(_A.gameObject.activeSelf);

            AimAndClick(_B.transform.position);
            Assert.Equal(Player.State.Moving, _Player.CurrentState);
            // The target waypoint is hidden as soon as the move starts.
            Assert.False(_B.gameObject.activeSelf);
            Run(0.95f);
            Assert.Equal(EyeHeight, _Player.transform.position.y);
            // At 0.95 s the player is 1.2 to 1.6 units along the 2.78-unit walk, about halfway,
            // and still at eye height; one more second reaches B exactly.
            Assert.InRange(_Player.transform.position.z, 1.2f, 1.6f);
            Run(1f);
            Assert.Equal(new Vector3(0, EyeHeight, 2.78f), _Player.transform.position);
            Assert.Same(_B, _Player.CurrentWaypoint);
            Assert.Equal(Player.State.Stationary, _Player.CurrentState);
            // Arrival saves B's name, so the reload below starts the player at B instead of A.
            Assert.Equal("B", PersistentData.Instance.LastWaypointName);

            Load("House", BuildHouse);
            Host.Frame(FrameTime);
            Assert.Same(_B, _Player.CurrentWaypoint);
            Assert.Equal(2.78f, _Player.transform.position.z);
        }

        [Fact]
        public void PathRunsThroughTheWaypointBetween()
        {
            Load("House", BuildHouse);
            Waypoint d = MakeWaypoint("D", new Vector3(0, 0, 6));
            Connect(_B, d);

            Pathfinder pathfinder = new Pathfinder();
            // D is linked only from B, so the route from A must pass through B, and B's Path flag
            // is set.
            Assert.True(pathfinder.FindPath(_A, d));
            Assert.Equal(new List<Waypoint> { _A, _B, d }, pathfinder.GetPath());
            Assert.True(_B.Path);
        }

        /// <summary>
        /// A disabled waypoint ignores selection, and a listener may stop the move by disabling it.
        /// </summary>
        [Fact]
        public void DisabledWaypointsAreNotWalkedTo()
        {
            Load("House", BuildHouse);
            Host.Frame(FrameTime);
            // C is disabled, so selecting it does nothing. B's listener disables B during its own
            // selection, which stops the move, and after a frame the player is still at A.
            _C.OnSelected();
            _B.OnWaypointSelected += () => _B.IsEnabled = false;
            _B.OnSelected();
            Host.Frame(FrameTime);
            Assert.Equal(Player.State.Stationary, _Player.CurrentState);
            Assert.Same(_A, _Player.CurrentWaypoint);
        }

        /// <summary>
        /// The highlight stays on its item while the click is held, moves when it is let go, and a
        /// miss clears it; with the flashlight off nothing is highlighted.
        /// </summary>
        [Fact]
        public void HighlightFollowsTheRayOnlyWhileTheClickIsUp()
        {
            GameObject first = null;
            GameObject second = null;
            Load("House", () =>
            {
                BuildHouse();
                first = Make("FirstHighlight");
                second = Make("SecondHighlight");
                GameObject picture1 = Make("Picture1", new Vector3(-1, EyeHeight, 3));
                picture1.AddComponent<BoxCollider>();
                Add<SelectableInteractor>(picture1, ("_OnHighlightGameObject", first));
                GameObject picture2 = Make("Picture2", new Vector3(1, EyeHeight, 3));
                picture2.AddComponent<BoxCollider>();
                Add<SelectableInteractor>(picture2, ("_OnHighlightGameObject", second));
            });
            first.SetActive(false);
            second.SetActive(false);

            Aim(new Vector3(-1, EyeHeight, 3));
            Assert.True(first.activeSelf);
            // While the click is held, the highlight stays on the first picture even though the
            // ray now points at the second.
            Host.Click(true);
            Aim(new Vector3(1, EyeHeight, 3));
            Assert.True(first.activeSelf);
            Assert.False(second.activeSelf);
            Host.Click(false);
            // After the release, one frame moves the highlight to the picture under the ray.
            Host.Frame(FrameTime);
            Assert.False(first.activeSelf);
            Assert.True(second.activeSelf);
            // Aiming behind the player at z -3 hits neither picture and clears the highlight.
            Aim(new Vector3(1, EyeHeight, -3));
            Assert.False(second.activeSelf);

            // With the flashlight off, aiming straight at a picture highlights nothing.
            _Flashlight.On = false;
            Aim(new Vector3(1, EyeHeight, 3));
            Assert.False(second.activeSelf);
        }
    }
}
