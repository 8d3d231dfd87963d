using System.Collections.Generic;
using UnityEngine;

namespace Game.Tests
{
    /// <summary>
    /// Puzzles in the house: the puzzle on a small object beside waypoint A, taken into use with the
    /// player's ray; its parts are children whose colliders turn on in use.
    /// </summary>
    public abstract class PuzzleTest : HouseTest
    {
        protected static readonly Vector3 Home = new Vector3(0, EyeHeight, 2.5f);

        protected Waypoint _A;
        protected SelectableObject _Object;
        protected List<Collider> _Parts;

        /// <summary>
        /// Inside a scene builder: waypoint A, the player, the touch pad and the object, in use at
        /// the inspection point; completing its own puzzle sends it back.
        /// </summary>
        protected GameObject BuildPuzzleObject(string inName, float inScale = 0.1f)
        {
            _A = MakeWaypoint("A", Vector3.zero);
            BuildPlayer(_A, _A);
            Make("Touchpad").AddComponent<ControllerSwipe>();
            GameObject go = Make(inName, Home);
            go.transform.localScale = Vector3.one * inScale;
            Collider own = go.AddComponent<BoxCollider>();
            _Parts = new List<Collider>();
            _Object = Add<SelectableObject>(go, ("_UniqueName", inName), ("_AssociatedWaypoint", _A), ("_OriginalLocation", Make(inName + "Home", Home).transform),
                ("_UseOriginalScaleOnInspection", true), ("_CanRotateWhenInUse", false), ("_TransitionToSecondaryUseOnPuzzleCompletion", false),
                ("_OnInUseCollidersToDisable", new List<Collider> { own }), ("_InteractorColliders", _Parts), ("_PuzzlesForSecondaryStateTransition", new List<GameObject> { go }));
            return go;
        }

        /// <summary>
        /// A part at a local offset, keeping the object's scale, with a collider on in use.
        /// </summary>
        protected GameObject Part(GameObject inObject, string inName, Vector3 inLocal)
        {
            GameObject part = Make(inName, Vector3.zero, inObject.transform);
            part.transform.localPosition = inLocal;
            part.transform.localScale = Vector3.one;
            _Parts.Add(part.AddComponent<BoxCollider>());
            return part;
        }

        protected void TakeIntoUse()
        {
            AimAndClick(Home);
            Run(1.05f);
        }

        /// <summary>
        /// Holds the click on a point and moves the cursor by the offset, then lets go.
        /// </summary>
        protected void HoldAndMove(Vector3 inFrom, Vector3 inOffset)
        {
            Aim(inFrom);
            Host.Click(true);
            Host.Frame(FrameTime);
            Aim(inFrom + inOffset);
            Host.Click(false);
            Host.Frame(FrameTime);
        }

        protected void Drag(float inDeltaY)
        {
            Host.Touch(new Vector2(0.5f, 0.5f));
            Host.Frame(FrameTime);
            Host.Touch(new Vector2(0.5f, 0.5f + inDeltaY));
            Host.Frame(FrameTime);
            Host.ReleaseTouch();
            Host.Frame(FrameTime);
        }

        protected static void PressAppButton()
        {
            Host.AppButton();
            Host.Frame(FrameTime);
        }
    }
}
