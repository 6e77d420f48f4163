/*
 * Drives the menu as MenuHost.BuildScene builds it, with taps by object path and time in whole
 * frames of 1/30 s. It checks each screen, the settings, and what the start button hands on to
 * GameManager, analytics and the scene loader. Tests that look at a moment inside an animation
 * call MenuHost.Tap and MenuHost.Run with shorter spans than the helper's 4 s. Static state that
 * the constructor does not reset, such as the quality level and AudioListener.volume, is set or
 * restored inside the tests that touch it.
 */
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.Analytics;
using UnityEngine.SceneManagement;
using Xunit;

// The engine stand-in, the saved values and MenuManager's sound flag are static: one test at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// The menu as the example host runs it: its scene, taps through the touch input, time through the frame loop.
/// Each test starts as a first launch: a new scene, nothing saved and no music playing.
/// </summary>
public class MenuTests {

    /// <summary>
    /// The menu from the constructor's launch, read for its fields.
    /// </summary>
    private readonly MenuManager _menu;

    public MenuTests() {
        // alsoKept removes even DontDestroyOnLoad objects, which a plain relaunch keeps; the
        // later-launch test expects the music object to be one of those.
        EngineLoop.UnloadScene(true);
        // PlayerPrefs is static, so without this an earlier test's money would carry over; the
        // first test expects 50.
        PlayerPrefs.DeleteAll();
        _menu = Launch();
    }

    private static MenuManager Launch() {
        MenuManager menu = MenuHost.BuildScene();
        // One frame runs each behaviour's Start, as in the host's Main.
        EngineLoop.RunFrame(MenuHost.FrameTime);
        return menu;
    }

    /// <summary>Taps each in turn, letting its animations end.</summary>
    private static void Tap(params string[] paths) {
        // 4 s is 120 frames, run after the tap's own frame.
        foreach (string path in paths) {
            MenuHost.Tap(path);
            MenuHost.Run(4);
        }
    }

    /// <summary>
    /// GameObject.Find matches the path only along direct parents and returns only active objects;
    /// a missing object makes the test fail at GetComponent.
    /// </summary>
    private static TextMeshPro Text(string path) => GameObject.Find(path).GetComponent<TextMeshPro>();
    private static SkinnedMeshRenderer Mesh(string character) => GameObject.Find(character + "/Mesh").GetComponent<SkinnedMeshRenderer>();
    private static PlayMakerFSM PlayCar() => GameObject.Find("PlayCar").GetComponent<PlayMakerFSM>();

    /// <summary>
    /// Goes from the main screen to the player count, then the levels, then the characters. The 4 s
    /// after PlayMode Sprite outlasts the car ride, which the ride test shows ends between about
    /// 2.9 and 3.1 s.
    /// </summary>
    private void ToCharacterSelection() => Tap("Play Button", "PvE Button", "PlayMode Sprite");

    [Fact]
    public void FirstLaunchSavesFiftyCoinsAndPlaysMenuMusic() {
        Assert.Equal(50, PlayerPrefs.GetInt("money"));
        Assert.Equal("50", _menu._moneyText.text);
        AudioSource music = GameObject.Find("MusicBG").GetComponent<AudioSource>();
        Assert.Same(_menu._menuClips[0], music.clip);
        Assert.Equal(0.2f, music.volume);
        Assert.True(music.loop);
        Assert.True(music.isPlaying);
    }

    [Fact]
    public void PlayButtonShowsThePlayersCount() {
        Tap("Play Button");

        Assert.Equal("playersCount", _menu._menuName);
        Assert.Equal(0.7f, Text("PvE Button").color.a);
        Assert.Equal(0f, Text("Play Button").color.a);
    }

    [Fact]
    public void ShopOpensOnlyWhenTheButtonsHaveFaded() {
        // MenuHost.Tap runs one frame, so the checks come 13 and 16 frames after the tap. At about
        // 0.43 s the menu is still main with the camera unmoved; by about 0.53 s it has switched
        // to shop.
        MenuHost.Tap("Shop Button");
        MenuHost.Run(0.4f);
        Assert.Equal("main", _menu._menuName);
        Assert.Equal(new Vector3(2, 11, -5), _menu._cameraTransform.position);

        MenuHost.Run(0.1f);
        Assert.Equal("shop", _menu._menuName);
        Assert.True(GameObject.Find("ShopBG").activeSelf);
        Assert.Equal(new Vector3(-33, 1, -34), _menu._cameraTransform.position);
    }

    [Fact]
    public void GraphicsArrowsStepTheQualityLevel() {
        // The quality level is static and survives other tests, so it is set first. In the names
        // list, level 3 is High and level 1 is Low.
        QualitySettings.SetQualityLevel(2);

        Tap("Options Button", "Graphics Right");
        Assert.Equal(3, QualitySettings.GetQualityLevel());
        Assert.Equal("High", Text("GraphicsText/GraphicsLevel").text);

        Tap("Graphics Left", "Graphics Left");
        Assert.Equal(1, QualitySettings.GetQualityLevel());
        Assert.Equal("Low", Text("GraphicsText/GraphicsLevel").text);
    }

    [Fact]
    public void SoundArrowsTurnTheSoundOffAndOn() {
        Tap("Options Button", "Sound Left");
        Assert.Equal(0f, AudioListener.volume);
        Assert.Equal("OFF", Text("SoundText/SoundOnOff").text);

        // Turning sound back on also leaves AudioListener.volume at 1 for later tests, since it is
        // static.
        Tap("Sound Right");
        Assert.Equal(1f, AudioListener.volume);
        Assert.Equal("ON", Text("SoundText/SoundOnOff").text);
    }

    /// <summary>
    /// Each row leaves the main screen for a different screen and returns through that screen's
    /// menu button. All must end in the same main layout, including Character 1 lowered back to -2
    /// after the character screen.
    /// </summary>
    [Theory]
    [InlineData("Options Button", "Menu Button")]
    [InlineData("Play Button", "PvE Button", "Menu Button")]
    [InlineData("Play Button", "PvE Button", "PlayMode Sprite", "Menu Button Character Selection")]
    public void MenuButtonsBringTheMainMenuBack(params string[] taps) {
        Tap(taps);

        Assert.Equal("main", _menu._menuName);
        Assert.Equal(0.7f, Text("Options Button").color.a);
        Assert.Equal(-5f, GameObject.Find("Options Button").transform.position.z);
        Assert.Equal(new Vector3(2, 11, -5), _menu._cameraTransform.position);
        Assert.Equal(new Vector3(80, -90, 0), _menu._cameraTransform.eulerAngles);
        Assert.Equal(-2f, GameObject.Find("Character 1").transform.position.y);
    }

    [Theory]
    [InlineData("PvP Button")]
    [InlineData("PvE Button")]
    public void PlayersCountButtonsShowTheLevels(string button) {
        // Both player counts lead to the same level screen.
        Tap("Play Button", button);

        Assert.Equal("play", _menu._menuName);
        Assert.Equal(0.7f, Text("PlayModeName Text").color.a);
        Assert.Equal(0f, Text(button).color.a);
    }

    [Fact]
    public void PlayModeArrowsChangeTheLevel() {
        // From Farm, Right gives index 1, Town, and the sprite of the same index.
        Tap("Play Button", "PvE Button", "PlayMode Right");
        Assert.Equal("Town", Text("PlayModeName Text").text);
        Assert.Same(_menu._playModeSprites[1], GameObject.Find("PlayMode Sprite").GetComponent<SpriteRenderer>().sprite);

        Tap("PlayMode Left");
        Assert.Equal("Farm", Text("PlayModeName Text").text);
        Assert.Same(_menu._playModeSprites[0], GameObject.Find("PlayMode Sprite").GetComponent<SpriteRenderer>().sprite);
    }

    [Fact]
    public void PlayModeSpriteReachesTheCharactersWhenTheRideEnds() {
        Tap("Play Button", "PvE Button");
        MenuHost.Tap("PlayMode Sprite");
        // With the tap's frame, 88 frames (about 2.93 s) leave the menu still in transition; 6
        // more frames (about 3.13 s) complete the ride.
        MenuHost.Run(2.9f);
        Assert.Equal("transition", _menu._menuName);
        Assert.Equal(new[] { "RIDE TO CHARACTERS" }, PlayCar().receivedEvents);

        MenuHost.Run(0.2f);
        Assert.Equal("characterSelection", _menu._menuName);
        Assert.Equal(0f, GameObject.Find("Character 2").transform.position.y);
        Assert.Equal(new Vector3(5, 1.15f, -5), _menu._cameraTransform.position);
    }

    [Fact]
    public void CharacterArrowsChangeEachPlayersCharacter() {
        ToCharacterSelection();

        Tap("Character 1/Character Selection Right");
        Assert.Same(_menu._citizensMesh[1], Mesh("Character 1").sharedMesh);

        // Character 2 starts as Vikings, so Type Right wraps to Citizens with its first mesh and
        // material, while Character 1 keeps its choice.
        Tap("Character 2/Character Type Right");
        Assert.Equal("Citizens", Text("Character 2/CharacterType Text").text);
        Assert.Same(_menu._citizensMesh[0], Mesh("Character 2").sharedMesh);
        Assert.Same(_menu._characterMaterials[0], Mesh("Character 2").sharedMaterial);
        Assert.Same(_menu._citizensMesh[1], Mesh("Character 1").sharedMesh);
    }

    [Fact]
    public void RoundArrowsChangeTheRoundCount() {
        ToCharacterSelection();

        // From 3, Right gives 4 and two Lefts give 2.
        Tap("Round Right");
        Assert.Equal("4", Text("RoundSelector/RoundCount").text);
        Tap("Round Left", "Round Left");
        Assert.Equal("2", Text("RoundSelector/RoundCount").text);
    }

    [Theory]
    [InlineData("PvP Button", true, "Town_PvP")]
    [InlineData("PvE Button", false, "Town_PvE")]
    public void StartGameButtonHandsTheChoicesToTheMatch(string playersCount, bool isPvP, string scene) {
        // Set false first, so the final check shows that the start button sets it true.
        GameManager._isFirstTime = false;
        // Town is chosen, Character 1 moves to citizens[1] and the rounds go from 3 to 4;
        // Character 2 stays on its starting Viking.
        Tap("Play Button", playersCount, "PlayMode Right", "PlayMode Sprite", "Character 1/Character Selection Right", "Round Right", "Start Game Button");

        // Last is used because the ride to the characters already sent an event to the car.
        Assert.Equal("OPEN DOOR", PlayCar().receivedEvents.Last());
        Assert.Equal("Game Start", Analytics.lastEventName);
        Assert.Equal("Town", Analytics.lastEventData["Chosen level"]);
        Assert.Equal(isPvP, Analytics.lastEventData["PvP or PvE"]);
        // The rounds reach analytics as the label's text but reach GameManager as a number.
        Assert.Equal("4", Analytics.lastEventData["Rounds"]);
        Assert.Equal(4, GameManager._roundsToWin);
        Assert.Same(_menu._citizensMesh[1], GameManager._player1_Mesh);
        Assert.Same(_menu._characterMaterials[0], GameManager._player1_Material);
        Assert.Same(_menu._vikingsMesh[0], GameManager._player2_Mesh);
        Assert.Same(_menu._characterMaterials[1], GameManager._player2_Material);
        Assert.True(GameManager._isFirstTime);
        Assert.Equal(scene, SceneManager.loadedScene);
    }

    [Fact]
    public void EveryChoiceWrapsBothWays() {
        // Quality has six names, 0 to 5, so Right from 5 gives 0 and Left from 0 gives 5.
        QualitySettings.SetQualityLevel(5);
        Tap("Options Button", "Graphics Right");
        Assert.Equal(0, QualitySettings.GetQualityLevel());
        Tap("Graphics Left");
        Assert.Equal(5, QualitySettings.GetQualityLevel());
        Assert.Equal("Ultra", Text("GraphicsText/GraphicsLevel").text);

        // There are three levels: Left from Farm gives Harbour, and Right from Harbour gives Farm.
        Tap("Menu Button", "Play Button", "PvE Button", "PlayMode Left");
        Assert.Equal("Harbour", Text("PlayModeName Text").text);
        Assert.Same(_menu._playModeSprites[2], GameObject.Find("PlayMode Sprite").GetComponent<SpriteRenderer>().sprite);
        Tap("PlayMode Right");
        Assert.Equal("Farm", Text("PlayModeName Text").text);

        // There are two types, so Left from Citizens gives Vikings. Back on Citizens the player is
        // on the first mesh, so Selection Left wraps to the third.
        Tap("PlayMode Sprite", "Character 1/Character Type Left");
        Assert.Equal("Vikings", Text("Character 1/CharacterType Text").text);
        Assert.Same(_menu._characterMaterials[1], Mesh("Character 1").sharedMaterial);
        Tap("Character 1/Character Type Right", "Character 1/Character Selection Left");
        Assert.Equal("Citizens", Text("Character 1/CharacterType Text").text);
        Assert.Same(_menu._citizensMesh[2], Mesh("Character 1").sharedMesh);
        Tap("Character 1/Character Selection Right");
        Assert.Same(_menu._citizensMesh[0], Mesh("Character 1").sharedMesh);

        // Vikings have two meshes, so Left from the first gives the second.
        Tap("Character 2/Character Selection Left");
        Assert.Same(_menu._vikingsMesh[1], Mesh("Character 2").sharedMesh);
        Tap("Character 2/Character Selection Right");
        Assert.Same(_menu._vikingsMesh[0], Mesh("Character 2").sharedMesh);

        // Rounds run from 1 to 10: three Lefts from 3 go 2, 1, 10, and Right from 10 gives 1.
        Tap("Round Left", "Round Left", "Round Left");
        Assert.Equal("10", Text("RoundSelector/RoundCount").text);
        Tap("Round Right");
        Assert.Equal("1", Text("RoundSelector/RoundCount").text);
    }

    [Fact]
    public void TapsOffTheShownScreenDoNothing() {
        // Hidden objects still have colliders, so these taps reach the menu. PvP Button and
        // Graphics Right are hidden on the main screen, and the empty path taps empty screen.
        int quality = QualitySettings.GetQualityLevel();
        Tap("PvP Button", "Graphics Right", "");
        Assert.Equal("main", _menu._menuName);
        Assert.Equal(quality, QualitySettings.GetQualityLevel());

        Tap("Play Button", "PvE Button");
        // Without the 4 s wait, the next tap comes during the car ride, and the level must not
        // change.
        MenuHost.Tap("PlayMode Sprite");
        Tap("PlayMode Right");
        Assert.Equal("Farm", Text("PlayModeName Text").text);

        // The character screen's menu button returns to main and Shop opens the shop. Play, tapped
        // inside the shop, must not bring up the player count.
        Tap("Menu Button Character Selection", "Shop Button", "Play Button");
        Assert.Equal("shop", _menu._menuName);
        Assert.Equal(0f, Text("PvP Button").color.a);
    }

    [Fact]
    public void ALaterLaunchKeepsMoneyMusicAndSound() {
        // The saved money changes only after the first launch, so the relaunch must read it again.
        PlayerPrefs.SetInt("money", 120);
        Tap("Options Button", "Sound Left");
        AudioSource music = GameObject.Find("MusicBG").GetComponent<AudioSource>();
        float played = music.time;

        // This is a plain relaunch: kept objects survive UnloadScene, so the music keeps playing
        // from where it was and is not doubled.
        MenuManager menu = Launch();
        Assert.Equal("120", menu._moneyText.text);
        Assert.Single(Object.FindObjectsOfType<AudioSource>(), source => source.name == "MusicBG");
        Assert.True(music.time > played);

        Tap("Options Button");
        Assert.Equal("OFF", Text("SoundText/SoundOnOff").text);
        Assert.Equal(0f, AudioListener.volume);
        // Restores sound, since AudioListener.volume is static and the constructor doesn't reset
        // it.
        Tap("Sound Right");
    }

    [Fact]
    public void ATypeChangePutsThePlayerOnTheTypesFirstCharacter() {
        ToCharacterSelection();

        // The player moves to citizens[1]. The type change must then start Vikings at index 0, not
        // carry index 1 over.
        Tap("Character 1/Character Selection Right", "Character 1/Character Type Right");
        Assert.Same(_menu._vikingsMesh[0], Mesh("Character 1").sharedMesh);
        Tap("Character 1/Character Selection Right");
        Assert.Same(_menu._vikingsMesh[1], Mesh("Character 1").sharedMesh);
    }
}
