// Issue 9: the animation and effect components run by themselves from their engine messages or
// from the calls the screens make, one scene-like setup per group.
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// Each test builds its scene by hand, drives time through Game.seconds, Game.frames and
/// Game.until, and then checks the resulting scales, alphas, positions and materials.
/// </summary>
public class AnimationAndEffectTests
{
    /// <summary>
    /// Runs before every test, because xUnit creates a fresh instance for each one.
    /// </summary>
    public AnimationAndEffectTests() { Game.reset(); }

    /// <summary>
    /// A straight line from (0,0) to (1,1), so an animation's progress equals its time fraction:
    /// halfway through, the value is halfway.
    /// </summary>
    static readonly AnimationCurve linear = AnimationCurve.Linear(0, 0, 1, 1);

    /// <summary>A component on an inactive UI object, so the scene's fields are set before Awake and OnEnable.</summary>
    static T inactive<T>(string name) where T : Component
    {
        var go = new GameObject(name, typeof(RectTransform));
        go.SetActive(false);
        return go.AddComponent<T>();
    }

    static void trigger(Component component, string value)
    {
        // Reads the current "trigger" value only to learn its enum type, then parses the given
        // name into that type. This lets one helper serve every component, whatever its trigger
        // enum is. Enum.Parse throws if the name isn't a member.
        Game.set(component, "trigger", Enum.Parse(Game.get(component, "trigger").GetType(), value));
    }

    static MeshRenderer block(string name, Material material, Transform parent, Vector3 position)
    {
        var go = new GameObject(name, typeof(MeshFilter), typeof(MeshRenderer));
        go.transform.SetParent(parent, false);
        go.transform.position = position;
        // One triangle with vertices (-0.5,0,0), (0.5,0,0) and (0,0,0.5) in local space. The depot
        // test counts on these three vertices per block and on the third one being (0,0,0.5).
        go.GetComponent<MeshFilter>().sharedMesh = new Mesh { vertices = new[] { new Vector3(-0.5f, 0, 0), new Vector3(0.5f, 0, 0), new Vector3(0, 0, 0.5f) }, triangles = new[] { 0, 1, 2 } };
        go.GetComponent<MeshRenderer>().sharedMaterial = material;
        return go.GetComponent<MeshRenderer>();
    }

    /// <summary>
    /// The name set here is what the depot's combined children are looked up by, as in "Combined
    /// mesh for Grass".
    /// </summary>
    static Material material(string name) { return new Material(Shader.Find("Standard")) { name = name }; }

    /// <summary>A level's camera looking down on the ground under a pivot, with its InputHandler and an EventSystem.</summary>
    static Camera levelCamera()
    {
        new GameObject("EventSystem", typeof(EventSystem));
        var go = new GameObject("Main Camera", typeof(Camera)) { tag = "MainCamera" };
        go.transform.SetParent(new GameObject("Pivot").transform);
        // Ten units above the origin and turned 90° about X, the orthographic camera looks
        // straight down, so WorldToScreenPoint of a ground point lands right above it.
        go.transform.position = new Vector3(0, 10, 0);
        go.transform.rotation = Quaternion.Euler(90, 0, 0);
        go.GetComponent<Camera>().orthographic = true;
        // ~0 sets every bit, so the handler's mask covers all layers.
        go.AddComponent<InputHandler>().layer = ~0;
        return go.GetComponent<Camera>();
    }

    /// <summary>A paused train in its group, with a clickable body and its meshes.</summary>
    static Train trainAt(Vector3 position)
    {
        var go = new GameObject("Train");
        go.transform.SetParent(new GameObject("Trains").transform);
        go.transform.position = position;
        var train = go.AddComponent<Train>();
        train.paused = true;
        train.brakeLights = new GameObject[0];
        train.brakeParticles = new ParticleSystem[0];
        train.mesh = new GameObject("Mesh", typeof(AudioSource));
        train.meshes = new GameObject("Meshes");
        train.meshes.transform.SetParent(go.transform, false);
        Game.set(train, "startEvent", new TrainEvent());
        // The outline test expects pointing at this body to select the train's "Trains" parent
        // group rather than the body itself.
        new GameObject("Body", typeof(BoxCollider), typeof(WagonInteract)).transform.SetParent(go.transform, false);
        return train;
    }

    static GameObject pointAt(Camera camera, Vector3 position)
    {
        // Moves the mouse to the screen point of a world position and runs one frame before
        // reading the target. The camera must carry an OutlineEffect.
        Input.mousePosition = camera.WorldToScreenPoint(position);
        Game.frames(1);
        return camera.GetComponent<OutlineEffect>().target;
    }

    [Fact]
    public void fadesAndPopsRunFromTheirTriggersAndCalls()
    {
        var fade = new GameObject("Dialog", typeof(RectTransform)).AddComponent<Fade>();
        var group = fade.GetComponent<CanvasGroup>();
        fade.disableOnFadeOut = true;
        // With disableOnFadeOut, alpha is between 0.3 and 0.7 after 0.25 s, and by 0.55 s it is 0
        // and the object is inactive.
        fade.fadeOut();
        Game.seconds(0.25f);
        Assert.InRange(group.alpha, 0.3f, 0.7f);
        Game.seconds(0.3f);
        Assert.Equal(0, group.alpha);
        Assert.False(fade.gameObject.activeSelf);
        fade.fadeIn();
        Game.seconds(0.6f);
        Assert.Equal(1, group.alpha);
        // Alpha is still 1 after 0.4 s, and the object is inactive by 1.1 s.
        fade.perform(0.5f, true, true);
        Game.seconds(0.4f);
        Assert.Equal(1, group.alpha);
        Game.seconds(0.7f);
        Assert.False(fade.gameObject.activeSelf);

        var drop = inactive<DropIn>("Title");
        var dropGroup = drop.gameObject.AddComponent<CanvasGroup>();
        // The trigger and the 0.2 s delay are set while the object is inactive, so they hold when
        // it activates. Alpha is still 0 at 0.2 s and near 1 at 0.8 s.
        trigger(drop, "Start");
        Game.set(drop, "delay", 0.2f);
        drop.gameObject.SetActive(true);
        Game.seconds(0.2f);
        Assert.Equal(0, dropGroup.alpha);
        Game.seconds(0.6f);
        Assert.InRange(dropGroup.alpha, 0.95f, 1f);

        // Starts at alpha 0, and the two waits require a full cycle: up past 0.5 and back to
        // exactly 0.
        var shimmer = new GameObject("Shine").AddComponent<Shimmer>().GetComponent<CanvasGroup>();
        Assert.Equal(0, shimmer.alpha);
        Game.until(() => shimmer.alpha > 0.5f);
        Game.until(() => shimmer.alpha == 0);

        var pop = inactive<Pop>("Popup");
        int pops = 0;
        var onPop = new UnityEvent();
        onPop.AddListener(() => pops++);
        Game.set(pop, "onPop", onPop);
        Game.set(pop, "curve", linear);
        // The falling curve drives the shrink. Scale is zero right after activation and one after
        // 0.6 s.
        Game.set(pop, "inverseCurve", AnimationCurve.Linear(0, 1, 1, 0));
        trigger(pop, "OnEnable");
        pop.gameObject.SetActive(true);
        Assert.Equal(Vector3.zero, pop.transform.localScale);
        Game.seconds(0.6f);
        Assert.Equal(Vector3.one, pop.transform.localScale);
        // Hiding shrinks the pop to zero and deactivates it. onPop has then fired twice, once for
        // the show and once for the hide.
        pop.setObjectActive(false);
        Game.seconds(0.6f);
        Assert.False(pop.gameObject.activeSelf);
        Assert.Equal(Vector3.zero, pop.transform.localScale);
        Assert.Equal(2, pops);
        pop.setObjectActive(true);
        Game.seconds(0.6f);
        Assert.Equal(Vector3.one, pop.transform.localScale);
        // With false as the second argument, the object is inactive at once, without any time
        // passing.
        pop.setObjectActive(false, false);
        Assert.False(pop.gameObject.activeSelf);

        var badge = Game.pop(inactive<Pop>("Badge").gameObject);
        // With useInitialScale and a starting scale of 2, a hide followed by a show returns the
        // badge to 2 rather than 1.
        Game.set(badge, "useInitialScale", true);
        badge.transform.localScale = Vector3.one * 2;
        badge.gameObject.SetActive(true);
        Game.frames(1);
        badge.setObjectActive(false);
        Game.seconds(0.6f);
        Assert.False(badge.gameObject.activeSelf);
        badge.setObjectActive(true);
        Game.seconds(0.6f);
        Assert.Equal(Vector3.one * 2, badge.transform.localScale);

        var pulse = inactive<Pulse>("Chest glow");
        trigger(pulse, "Start");
        // With base scale 2, x is near 2.2 at 0.8 s and back within 2 to 2.01 at 2.35 s.
        Game.set(pulse, "baseScale", new Vector3(2, 2, 2));
        pulse.gameObject.SetActive(true);
        Game.seconds(0.8f);
        Assert.InRange(pulse.transform.localScale.x, 2.19f, 2.21f);
        Game.seconds(1.55f);
        Assert.InRange(pulse.transform.localScale.x, 2f, 2.01f);
    }

    [Fact]
    public void slidesMoveTheirRectsToTheirTargetsAndBack()
    {
        var canvas = new GameObject("Canvas", typeof(RectTransform)).transform;
        var panel = new GameObject("Stats", typeof(RectTransform)).AddComponent<PanelMove>();
        var rect = (RectTransform)panel.transform;
        Game.set(panel, "rect", rect);
        Game.set(panel, "curve", linear);
        panel.duration = 0.5f;
        var layout = (RectTransform)new GameObject("Side layout", typeof(RectTransform)).transform;
        layout.anchoredPosition = new Vector2(-20, 40);
        layout.anchorMin = new Vector2(1, 0);
        layout.anchorMax = Vector2.one;
        layout.pivot = new Vector2(1, 0.5f);
        // Nothing moves during the first 0.15 s of the 0.2 s delay. By 0.85 s the rect has the
        // layout's anchored position, both anchors and pivot.
        panel.perform(layout, 0.2f);
        Game.seconds(0.15f);
        Assert.Equal(Vector2.zero, rect.anchoredPosition);
        Game.seconds(0.7f);
        Assert.Equal(layout.anchoredPosition, rect.anchoredPosition);
        Assert.Equal(layout.anchorMin, rect.anchorMin);
        Assert.Equal(layout.anchorMax, rect.anchorMax);
        Assert.Equal(layout.pivot, rect.pivot);

        var tip = inactive<Move>("Tip");
        tip.transform.SetParent(canvas, false);
        trigger(tip, "OnEnable");
        Game.set(tip, "curve", linear);
        tip.target = new Vector2(0, -200);
        // The tip reaches (0,-200) within 0.6 s of activation, and perform(0, true) then brings it
        // back to zero.
        tip.gameObject.SetActive(true);
        Game.seconds(0.6f);
        Assert.Equal(new Vector2(0, -200), ((RectTransform)tip.transform).anchoredPosition);
        tip.perform(0, true);
        Game.seconds(0.6f);
        Assert.Equal(Vector2.zero, ((RectTransform)tip.transform).anchoredPosition);

        var goal = new GameObject("Coin counter", typeof(RectTransform)).transform;
        goal.SetParent(canvas, false);
        goal.localPosition = new Vector3(300, 100, 0);
        var coin = new GameObject("Coin", typeof(RectTransform)).AddComponent<Move>();
        coin.transform.SetParent(canvas, false);
        trigger(coin, "Start");
        Game.set(coin, "curve", linear);
        // The coin has a Start trigger and only a target transform. It ends at the goal's
        // (300,100) as its anchored position, with both sharing the canvas as parent.
        coin.targetTransform = (RectTransform)goal;
        Game.seconds(0.7f);
        Assert.Equal(new Vector2(300, 100), ((RectTransform)coin.transform).anchoredPosition);

        var bar = (RectTransform)new GameObject("Toolbar", typeof(RectTransform)).transform;
        bar.anchoredPosition = new Vector2(0, 50);
        var showHide = bar.gameObject.AddComponent<ShowHide>();
        Game.set(showHide, "hidePosition", new Vector2(0, -100));
        Game.set(showHide, "curve", linear);
        // hide(false) jumps straight to (0,-100). show(true, 0.2) waits 0.2 s and then returns the
        // bar to (0,50), where it stood when ShowHide was added.
        showHide.hide(false);
        Assert.Equal(new Vector2(0, -100), bar.anchoredPosition);
        showHide.show(true, 0.2f);
        Game.seconds(0.15f);
        Assert.Equal(new Vector2(0, -100), bar.anchoredPosition);
        Game.seconds(0.6f);
        Assert.Equal(new Vector2(0, 50), bar.anchoredPosition);
    }

    [Fact]
    public void greyscaleAndOutlinesMarkOnlyTheirTargets()
    {
        var grass = material("Grass");
        var world = new GameObject("World").AddComponent<GreyifyAnimation>();
        world.curve = linear;
        var hills = new[] { block("Hill", grass, world.transform, new Vector3(0, 0, 30)), block("Hill", grass, world.transform, new Vector3(3, 0, 30)) };
        // After 1.1 s both hills share one new material, not the grass one, with _Greyscale 1, and
        // the component has disabled itself.
        world.animateToGrey();
        Game.seconds(1.1f);
        Assert.Same(hills[0].sharedMaterial, hills[1].sharedMaterial);
        Assert.NotSame(grass, hills[0].sharedMaterial);
        Assert.Equal(1, hills[0].sharedMaterial.GetFloat("_Greyscale"));
        Assert.False(world.enabled);
        // _Greyscale is about 0.5 at 0.7 s, checked to one decimal, and 0 by 1.4 s.
        world.animateToColor(0.2f);
        Game.seconds(0.7f);
        Assert.Equal(0.5f, hills[0].sharedMaterial.GetFloat("_Greyscale"), 1);
        Game.seconds(0.7f);
        Assert.Equal(0, hills[0].sharedMaterial.GetFloat("_Greyscale"));

        var sign = block("Sign", grass, null, new Vector3(0, 0, -30)).gameObject.AddComponent<Greyify>();
        Game.set(sign, "meshRenderer", sign.GetComponent<MeshRenderer>());
        Game.frames(1);
        // The sign gets 0.7 on a material of its own, while the shared grass material stays at 0.
        sign.setGrey(0.7f);
        Assert.Equal(0.7f, sign.GetComponent<MeshRenderer>().sharedMaterial.GetFloat("_Greyscale"));
        Assert.Equal(0, grass.GetFloat("_Greyscale"));

        var camera = levelCamera();
        var outline = camera.gameObject.AddComponent<OutlineEffect>();
        camera.gameObject.AddComponent<OutlineObjectUnderCursor>();
        var train = trainAt(new Vector3(-4, 0, 0));
        var trackSwitch = block("Switch", grass, null, Vector3.zero).gameObject;
        trackSwitch.AddComponent<BoxCollider>();
        trackSwitch.AddComponent<TrackSwitch>();
        var rock = block("Rock", grass, null, new Vector3(4, 0, 0)).gameObject;
        rock.AddComponent<BoxCollider>();
        // Reads the composite material's colour at call time, so each check sees the colour after
        // the latest pointAt.
        Func<Color> color = () => ((Material)Game.get(outline, "compositeMaterial")).GetColor("_Color");
        Assert.Same(train.transform.parent.gameObject, pointAt(camera, train.transform.position));
        // Green for the paused, stopped train; red once it is no longer stopped; yellow for a
        // track switch.
        Assert.Equal(Color.green, color());
        train.stopped = false;
        Assert.Same(train.transform.parent.gameObject, pointAt(camera, train.transform.position));
        Assert.Equal(Color.red, color());
        Assert.Same(trackSwitch, pointAt(camera, trackSwitch.transform.position));
        Assert.Equal(Color.yellow, color());
        // The rock has a collider but no game component, so it gets no target. A train with
        // userControl off gets none either.
        Assert.Null(pointAt(camera, rock.transform.position));
        train.userControl = false;
        Assert.Null(pointAt(camera, train.transform.position));

        var darken = camera.gameObject.AddComponent<DarkenBackgroundEffect>();
        darken.enabled = false;
        var buffer = (RenderTexture)Game.get(outline, "outlineBuffer");
        var animation = new GameObject("Level select").AddComponent<AnimateBackgroundDarken>();
        // Over 60 frames the darken effect turns on, the outline turns off, its buffer no longer
        // counts as alive, and the world becomes the darken target.
        animation.StartCoroutine(animation.animate(world.gameObject, false));
        Game.frames(60);
        Assert.True(darken.enabled);
        Assert.False(outline.enabled);
        Assert.False(buffer);
        Assert.Same(world.gameObject, darken.target);
        var composite = (Material)Game.get(darken, "compositeMaterial");
        // 0.5 scaled by 59/60 is about 0.4917, checked to four decimals.
        Assert.Equal(59 / 60f * 0.5f, composite.GetFloat("_Amount"), 4);
        // Running the animation back over 61 frames turns darken off, destroys its composite
        // material and re-enables the outline.
        animation.StartCoroutine(animation.animate(world.gameObject, true));
        Game.frames(61);
        Assert.False(darken.enabled);
        Assert.False(composite);
        Assert.True(outline.enabled);
    }

    [Fact]
    public void theDepotCombinesItsStaticMeshesPerMaterialAtItsStart()
    {
        levelCamera().gameObject.AddComponent<CameraHandler>();
        Material grass = material("Grass"), rock = material("Rock");
        var scenery = new GameObject("Scenery").transform;
        var hills = new[] { block("Hill", grass, scenery, new Vector3(2, 0, 0)), block("Hill", grass, scenery, new Vector3(-2, 0, 5)) };
        var stone = block("Stone", rock, scenery, new Vector3(0, 0, 3));
        // The sunk block sits at y = -5. Its renderer is disabled with the rest, yet its vertices
        // are not in the grass mesh, which holds only the two hills' six.
        var sunk = block("Sunk", grass, scenery, new Vector3(0, -5, 0));
        var cliff = block("Cliff", rock, scenery, new Vector3(0, 0, 8));
        // 40000 vertices and no triangles. The cliff stays a separate mesh, the last MeshFilter
        // under the depot, and the rock mesh holds only the stone's three vertices.
        cliff.GetComponent<MeshFilter>().sharedMesh = new Mesh { vertices = new Vector3[40000] };
        var train = block("Train", grass, null, Vector3.zero);
        // Only layer 14 scenery is combined and disabled; the "Train" block stays on the default
        // layer and remains enabled.
        foreach (var r in new[] { hills[0], hills[1], stone, sunk, cliff }) r.gameObject.layer = 14;
        var depot = new GameObject("Depot").AddComponent<DepotController>();
        depot.transform.position = new Vector3(10, 0, 0);
        Game.set(depot, "tracks", new DepotTrack[0]);
        Game.set(depot, "trainsController", Data.data().trainsController);
        Game.frames(1);

        var combined = depot.transform.Find("Combined mesh for Grass");
        Assert.Same(grass, combined.GetComponent<MeshRenderer>().sharedMaterial);
        var vertices = combined.GetComponent<MeshFilter>().sharedMesh.vertices;
        Assert.Equal(6, vertices.Length);
        // The depot is at (10,0,0) and the second hill at (-2,0,5), so its third vertex (0,0,0.5)
        // is at (-2,0,5.5) in world space and (-12,0,5.5) in depot space.
        Assert.Equal(depot.transform.InverseTransformPoint(hills[1].transform.TransformPoint(new Vector3(0, 0, 0.5f))), vertices[5]);
        Assert.Equal(3, depot.transform.Find("Combined mesh for Rock").GetComponent<MeshFilter>().sharedMesh.vertices.Length);
        Assert.Equal(40000, depot.GetComponentsInChildren<MeshFilter>().Last().sharedMesh.vertices.Length);
        Assert.False(hills[0].enabled || hills[1].enabled || stone.enabled || sunk.enabled || cliff.enabled);
        Assert.True(train.enabled);
    }

    [Fact]
    public void motionComponentsMoveTurnAndEndByThemselves()
    {
        var camera = levelCamera();
        var train = trainAt(new Vector3(-4, 0, 0));
        var meshes = train.meshes.transform;
        meshes.localEulerAngles = new Vector3(10, 0, 5);
        // The mesh's tilt of (10,0,5) is recorded as the rest pose that the train must return to.
        var rest = meshes.localRotation;
        Game.frames(1);
        // A one-frame click 0.3 units right of the train's centre. Over the next 15 frames the
        // train starts, its meshes tilt by 20 to 25 degrees at most, and they end exactly at rest.
        Input.mousePosition = camera.WorldToScreenPoint(train.transform.position + new Vector3(0.3f, 0, 0));
        Input.Set(0, true);
        Game.frames(1);
        Input.Set(0, false);
        float tilt = 0;
        for (int i = 0; i < 15; i++)
        {
            Game.frames(1);
            tilt = Mathf.Max(tilt, Quaternion.Angle(rest, meshes.localRotation));
        }
        Assert.False(train.stopped);
        Assert.InRange(tilt, 20f, 25.01f);
        Assert.Equal(rest, meshes.localRotation);

        var rig = inactive<Shake>("Camera rig");
        trigger(rig, "OnEnable");
        rig.transform.localPosition = new Vector3(0, 5, 0);
        // The rig activates at (0,5,0). After perform it leaves that spot and is back 0.65 s
        // later.
        rig.gameObject.SetActive(true);
        var trophy = new GameObject("Trophy").AddComponent<FastSpin>();
        Game.set(trophy, "curve", linear);
        var wheel = new GameObject("Wheel").AddComponent<Spinning>();
        var sprites = new[] { new Sprite(), new Sprite() };
        var gamepad = inactive<ImageAnimation>("Gamepad");
        Game.set(gamepad, "image", gamepad.GetComponent<Image>());
        gamepad.switchBetween = sprites;
        // The image swaps sprites every 0.25 s, and the two final waits see both sprites in turn.
        gamepad.changeSpeed = 0.25f;
        gamepad.gameObject.SetActive(true);
        var water = block("Water", material("Water"), null, new Vector3(0, 0, 40));
        // Scrolling gives the water its own material, named "Water (Instance)".
        water.gameObject.AddComponent<ScrollTexture>().scrollSpeed = Vector2.one;
        var lightning = inactive<ThunderAnimation>("Lightning");
        lightning.gameObject.AddComponent<CanvasRenderer>();
        var thunder = lightning.gameObject.AddComponent<AudioSource>();
        // The thunder clip lasts 2 s and the flash 0.5 s. After animate the sound is playing, and
        // alpha is between 0.3 and 0.7 at 0.25 s.
        thunder.clip = new AudioClip { name = "thunder", length = 2 };
        Game.set(lightning, "duration", 0.5f);
        Game.set(lightning, "curve", linear);
        lightning.gameObject.SetActive(true);
        var firework = new GameObject("Firework").AddComponent<Firework>();
        var smoke = new GameObject("Smoke").AddComponent<DestroyAfter>();
        // The smoke object is destroyed within 0.65 s.
        smoke.duration = 0.5f;
        // The object is already inactive when AddComponent returns.
        Assert.False(new GameObject("Hint").AddComponent<DisableOnAwake>().gameObject.activeSelf);
        var toggled = inactive<EnableEvent>("Panel");
        int enables = 0, disables = 0;
        toggled.onEnable.AddListener(() => enables++);
        toggled.onDisable.AddListener(() => disables++);
        toggled.gameObject.SetActive(true);
        // One activation and one deactivation give one enable and one disable event.
        toggled.gameObject.SetActive(false);
        var sunkHouse = new GameObject("House").transform;
        sunkHouse.position = new Vector3(0, -1, 0);
        var house = block("Roof", material("Roof"), sunkHouse, new Vector3(0, -1, 0));
        // The house and its roof sit at y = -1, and after a frame the roof's renderer is off.
        sunkHouse.gameObject.AddComponent<HideOutsideBounds>();
        var scroll = new GameObject("List", typeof(ScrollRect)).AddComponent<FixScrollSpeed>();
        var background = (RectTransform)new GameObject("Background", typeof(RectTransform)).transform;
        background.sizeDelta = new Vector2(90, 50);
        // The background grows from 90 by 50 to 160 by 50; only the width changes.
        background.gameObject.AddComponent<ImageScaleToFillAspect>();
        var stars = new GameObject("Stars").AddComponent<StarParallax>();
        var cloud = new GameObject("Cloud").AddComponent<CloudDisappear>();
        var flash = new GameObject("Flash").AddComponent<FlashBeforeCamera>();
        flash.newXPosition = 50;
        var pond = new GameObject("Pond", typeof(BoxCollider)).AddComponent<Splash>();
        // A 4 by 1 by 4 trigger at (20,0,0). The stone collider at (21,0.5,1) yields a "Splash
        // (Clone)" under the pond at the stone's x and z, with y 0.
        pond.transform.position = new Vector3(20, 0, 0);
        pond.GetComponent<BoxCollider>().size = new Vector3(4, 1, 4);
        pond.GetComponent<BoxCollider>().isTrigger = true;
        var splash = new GameObject("Splash");
        splash.transform.SetParent(Host.assets(), false);
        Game.set(pond, "splashEffect", splash);
        var button = new GameObject("Retry", typeof(Button)).AddComponent<ButtonKey>();
        // Holding Return for one frame clicks the button exactly once.
        Game.set(button, "key", KeyCode.Return);
        int clicks = 0;
        button.GetComponent<Button>().onClick.AddListener(() => clicks++);
        var fps = new GameObject("FPS", typeof(Text)).AddComponent<FPSLabel>();
        Game.set(fps, "label", fps.GetComponent<Text>());
        var music = new GameObject("Music", typeof(AudioSource)).AddComponent<MusicPlayer>();
        music.defeatSound = new AudioClip { name = "defeat", length = 3 };
        var player = music.GetComponent<AudioSource>();
        player.loop = true;
        var car = new GameObject("Car", typeof(Rigidbody)).AddComponent<ExampleWheelController>();
        // With acceleration 2 and the up arrow held, the body's torque is (-2,0,0) and its max
        // angular velocity is 100.
        car.acceleration = 2;
        car.motionVectorRenderer = block("Blur", material("Blur"), car.transform, Vector3.zero);
        Game.frames(1);

        rig.perform();
        trophy.startSpinning();
        lightning.animate();
        stars.startParallax();
        cloud.animate();
        flash.flashObject(stars.gameObject);
        // flashObject places the stars at x = 50 at once.
        Assert.Equal(50, stars.transform.position.x);
        // didEnd(false) swaps in the defeat clip, plays it and turns looping off. After fadeOut
        // the volume is about 0 by 1.65 s.
        music.didEnd(false);
        music.fadeOut();
        Input.Set(KeyCode.Return, true);
        Input.Set(KeyCode.UpArrow, true);
        new GameObject("Stone", typeof(BoxCollider)).transform.position = new Vector3(21, 0.5f, 1);
        Game.frames(1);
        Input.Set(KeyCode.Return, false);
        Input.Set(KeyCode.UpArrow, false);
        Assert.NotEqual(new Vector3(0, 5, 0), rig.transform.localPosition);
        Assert.Equal(1, clicks);
        Assert.Equal(new Vector3(-2, 0, 0), car.GetComponent<Rigidbody>().torque);
        Assert.Equal(100, car.GetComponent<Rigidbody>().maxAngularVelocity);
        Assert.Equal(new Vector3(21, 0, 1), pond.transform.Find("Splash (Clone)").position);
        Assert.True(thunder.isPlaying);
        Assert.Equal(new[] { 1, 1 }, new[] { enables, disables });
        Assert.False(house.enabled);
        Assert.Equal(50, scroll.GetComponent<ScrollRect>().scrollSensitivity);
        Assert.Equal(new Vector2(160, 50), background.sizeDelta);
        Assert.Equal("Water (Instance)", water.sharedMaterial.name);
        Assert.Same(music.defeatSound, player.clip);
        Assert.True(player.isPlaying && !player.loop);

        Game.seconds(0.25f);
        Assert.InRange(lightning.GetComponent<CanvasRenderer>().GetAlpha(), 0.3f, 0.7f);
        Assert.NotEqual(Quaternion.identity, trophy.transform.localRotation);
        Game.seconds(0.4f);
        Assert.Equal(new Vector3(0, 5, 0), rig.transform.localPosition);
        Assert.False(smoke);
        Game.seconds(1f);
        // 1.65 s later the stars are between -3.4 and -3.19 on x.
        Assert.InRange(stars.transform.position.x, -3.4f, -3.19f);
        // 6 times 1.65 is 9.9 degrees, checked to whole degrees, which is about 6 degrees a second
        // over the 1.65 s.
        Assert.Equal(6f * 1.65f, Quaternion.Angle(Quaternion.identity, wheel.transform.localRotation), 0);
        Assert.Equal(0, player.volume, 1);
        // The text after its first five characters parses as a frame rate between 59 and 61.
        Assert.InRange(int.Parse(fps.GetComponent<Text>().text.Substring(5)), 59, 61);
        Game.seconds(1.5f);
        Assert.False(cloud.gameObject.activeSelf);
        // 0.98 to the power 180 is about 0.0263, checked to three decimals, as if the scale fell
        // by 2 percent 180 times.
        Assert.Equal(Mathf.Pow(0.98f, 180), cloud.transform.localScale.x, 3);
        var spun = trophy.transform.localRotation;
        Game.frames(1);
        // One more frame leaves the rotation unchanged, so the trophy has stopped spinning.
        Assert.Equal(spun, trophy.transform.localRotation);
        // The firework is between 12 and 16 units up and is destroyed within the next 2 s.
        Assert.InRange(firework.transform.localPosition.y, 12, 16);
        Game.seconds(2f);
        Assert.False(firework);
        Game.until(() => gamepad.GetComponent<Image>().sprite == sprites[1]);
        Game.until(() => gamepad.GetComponent<Image>().sprite == sprites[0]);
    }
}
