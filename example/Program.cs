// The start: in Unity the engine opens the first scene and calls the scripts. This does the host's
// part: it registers the scenes it visits (objects, components and serialized values, as a scene
// file holds them; clips and art are blank placeholders), opens the boot scene and runs frames,
// feeding the controller as a player would, until the House scene is asked for.
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;

public static class Program
{
    /// <summary>
    /// One simulated frame lasts a thirtieth of a second, and every Frame and RunUntil call below
    /// steps by this amount, so thirty steps pass one second of game time.
    /// </summary>
    private const float FrameTime = 1f / 30f;

    /// <summary>
    /// The position is set through transform.position, so it is a world position even when a parent
    /// is given; with no parent the object sits at the scene root.
    /// </summary>
    private static GameObject Make(string inName, Vector3 inPosition, Transform inParent = null)
    {
        GameObject go = new GameObject(inName);
        go.transform.parent = inParent;
        go.transform.position = inPosition;
        return go;
    }

    /// <summary>
    /// Each audio source gets its own object at the origin, so each of the room's source fields
    /// receives a distinct component.
    /// </summary>
    private static AudioSource Source(string inName)
    {
        return Make(inName, Vector3.zero).AddComponent<AudioSource>();
    }

    /// <summary>
    /// Builds the InterrogationRoom scene when that scene is loaded. Components are added and their
    /// serialized fields are filled by name through Host.SetField, so every name string here must
    /// match the script's private field exactly.
    /// </summary>
    private static void BuildInterrogationRoom()
    {
        // The controller stands at (0, 1, 0), the same origin that PointAt measures its directions
        // from.
        GameObject controller = Make("Controller", new Vector3(0, 1, 0));
        controller.AddComponent<SimpleControllerOrientation>();
        Make("Touchpad", Vector3.zero).AddComponent<ControllerSwipe>();

        GameObject cursor = Make("Cursor", new Vector3(0, 1, 1));
        InterrogationRoom_Player player = Make("Player", Vector3.zero).AddComponent<InterrogationRoom_Player>();
        Host.SetField(player, "_MenuInteractor", controller);
        Host.SetField(player, "_CursorRenderer", cursor.AddComponent<MeshRenderer>());
        Host.SetField(player, "_DefaultInspectionCursor", Host.Asset<Material>("DefaultCursor"));

        GameObject hands = Make("Hands", Vector3.zero);
        Make("HandsModel", Vector3.zero, hands.transform).AddComponent<Animator>().gameObject.AddComponent<HandAnimations>();
        GameObject recorderCube = Make("RecorderCube", Vector3.zero);
        recorderCube.SetActive(false);

        GameObject fade = Make("FadeToBlack", Vector3.zero);
        InterrogationRoom room = Make("InterrogationRoom", Vector3.zero).AddComponent<InterrogationRoom>();
        Host.SetField(room, "_AudioSource", Source("Detective"));
        Host.SetField(room, "_ThemeSource", Source("Theme"));
        Host.SetField(room, "_RecorderSource", Source("Recorder"));
        Host.SetField(room, "_FadeToBlack", fade.AddComponent<GUITexture>());
        Host.SetField(room, "_HandsToAnims", hands);
        Host.SetField(room, "_FlashingRecorderCube", recorderCube);
        List<AudioClip> firstInterrogation = new List<AudioClip>();
        // Makes four clips, numbered 0 to 3, each created with 2 + i as its second argument: 2, 3,
        // 4 and 5.
        for (int i = 0; i < 4; i++)
        {
            firstInterrogation.Add(Host.Asset<AudioClip>("FirstInterrogation" + i, 2f + i));
        }
        Host.SetField(room, "_FirstInterrogationSequence", firstInterrogation);

        GameObject tutorial = Make("Tutorial", Vector3.zero);
        // The file sits at (0, 1, 2), the point Main aims at before its second click, and the box
        // collider gives the pointer something to hit.
        GameObject file = Make("File", new Vector3(0, 1, 2), tutorial.transform);
        file.AddComponent<BoxCollider>();
        Animation fileAnimation = file.AddComponent<Animation>();
        fileAnimation.AddClip(Host.Asset<AnimationClip>("FolderOpen", 1f), "FolderOpen");
        fileAnimation.AddClip(Host.Asset<AnimationClip>("FolderClose", 1f), "FolderClose");
        InterrogationRoom_SelectableObject selectable = file.AddComponent<InterrogationRoom_SelectableObject>();
        // The inspection point at (0, 1, 0.6) lies on the line between the controller and the
        // file.
        Host.SetField(selectable, "_InspectionTransform", Make("FileInspectionPoint", new Vector3(0, 1, 0.6f)).transform);
        InterrogationRoom_File fileScript = file.AddComponent<InterrogationRoom_File>();
        Host.SetField(fileScript, "_SelectableObject", selectable);
        Host.SetField(fileScript, "_FileAnimation", fileAnimation);
        InterrogationRoom_Tutorial tutorialScript = tutorial.AddComponent<InterrogationRoom_Tutorial>();
        Host.SetField(tutorialScript, "_File", fileScript);
        Host.SetField(tutorialScript, "_InterrogationRoom", room);
        Host.SetField(room, "_TutorialObject", tutorial);
        // Built inactive, so Main's wait for GameObject.Find("Tutorial") ends only once something
        // activates it, because Unity's Find skips inactive objects.
        tutorial.SetActive(false);

        StartMenu menu = Make("StartMenu", Vector3.zero).AddComponent<StartMenu>();
        Host.SetField(menu, "_RoomScript", room);
        // New Game sits to the left of Continue, at (-1, 1, 3), which is the point Main aims at
        // before its first click.
        GameObject newGame = Make("NewGame", new Vector3(-1, 1, 3), menu.transform);
        newGame.AddComponent<BoxCollider>();
        Host.SetField(newGame.AddComponent<StartNewGame>(), "_StartMenu", menu);
        GameObject continueGame = Make("Continue", new Vector3(1, 1, 3), menu.transform);
        continueGame.AddComponent<BoxCollider>();
        Host.SetField(continueGame.AddComponent<ContinueGame>(), "_StartMenu", menu);
    }

    /// <summary>
    /// Turns the controller toward a point, as the player's hand would.
    /// </summary>
    private static void PointAt(Vector3 inTarget)
    {
        // The direction runs from the controller's position (0, 1, 0) to the target. For the file
        // at (0, 1, 2) it is (0, 0, 2), straight along +Z, which gives the identity rotation. The
        // single frame lets the scripts read the new orientation before any click.
        Host.PointController(Quaternion.LookRotation(inTarget - new Vector3(0, 1, 0)));
        Host.Frame(FrameTime);
    }

    /// <summary>
    /// Press and release fall in separate frames, so the scripts see the button go down in one
    /// frame and come up in the next.
    /// </summary>
    private static void Click()
    {
        Host.Click(true);
        Host.Frame(FrameTime);
        Host.Click(false);
        Host.Frame(FrameTime);
    }

    /// <summary>
    /// The exit code is 0 when the House scene is reached and 1 when the last wait runs out.
    /// </summary>
    public static int Main()
    {
        // A save left in this folder by an earlier run is not cleared here, so it stays in place
        // for the scripts to find.
        Host.PersistentDataPath = Path.Combine(AppContext.BaseDirectory, "save");
        Console.WriteLine("Save folder: " + Host.PersistentDataPath);
        // Scenes are registered as builders: the Boot builder makes a single object carrying a
        // Loader component, and InterrogationRoom is built by BuildInterrogationRoom.
        Host.RegisterScene("Boot", () => new GameObject("Loader").AddComponent<Loader>());
        Host.RegisterScene("InterrogationRoom", BuildInterrogationRoom);
        SceneManager.LoadScene("Boot");

        // RunUntil steps frames of FrameTime until the condition holds or its last argument runs
        // out; the House wait below uses its result to tell which happened.
        Host.RunUntil(() => GameObject.Find("StartMenu") != null, FrameTime, 1f);
        Console.WriteLine("The player points at New Game and clicks.");
        PointAt(new Vector3(-1, 1, 3));
        Click();

        Host.RunUntil(() => GameObject.Find("Tutorial") != null, FrameTime, 10f);
        Console.WriteLine("The tutorial is shown: the player points at the file and clicks.");
        PointAt(new Vector3(0, 1, 2));
        Click();
        // The swipe is sent only once the file's selectable object reports Selected, with a limit
        // of 3 for that wait.
        Host.RunUntil(() => GameObject.Find("File").GetComponent<InterrogationRoom_SelectableObject>().CurrentState == InterrogationRoom_SelectableObject.State.Selected, FrameTime, 3f);

        Console.WriteLine("The player swipes left on the touch pad.");
        // The touch x goes from 0.8 to 0.4 at a fixed y of 0.5, a move of -0.4 across the pad,
        // with a frame after each position so the swipe has a start and an end.
        Host.Touch(new Vector2(0.8f, 0.5f));
        Host.Frame(FrameTime);
        Host.Touch(new Vector2(0.4f, 0.5f));
        Host.Frame(FrameTime);
        // No frame runs between the release and the print below, so the first printed progress
        // comes from before the release is handled; the frames of the next wait handle it.
        Host.ReleaseTouch();
        Console.WriteLine("Story progress saved: " + PersistentData.Instance.StoryProgress);

        bool reachedHouse = Host.RunUntil(() => SceneManager.GetActiveScene().name == "House", FrameTime, 30f);
        Console.WriteLine("Story progress saved: " + PersistentData.Instance.StoryProgress);
        Console.WriteLine(reachedHouse ? "The House scene is loaded." : "The House scene was not reached.");
        return reachedHouse ? 0 : 1;
    }
}
