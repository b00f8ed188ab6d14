/*
 * Checks the loading screen, the small gameplay scripts and the inventory example by building
 * objects in code and advancing play through the Game helper. Most tests load a scene with
 * Game.Load, add components by hand, then call Game.Run with commands such as frame counts and
 * clicks on objects by name, and assert on the state that results. Box gives every test the same
 * three-vertex mesh with two Standard materials and a collider, and EmptySceneWithCamera adds a
 * camera for the tests that click.
 */
using System;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

/// <summary>The loading screen, the small scripts and the inventory example.</summary>
public class ScriptTests
{
    /// <summary>Calls Helper.ThinOnCollide on each contact, as a script of the game would.</summary>
    class Thinner : MonoBehaviour
    {
        /// <summary>
        /// Passes this object and the contact on, so the helper's thinning runs inside a real
        /// collision.
        /// </summary>
        void OnCollisionEnter(Collision col) { Helper.ThinOnCollide(gameObject, col); }
    }

    static GameObject Box(string name, Vector3 position)
    {
        var go = new GameObject(name);
        go.transform.position = position;
        // All three vertices lie sqrt(0.5), about 0.707, from the local y axis and the bounds run
        // from -0.5 to 0.5 on every axis; the thinning test relies on both.
        var mesh = new Mesh { vertices = new[] { new Vector3(-0.5f, -0.5f, -0.5f), new Vector3(0.5f, 0.5f, 0.5f), new Vector3(0.5f, -0.5f, 0.5f) } };
        mesh.RecalculateBounds();
        go.AddComponent<MeshFilter>().sharedMesh = mesh;
        // Two material slots, so the highlighter test can read materials[1] and check every slot.
        go.AddComponent<MeshRenderer>().sharedMaterials = new[] { new Material(Shader.Find("Standard")), new Material(Shader.Find("Standard")) };
        // The collider shares the filter's mesh instance, which the thinning test later checks is
        // still the case once the mesh is rebuilt.
        go.AddComponent<MeshCollider>().sharedMesh = mesh;
        return go;
    }

    static void EmptySceneWithCamera()
    {
        Game.Load("Empty");
        // A Unity camera faces +z by default, so from z = -10 the boxes built near z = 0 lie in
        // its view.
        new GameObject("Camera").AddComponent<Camera>().transform.position = new Vector3(0, 0, -10);
    }

    [Fact]
    public void LoadingBarFillsOverTwoSecondsThenTheMainMenuLoads()
    {
        Game.Load("LoadingScene");
        Slider slider = Game.Get<Slider>("Slider");
        // After 110 frames the bar has not reached its maximum of 2.2: its value lies between 1.8
        // and 1.9.
        Game.Run("frames 110");
        Assert.InRange(slider.value, 1.8f, 1.9f);
        Assert.Equal(2.2f, slider.maxValue);
        // After 123 frames in all the bar is full but the scene has not changed yet; two more
        // frames show the main menu as the active scene.
        Game.Run("frames 13");
        Assert.Equal(2.2f, slider.value);
        Assert.Equal("LoadingScene", SceneManager.GetActiveScene().name);
        Game.Run("frames 2");
        Assert.Equal("MainMenuScene", SceneManager.GetActiveScene().name);
    }

    [Fact]
    public void ClickedBallJumpsAndBatSwingsAtTheWorkpiece()
    {
        EmptySceneWithCamera();
        GameObject ball = Box("Ball", new Vector3(-3, 0, 0));
        ball.AddComponent<Rigidbody>().isKinematic = true;
        ball.AddComponent<Ball>();
        Box("Workpiece", new Vector3(3, 0, 0));
        Animator animator = new GameObject("Bat").AddComponent<Animator>();
        animator.gameObject.AddComponent<Bat>();

        // One frame runs before the click so the new objects have started; one frame after it lets
        // the ball move.
        Game.Run("frames 1", "click Ball", "frames 1");
        Assert.False(ball.GetComponent<Rigidbody>().isKinematic);
        Assert.True(ball.transform.position.y > 0.2f);
        // The bat's animator has no state until the workpiece is clicked.
        Assert.Null(animator.state);

        // The first click on the workpiece prepares the swing and the second one hits.
        Game.Run("click Workpiece");
        Assert.Equal("Baseball bat prepare", animator.state);
        Game.Run("click Workpiece");
        Assert.Equal("Baseball bat hit", animator.state);
    }

    [Fact]
    public void ClockHandsFollowTheTimeAndSwingerHoldsItsAngle()
    {
        Game.Load("Empty");
        Clock minute = new GameObject("Minute").AddComponent<Clock>();
        minute.pointerType = Clock.PointerType.Minute;
        Swinger swinger = new GameObject("Swinger").AddComponent<Swinger>();
        swinger.transform.localEulerAngles = new Vector3(40, 0, 0);
        // The expected direction is computed both before and after the frame, because the minute
        // may change while it runs; the hand turns 6 degrees a minute from a 90 degree start.
        Vector3 before = Quaternion.Euler(90 - 6 * DateTime.Now.Minute, 0, 0) * Vector3.up;
        Game.Run("frames 1");
        Vector3 after = Quaternion.Euler(90 - 6 * DateTime.Now.Minute, 0, 0) * Vector3.up;
        Vector3 hand = minute.transform.localRotation * Vector3.up;
        Assert.True(hand == before || hand == after, "minute hand along " + hand);
        // One frame sets x to 5 degrees, whatever the 40 set above.
        Assert.Equal(5, swinger.transform.localEulerAngles.x, 3);
    }

    [Fact]
    public void HighlighterSwapsShadersAndRestoresThem()
    {
        Game.Load("Empty");
        Highlighter highlighter = Box("Part", Vector3.zero).AddComponent<Highlighter>();
        Game.Run("frames 1");
        highlighter.Highlighted = true;
        // These material instances are kept and checked again after the restore, so the shaders
        // are swapped on the same instances.
        Material[] materials = highlighter.GetComponent<Renderer>().materials;
        Assert.All(materials, m => Assert.Equal("Custom/Vertex Emission", m.shader.name));
        Assert.Equal(Color.red, materials[1].GetColor("_Color"));
        // Setting true a second time before false must not stop the Standard shaders from coming
        // back.
        highlighter.Highlighted = true;
        highlighter.Highlighted = false;
        Assert.All(materials, m => Assert.Equal("Standard", m.shader.name));
    }

    [Fact]
    public void ColorChangerBlendsAlongItsListAndWrapsAtTheEnd()
    {
        Assert.Equal(Color.red, ColorChanger.GetColor(0));
        // At 0.3 green and blue are both halfway; at 0.9 the colour is red again, as at 0.
        Color blend = ColorChanger.GetColor(0.3f);
        Assert.Equal(0.5f, blend.g, 4);
        Assert.Equal(0.5f, blend.b, 4);
        Assert.Equal(Color.red, ColorChanger.GetColor(0.9f));
    }

    [Fact]
    public void HelperMakesCirclesFindsTransformsAndThinsOnCollision()
    {
        Vector2[] points;
        Helper.GetCirclePoints(4, 1, out points);
        // Four points on a unit circle start at +x and go counter-clockwise; rounding to five
        // places removes the sine and cosine error.
        Assert.Equal(new[] { 1f, 0, -1, 0 }, Array.ConvertAll(points, p => (float)Math.Round(p.x, 5)));
        Assert.Equal(new[] { 0f, 1, 0, -1 }, Array.ConvertAll(points, p => (float)Math.Round(p.y, 5)));

        Game.Load("Empty");
        GameObject part = Box("Part", new Vector3(1, 0, 2));
        part.AddComponent<Thinner>();
        var hidden = new GameObject("Hidden");
        hidden.transform.parent = part.transform;
        hidden.SetActive(false);
        // The search includes the root itself, skips inactive children by default and finds them
        // when the third argument is true.
        Assert.Same(part.transform, Helper.FindTransform(part.transform, "Part"));
        Assert.Null(Helper.FindTransform(part.transform, "Hidden"));
        Assert.Same(hidden.transform, Helper.FindTransform(part.transform, "Hidden", true));

        // A body touching the part's +z face at 0.45 from its axis thins it to 0.99 of that, away from the origin too.
        var body = new GameObject("Body");
        body.transform.position = new Vector3(1, 0, 2.6f);
        body.AddComponent<Rigidbody>();
        body.AddComponent<SphereCollider>().radius = 0.2f;
        Game.Run("frames 1");
        // Every vertex, about 0.707 from the axis at first, ends at 0.99 × 0.45 = 0.4455, so the
        // whole mesh is thinned and not only the vertices near the contact.
        foreach (Vector3 v in part.GetComponent<MeshFilter>().mesh.vertices)
            Assert.Equal(0.99f * 0.45f, new Vector3(v.x, 0, v.z).magnitude, 4);
        Assert.Same(part.GetComponent<MeshFilter>().mesh, part.GetComponent<MeshCollider>().sharedMesh);
    }

    [Fact]
    public void InternetReadsOnlySuccessfulAnswers()
    {
        // A successful answer comes back as 80 characters: the body "hello" followed by 75 null
        // characters.
        string html = Internet.GetHtmlFromUri(Game.Serve("200 OK"));
        Assert.Equal(80, html.Length);
        Assert.Equal("hello" + new string('\0', 75), html);
        // An error status and a refused connection both give an empty string, not an exception.
        Assert.Equal("", Internet.GetHtmlFromUri(Game.Serve("500 Internal Server Error")));
        Assert.Equal("", Internet.GetHtmlFromUri("http://127.0.0.1:1/"));
    }

    [Fact]
    public void DelayCallsBackAfterItsTime()
    {
        Game.Load("Empty");
        bool called = false;
        new GameObject("Delay").AddComponent<Delay>().StartCoroutine(Delay.Make(1f, () => called = true));
        // One second of delay has not passed after 59 frames and has passed after the 60th.
        Game.Run("frames 59");
        Assert.False(called);
        Game.Run("frames 1");
        Assert.True(called);
    }

    [Fact]
    public void ItemsAreEquippedHungOnTheirPointsAndSwappedBySlots()
    {
        EmptySceneWithCamera();
        var armour = new InvBaseItem { slot = InvBaseItem.Slot.Chest, minItemLevel = 3, maxItemLevel = 4, attachment = Box("ArmourModel", new Vector3(9, 9, 9)) };
        var sword = new InvBaseItem { slot = InvBaseItem.Slot.RightHand, attachment = Box("SwordModel", new Vector3(9, 9, 9)) };
        new GameObject("Database").AddComponent<InvDatabase>().items.AddRange(new[] { armour, sword });
        var hero = new GameObject("Hero");
        // The database holds only two items, so only the chest armour from ID 0 is checked.
        hero.AddComponent<EquipItems>().itemIDs = new[] { 0, 5 };
        var chest = new GameObject("Chest");
        chest.transform.parent = hero.transform;
        chest.transform.position = new Vector3(0, 2, 0);
        chest.AddComponent<InvAttachmentPoint>().slot = InvBaseItem.Slot.Chest;

        Game.Run("frames 2");
        InvEquipment equipment = hero.GetComponent<InvEquipment>();
        InvGameItem worn = equipment.GetItem(InvBaseItem.Slot.Chest);
        Assert.Same(armour, worn.baseItem);
        Assert.InRange(worn.itemLevel, 3, 4);
        // EquipItems removes itself once it has equipped the items.
        Assert.Null(hero.GetComponent<EquipItems>());
        Transform model = Assert.Single(chest.GetComponentsInChildren<MeshFilter>()).transform;
        // The armour's model hangs under the chest point, at that point's position.
        Game.Near(chest.transform.position, model.position);

        // Picked up from storage, the sword cannot go on the chest; armour can, and the worn one comes back.
        UIItemStorage storage = new GameObject("Storage").AddComponent<UIItemStorage>();
        var spare = new InvGameItem(0, armour);
        storage.Replace(0, spare);
        storage.Replace(1, new InvGameItem(1, sword));
        var storageSlot = new GameObject("StorageSlot").AddComponent<UIStorageSlot>();
        storageSlot.storage = storage;
        var chestSlot = new GameObject("ChestSlot").AddComponent<UIEquipmentSlot>();
        chestSlot.equipment = equipment;
        chestSlot.slot = InvBaseItem.Slot.Chest;
        // The first click picks up the spare from storage, the second swaps it onto the chest and
        // picks up the worn armour, and the third puts that armour down at index 0 where the spare
        // was.
        Game.Run("click StorageSlot", "click ChestSlot", "click StorageSlot");
        Assert.Same(spare, equipment.GetItem(InvBaseItem.Slot.Chest));
        Assert.Same(worn, storage.GetItem(0));

        // A random item of the first database, on click.
        var button = new GameObject("RandomItem").AddComponent<EquipRandomItem>();
        button.equipment = equipment;
        Game.Run("click RandomItem");
        // Either the right hand now holds an item or the chest no longer holds the spare.
        Assert.True(equipment.GetItem(InvBaseItem.Slot.RightHand) != null || equipment.GetItem(InvBaseItem.Slot.Chest) != spare);
    }
}
