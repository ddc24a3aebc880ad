/*
 * Plays the game frame by frame through the host's scene, with typed commands for mouse, axes,
 * jump and frame counts. The tests check the swipe line and its sounds, cutting and the cut list,
 * the title's fade, the player's walking, jumping and cutscene lock, the townsperson's dialogue,
 * the speech bubble, the cursor and the sprite's mesh.
 */
using System.Linq;
using UnityEngine;
using Xunit;

// What the game does, played through the host's scene with typed input, as the start plays it.
public class PlayTests
{
    readonly Scene scene = new Scene();

    /// <summary>
    /// Names in the list's order, so the tests check order as well as membership.
    /// </summary>
    static string[] CutList() => Cut.cutList.Select(c => c.name).ToArray();

    [Fact]
    public void SwipeSlicesWhatStandsOnTheLine()
    {
        scene.Play("mouse 400 500 down");
        // A held drag from (400, 500) to (400, 100): the line starts at the press, is 5 wide and
        // 400 long, and turns 180 degrees to point down.
        scene.Play("mouse 400 100 down");
        RectTransform line = scene.cut.cutImg.rectTransform;
        Assert.Equal(new Vector3(400, 500), line.position);
        Assert.Equal(new Vector3(5, 400), (Vector3)line.sizeDelta);
        Assert.Equal(180, line.eulerAngles.z, 3);
        Assert.True(scene.cut.cutting.isPlaying);

        // Releasing ends the swipe. Everything on the line x = 400 is split, and the line is
        // parked off screen.
        scene.Play("mouse 400 100");
        Assert.True(scene.cut.finalCut.isPlaying);
        Assert.False(scene.cut.cutting.isPlaying);
        string[] names = GameObject.all.Where(o => o.GetComponent<MeshFilter>()).Select(o => o.name).ToArray();
        // Objects are listed in creation order, so the new right pieces come after the untouched
        // sprite.
        Assert.Equal(new[] { "Title left", "Crate left", "Sprite", "Title right", "Crate right" }, names);
        Assert.Equal(new[] { "Crate left", "Crate right" }, CutList());
        Assert.Equal(new Vector3(-100, -100), line.position);
    }

    [Fact]
    public void ADragOfAPixelOrTwoCutsNothing()
    {
        scene.Play("mouse 400 300 down");
        // A drag of about 1.4 pixels is too short to count as a swipe: nothing is cut and no sound
        // plays.
        scene.Play("mouse 401 301");
        Assert.False(scene.cut.finalCut.isPlaying);
        Assert.Equal(new[] { "Title", "Crate" }, CutList());
    }

    [Fact]
    public void CuttingTheTitleFadesItAndTakesItOffTheList()
    {
        scene.Play("mouse 400 500 down");
        scene.Play("mouse 400 100");
        Assert.Equal(new[] { "titleCut" }, scene.cameraAnimator.triggers);
        Assert.DoesNotContain("Title left", CutList());
        Assert.Null(GameObject.all.Single(o => o.name == "Title right").GetComponent<Cutable>());
        // The title's alpha is 0.9 before any cut. It is 0.7 right after the cut and reaches 0
        // after eight more frames.
        Assert.Equal(0.7f, scene.title.GetComponent<TextMesh>().color.a, 4);
        scene.Play("frames 8");
        Assert.Equal(0, scene.title.GetComponent<TextMesh>().color.a);
    }

    [Fact]
    public void ASwipeThatMissesTheTitleLeavesIt()
    {
        scene.Play("mouse 100 50 down");
        scene.Play("mouse 700 50");
        // Any swipe long enough plays the final cut sound, even one that hits nothing.
        Assert.True(scene.cut.finalCut.isPlaying);
        Assert.Empty(scene.cameraAnimator.triggers);
        Assert.Equal(new[] { "Title", "Crate" }, CutList());
        Assert.Equal(0.9f, scene.title.GetComponent<TextMesh>().color.a);
    }

    [Fact]
    public void CutablesJoinAndLeaveTheListWithTheCamerasTrigger()
    {
        scene.Play("");
        Assert.Equal(new[] { "Title", "Crate" }, CutList());
        // At z = 10 the crate is out of the camera's trigger and leaves the list after one frame;
        // moving it back returns it.
        scene.crate.transform.position = new Vector3(0, 1, 10);
        scene.Play("");
        Assert.Equal(new[] { "Title" }, CutList());
        scene.crate.transform.position = new Vector3(0, 1, 0);
        scene.Play("");
        Assert.Equal(new[] { "Title", "Crate" }, CutList());
        // Turning the crate off takes it off the list at once, with no frame, because
        // SetActive(false) sends OnDisable.
        scene.crate.SetActive(false);
        Assert.Equal(new[] { "Title" }, CutList());
        scene.crate.SetActive(true);
        // A frame after turning it back on returns the crate to the list, so the Destroy check
        // starts from a listed crate.
        scene.Play("");
        Object.Destroy(scene.crate);
        Assert.Equal(new[] { "Title" }, CutList());
    }

    [Fact]
    public void FocusFollowsThePlayerAndTheGameMixIsTransitionedTo()
    {
        scene.Play("");
        // The game snapshot is transitioned to with a time of 5 on the first frame.
        Assert.Equal(5, scene.snapGame.lastTransitionTime);
        scene.Play("v 1 frames 4");
        // The focus is read after one more frame, so it comes from the player's position after the
        // walk.
        scene.Play("");
        Assert.Equal(Vector3.Distance(scene.mainCamera.transform.position, scene.player.transform.position), scene.depth.focusDistance.value, 4);
        Assert.True(scene.depth.focusDistance.value > 11);
    }

    [Fact]
    public void AxesWalkTheMirroredPlayerAndJumpWaitsForLanding()
    {
        scene.Play("");
        Transform player = scene.player.transform;
        Vector3 away = player.position - scene.mainCamera.transform.position;
        // The player faces away from the camera on the ground plane: the dot product of the two
        // unit directions is 1.
        Assert.Equal(1, Vector3.Dot(player.forward, new Vector3(away.x, 0, away.z).normalized), 4);
        Vector3 start = player.position;
        scene.Play("h -1");
        // One frame of h = -1 moves the player 0.25 units, mirrors it through x scale -1 and sets
        // isWalking; an idle frame clears it.
        Assert.Equal(0.25f, Vector3.Distance(start, player.position), 4);
        Assert.Equal(-1, player.localScale.x);
        Assert.True(scene.playerAnimator.GetBool("isWalking"));
        scene.Play("");
        Assert.False(scene.playerAnimator.GetBool("isWalking"));

        scene.Play("jump");
        // A second jump while in the air is ignored: one trigger, and isGrounded stays false until
        // eight frames later.
        scene.Play("jump");
        Assert.Equal(new[] { "jump" }, scene.playerAnimator.triggers);
        Assert.False(scene.playerAnimator.GetBool("isGrounded"));
        scene.Play("frames 8");
        Assert.True(scene.playerAnimator.GetBool("isGrounded"));
        scene.Play("jump");
        Assert.Equal(2, scene.playerAnimator.triggers.Count);

        scene.Play("frames 10");
        // While inCine is set, axis and jump input are ignored.
        scene.player.GetComponent<Controller>().inCine = true;
        start = player.position;
        scene.Play("h 1 jump");
        Assert.Equal(start, player.position);
        Assert.Equal(2, scene.playerAnimator.triggers.Count);
    }

    [Fact]
    public void TheTownspersonWalksThePlayerToTheSpotOnce()
    {
        // The crate is moved to x = 6, and on its own that frame raises no dialogue.
        scene.crate.transform.position = new Vector3(6, 1, 0);
        scene.Play("");
        Assert.Empty(scene.cameraAnimator.triggers);

        // At x = 4.6 the dialogue starts: the camera gets "dialog", and the player is locked and
        // walked.
        scene.player.transform.position = new Vector3(4.6f, 0, 0);
        scene.Play("");
        Assert.Equal(new[] { "dialog" }, scene.cameraAnimator.triggers);
        Assert.True(scene.player.GetComponent<Controller>().inCine);
        Assert.True(scene.playerAnimator.GetBool("isWalking"));
        // Input is ignored while the player is walked to (5, 0, -2). The lock lasts 12 more frames
        // after it arrives.
        scene.Play("h 1 frames 30");
        Assert.Equal(new Vector3(5, 0, -2), scene.player.transform.position);
        Assert.False(scene.playerAnimator.GetBool("isWalking"));
        Assert.True(scene.player.GetComponent<Controller>().inCine);
        scene.Play("frames 12");
        Assert.False(scene.player.GetComponent<Controller>().inCine);

        scene.player.transform.position = new Vector3(6, 0, 0);
        // Standing by the townsperson again starts no second dialogue.
        scene.Play("");
        Assert.Single(scene.cameraAnimator.triggers);
    }

    [Fact]
    public void TheBubbleShowsWhileTheDialogueCameraIsLive()
    {
        scene.Play("");
        Assert.False(scene.bubble.activeSelf);
        scene.cameraAnimator.SetTrigger("dialog");
        scene.Play("");
        // The bubble shows while the camera animator holds the dialog trigger, and hides the frame
        // after it is cleared.
        Assert.True(scene.bubble.activeSelf);
        scene.cameraAnimator.triggers.Clear();
        scene.Play("");
        Assert.False(scene.bubble.activeSelf);
    }

    [Fact]
    public void TheCursorFollowsTheMouseAndHidesTheSystemOne()
    {
        // Made visible first, so the check shows the game hid it.
        Cursor.visible = true;
        scene.Play("mouse 120 340");
        Assert.Equal(new Vector3(120, 340), scene.cursor.transform.position);
        Assert.False(Cursor.visible);
    }

    [Fact]
    public void TheSpriteIsShownAsAMeshThatFollowsIt()
    {
        scene.Play("");
        Sprite idle = scene.sprite.GetComponent<SpriteRenderer>().sprite;
        Mesh mesh = scene.sprite.GetComponent<MeshFilter>().mesh;
        Material material = scene.sprite.GetComponent<MeshRenderer>().material;
        Assert.Equal("Sprite", material.name);
        Assert.Same(idle.texture, material.mainTexture);
        // The mesh copies the sprite's vertices, UVs and triangles. Its normals face -z, and its
        // bounds are 1 by 1.
        Assert.Equal(idle.vertices.Select(v => (Vector3)v), mesh.vertices);
        Assert.Equal(idle.uv, mesh.uv);
        Assert.Equal(idle.triangles.Select(t => (int)t), mesh.triangles);
        Assert.All(mesh.normals, n => Assert.Equal(new Vector3(0, 0, -1), n));
        Assert.Equal(new Vector3(1, 1, 0), mesh.bounds.size);

        scene.Play("h 1");
        scene.Play("h 1");
        Assert.Equal("walk", material.mainTexture.name);
        // The mesh is read again after the walk sprite is shown: it is rebuilt from that sprite,
        // with 6 vertices.
        Assert.Equal(6, scene.sprite.GetComponent<MeshFilter>().mesh.vertices.Length);
    }
}
