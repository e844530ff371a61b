/*
 * Drives the game end to end through Host.Run, feeding it text commands and checking both the
 * printed screen and the objects left in the stub engine's scene. Each test begins with
 * Host.Start, and most then click startGame so the game scene is built during the first frame.
 * Later Play calls continue the same game, because the engine's state is static. Timings are
 * counted in frames of 0.02 s, so wait 50 is one second. Destroyed objects are checked with the
 * engine's == null rule instead of Assert.Null, since the references themselves stay non-null.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using TMPro;
using Xunit;
using Object = UnityEngine.Object;

// The engine's state is static, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Each test builds and drives the game through the host program in example/.
public class GameTests
{
    /// <summary>
    /// StartGame sets this field, and xUnit makes a new instance for each test, so the value never
    /// carries over between tests.
    /// </summary>
    GameMaster gm;

    /// <summary>
    /// Each call feeds a fresh reader, so Run returns at the end of these commands while the game
    /// keeps its state for the next call.
    /// </summary>
    static string Play(string commands)
    {
        StringWriter output = new StringWriter();
        Host.Run(new StringReader(commands), output);
        return output.ToString();
    }

    // Builds the game scene from the menu; nothing in it has started yet.
    void StartGame()
    {
        Host.Start();
        Play("click startGame");
        gm = Object.FindObjectOfType<GameMaster>();
    }

    /// <summary>
    /// This returns only objects on active GameObjects still in the scene, in the order they were
    /// made.
    /// </summary>
    static T[] All<T>() where T : Object => Object.FindObjectsOfType<T>();

    // The layer and the alpha of a package.
    static (int, float) Look(GameObject go) => (go.layer, go.GetComponent<Renderer>().material.color.a);

    // The first customer drops off package 1 at counter 1 behind the player, who turns and grabs it.
    string HandleFirstDropOff() => Play("wait 300\nlook 180 0\npress Fire1\nwait 10");

    [Fact]
    public void MenuFreesCursorStartsGameAndQuits()
    {
        Host.Start();
        Cursor.lockState = CursorLockMode.Locked;
        Play("wait 1");
        // One frame of the menu has to set the cursor back to None.
        Assert.Equal(CursorLockMode.None, Cursor.lockState);
        Play("click quitGame");
        Assert.True(Application.quitRequested);
        // StartGame's Host.Start clears quitRequested, which would otherwise stop Run from reading
        // the click.
        StartGame();
        Assert.Equal(1, Engine.sceneIndex);
    }

    [Fact]
    public void CustomersSpawnIntoTheShorterLineAndWalkToTheirSlots()
    {
        StartGame();
        Play("wait 140");
        // 140 frames make 2.8 s, so no customer has come by then, and one has come by 3.2 s.
        Assert.Empty(All<Customer>());
        Play("wait 20");
        Assert.Single(All<Customer>());
        Play("wait 1000");
        Vector3 line0 = gm.line[0].transform.position, line1 = gm.line[1].transform.position, back = new Vector3(1.5f, 0, 0);
        Assert.Equal(new[] { line1, line0, line1 - back, line0 - back }, All<Customer>().Select(c => c.goal));
        // The goals lie at height 0, so only x and z are compared.
        Assert.All(All<Customer>(), c => Assert.True(Vector3.Distance(new Vector3(c.transform.position.x, 0, c.transform.position.z), c.goal) < .01f));
    }

    [Fact]
    public void FrontCustomerDropsOffOnePackageNumberedFromOneEachGame()
    {
        StartGame();
        // A colour with transparency still gives an opaque package.
        gm.packageSpawnPoint[1].colors = new[] { new Color(1, 0, 0, .3f) };
        Play("wait 450");
        Carryble[] packages = All<Carryble>();
        // IDs start at 1, and the first package is the one at counter 1.
        Assert.Equal(new[] { 1, 2 }, packages.Select(c => c.ID));
        Assert.Equal("1", packages[0].textID.text);
        Assert.Equal((0, 1f), Look(packages[0].gameObject));
        Assert.Equal(gm.packageSpawnPoint[1].spawnPoint.position, packages[0].transform.position);
        Assert.Equal("Current: Dropping off", gm.UIText[1].text);
        // A fresh game numbers its first package 1 again.
        StartGame();
        Play("wait 300");
        Assert.Equal(1, Object.FindObjectOfType<Carryble>().ID);
    }

    [Fact]
    public void CarryingTheDroppedOffPackageAwaySendsTheCustomerAway()
    {
        StartGame();
        Play("wait 160");
        Customer customer = Object.FindObjectOfType<Customer>();
        Assert.Contains("Packages handled: 1", HandleFirstDropOff());
        Assert.Equal(gm.spawnPoint.transform.position, customer.goal);
        Play("wait 80");
        // Assert.True with == is needed here: a destroyed customer is still a live reference,
        // which only the engine's == treats as null.
        Assert.True(customer != null);
        Play("wait 30");
        Assert.True(customer == null);
        Assert.Equal(1, gm.packagesPlaced);
    }

    // With one package more than minPackageCount, seed 3 makes the third customer's roll pass.
    Carryble RequestFirstPackage()
    {
        StartGame();
        gm.minPackageCount = 1;
        gm.minPackageDelay = 1;
        UnityEngine.Random.InitState(3);
        HandleFirstDropOff();
        Play("press Fire2\nwait 300");
        return All<Carryble>()[0];
    }

    [Fact]
    public void CustomerAsksForAnOlderPackageShownAsAGhost()
    {
        Carryble requested = RequestFirstPackage();
        Assert.Equal(1, requested.ID);
        Assert.Same(requested, gm.lineWant[1]);
        Assert.Equal("Current: Picking up", gm.UIText[1].text);
        GameObject ghost = gm.packageSpawnPoint[1].ghost;
        Assert.Equal("1", ghost.GetComponent<TextMeshPro>().text);
        Assert.Equal(gm.packageSpawnPoint[1].spawnPoint.position, ghost.transform.position);
        // The ghost has no BoxCollider, so neither raycasts nor trigger checks find a box on it.
        Assert.True(ghost.GetComponent<Carryble>() == null && ghost.GetComponent<Rigidbody>() == null && ghost.GetComponent<BoxCollider>() == null);
        Assert.Equal(.5f, Look(ghost).Item2);
        Assert.Equal(1f, Look(requested.gameObject).Item2);
    }

    [Fact]
    public void BringingTheRequestedPackageToItsCounterCounts()
    {
        Carryble requested = RequestFirstPackage();
        GameObject ghost = gm.packageSpawnPoint[1].ghost;
        Customer customer = All<Customer>().First(c => c.status == 2);

        // Package 2, from counter 0 ahead, into drop zone 1 on the right: nothing changes there.
        Play("look 180 0\npress Fire1\nlook 90 0\nwait 20\npress Fire2");
        Assert.Same(requested, gm.lineWant[1]);

        // Turning to 180 faces package 1 where it was let go. Then look -90 brings the heading
        // back to 90, over drop zone 1, which belongs to counter 1.
        string screen = Play("look 90 0\npress Fire1\nlook -90 0\nwait 20");
        Assert.Equal(1, gm.packagesPickedUp);
        Assert.True(requested == null && ghost == null && gm.lineWant[1] == null);
        Assert.Equal(gm.spawnPoint.transform.position, customer.goal);
        Assert.Contains(All<Customer>(), c => c.goal.Equals(gm.line[1].transform.position));
        Assert.Contains("sounds point", screen);
        Play("wait 100");
        Assert.True(customer == null);
    }

    [Fact]
    public void PlayerWalksLooksJumpsGrabsAndLetsGo()
    {
        StartGame();
        Play("wait 450");
        PlayerController player = Object.FindObjectOfType<PlayerController>();
        Carryble[] packages = All<Carryble>();

        Assert.Contains("sounds grab", Play("press Fire1"));
        Assert.Same(packages[1], player.Carrying);
        // While carried, a package is on layer 9 at half alpha. Grabbing another package or
        // letting go gives back layer 0 and full alpha.
        Assert.Equal((9, .5f), Look(packages[1].gameObject));
        // The package keeps 80% of its distance to the carry point each frame.
        Assert.Equal(1.5f + 2.5f * .8f, packages[1].transform.position.z, 3);
        Play("look 180 0\npress Fire1");
        Assert.Same(packages[0], player.Carrying);
        Assert.Equal((0, 1f), Look(packages[1].gameObject));
        Play("press Fire2");
        Assert.Null(player.Carrying);
        Assert.Equal((0, 1f), Look(packages[0].gameObject));

        Play("walk 1 0 10\nlook 0 10");
        // Facing 180, ten frames at MovementSpeed 4 move the player 10 × 0.02 × 4 = 0.8 along -z.
        Assert.Equal(-.8f, player.transform.position.z, 3);
        Assert.Equal(0, player.transform.forward.y, 3);
        // Mouse Y tilts only the camera, and 0.17 is just under sin 10°, which is about 0.174.
        Assert.True(player.Camera.transform.forward.y > .17f);

        Play("press Jump");
        Assert.Equal(player.JumpPower, player.RidgetBody.velocity.y);
        player.RidgetBody.velocity = Vector3.zero;
        // The player stands 0.1 above the ground's top face, which is more than the new reach of
        // 0.05.
        player.legReach = .05f;
        Play("press Jump");
        Assert.Equal(0, player.RidgetBody.velocity.y);
        Play("key m");
        Assert.Equal(0, Engine.sceneIndex);
    }

    [Fact]
    public void WaitingTooLongCostsOneLifeOnceUntilTheGameEnds()
    {
        StartGame();
        gm.currentWaitMax = 4;
        // The first customer is served just before its limit and walks away without cost.
        HandleFirstDropOff();
        Play("wait 100");
        Assert.Equal(3, gm.lives);
        // The second customer's limit runs out at about frame 500, and the third's wait restarts.
        Play("wait 150");
        Assert.Equal(2, gm.lives);
        Assert.True(All<Customer>()[0].mad);
        Assert.True(All<Customer>()[1].waitTimer < 2);

        Play("wait 400");
        Assert.Equal(0, gm.lives);
        Assert.Equal("Fianl Score: 1", gm.UIEndScreenText.text);
        Assert.True(gm.UIEndScreen.activeSelf);
        Assert.Equal(CursorLockMode.None, Cursor.lockState);
        Play("click gotoMain");
        Assert.Equal(0, Engine.sceneIndex);
    }

    [Fact]
    public void ScreenShowsEachLineWithItsBarAndTheLives()
    {
        StartGame();
        // Each command prints a screen line and then a player line, so the screen lines fall at 0,
        // 2 and 4. StartGame has already run one frame, so the counts read 2, 301 and 2101.
        string[] lines = Play("wait 1\nwait 299\nwait 1800").Split('\n');
        Assert.StartsWith("frame 2 scene 1 | Lives: 3 | Packages handled: 0 | Current: None [200] | Current: None [200]", lines[0]);
        Assert.StartsWith("frame 301 scene 1 | Lives: 3 | Packages handled: 0 | Current: None [200] | Current: Dropping off [183]", lines[2]);
        Assert.StartsWith("frame 2101 scene 1 | Lives: 2 |", lines[4]);
        Assert.Equal(0, gm.UIPanel[1].sizeDelta.x);
    }

    [Fact]
    public void MusicAndCityStartWithTheGame()
    {
        StartGame();
        // The clip names appear in the order they were played during that first frame.
        Assert.Contains("sounds music city", Play("wait 1"));
    }
}
