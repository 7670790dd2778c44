/*
 * Drives the whole game through Scene with xUnit and checks both its console output and its
 * objects. The constructor sends Console to a StringWriter and builds a fresh scene, and Run
 * clears that writer before each command, so each result holds only that command's output. Scene,
 * Host and Console are static and shared, so parallel runs are turned off below. Serve gives the
 * crossadv test a local HTTP server.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class GameTests
{
    private readonly StringWriter _output = new StringWriter();

    public GameTests()
    {
        Console.SetOut(_output);
        Scene.Build();
    }

    private string Run(string line)
    {
        _output.GetStringBuilder().Clear();
        Scene.Command(line);
        return _output.ToString();
    }

    private static Image Part(string name) => Scene.Bar().Single(part => part.sprite.name == name);

    private static bool Near(Vector3 a, Vector3 b) => (a - b).magnitude < 1e-3f;

    /// <summary>
    /// Names are compared sorted, but positions follow container order: each slot is centred at its
    /// left edge plus half its width, with a gap of 20, so widths 200 then 320 give centres 100 and
    /// 380.
    /// </summary>
    private static void AssertBar(params string[] names)
    {
        Assert.Equal(names, Scene.Bar().Select(part => part.sprite.name).OrderBy(name => name));
        float left = 0;
        foreach (Image part in Scene.Bar())
        {
            float width = ((RectTransform)part.transform).rect.width;
            Assert.Equal(left + width / 2, part.transform.position.x, 2);
            left += width + 20;
        }
    }

    [Fact]
    public void StartShowsThePuzzleWithItsPartsInTheBar()
    {
        Scene.Game.StartPuzzle(1);
        // One 0.9 s frame is too little to reach the Cat1_ screen; RunFrames then lets the start
        // finish.
        Host.Frame(0.9f);
        Assert.DoesNotContain("Cat1_", _output.ToString());
        Scene.RunFrames();
        Assert.Matches(@"StartPuzzle id=1[\s\S]*OnPuzzleStart[\s\S]*screen Cat1_", _output.ToString());
        Assert.Equal(GameController.StatusOption.Puzzle, Scene.Game.Status);
        AssertBar("body", "head", "tail");
        // With a puzzle already running, start 2 logs no StartPuzzle.
        Assert.DoesNotContain("StartPuzzle", Run("start 2"));
    }

    [Fact]
    public void APartDroppedNearItsPlaceShowsThePlace()
    {
        Run("start 1");
        // A drop 60 pixels right of the head's place at 300, 560 still counts, and the place must
        // end within 0.001 of that point, at scale 1.
        string output = Run("drag head 360 560");
        SpriteRenderer head = Scene.Game.Puzzle.Places[0];
        Assert.True(head.gameObject.activeSelf);
        Assert.True(Near(Camera.main.ScreenToWorldPoint(new Vector3(300, 560, 10)), head.transform.position));
        Assert.True(Near(Vector3.one, head.transform.localScale));
        Assert.Contains("OnDropRightPlaceEvent", output);
        // The Host times on the two lines show the particles playing for 2 to 2.1 seconds.
        Match particles = Regex.Match(output, @"\[(.*)s\] particles playing: 1\s+\[(.*)s\] particles playing: 0");
        Assert.InRange(float.Parse(particles.Groups[2].Value) - float.Parse(particles.Groups[1].Value), 2, 2.1);
        AssertBar("body", "tail");
    }

    [Fact]
    public void APartDroppedElsewhereGoesBackToItsSlot()
    {
        Run("start 1");
        Vector3 slot = Part("head").transform.position;
        // A drop 130 pixels off is too far: the part goes back to the slot read above, and a later
        // exact drop still places it.
        Assert.DoesNotContain("OnDropRightPlaceEvent", Run("drag head 430 560"));
        Assert.True(Near(slot, Part("head").transform.position));
        Assert.DoesNotContain(Scene.Game.Puzzle.Places, place => place.gameObject.activeSelf);
        AssertBar("body", "head", "tail");
        Assert.Contains("OnDropRightPlaceEvent", Run("drag head 300 560"));
    }

    [Fact]
    public void PlacingTheLastPartCompletesThePuzzleOnce()
    {
        Run("start 1");
        Assert.DoesNotContain("OnPuzzleComplete", Run("drag head 300 560") + Run("drag body 520 420"));
        // Exactly one completion comes, on the last part.
        Assert.Single(Regex.Matches(Run("drag tail 760 460"), "OnPuzzleComplete"));
    }

    [Fact]
    public void ReturnGoesToTheMenuAndTheNextStartReplacesThePuzzle()
    {
        Run("start 1");
        PuzzleController cat = Scene.Game.Puzzle;
        Assert.Matches(@"screen Main[\s\S]*Cat OnHide[\s\S]*OnPuzzleReturn[\s\S]*status: MainMenu", Run("return"));
        Run("start 2");
        // This uses Object's bool conversion: the Cat puzzle has been destroyed, and only Dog's
        // remains under the container.
        Assert.False(cat);
        Assert.Equal(1, Scene.Game.PuzzleContainer.transform.childCount);
        AssertBar("ear", "paw");
    }

    [Fact]
    public void TheRewardedAdIsShownOnlyForTheConfiguredName()
    {
        Assert.Matches(@"showing rewardedVideo[\s\S]*UnityADS Event=Start[\s\S]*UnityADS Event=Success", Run("ad"));
        // An unknown name reports NotReady and shows nothing.
        string output = Run("ad MISSING");
        Assert.Contains("UnityADS Event=NotReady", output);
        Assert.DoesNotContain("showing", output);
    }

    [Fact]
    public void CrossAdvLoadsTheJsonThenItsImageOrFails()
    {
        string url = Serve();
        string output = Run("crossadv " + url + "adv.json");
        Assert.Contains($"version 1.2, timestamp 1700000000, image {url}adv.png, url https://example.com/app", output);
        Assert.Contains("sprite: SUCCESS, OnSuccess\nsprite 3x2", output);
        Assert.Single(Regex.Matches(output, "json: LOADING, OnStartLoading"));
        Assert.Contains("Json not found by this URL\njson: FAILED, OnError", Run("crossadv " + url + "none.json"));
        // Nothing is expected to listen on port 1, so the load fails.
        Assert.Contains("json: FAILED, OnError", Run("crossadv http://127.0.0.1:1/adv.json"));
    }

    // Serves adv.json and its image adv.png, 3x2, on this machine.
    private static string Serve()
    {
        // Binding port 0 gets a free port from the system; the probe is stopped so that
        // HttpListener can take that port.
        var probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        string url = $"http://127.0.0.1:{((IPEndPoint)probe.LocalEndpoint).Port}/";
        probe.Stop();
        // Doubled braces are literal braces in the interpolated string, and the image URL points
        // back at this server.
        string json = $"{{\"meta\":{{\"version\":\"1.2\",\"timestamp\":1700000000}},\"data\":{{\"image\":\"{url}adv.png\",\"url\":\"https://example.com/app\"}}}}";
        var listener = new HttpListener();
        listener.Prefixes.Add(url);
        listener.Start();
        Task.Run(async () =>
        {
            // Serves until the process ends; any other path gets a 404 with an empty body.
            while (true)
            {
                HttpListenerContext context = await listener.GetContextAsync();
                string path = context.Request.Url.AbsolutePath;
                byte[] body = path == "/adv.json" ? Encoding.UTF8.GetBytes(json) : path == "/adv.png" ? Convert.FromBase64String(
                    "iVBORw0KGgoAAAANSUhEUgAAAAMAAAACCAIAAAASFvFNAAAAEElEQVR4nGP4z8AAQQxwFgBB0gX7h/C5SAAAAABJRU5ErkJggg==") : null;
                context.Response.StatusCode = body == null ? 404 : 200;
                context.Response.Close(body ?? new byte[0], false);
            }
        });
        return url;
    }
}
