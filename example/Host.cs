// Host program: does the Unity engine's part for the game's scripts on machines that lack it. It builds
// the menu (0) and game (1) scenes as their scene files would, runs frames of 0.02 s from typed
// commands and prints what the screen shows. Art and sound are blank placeholders.
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using Object = UnityEngine.Object;

public static class Host
{
    /// <summary>
    /// Frames run since the last Start. A scene load inside a frame does not reset it, so the
    /// printed count runs on from the menu into the game.
    /// </summary>
    public static int frame;

    public static void Main()
    {
        Start();
        Run(Console.In, Console.Out);
    }

    // Loads the menu.
    public static void Start()
    {
        // build must be set before Load, because Load calls it to make the scene. quitRequested is
        // cleared so that a quit from an earlier run does not stop Run before its first command.
        Engine.build = Build;
        Application.quitRequested = false;
        frame = 0;
        Engine.Load(0);
    }

    /// <summary>
    /// Every GameObject adds itself to Engine.scene when it is made, so each point is in the scene
    /// and searches find it unless it is taken out.
    /// </summary>
    static GameObject Point(string name, Vector3 position)
    {
        GameObject go = new GameObject(name);
        go.transform.position = position;
        return go;
    }

    static T Make<T>(string name, Vector3 position = default) where T : Component, new() => Point(name, position).AddComponent<T>();

    static Text Label(string text)
    {
        Text label = Make<Text>(text);
        label.text = text;
        return label;
    }

    static AudioSource Source(MusicPlayer player, string clip)
    {
        // Each source sits on the music player's own object and its clip carries a name, so
        // AudioSource.played, which Print shows as sounds, lists these names.
        AudioSource source = player.gameObject.AddComponent<AudioSource>();
        source.clip = new AudioClip(clip);
        return source;
    }

    static void Build(int index)
    {
        // Index 0 gives only the menu; any other index builds the game scene.
        if (index == 0)
        {
            Make<MenuMaster>("Menu");
            return;
        }
        MusicPlayer music = Make<MusicPlayer>("Music");
        music.music = Source(music, "music");
        music.city = Source(music, "city");
        music.point = Source(music, "point");
        music.grab = Source(music, "grab");
        music.pointClips = new[] { new AudioClip("point1"), new AudioClip("point2") };
        music.grabClips = new[] { new AudioClip("grab1"), new AudioClip("grab2") };

        // Prefabs stay out of the scene.
        Carryble package = Make<Carryble>("Package");
        package.textID = package.gameObject.AddComponent<TextMeshPro>();
        package.gameObject.AddComponent<Renderer>().material = new Material();
        package.gameObject.AddComponent<Rigidbody>();
        package.gameObject.AddComponent<BoxCollider>().size = new Vector3(.5f, .5f, .5f);
        Customer customer = Make<Customer>("Customer");
        customer.gameObject.AddComponent<Renderer>().material = new Material();
        customer.groundOffset = 1;
        customer.sway = .1f;
        customer.swaySpeed = 8;
        customer.walkSpeed = 4;
        // List.Remove only takes these objects out of the scene list and does not mark them
        // destroyed. They still compare unequal to null, so Instantiate can copy them, while
        // FindObjectsOfType, the frame loop and the trigger checks no longer see them.
        Engine.scene.Remove(package.gameObject);
        Engine.scene.Remove(customer.gameObject);

        // Counter 0 is ahead of the player (+z) and counter 1 behind. Customers come from +x and
        // queue along -x behind their counter. Drop zone 0 is on the player's left and 1 on the right,
        // where the carry point reaches when the player turns to them.
        GameMaster gm = Make<GameMaster>("GameMaster");
        gm.line = new[] { Point("Line 0", new Vector3(0, 0, 6)), Point("Line 1", new Vector3(0, 0, -6)) };
        gm.spaceBetween = 1.5f;
        gm.spawnPoint = Point("Customer spawn", new Vector3(8, 0, 0));
        gm.packageSpawnPoint = new Spawner[2];
        gm.packagePoint = new GameObject[2];
        gm.customerPrefab = customer.gameObject;
        gm.UIText = new[] { Label("Current: None"), Label("Current: None") };
        gm.UIPanel = new[] { Make<RectTransform>("Line 0 bar"), Make<RectTransform>("Line 1 bar") };
        // Both bars start 200 wide, and Print shows each bar's width, rounded to whole units, next
        // to its line's text.
        gm.UIPanel[0].sizeDelta = gm.UIPanel[1].sizeDelta = new Vector2(200, 50);
        gm.UITextLives = Label("Lives: 3");
        gm.UITextPackages = Label("Packages handled: 0");
        gm.musicPlayer = music;
        gm.UIEndScreenText = Label("");
        // The end screen is the end text's own object. Hiding it also hides the text from
        // FindObjectsOfType, and Print shows the text only while the object is active.
        gm.UIEndScreen = gm.UIEndScreenText.gameObject;
        gm.UIEndScreen.SetActive(false);
        for (int i = 0; i < 2; i++)
        {
            // side is 1 for counter 0 and -1 for counter 1. Counter 0 sits at z 4 with its drop
            // zone at x -1.5, and counter 1 sits at z -4 with its drop zone at x 1.5.
            float side = i == 0 ? 1 : -1;
            Spawner spawner = gm.packageSpawnPoint[i] = Make<Spawner>("Counter " + i, new Vector3(0, 1.1f, 4 * side));
            spawner.gm = gm;
            spawner.prefab = package.gameObject;
            // The spawner's own transform is its spawn point, so packages appear at the counter,
            // at height 1.1.
            spawner.spawnPoint = spawner.transform;
            spawner.materials = new[] { new Material() };
            spawner.colors = new[] { new Color(.8f, .5f, .2f), new Color(.6f, .4f, .3f) };
            spawner.disance = 2;
            spawner.id = i;
            PackagePoint drop = Make<PackagePoint>("Drop zone " + i, new Vector3(-1.5f * side, 1.1f, 0));
            drop.gameMaster = gm;
            drop.id = i;
            // A trigger box of the default unit size. Physics.Triggers sends OnTriggerEnter to
            // both objects on the frame a package's half-unit box starts to overlap it.
            drop.gameObject.AddComponent<BoxCollider>().isTrigger = true;
            gm.packagePoint[i] = drop.gameObject;
        }

        PlayerController player = Make<PlayerController>("Player", new Vector3(0, .1f, 0));
        player.gameObject.AddComponent<Rigidbody>();
        player.Camera = Make<Camera>("Camera", new Vector3(0, 1.1f, 0));
        // SetParent keeps world positions, and the player stands at height 0.1. The camera's local
        // offset therefore becomes (0, 1, 0), and the carry point's becomes (0, 1, 1.5), so the
        // carry point turns with the player.
        player.Camera.transform.SetParent(player.transform);
        player.CarryPoint = Point("Carry point", new Vector3(0, 1.1f, 1.5f)).transform;
        player.CarryPoint.SetParent(player.transform);
        player.MovementSpeed = 4;
        player.Reach = 5;
        player.musicPlayer = music;
        // The ground is 40 by 40 with its top face at y 0, which is 0.1 below the player.
        Make<BoxCollider>("Ground", new Vector3(0, -.5f, 0)).size = new Vector3(40, 1, 40);
    }

    static void Frames(int count)
    {
        // The loop stops early once the game asks to quit. Each frame is 0.02 s, so 50 frames make
        // one second of game time.
        for (int i = 0; i < count && !Application.quitRequested; i++)
        {
            Engine.Frame(.02f);
            frame++;
        }
    }

    // Calls the public method of the scene's behaviour that has it, as a UI button's OnClick does.
    static bool Click(string method)
    {
        // Only a public method declared by the behaviour's own class counts, so an inherited
        // method does not match. The first active behaviour in scene order wins.
        MonoBehaviour button = Object.FindObjectsOfType<MonoBehaviour>().FirstOrDefault(b => b.GetType().GetMethod(method)?.DeclaringType == b.GetType());
        // The method runs with no arguments before any frame. A scene load it requests takes
        // effect at the end of the following frame.
        button?.GetType().GetMethod(method).Invoke(button, null);
        return button != null;
    }

    public static void Run(TextReader input, TextWriter output)
    {
        string command;
        // One command is read per line until the input ends or the game asks to quit. A quit
        // raised during a command's frames ends the loop before the next line.
        while (!Application.quitRequested && (command = input.ReadLine()) != null)
        {
            string[] w = command.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            // n lines up with w, so n[i] holds the number in word i and n[0] stays 0. numbers is
            // true when every word after the first parses in invariant culture, and also for a
            // lone word.
            float[] n = new float[w.Length];
            bool numbers = w.Skip(1).Select((s, i) => float.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out n[i + 1])).All(ok => ok);
            switch (w.FirstOrDefault())
            {
                // A fractional count is truncated and a negative one runs no frames, but the
                // screen is still printed.
                case "wait" when numbers && w.Length == 2:
                    Frames((int)n[1]);
                    break;
                case "walk" when numbers && w.Length == 4:
                    // The axes hold for every frame of this command and are cleared afterwards;
                    // for example, walk 1 0 10 pushes forward for 10 frames, or 0.2 s.
                    Input.axes["Vertical"] = n[1];
                    Input.axes["Horizontal"] = n[2];
                    Frames((int)n[3]);
                    break;
                case "look" when numbers && w.Length == 3:
                    Input.axes["Mouse X"] = n[1];
                    Input.axes["Mouse Y"] = n[2];
                    Frames(1);
                    break;
                // A pressed button is down for one frame only. The last frame's buttons are kept
                // for GetButtonDown, so a second press of the same button straight after the first
                // reads as held, not as newly pressed.
                case "press" when w.Length == 2:
                    Input.buttons.Add(w[1]);
                    Frames(1);
                    break;
                case "key" when w.Length == 2:
                    Input.keys.Add(w[1]);
                    Frames(1);
                    break;
                // Click runs inside the guard, and only when the first word is click. If no
                // behaviour declares the method, the case fails and the command falls to default.
                case "click" when w.Length == 2 && Click(w[1]):
                    Frames(1);
                    break;
                default:
                    output.WriteLine("unknown command, button or bad number: " + command);
                    // continue skips clearing the input and printing, so a bad command shows only
                    // the error line.
                    continue;
            }
            // Clearing here limits every input to the frames of its own command.
            Input.axes.Clear();
            Input.buttons.Clear();
            Input.keys.Clear();
            Print(output);
        }
    }

    static void Print(TextWriter output)
    {
        // The first output line holds the frame count and the scene index. While a GameMaster is
        // active, it also holds the lives, the packages handled and each line's text with its bar
        // width.
        string screen = $"frame {frame} scene {Engine.sceneIndex}";
        GameMaster gm = Object.FindObjectOfType<GameMaster>();
        if (gm != null)
        {
            screen += $" | {gm.UITextLives.text} | {gm.UITextPackages.text} | {gm.UIText[0].text} [{gm.UIPanel[0].sizeDelta.x:F0}] | {gm.UIText[1].text} [{gm.UIPanel[1].sizeDelta.x:F0}]";
            if (gm.UIEndScreen.activeSelf)
            {
                screen += " | " + gm.UIEndScreenText.text;
            }
        }
        output.WriteLine(screen + " | cursor " + Cursor.lockState);
        PlayerController player = Object.FindObjectOfType<PlayerController>();
        if (player != null)
        {
            Vector3 f = player.transform.forward;
            // Heading is forward's compass angle in degrees, with 0 along +z and 90 along +x.
            // Adding 360 before the modulus keeps it between 0 and 360, so forward (-1, 0, 0)
            // gives atan2 -90, shown as 270.
            output.WriteLine($"  player {player.transform.position} heading {(Math.Atan2(f.x, f.z) * 180 / Math.PI + 360) % 360:F0} | carrying {(player.Carrying != null ? player.Carrying.ID : "-")}"
                + $" | packages {string.Join(" ", Object.FindObjectsOfType<Carryble>().Select(c => c.ID + " " + c.transform.position))} | sounds {string.Join(" ", AudioSource.played)}");
        }
        // The list is cleared after each print, so the sounds shown are those played since the
        // last printed command.
        AudioSource.played.Clear();
    }
}
