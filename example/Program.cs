// The host's part, which Unity plays in the game: it builds the scene that the editor would hold,
// then plays what the player does, one command a line on standard input.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using UnityEngine.Networking;
using UnityEngine.UI;

public static class Scene
{
    public static GameController Game;
    private static UnityAds _ads;
    private static ReturnButton _returnButton;
    private static int _particles;

    public static void Main()
    {
        Build();
        Console.WriteLine("commands: start N, drag SPRITE X Y, return, ad [NAME], crossadv URL");
        for (string line; (line = Console.ReadLine()) != null;)
        {
            Command(line);
        }
    }

    public static void Build()
    {
        // Marks every live object destroyed and clears the jobs and the clock, so a second Build,
        // as each test makes, finds no camera, controller or button from before.
        Host.Reset();
        // This camera must exist before Puzzle runs, since Puzzle goes through Camera.main; at z
        // -10, a place given screen z 10 lands at world z 0.
        new GameObject("Main Camera").AddComponent<Camera>().transform.position = new Vector3(0, 0, -10);
        var controller = new GameObject("GameController");
        controller.AddComponent<Animator>();
        Game = controller.AddComponent<GameController>();
        // After this, every public UnityEvent field of the controller prints [Event] and its bare
        // name when it is invoked.
        Wire(Game, "");
        Game.PuzzleContainer = new GameObject("PuzzleContainer");
        var particles = new GameObject("Particles").AddComponent<ParticleSystem>();
        // Each tuple gives a part's name, its sprite width and height in pixels, and the screen
        // point of its place; the tests start Cat with 1 and Dog with 2.
        Game.Puzzles = new List<GameObject>
        {
            Puzzle("Cat", particles, ("head", 200, 160, 300, 560), ("body", 320, 200, 520, 420), ("tail", 120, 240, 760, 460)),
            Puzzle("Dog", particles, ("ear", 100, 100, 400, 500), ("paw", 180, 120, 600, 400))
        };
        _returnButton = new GameObject("ReturnButton").AddComponent<ReturnButton>();
        _ads = new GameObject("AdButton").AddComponent<UnityAds>();
        _ads.UnityAdsIdEviromnetValue = "UNITY_ADS_REWARDED";
    }

    // As the editor would: each UnityEvent prints its name.
    private static void Wire(Component component, string prefix)
    {
        // Only fields whose type is exactly UnityEvent get wired, so UnityEvent<T> fields and
        // properties keep what they held. The foreach variable is new on each pass, so each
        // listener prints its own field's name.
        foreach (FieldInfo field in component.GetType().GetFields().Where(field => field.FieldType == typeof(UnityEvent)))
        {
            var unityEvent = new UnityEvent();
            unityEvent.AddListener(() => Console.WriteLine("[Event] " + prefix + field.Name));
            field.SetValue(component, unityEvent);
        }
    }

    // Hidden places with blank sprites, and a Canvas with the bar at its foot.
    private static GameObject Puzzle(string name, ParticleSystem particles, params (string name, int width, int height, float x, float y)[] parts)
    {
        var root = new GameObject(name);
        // The root and each place start inactive; Command lists a place as placed only once
        // something sets it active.
        root.SetActive(false);
        var puzzle = root.AddComponent<PuzzleController>();
        Wire(puzzle, name + " ");
        puzzle.Parts = new List<Sprite>();
        puzzle.Places = new List<SpriteRenderer>();
        foreach (var part in parts)
        {
            var place = new GameObject(part.name);
            place.transform.parent = root.transform;
            // With the stub's 1024x768 screen and orthographic size 5, a pixel is 10/768 world
            // units, so the head's point 300, 560 maps to about -2.76, 2.29, 0.
            place.transform.position = Camera.main.ScreenToWorldPoint(new Vector3(part.x, part.y, 10));
            place.SetActive(false);
            SpriteRenderer renderer = place.AddComponent<SpriteRenderer>();
            // One Sprite, named after the part, goes into both Parts and the renderer, so Parts[i]
            // and Places[i] belong together.
            renderer.sprite = Sprite.Create(new Texture2D(part.width, part.height), new Rect(0, 0, part.width, part.height), new Vector2(0.5f, 0.5f));
            renderer.sprite.name = part.name;
            puzzle.Parts.Add(renderer.sprite);
            puzzle.Places.Add(renderer);
            Console.WriteLine($"{name}: place {part.name} at screen point {part.x} {part.y}");
        }

        // The canvas takes the screen's size and sits at the screen's centre, so one canvas unit
        // is one screen pixel, with the origin at the bottom left.
        var screen = new Vector2(Screen.width, Screen.height);
        RectTransform canvas = Rect("Canvas", root.transform, screen, screen * 0.5f);
        canvas.gameObject.AddComponent<Canvas>();
        // Anchored at the canvas's bottom corners, the bar stretches across the full 1024 width;
        // with height 150 and its centre 75 up, it covers screen y 0 to 150.
        RectTransform bar = Rect("Bar", canvas, new Vector2(0, 150), new Vector2(0, 75));
        bar.anchorMin = Vector2.zero;
        bar.anchorMax = new Vector2(1, 0);
        puzzle.Bar = bar.gameObject.AddComponent<PuzzleBar>();
        // Bar() and the tests read the slots as children of this container, and AssertBar expects
        // the same gap of 20 between them.
        puzzle.Bar._container = bar;
        puzzle.Bar.offset = 20;
        puzzle.Bar.PlacePartParticleSystem = particles;
        Wire(puzzle.Bar, "");
        return root;
    }

    /// <summary>
    /// The parent is kept on the GameObject, so it survives AddComponent swapping the plain
    /// Transform for a RectTransform; size and position are then set on the new one.
    /// </summary>
    private static RectTransform Rect(string name, Transform parent, Vector2 sizeDelta, Vector2 anchoredPosition)
    {
        var go = new GameObject(name);
        go.transform.parent = parent;
        RectTransform rect = go.AddComponent<RectTransform>();
        rect.sizeDelta = sizeDelta;
        rect.anchoredPosition = anchoredPosition;
        return rect;
    }

    public static void Command(string line)
    {
        // Empty entries are dropped, so runs of spaces do no harm. A blank line matches no case
        // but still runs frames and prints status, and a missing or non-numeric argument throws.
        string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        switch (words.FirstOrDefault())
        {
            case "start":
                Game.StartPuzzle(int.Parse(words[1]));
                break;
            case "drag":
                Drag(words[1], float.Parse(words[2]), float.Parse(words[3]));
                break;
            case "return":
                _returnButton.OnClick();
                break;
            case "ad":
                // A given name replaces the stored one and stays for later ad commands; with no
                // name, the last one is reused.
                _ads.UnityAdsIdEviromnetValue = words.Length > 1 ? words[1] : _ads.UnityAdsIdEviromnetValue;
                _ads.ShowRewardedAd();
                break;
            case "crossadv":
                CrossAdv(words[1]);
                break;
        }

        RunFrames();
        Console.WriteLine("status: " + Game.Status);
        if (Game.Status == GameController.StatusOption.Puzzle)
        {
            Console.WriteLine("bar: " + string.Join(" ", Bar().Select(part => part.sprite.name + " at x " + part.transform.position.x)));
            IEnumerable<SpriteRenderer> placed = Game.Puzzle.Places.Where(place => place.gameObject.activeSelf);
            Console.WriteLine("placed: " + string.Join(" ", placed.Select(place => $"{place.sprite.name} at {place.transform.position} scale {place.transform.localScale}")));
        }
    }

    public static void RunFrames()
    {
        // Each frame steps 0.05 s of game time until no job is left, and sleeps 1 ms so work
        // outside the frames, such as a web request, gets real time. A job that never ends keeps
        // this loop going.
        for (bool running = true; running; Thread.Sleep(1))
        {
            running = Host.Frame(0.05f);
            int playing = UnityEngine.Object.FindObjectsOfType<ParticleSystem>().Count(particles => particles.isPlaying);
            // Prints only when the count changes, stamped with the game time.
            if (playing != _particles)
            {
                Console.WriteLine($"[{Host.Time:0.00}s] particles playing: {_particles = playing}");
            }
        }
    }

    public static List<Image> Bar()
    {
        Transform container = Game.Puzzle.Bar._container;
        // Slots are the container's active children that hold something; each slot yields its
        // first child's Image, in container order.
        return Enumerable.Range(0, container.childCount).Select(container.GetChild).Where(holder => holder.gameObject.activeSelf && holder.childCount > 0)
            .Select(holder => holder.GetChild(0).GetComponent<Image>()).ToList();
    }

    // Unity's event system: drags the part to the screen point.
    private static void Drag(string sprite, float x, float y)
    {
        // If the puzzle is missing or destroyed, or no part of that name is in the bar, part is
        // null, and so is trigger.
        Image part = Game.Puzzle ? Bar().FirstOrDefault(image => image.sprite.name == sprite) : null;
        EventTrigger trigger = part ? part.GetComponent<EventTrigger>() : null;
        if (!trigger || !trigger.enabled)
        {
            Console.WriteLine("no part " + sprite + " to drag in the bar");
            return;
        }

        var data = new PointerEventData { pointerDrag = part.gameObject };
        // The pointer starts at the part's own position, which is in screen pixels on this canvas.
        // Frames run after BeginDrag; then the move, Drag and EndDrag come at once.
        Input.mousePosition = part.transform.position;
        trigger.OnBeginDrag(data);
        RunFrames();
        Input.mousePosition = new Vector3(x, y, 0);
        trigger.OnDrag(data);
        trigger.OnEndDrag(data);
    }

    private static void CrossAdv(string url)
    {
        var json = new DownloadableJson<CrossAdvData>(UnityWebRequest.Get(url));
        // The image load starts only inside the JSON's success callback, so it never begins
        // without parsed data.
        Load("json", json, () =>
        {
            CrossAdvData adv = json.Json;
            Console.WriteLine($"version {adv.meta.version}, timestamp {adv.meta.timestamp}, image {adv.data.image}, url {adv.data.url}");
            var image = new DownloadableSprite(UnityWebRequestTexture.GetTexture(adv.data.image));
            Load("sprite", image, () => Console.WriteLine($"sprite {image.Sprite.rect.width}x{image.Sprite.rect.height}"));
        });
    }

    private static void Load(string name, IStandardDownloadable download, Action onSuccess)
    {
        download.OnSuccess = loaded =>
        {
            Console.WriteLine(name + ": " + loaded.State + ", OnSuccess");
            onSuccess();
        };
        download.OnStartLoading = loaded => Console.WriteLine(name + ": " + loaded.State + ", OnStartLoading");
        download.OnError = loaded => Console.WriteLine(name + ": " + loaded.State + ", OnError");
        // The coroutine runs on Game, since a download is not a MonoBehaviour. StartCoroutine runs
        // to the first yield at once, so the state printed next is the one reached by then.
        Game.StartCoroutine(download.LoadAsync());
        Console.WriteLine(name + ": " + download.State);
    }
}
