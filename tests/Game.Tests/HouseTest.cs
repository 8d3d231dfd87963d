/*
 * Builds the player's rig as the House scene holds it, with every serialized reference set through
 * Add. The rig has a camera, a flashlight and interactors parented to the player, inspection
 * points, a subtitle manager, an inventory wheel prefab and an inventory room, and a waypoint
 * activator. The player's pieces are kept in protected fields for tests to check. Aim, LookTowards
 * and AimAndClick turn the built controller or head through the Host and let frames pass, so they
 * need BuildPlayer to have run inside the loaded scene.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Game.Tests
{
    /// <summary>
    /// Tests in the house: waypoints and the player's rig as the House scene holds them.
    /// </summary>
    public abstract class HouseTest : GameTest
    {
        /// <summary>
        /// The player and the tests' look targets sit at this height, so looking at them keeps the
        /// head level.
        /// </summary>
        protected const float EyeHeight = 1.5f;

        /// <summary>
        /// These fields are null until BuildPlayer runs inside a scene builder.
        /// </summary>
        protected Player _Player;
        protected Flashlight _Flashlight;
        protected GameObject _Camera;
        protected AudioSource _PlayerAudio;
        protected Transform _InspectionPoint;
        protected Transform _ItemInspectionPoint;
        protected InventoryRoom _InventoryRoom;

        /// <summary>
        /// The collider lets an aimed ray hit the waypoint; the owner room defaults to Bedroom.
        /// </summary>
        protected static Waypoint MakeWaypoint(string inName, Vector3 inPosition, Waypoint.Room inRoom = Waypoint.Room.Bedroom)
        {
            GameObject go = Make(inName, inPosition);
            go.AddComponent<BoxCollider>();
            return Add<Waypoint>(go, ("_OwnerRoom", inRoom));
        }

        /// <summary>
        /// Links one way only: the targets are added to inFrom's list, and nothing is added to
        /// theirs.
        /// </summary>
        protected static void Connect(Waypoint inFrom, params Waypoint[] inTo)
        {
            inFrom.ConnectedWaypoints.AddRange(inTo);
        }

        /// <summary>
        /// Created at the player's position as a child of the player, with
        /// SimpleControllerOrientation to turn it.
        /// </summary>
        private static GameObject Interactor(string inName, Transform inPlayer)
        {
            GameObject go = Make(inName, inPlayer.position, inPlayer);
            go.AddComponent<SimpleControllerOrientation>();
            return go;
        }

        /// <summary>
        /// The object is registered with the Host under its name as a prefab, and it also stays in
        /// the scene.
        /// </summary>
        private static GameObject Prefab(string inName)
        {
            GameObject go = Make(inName);
            Host.RegisterPrefab(inName, go);
            return go;
        }

        /// <summary>
        /// Builds, inside a scene builder, the player standing on the start waypoint, with its
        /// flashlight, interactors, inspection points, subtitles, inventory room and the waypoints.
        /// </summary>
        protected Player BuildPlayer(Waypoint inStart, params Waypoint[] inWaypoints)
        {
            GameObject player = Make("Player", new Vector3(0, EyeHeight, 0));
            // The camera is the only object given the MainCamera tag, and LookTowards reads its
            // parent's rotation.
            _Camera = Make("Camera", player.transform.position, player.transform);
            _Camera.tag = "MainCamera";
            GameObject flashlight = Interactor("Flashlight", player.transform);
            _Flashlight = Add<Flashlight>(flashlight, ("flashlightSFX", Source("FlashlightAudio")), ("_Light", Make("FlashlightLight").AddComponent<Light>()),
                ("_LightShaft", Make("LightShaft")), ("fadetoBlack", Make("FlashlightFade").AddComponent<GUITexture>()));
            GameObject puzzleInteractor = Interactor("PuzzleInteractor", player.transform);
            // The cursor sits one unit in front of the player, under the puzzle interactor.
            GameObject cursor = Make("Cursor", player.transform.position + new Vector3(0, 0, 1), puzzleInteractor.transform);
            // The inspection point is 0.8 units in front of the player and the item point is 0.5
            // units in front.
            _InspectionPoint = Make("InspectionPoint", player.transform.position + new Vector3(0, 0, 0.8f), player.transform).transform;
            _ItemInspectionPoint = Make("ItemInspectionPoint", player.transform.position + new Vector3(0, 0, 0.5f), player.transform).transform;

            // SubtitleShown finds a copy of this prefab by the name "Subtitle(Clone)".
            GameObject subtitle = Prefab("Subtitle");
            subtitle.AddComponent<TMPro.TextMeshPro>();
            SubtitleManager subtitles = Add<SubtitleManager>(Make("Subtitles"), ("_InspectionTextPrefab", subtitle), ("_DefaultObjectSubtitlePosition", Make("SubtitlePosition", new Vector3(0, EyeHeight, 1)).transform));

            GameObject wheel = Prefab("InventoryWheel");
            InventoryInterface inventory = Add<InventoryInterface>(wheel, ("_InventoryObjectsParent", Make("Items", Vector3.zero, wheel.transform)));
            // The inventory room sits twenty units away along x, apart from the house.
            GameObject room = Make("InventoryRoom", new Vector3(20, 0, 0));
            _InventoryRoom = Add<InventoryRoom>(room, ("_PlayerPosition", Make("InventoryPlayerPosition", new Vector3(20, 0, 0), room.transform).transform));
            Transform spawnPoint = Make("InventorySpawnPoint", new Vector3(20, EyeHeight, 1), room.transform).transform;

            _PlayerAudio = Source("PlayerAudio");
            // A mask of -1 lets the player's ray hit every layer, and inspection subtitles spawn
            // at the inspection point.
            _Player = Add<Player>(player, ("_StartWaypoint", inStart), ("_InspectionPoint", _InspectionPoint), ("_InventoryItemInspectionPoint", _ItemInspectionPoint),
                ("_InspectionBlackoutSpherePrefab", Prefab("BlackoutSphere")), ("_Flashlight", flashlight), ("_PuzzleInteractor", puzzleInteractor),
                ("_PuzzleInteractorCursor", cursor), ("_InventoryInteractor", Interactor("InventoryInteractor", player.transform)),
                ("_PuzzleCursorRender", cursor.AddComponent<MeshRenderer>()), ("_InventorySpawnPoint", spawnPoint), ("_InventoryPrefab", inventory),
                ("_InspectionLight", Make("InspectionLight").AddComponent<Light>()), ("_InspectionSubtitleSpawnPoint", _InspectionPoint),
                ("_NonSpatializedSource", _PlayerAudio), ("_SubtitleManager", subtitles), ("_RaycastMask", (LayerMask)(-1)),
                ("_GoToInventoryClip", Clip("GoToInventory")), ("_ComeFromInventoryClip", Clip("ComeFromInventory")),
                ("_PuzzleWinClip", Clip("PuzzleWin")), ("_AddToInventoryClip", Clip("AddToInventory")));
            // The activator gets its own copy of the waypoint list; later tests can add more
            // waypoints to it through its Waypoints list.
            Add<WaypointActivator>(Make("Waypoints"), ("_Waypoints", new List<Waypoint>(inWaypoints)));
            return _Player;
        }

        /// <summary>
        /// Points the player's controller at a point, from where the player stands; the controller
        /// turns in its own Update, so the player's ray follows a frame later.
        /// </summary>
        protected void Aim(Vector3 inTarget)
        {
            // PointFrom's frame turns the controller, and this second frame is when the player's
            // ray follows it.
            PointFrom(_Player.transform.position, inTarget);
            Host.Frame(FrameTime);
        }

        /// <summary>
        /// Turns the player's tracked head toward a point and lets a frame pass; the frame turns the camera.
        /// </summary>
        protected void LookTowards(Vector3 inPlace)
        {
            // The world look rotation is turned into the head's local rotation by removing the
            // parent's rotation. With an unrotated player parent this is simply the LookRotation
            // toward the place.
            Host.HeadRotation = Quaternion.Inverse(_Camera.transform.parent.rotation) * Quaternion.LookRotation(inPlace - _Camera.transform.position);
            Host.Frame(FrameTime);
        }

        protected void AimAndClick(Vector3 inTarget)
        {
            Aim(inTarget);
            Click();
        }

        protected static string SubtitleShown
        {
            get
            {
                // Returns null when no subtitle copy is shown; otherwise it returns that copy's
                // text.
                GameObject shown = GameObject.Find("Subtitle(Clone)");
                return shown == null ? null : shown.GetComponent<TMPro.TextMeshPro>().text;
            }
        }
    }
}
