// The engine's part for the menu, since Unity can't run here: builds the menu scene, runs frames of 1/30 s and turns
// each typed object name, or "A/B" path (B somewhere under A), into a tap on that object.
using System;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Object = UnityEngine.Object;

/// <summary>
/// Holds the scene building, tapping and frame running that both the console loop in Main and the
/// tests call; the tests call BuildScene, Tap and Run directly.
/// </summary>
public static class MenuHost {

    /// <summary>
    /// Run turns seconds into frames with this: Run(4) is Math.Round(4 / (1/30)) = 120 frames, and
    /// each Tap adds one frame of its own.
    /// </summary>
    public const float FrameTime = 1f / 30f; //MenuManager sets Application.targetFrameRate to 30

    // The assets stay the same across scene loads, as the engine's do.
    private static readonly AudioClip[] _menuClips = { new AudioClip("Menu Music"), new AudioClip("Click") };
    private static readonly string[] _playModeNames = { "Farm", "Town", "Harbour" };
    /// <summary>
    /// The sprites are built from the level names in the same order, so _playModeNames[i] and
    /// _playModeSprites[i] are the same level; BuildScene shows index 0 of both.
    /// </summary>
    private static readonly Sprite[] _playModeSprites = _playModeNames.Select(level => new Sprite(level)).ToArray();
    /// <summary>
    /// Citizens have three meshes and Vikings two; _characterMaterials holds one material per type,
    /// in the order of the type names that BuildScene gives the menu.
    /// </summary>
    private static readonly Mesh[] _citizensMesh = { new Mesh("Citizen 1"), new Mesh("Citizen 2"), new Mesh("Citizen 3") };
    private static readonly Mesh[] _vikingsMesh = { new Mesh("Viking 1"), new Mesh("Viking 2") };
    private static readonly Material[] _characterMaterials = { new Material("Citizens"), new Material("Vikings") };

    /// <summary>
    /// Counts the colliders made since the last BuildScene. Tappable turns each count into a
    /// distinct screen point, and BuildScene resets the count so that a relaunched scene puts each
    /// object at the same point again.
    /// </summary>
    private static int _tappables;

    /// <summary>
    /// Each input line is one tap followed by 4 s (120 frames) for animations to finish, then a
    /// print of the menu's state. The loop ends at end of input or once the menu asks for a scene.
    /// </summary>
    public static void Main() {
        MenuManager menu = BuildScene();
        // One frame runs before the first print, so that each MonoBehaviour's Start has run before
        // Print reads the menu's fields.
        EngineLoop.RunFrame(FrameTime);
        Print(menu);
        string line;
        while ((line = Console.ReadLine()) != null) {
            Tap(line.Trim());
            Run(4);
            Print(menu);
            // loadedScene stays null until SceneManager.LoadScene is called.
            if (SceneManager.loadedScene != null) {
                Console.WriteLine($"GameManager: rounds {GameManager._roundsToWin}, player 1 {GameManager._player1_Mesh} / {GameManager._player1_Material}, player 2 {GameManager._player2_Mesh} / {GameManager._player2_Material}, first time {GameManager._isFirstTime}");
                return; //the level scenes are not part of this program
            }
        }
    }

    /// <summary>Loads the menu scene in place of the one before it; its MenuManager starts on the next frame.</summary>
    public static MenuManager BuildScene() {
        // Without alsoKept, objects kept by DontDestroyOnLoad survive, so a second BuildScene acts
        // as a relaunch rather than a fresh start.
        EngineLoop.UnloadScene();
        _tappables = 0;

        // These top-level objects sit outside the Menu root. The camera pose set below is the one
        // the tests expect on the main screen.
        GameObject moneyBG = Add(null, "MoneyBG", typeof(Image));
        Add(moneyBG, "Money", typeof(Text));
        Camera.main = Add(null, "MenuCamera", typeof(Camera)).GetComponent<Camera>();
        Camera.main.transform.position = new Vector3(2, 11, -5);
        Camera.main.transform.eulerAngles = new Vector3(80, -90, 0);
        Add(null, "ShopBG");
        Add(null, "AdsBanner");

        GameObject root = Add(null, "Menu", typeof(MenuManager), typeof(AudioSource));
        // Play, Options and Shop start shown at alpha 0.7 and the rest hidden at alpha 0. Hidden
        // buttons still get colliders, because a tap skips only inactive objects, so ignoring taps
        // on hidden buttons is left to the menu.
        foreach (string button in new[] { "Play Button", "Options Button", "Shop Button" }) Label(root, button, "", 0.7f, true);
        foreach (string button in new[] { "PvP Button", "PvE Button", "Menu Button", "Menu Button Character Selection" }) Label(root, button, "", 0, true);

        // Labels made with tappable false get no collider: only their arrows can be tapped.
        GameObject graphics = Label(root, "GraphicsText", "GRAPHICS", 0, false);
        Label(graphics, "GraphicsLevel", "", 0, false);
        Arrow(graphics, "Graphics Right", 0);
        Arrow(graphics, "Graphics Left", 0);
        GameObject sound = Label(root, "SoundText", "SOUND", 0, false);
        Label(sound, "SoundOnOff", "", 0, false);
        Arrow(sound, "Sound Right", 0);
        Arrow(sound, "Sound Left", 0);

        // The level name starts on index 0, matching the sprite given to PlayMode Sprite below.
        GameObject playMode = Label(root, "PlayModeName Text", _playModeNames[0], 0, false);
        Arrow(playMode, "PlayMode Left", 0);
        Arrow(playMode, "PlayMode Right", 0);
        Arrow(root, "PlayMode Sprite", 0).sprite = _playModeSprites[0];

        // Each player starts on the first mesh of its own type.
        Character(root, "Character 1", "Citizens", _citizensMesh[0], _characterMaterials[0]);
        Character(root, "Character 2", "Vikings", _vikingsMesh[0], _characterMaterials[1]);

        GameObject rounds = Label(root, "RoundSelector", "ROUNDS", 0, false);
        Arrow(rounds, "Round Left", 0);
        Arrow(rounds, "Round Right", 0);
        // The round count starts at 3, held as text.
        Label(rounds, "RoundCount", "3", 0, false);

        Add(root, "Portal", typeof(ParticleSystem), typeof(AudioSource));
        // Start Game Button is nested under the car model, which is under PlayCar. Unlike the
        // other arrows, it starts fully visible.
        Arrow(Add(Add(root, "PlayCar", typeof(PlayMakerFSM), typeof(AudioSource)), "SM_Veh_Car_Van_01"), "Start Game Button", 1);

        // These fields are set before the next frame runs Start, so Start sees them;
        // _characterTypeNames follows the order of _characterMaterials.
        MenuManager menu = root.GetComponent<MenuManager>();
        menu._menuClips = _menuClips;
        menu._playModeNames = _playModeNames;
        menu._playModeSprites = _playModeSprites;
        menu._characterTypeNames = new[] { "Citizens", "Vikings" };
        menu._citizensMesh = _citizensMesh;
        menu._vikingsMesh = _vikingsMesh;
        menu._characterMaterials = _characterMaterials;
        menu._menuName = "main"; //saved with the scene: the menu opens on the main screen
        return menu;
    }

    /// <summary>Touches the object for one frame, or empty screen when no active object fits the path.</summary>
    public static void Tap(string path) {
        // No object built here has an empty name, so an empty path finds nothing and taps empty
        // screen.
        string[] names = path.Split('/');
        // FindObjectsOfType keeps creation order, so a bare name that occurs twice, such as
        // Character Selection Right, hits Character 1's copy first.
        Collider target = Object.FindObjectsOfType<Collider>().FirstOrDefault(collider => IsAt(collider.transform, names));
        // Every screen point is at least 100 from (0, 0), and a collider is hit only within 10 of
        // its point, so the fallback touch lands on nothing.
        Input.touches = new[] { new Touch { phase = TouchPhase.Began, position = target != null ? target.screenPoint : new Vector2(0, 0) } };
        // RunFrame clears Input.touches when it ends, so the touch lasts exactly this one frame.
        EngineLoop.RunFrame(FrameTime);
    }

    public static void Run(float seconds) {
        // Rounding rather than truncating keeps Run(0.4f) at 12 frames even if the float quotient
        // falls just short of 12; Run(0.1f) is 3 frames.
        for (int frame = (int)Math.Round(seconds / FrameTime); frame > 0; frame--) EngineLoop.RunFrame(FrameTime);
    }

    /// <summary>
    /// The last name must be the object's own. Earlier names are matched in turn going up the
    /// parents, skipping ancestors that don't match. For Character 1/Character Type Right, the
    /// parent CharacterType Text is skipped and Character 1 brings i to 0. With one name the loop
    /// doesn't run, and any object of that name fits.
    /// </summary>
    private static bool IsAt(Transform target, string[] names) {
        int i = names.Length - 1;
        if (target.name != names[i]) return false;
        for (Transform t = target.parent; t != null && i > 0; t = t.parent)
            if (t.name == names[i - 1]) i--;
        return i == 0;
    }

    private static void Print(MenuManager menu) {
        // GameObject.Find returns only active objects, so this shows whether ShopBG is active.
        Console.WriteLine($"menu: {menu._menuName}   money: {menu._moneyText.text}   ShopBG active: {GameObject.Find("ShopBG") != null}");
        // Only text with alpha above 0 counts as shown. Empty text is listed by its object's name.
        Console.WriteLine("  shown: " + string.Join(", ", Object.FindObjectsOfType<TextMeshPro>().Where(text => text.color.a > 0).Select(text => text.text == "" ? text.name : $"{text.name} \"{text.text}\"")));
        foreach (SpriteRenderer sprite in Object.FindObjectsOfType<SpriteRenderer>().Where(shown => shown.sprite != null && shown.color.a > 0))
            Console.WriteLine($"  {sprite.name}: {sprite.sprite}");
        Console.WriteLine($"  camera: at {menu._cameraTransform.position}, turned {menu._cameraTransform.eulerAngles}");
        // Each mesh's parent is its character object, whose height is -2 as built and 0 on the
        // character screen in the tests.
        foreach (SkinnedMeshRenderer mesh in Object.FindObjectsOfType<SkinnedMeshRenderer>())
            Console.WriteLine($"  {mesh.transform.parent.name}: {mesh.sharedMesh} / {mesh.sharedMaterial}, at height {mesh.transform.parent.position.y}");
        // MusicBG is not built here; Print relies on an active object of that name existing.
        AudioSource music = GameObject.Find("MusicBG").GetComponent<AudioSource>();
        Console.WriteLine($"  music: {music.clip}, {(music.isPlaying ? "playing" : "stopped")}, volume {music.volume}; sound volume {AudioListener.volume}");
    }

    private static GameObject Add(GameObject parent, string name, params Type[] components) {
        var gameObject = new GameObject(name, components);
        // A null parent leaves the object at the top level.
        gameObject.transform.parent = parent?.transform;
        return gameObject;
    }

    private static GameObject Label(GameObject parent, string name, string text, float alpha, bool tappable) {
        GameObject gameObject = Add(parent, name, typeof(TextMeshPro));
        gameObject.GetComponent<TextMeshPro>().text = text;
        // color is a public field, so setting .a changes the component's own color.
        gameObject.GetComponent<TextMeshPro>().color.a = alpha;
        if (tappable) Tappable(gameObject);
        return gameObject;
    }

    /// <summary>A sprite that a tap can hit.</summary>
    private static SpriteRenderer Arrow(GameObject parent, string name, float alpha) {
        SpriteRenderer arrow = Add(parent, name, typeof(SpriteRenderer)).GetComponent<SpriteRenderer>();
        arrow.color.a = alpha;
        Tappable(arrow.gameObject);
        return arrow;
    }

    private static void Tappable(GameObject gameObject) {
        // The count is raised first, so the first tappable gets (200, 100), the tenth (100, 200)
        // and the eleventh (200, 200). Distinct counts give points at least 100 apart, far beyond
        // the hit radius of 10.
        _tappables++;
        ((Collider)gameObject.AddComponent(typeof(Collider))).screenPoint = new Vector2(100 * (_tappables % 10 + 1), 100 * (_tappables / 10 + 1));
    }

    private static void Character(GameObject root, string name, string typeName, Mesh mesh, Material material) {
        GameObject character = Add(root, name);
        // Characters are built at height -2. Both characters share child names, so taps meant for
        // Character 2's arrows need its prefix.
        character.transform.position = new Vector3(0, -2, 0);
        Arrow(character, "Character Selection Left", 0);
        Arrow(character, "Character Selection Right", 0);
        GameObject type = Label(character, "CharacterType Text", typeName, 0, false);
        Arrow(type, "Character Type Left", 0);
        Arrow(type, "Character Type Right", 0);
        // The renderer sits on a child named Mesh, which the tests find as Character 1/Mesh.
        SkinnedMeshRenderer renderer = Add(character, "Mesh", typeof(SkinnedMeshRenderer)).GetComponent<SkinnedMeshRenderer>();
        renderer.sharedMesh = mesh;
        renderer.sharedMaterial = material;
    }
}
