/*
 * Exercises a selectable object through its whole inspection cycle, and the rules that decide
 * whether something can be selected at all. BuildHouse lays out one waypoint, the player and a
 * jewel box whose lid carries a SelectableInspector. Each test loads that house and may add a prop
 * of its own. It then drives aims, clicks, swipes, the app button and timed runs, and checks the
 * box's state, its transforms, its colliders, the subtitle and the glow's alpha. _Player and
 * _InspectionPoint are read from the base class once a load has run.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// Inspecting an object, and the selectables beside it.
    /// </summary>
    public class InspectionTests : HouseTest
    {
        /// <summary>
        /// The box's resting place, at eye height 2.5 units ahead of waypoint A at the origin; the
        /// first test expects the box to end exactly here.
        /// </summary>
        private static readonly Vector3 BoxHome = new Vector3(0, EyeHeight, 2.5f);

        private Waypoint _A;
        private SelectableObject _Box;
        private Collider _LidCollider;
        private Renderer _Glow;

        /// <summary>
        /// Angle in degrees between two rotations. The relative rotation d has w = cos(half the
        /// angle), so the angle is 2·acos(|w|). Taking |w| counts q and -q as the same rotation,
        /// and Min(1, …) stops rounding just above 1 from giving NaN. Example: a 90-degree turn
        /// gives w ≈ 0.7071, acos is 45 degrees, doubled to 90; equal rotations give w = 1 and 0.
        /// </summary>
        private static float Angle(Quaternion inA, Quaternion inB)
        {
            Quaternion d = Quaternion.Inverse(inA) * inB;
            return 2f * Mathf.Abs((float)System.Math.Acos(System.Math.Min(1.0, System.Math.Abs(d.w)))) * 180f / Mathf.PI;
        }

        /// <summary>
        /// A small box at its home beside waypoint A, turned 15 degrees, with a lid inspector at its
        /// centre and a glow that fades in with the move from its start value.
        /// </summary>
        private void BuildHouse()
        {
            _A = MakeWaypoint("A", Vector3.zero);
            BuildPlayer(_A, _A);
            GameObject box = Make("JewelBox", BoxHome);
            // The box is at 0.2 scale with a 15-degree yaw; the lid below takes local scale one
            // under it, so in world space it matches the box's size and centre.
            box.transform.localScale = new Vector3(0.2f, 0.2f, 0.2f);
            box.transform.rotation = Quaternion.Euler(0, 15, 0);
            Collider boxCollider = box.AddComponent<BoxCollider>();
            GameObject lid = Make("Lid", BoxHome, box.transform);
            lid.transform.localScale = Vector3.one;
            _LidCollider = lid.AddComponent<BoxCollider>();
            GameObject glow = Make("Glow");
            _Glow = glow.AddComponent<MeshRenderer>();
            _Glow.material = Host.Asset<Material>("Glow");
            Add<MaterialAlphaLerp>(glow, ("_MaterialsToAlphaLerp", _Glow), ("_StartValue", 0.2f));
            // The box's own collider is listed for disabling while in use, which leaves the lid's
            // collider at the same centre as what a click there can hit. The glow is its
            // transition object, and the subtitle key is the one the first test expects to see as
            // text.
            _Box = Add<SelectableObject>(box, ("_UniqueName", "JewelBox"), ("_AssociatedWaypoint", _A), ("_OriginalLocation", Make("JewelBoxHome", BoxHome).transform),
                ("_UseOriginalScaleOnInspection", true), ("_OnInUseCollidersToDisable", new List<Collider> { boxCollider }),
                ("_InteractorColliders", new List<Collider> { _LidCollider }), ("_TransitionObjects", new List<GameObject> { glow }),
                ("_OnInspectionSubtitleKey", "FirstJewelBoxPuzzleInteraction"));
            // The inspector's _ParentObjectRotation of (0, 0, 45) is the world rotation the first
            // test expects once the lid is in use.
            Add<SelectableInspector>(lid, ("_ParentSelectableObject", _Box), ("_SelectableCollider", _LidCollider), ("_ParentObjectRotation", new Vector3(0, 0, 45)));
            Make("Touchpad").AddComponent<ControllerSwipe>();
        }

        [Fact]
        public void InspectedObjectComesCloseTurnsHandsOverToItsInspectorAndGoesBack()
        {
            Load("House", BuildHouse);
            // Selecting the box starts its move at once: it enters TransitioningToUse, the player
            // switches to Puzzle and the key's subtitle text is shown before any time passes.
            AimAndClick(BoxHome);
            Assert.Equal(SelectableObject.State.TransitioningToUse, _Box.CurrentState);
            Assert.Equal(Player.State.Puzzle, _Player.CurrentState);
            Assert.Equal("Swipe to turn the box. Something inside rattles.", SubtitleShown);
            // One second of frames finishes the move: the box is InUse at the inspection point and
            // the glow has faded from 0.2 up to full alpha.
            Run(1f);
            Assert.Equal(SelectableObject.State.InUse, _Box.CurrentState);
            Assert.True(_InspectionPoint.position == _Box.transform.position);
            Assert.Equal(1f, _Glow.material.color.a);

            // A 0.4 horizontal swipe, given 0.7 seconds to settle, leaves the box within 3 degrees
            // of Euler(-90, 105, 0) in local space.
            Swipe(0.4f, 0f);
            Run(0.7f);
            Assert.True(Angle(Quaternion.Euler(-90, 105, 0), _Box.transform.localRotation) < 3f);

            // With the box in use, a click at its centre selects the lid inspector, whose collider
            // stays off while the child is in use.
            AimAndClick(_InspectionPoint.position);
            Assert.Equal(SelectableObject.State.TransitionToChildObjectInUse, _Box.CurrentState);
            Assert.False(_LidCollider.enabled);
            Run(1f);
            Assert.Equal(SelectableObject.State.ChildObjectInUse, _Box.CurrentState);
            Assert.True(Angle(Quaternion.Euler(0, 0, 45), _Box.transform.rotation) < 0.01f);

            // The first app button press backs out one level only, to InUse, and turns the lid
            // collider back on.
            Host.AppButton();
            Host.Frame(FrameTime);
            Assert.Equal(SelectableObject.State.InUse, _Box.CurrentState);
            Assert.True(_LidCollider.enabled);
            Run(0.5f);
            // Back from over 100 degrees away; the turn ends a frame, about a tenth of it, short of its end.
            Assert.True(Angle(Quaternion.Euler(-90, 105, 0), _Box.transform.localRotation) < 12f);

            // The second press ends the puzzle: the player is Stationary and the subtitle is
            // cleared. 1.05 seconds later the box is exactly at BoxHome and the glow is back at
            // its 0.2 start value.
            Host.AppButton();
            Host.Frame(FrameTime);
            Assert.Equal(Player.State.Stationary, _Player.CurrentState);
            Assert.Null(SubtitleShown);
            Run(1.05f);
            Assert.Equal(SelectableObject.State.AtOrigin, _Box.CurrentState);
            Assert.True(BoxHome == _Box.transform.position);
            Assert.Equal(0.2f, _Glow.material.color.a);
        }

        /// <summary>
        /// Selection needs the player at the object's waypoint and nothing else selected; an
        /// inspector needs the player at its own waypoint.
        /// </summary>
        [Fact]
        public void ObjectIsSelectedOnlyFromItsWaypointAndAlone()
        {
            // Assigned inside the Load callback so the test can reach objects built during the
            // load.
            SelectableObject other = null;
            Waypoint elsewhere = null;
            Load("House", () =>
            {
                BuildHouse();
                elsewhere = MakeWaypoint("Elsewhere", new Vector3(5, 0, 0));
                other = Add<SelectableObject>(Make("Other", new Vector3(0, EyeHeight, -2.5f)), ("_UniqueName", "Other"), ("_AssociatedWaypoint", elsewhere));
            });
            Host.Frame(FrameTime);
            // The other object's waypoint is elsewhere while the player stands at A, so selecting
            // it leaves it AtOrigin.
            other.OnSelected();
            Assert.Equal(SelectableObject.State.AtOrigin, other.CurrentState);

            AimAndClick(BoxHome);
            // Moving the other object onto A removes the waypoint reason, yet it stays AtOrigin
            // because the box is already the current selection.
            Host.SetField(other, "_AssociatedWaypoint", _A);
            other.OnSelected();
            Assert.Equal(SelectableObject.State.AtOrigin, other.CurrentState);
            Assert.Same(_Box, GameInstance.Instance.CurrenlySelectedObject);

            Run(1f);
            // The lid now needs a waypoint the player is not at, so selecting it leaves the box
            // InUse rather than moving to the child state.
            SelectableInspector lid = _LidCollider.GetComponent<SelectableInspector>();
            Host.SetField(lid, "_OptionalWaypointRequirement", elsewhere);
            lid.OnSelected();
            Assert.Equal(SelectableObject.State.InUse, _Box.CurrentState);
        }

        /// <summary>
        /// A stationary prop shows its first line once, then its second line.
        /// </summary>
        [Fact]
        public void StationaryObjectShowsItsFirstLineThenItsSecond()
        {
            TMPro.TextMeshPro line = null;
            Load("House", () =>
            {
                BuildHouse();
                GameObject sink = Make("Sink", new Vector3(2, EyeHeight, 0));
                line = Make("SinkLine").AddComponent<TMPro.TextMeshPro>();
                Add<SelectableStationaryObject>(sink, ("_AssociatedWaypoint", _A), ("_CustomSubtitleObject", line),
                    ("_OnInitialInspectionSubtitle", "BathroomSinkInspection1"), ("_OnSecondaryInspectionSubtitle", "SinkTurnedOn"));
            });
            Host.Frame(FrameTime);
            // Found by name because the component was made inside the load callback and not kept.
            SelectableStationaryObject stationary = GameObject.Find("Sink").GetComponent<SelectableStationaryObject>();
            stationary.OnSelected();
            Assert.Equal("The tap has no handle.", line.text);
            // The subtitle is faded out straight away, then the sink is selected again. The test
            // checks that this second selection turns the line object back on and shows the
            // secondary text.
            _Player.Subtitles.ImmediateFadeOut();
            stationary.OnSelected();
            Assert.True(line.gameObject.activeSelf);
            Assert.Equal("Water runs. The mirror fogs up.", line.text);
        }

        /// <summary>
        /// Pointing at a blocker in a puzzle clears the cursor's highlight.
        /// </summary>
        [Fact]
        public void BlockerClearsTheCursorHighlight()
        {
            Material highlighted = Host.Asset<Material>("Highlighted");
            Material normal = Host.Asset<Material>("Normal");
            Load("House", () =>
            {
                BuildHouse();
                Make("Blocker", new Vector3(1, EyeHeight, 0.8f)).AddComponent<BoxCollider>().gameObject.AddComponent<SelectableBlocker>();
            });
            // The material the cursor should fall back to during a puzzle.
            Host.SetField(_Player, "_DefaultPuzzleCursorMaterial", normal);
            AimAndClick(BoxHome);
            Run(1f);
            MeshRenderer cursor = _Player.InteractionCursor.GetComponent<MeshRenderer>();
            // Setting the highlight by hand means only the aim at the blocker can put the normal
            // material back; Assert.Same checks that it is that exact instance.
            cursor.material = highlighted;
            Aim(new Vector3(1, EyeHeight, 0.8f));
            Assert.Same(normal, cursor.material);
        }
    }
}
