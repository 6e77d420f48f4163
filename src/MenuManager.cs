/*
 * Runs a touch-driven 3D main menu as a string-keyed state machine. Update raycasts each new first
 * touch and dispatches on _menuName and on the tapped collider's name. The To...Menu methods slide
 * and fade the next screen's objects in with DOTween and then set _menuName. Start seeds first-run
 * money in PlayerPrefs, caches children by fixed hierarchy paths, and starts or reuses a
 * persistent "MusicBG" music source. Character selection is entered and left through coroutines
 * timed against tweens and a PlayMakerFSM car, and WaitForGameStart hands the choices to static
 * GameManager fields before loading the match scene.
 */
using DG.Tweening;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using UnityEngine.Analytics;
using UnityEngine.SceneManagement;
using UnityEngine.SocialPlatforms;

/// <summary>
/// Expects to sit on the root of the menu hierarchy. Nearly every lookup is transform.Find with a
/// fixed child path, it needs an AudioSource on the same object, and Update needs a camera that
/// Camera.main can return.
/// </summary>
public class MenuManager : MonoBehaviour {

    /// <summary>
    /// Public but hidden so other components can reach it. Start fills it from the "MoneyBG/Money"
    /// object and shows the stored "money" value, and WaitForGameStart fades it out together with
    /// its parent's Image.
    /// </summary>
    [HideInInspector]
    public Text _moneyText;
    /// <summary>
    /// Its text does more than label the screen: WaitForGameStart sends it to analytics and uses it
    /// as the prefix of the scene name it loads.
    /// </summary>
    private TextMeshPro _playModeName;
    private SpriteRenderer _playModeSpriteRenderer;
    private AudioSource _audioSource;

    [HideInInspector]
    public Transform _cameraTransform;
    /// <summary>
    /// Raised to y 0 by ShowCharacterForSelection and lowered to y -2 by HideCharacterForSelection,
    /// each over 2 seconds.
    /// </summary>
    private Transform _character_1; //position animation
    private Transform _character_2; //position animation

    /// <summary>
    /// Index 0 is the looped menu music and index 1 is the click played on every button, so the
    /// array needs at least two clips.
    /// </summary>
    public AudioClip[] _menuClips;

    //button selectors
    private int _currentPlayMode = 0;
    /// <summary>
    /// Index into the mesh array of the player's current type. It is reset to 0 whenever that
    /// player's type changes, so it never points past a shorter array.
    /// </summary>
    private int _currentCharacterPlayer1 = 0;
    private int _currentCharacterPlayer2 = 0;
    /// <summary>
    /// Type 0 selects citizen meshes with material 0 and type 1 selects viking meshes with material
    /// 1. Start applies neither starting value, so the displayed meshes stay as set in the scene
    /// until an arrow is tapped.
    /// </summary>
    private int _currentTypePlayer1 = 0;
    private int _currentTypePlayer2 = 1;

    /// <summary>
    /// Must match _playModeSprites in length and order. Each entry with "_PvP" or "_PvE" appended
    /// has to be a scene that SceneManager.LoadScene can open.
    /// </summary>
    public string[] _playModeNames; //names of Level PvP/PvE 
    /// <summary>
    /// Only indices 0 and 1 have a case in the type switch in Update. Any further entry would
    /// change the label but leave the mesh unchanged.
    /// </summary>
    public string[] _characterTypeNames; //vikings/citizens

    public Sprite[] _playModeSprites; //sprites with Level PvP/PvE 
    public Sprite[] _tutorialSprites; //sprites of car controls

    /// <summary>
    /// Character arrows wrap within these arrays, so each needs at least one mesh; a type switch
    /// shows element 0.
    /// </summary>
    public Mesh[] _vikingsMesh; //vikings 3D model
    public Mesh[] _citizensMesh; //citizens 3D model
    /// <summary>
    /// Assigned only when the type changes. Character arrows swap just the mesh, so every mesh of a
    /// type shares that type's material.
    /// </summary>
    public Material[] _characterMaterials; //vikings and citizens materials

    /// <summary>
    /// These renderers, the type texts and the round selector are faded in and out together by the
    /// character-selection coroutines.
    /// </summary>
    private SpriteRenderer _characterSelectionRight_1; //character selection button - right
    private SpriteRenderer _characterSelectionLeft_1; //character selection button - left
    private SpriteRenderer _characterSelectionRight_2; //character selection button - right
    private SpriteRenderer _characterSelectionLeft_2; //character selection button - left
    private SpriteRenderer _roundSelectionRight; //round selection button - right
    private SpriteRenderer _roundSelectionLeft; // round selection button - left
    private SpriteRenderer _characterTypeRight_1; //character type selection button - right
    private SpriteRenderer _characterTypeLeft_1; //character type selection button - left
    private SpriteRenderer _characterTypeRight_2; //character type selection button - right
    private SpriteRenderer _characterTypeLeft_2; //character type selection button - left
    /// <summary>
    /// Each type text is the parent of that player's type arrows. Update finds the player through
    /// parent.parent of a tapped type arrow, so this nesting must stay.
    /// </summary>
    private TextMeshPro _characterTypeText_1; //text between buttons
    private TextMeshPro _characterTypeText_2; //text between buttons
    private TextMeshPro _roundText; //text between buttons

    /// <summary>
    /// The displayed text is the only store of the round count. Update parses and rewrites it, and
    /// WaitForGameStart parses it again, so the scene must start it with an integer from 1 to 10.
    /// </summary>
    private TextMeshPro _roundCountText;

    /// <summary>
    /// Static, so the value outlives this object across scene loads, as does the global
    /// AudioListener.volume it mirrors. The options screen reads it to show ON or OFF.
    /// </summary>
    private static bool _isSoundOff = false;

    /// <summary>
    /// Update acts on "main", "options", "playersCount", "play" and "characterSelection". Any other
    /// value, such as "transition" or "shop", makes taps do nothing. Start never sets it, so taps
    /// are ignored until something assigns a handled value.
    /// </summary>
    [HideInInspector]
    public string _menuName; //current menu

    /// <summary>
    /// Set by ToPlayMenu. It picks the "_PvP" or "_PvE" scene suffix and the value sent to
    /// analytics.
    /// </summary>
    private bool _isLocalPlayMode; // if true = PvP, if false = PvE

    /// <summary>
    /// Found with GameObject.Find, which only returns active objects, so ShopBG must be active when
    /// Start runs. ToShopMenu activates it again.
    /// </summary>
    private GameObject _shop; //shop GameObject

    void Start() {
        // Caps the frame rate for the menu. The cap is a global setting, so it stays in force
        // after the scene changes.
        Application.targetFrameRate = 30;
        QualitySettings.shadowProjection = ShadowProjection.StableFit;
        #region ini variables and components

        // PlayerPrefs.GetInt returns 0 for a key that was never saved, so a missing "isFirstTime"
        // key marks the first launch. Setting it to 1 keeps the 50 starting coins from being
        // granted twice.
        if (PlayerPrefs.GetInt("isFirstTime") == 0) //если игра запущена впервые, то записать стартовые монеты
        {
            PlayerPrefs.SetInt("money", 50);
            PlayerPrefs.SetInt("isFirstTime", 1);
        }
        // The path form of GameObject.Find looks for an object named "Money" whose parent is named
        // "MoneyBG".
        _moneyText = GameObject.Find("MoneyBG/Money").GetComponent<Text>();
        _moneyText.text = PlayerPrefs.GetInt("money").ToString();


        // The TextMeshPro on this object holds the level label, and its first two children are
        // used later as the level arrows.
        _playModeName = transform.Find("PlayModeName Text").GetComponent<TextMeshPro>();
        _playModeSpriteRenderer = transform.Find("PlayMode Sprite").GetComponent<SpriteRenderer>();

        _cameraTransform = GameObject.Find("MenuCamera").transform;
        _audioSource = GetComponent<AudioSource>();

        // Cached for the rise and sink animations; the selection arrows and meshes under them are
        // still looked up by path.
        _character_1 = transform.Find("Character 1");
        _character_2 = transform.Find("Character 2");

        _characterSelectionLeft_1 = transform.Find("Character 1/Character Selection Left").GetComponent<SpriteRenderer>();
        _characterSelectionLeft_2 = transform.Find("Character 2/Character Selection Left").GetComponent<SpriteRenderer>();
        _characterSelectionRight_1 = transform.Find("Character 1/Character Selection Right").GetComponent<SpriteRenderer>();
        _characterSelectionRight_2 = transform.Find("Character 2/Character Selection Right").GetComponent<SpriteRenderer>();

        _characterTypeLeft_1 = transform.Find("Character 1/CharacterType Text/Character Type Left").GetComponent<SpriteRenderer>();
        _characterTypeLeft_2 = transform.Find("Character 2/CharacterType Text/Character Type Left").GetComponent<SpriteRenderer>();
        _characterTypeRight_1 = transform.Find("Character 1/CharacterType Text/Character Type Right").GetComponent<SpriteRenderer>();
        _characterTypeRight_2 = transform.Find("Character 2/CharacterType Text/Character Type Right").GetComponent<SpriteRenderer>();

        _characterTypeText_1 = transform.Find("Character 1/CharacterType Text").GetComponent<TextMeshPro>();
        _characterTypeText_2 = transform.Find("Character 2/CharacterType Text").GetComponent<TextMeshPro>();

        _roundSelectionLeft = transform.Find("RoundSelector/Round Left").GetComponent<SpriteRenderer>();
        _roundSelectionRight = transform.Find("RoundSelector/Round Right").GetComponent<SpriteRenderer>();

        _roundText = transform.Find("RoundSelector").GetComponent<TextMeshPro>();
        _roundCountText = transform.Find("RoundSelector/RoundCount").GetComponent<TextMeshPro>();

        // Pulses the start button between its own colour and a dimmer, semi-transparent tint every
        // second. A loop count of -1 with Yoyo repeats forward and back forever.
        transform.Find("PlayCar/SM_Veh_Car_Van_01/Start Game Button").GetComponent<SpriteRenderer>().DOColor(new Color(0.4f, 0.4f, 0.4f, 0.7f), 1f).SetLoops(-1, LoopType.Yoyo);

        _shop = GameObject.Find("ShopBG");
        #endregion

        #region music
        // "MusicBG" is kept across scene loads by DontDestroyOnLoad. When the menu scene loads
        // again and that source already has the menu clip, the return leaves the music playing
        // without a restart. This block is the last part of Start, so nothing else is skipped.
        if (GameObject.Find("MusicBG") != null) {
            if (GameObject.Find("MusicBG").GetComponent<AudioSource>().clip == _menuClips[0])
                return;

            // Reached when returning from a scene that left another clip on the persistent source:
            // the menu clip is swapped in and playback starts over.
            GameObject.Find("MusicBG").GetComponent<AudioSource>().clip = _menuClips[0];
            GameObject.Find("MusicBG").GetComponent<AudioSource>().Play();
        }
        else if (GameObject.Find("MusicBG") == null) {
            // First load only: creates a quiet looped source at volume 0.2 and keeps it alive for
            // later scenes.
            GameObject background = new GameObject("MusicBG", typeof(AudioSource));
            background.GetComponent<AudioSource>().clip = _menuClips[0];
            background.GetComponent<AudioSource>().volume = 0.2f;
            background.GetComponent<AudioSource>().loop = true;

            background.GetComponent<AudioSource>().Play();

            DontDestroyOnLoad(background);
        }
        #endregion
    }

    void Update() {
        #region processing menu buttons
        // Only the first touch, and only on its Began phase, is handled, so holding a finger down
        // does not repeat a press.
        if (Input.touchCount > 0) {
            if (Input.GetTouch(0).phase == TouchPhase.Began) {
                RaycastHit hit;

                // The ray reaches 100 units from the main camera. Buttons need colliders whose
                // object names match the strings compared below exactly.
                if (Physics.Raycast(Camera.main.ScreenPointToRay(Input.GetTouch(0).position), out hit, 100)) {
                    if (_menuName == "main") //MAIN
                    {
                        // The tapped button slides to z 1.5 and fades at once, and the other two
                        // follow after 0.3 seconds. The next screen's method is called straight
                        // away, but its own tweens also wait 0.3 seconds before starting.
                        if (hit.collider.name == "Play Button") //СЕССИЯ
                        {
                            _audioSource.PlayOneShot(_menuClips[1]);

                            hit.collider.transform.DOMoveZ(1.5f, 0.5f);
                            hit.collider.GetComponent<TextMeshPro>().DOFade(0, 0.2f);

                            transform.Find("Options Button").DOMoveZ(1.5f, 0.5f).SetDelay(0.3f);
                            transform.Find("Options Button").GetComponent<TextMeshPro>().DOFade(0, 0.2f).SetDelay(0.3f);

                            transform.Find("Shop Button").DOMoveZ(1.5f, 0.5f).SetDelay(0.3f);
                            transform.Find("Shop Button").GetComponent<TextMeshPro>().DOFade(0, 0.2f).SetDelay(0.3f);

                            ToCountPlayersMenu();
                        }
                        else if (hit.collider.name == "Options Button") //НАСТРОЙКИ
                        {
                            _audioSource.PlayOneShot(_menuClips[1]);

                            hit.collider.transform.DOMoveZ(1.5f, 0.5f);
                            hit.collider.GetComponent<TextMeshPro>().DOFade(0, 0.2f);

                            transform.Find("Play Button").DOMoveZ(1.5f, 0.5f).SetDelay(0.3f);
                            transform.Find("Play Button").GetComponent<TextMeshPro>().DOFade(0, 0.2f).SetDelay(0.3f);

                            transform.Find("Shop Button").DOMoveZ(1.5f, 0.5f).SetDelay(0.3f);
                            transform.Find("Shop Button").GetComponent<TextMeshPro>().DOFade(0, 0.2f).SetDelay(0.3f);

                            ToOptionsMenu();
                        }
                        else if (hit.collider.name == "Shop Button") //МАГАЗИН
                        {
                            _audioSource.PlayOneShot(_menuClips[1]);

                            hit.collider.transform.DOMoveZ(1.5f, 0.5f);
                            hit.collider.GetComponent<TextMeshPro>().DOFade(0, 0.2f);

                            transform.Find("Options Button").DOMoveZ(1.5f, 0.5f).SetDelay(0.3f);
                            transform.Find("Options Button").GetComponent<TextMeshPro>().DOFade(0, 0.2f).SetDelay(0.3f);

                            transform.Find("Play Button").DOMoveZ(1.5f, 0.5f).SetDelay(0.3f);
                            // The shop opens only from OnComplete of the last fade. That is 0.3
                            // seconds of delay plus 0.2 seconds of fade, so ToShopMenu runs after
                            // the main buttons are gone.
                            transform.Find("Play Button").GetComponent<TextMeshPro>().DOFade(0, 0.2f).SetDelay(0.3f).OnComplete(() => ToShopMenu());
                        }

                    }
                    else if (_menuName == "options") //ОПЦИИ
                    {
                        // Quality steps by one and wraps at fixed bounds 0 and 5. For example,
                        // Right at level 5 gives 0, Left at 0 gives 5, and Right at 2 gives 3. The
                        // bounds only cover every entry of QualitySettings.names when the project
                        // defines six levels.
                        if (hit.collider.name == "Graphics Right" || hit.collider.name == "Graphics Left") {
                            _audioSource.PlayOneShot(_menuClips[1]);

                            bool isRight = hit.collider.name == "Graphics Right";

                            if (QualitySettings.GetQualityLevel() == 0 && !isRight)
                                QualitySettings.SetQualityLevel(5);
                            else if (QualitySettings.GetQualityLevel() == 5 && isRight)
                                QualitySettings.SetQualityLevel(0);
                            else
                                QualitySettings.SetQualityLevel(QualitySettings.GetQualityLevel() + (isRight ? 1 : -1));

                            // The label is read back from QualitySettings after the change, so it
                            // shows the level actually applied.
                            transform.Find("GraphicsText/GraphicsLevel").GetComponent<TextMeshPro>().text = QualitySettings.names[QualitySettings.GetQualityLevel()];
                        }
                        else if (hit.collider.name == "Sound Right" || hit.collider.name == "Sound Left") {
                            _audioSource.PlayOneShot(_menuClips[1]);

                            // Both arrows toggle the same flag, so Left and Right act alike. The
                            // click plays first, and a muted listener silences later sounds.
                            _isSoundOff = !_isSoundOff;

                            AudioListener.volume = _isSoundOff ? 0 : 1;

                            transform.Find("SoundText/SoundOnOff").GetComponent<TextMeshPro>().text = _isSoundOff ? "OFF" : "ON";
                        }
                        else if (hit.collider.name == "Menu Button") {
                            _audioSource.PlayOneShot(_menuClips[1]);

                            // Leaving options moves the rows to z 3.5 rather than 1.5, so they
                            // slide away on a different path than the main buttons.
                            transform.Find("GraphicsText").DOMoveZ(3.5f, 0.5f).SetDelay(0.3f);
                            transform.Find("GraphicsText").GetComponent<TextMeshPro>().DOFade(0, 0.2f).SetDelay(0.3f);
                            transform.Find("GraphicsText/GraphicsLevel").GetComponent<TextMeshPro>().DOFade(0, 0.2f).SetDelay(0.3f);
                            transform.Find("GraphicsText/Graphics Right").GetComponent<SpriteRenderer>().DOFade(0, 0.2f).SetDelay(0.3f);
                            transform.Find("GraphicsText/Graphics Left").GetComponent<SpriteRenderer>().DOFade(0, 0.2f).SetDelay(0.3f);

                            transform.Find("SoundText").DOMoveZ(3.5f, 0.5f).SetDelay(0.3f);
                            transform.Find("SoundText").GetComponent<TextMeshPro>().DOFade(0, 0.2f).SetDelay(0.3f);
                            transform.Find("SoundText/SoundOnOff").GetComponent<TextMeshPro>().DOFade(0, 0.2f).SetDelay(0.3f);
                            transform.Find("SoundText/Sound Right").GetComponent<SpriteRenderer>().DOFade(0, 0.2f).SetDelay(0.3f);
                            transform.Find("SoundText/Sound Left").GetComponent<SpriteRenderer>().DOFade(0, 0.2f).SetDelay(0.3f);

                            transform.Find("Menu Button").GetComponent<TextMeshPro>().DOFade(0, 0.2f);
                            ToMainMenu();
                        }
                    }
                    else if (_menuName == "playersCount") //КОЛИЧЕСТВО ИГРОКОВ
                    {
                        // PvP passes true to ToPlayMenu and PvE passes false; that flag later
                        // decides the scene suffix.
                        if (hit.collider.name == "PvP Button") {
                            _audioSource.PlayOneShot(_menuClips[1]);
                            hit.collider.transform.DOMoveZ(1.5f, 0.5f);
                            hit.collider.GetComponent<TextMeshPro>().DOFade(0, 0.2f);

                            transform.Find("PvE Button").DOMoveZ(1.5f, 0.5f).SetDelay(0.3f);
                            transform.Find("PvE Button").GetComponent<TextMeshPro>().DOFade(0, 0.2f).SetDelay(0.3f);
                            ToPlayMenu(true);
                        }
                        else if (hit.collider.name == "PvE Button") {
                            _audioSource.PlayOneShot(_menuClips[1]);
                            hit.collider.transform.DOMoveZ(1.5f, 0.5f);
                            hit.collider.GetComponent<TextMeshPro>().DOFade(0, 0.2f);

                            transform.Find("PvP Button").DOMoveZ(1.5f, 0.5f).SetDelay(0.3f);
                            transform.Find("PvP Button").GetComponent<TextMeshPro>().DOFade(0, 0.2f).SetDelay(0.3f);
                            ToPlayMenu(false);
                        }
                    }
                    else if (_menuName == "play") //УРОВНИ
                    {
                        if (hit.collider == null)
                            return;

                        // Level arrows wrap within the name array. With three names, Right at
                        // index 2 gives 3, which equals Length, so it becomes 0; Left at 0 gives
                        // -1, which becomes 2. The sprite is set from the same index, so it has to
                        // exist in _playModeSprites too.
                        if (hit.collider.name == "PlayMode Right" || hit.collider.name == "PlayMode Left") {
                            _audioSource.PlayOneShot(_menuClips[1]);

                            bool isRight = hit.collider.name == "PlayMode Right";

                            _currentPlayMode += isRight ? 1 : -1;

                            if (isRight) {
                                if (_currentPlayMode == _playModeNames.Length)
                                    _currentPlayMode = 0;
                            }
                            else if (!isRight && _currentPlayMode < 0) {
                                _currentPlayMode = _playModeNames.Length - 1;
                            }

                            _playModeName.text = _playModeNames[_currentPlayMode];
                            _playModeSpriteRenderer.sprite = _playModeSprites[_currentPlayMode];
                        }
                        else if (hit.collider.name == "Menu Button") {
                            _audioSource.PlayOneShot(_menuClips[1]);

                            hit.collider.GetComponent<TextMeshPro>().DOFade(0, 0.2f);

                            _playModeName.transform.DOMoveZ(1.5f, 0.5f).SetDelay(0.3f);
                            _playModeName.DOFade(0, 0.2f).SetDelay(0.3f);

                            // The first two children of the level label are taken to be the arrow
                            // sprites.
                            for (int i = 0; i < 2; i++) {
                                _playModeName.transform.GetChild(i).GetComponent<SpriteRenderer>().DOFade(0, 0.2f).SetDelay(0.3f);
                            }

                            _playModeSpriteRenderer.transform.DOMoveZ(4.5f, 0.5f).SetDelay(0.3f);
                            _playModeSpriteRenderer.DOFade(0, 0.2f).SetDelay(0.3f);

                            ToMainMenu();
                        }
                        else if (hit.collider.name == "PlayMode Sprite") {
                            ToCharacterSelectionMenu();
                        }
                    }
                    else if (_menuName == "characterSelection") {
                        if (hit.collider == null) return;

                        // Changing type resets that player's character index to 0 and then shows
                        // the first mesh of the new type with the type's material.
                        if (hit.collider.name == "Character Type Right" || hit.collider.name == "Character Type Left") {
                            _audioSource.PlayOneShot(_menuClips[1]);

                            bool isRight = hit.collider.name == "Character Type Right";
                            // The type arrows sit two levels below "Character N", under
                            // "CharacterType Text", while the Character Selection arrows are direct
                            // children. The parent lookups depend on that hierarchy.
                            bool isPlayer1 = hit.collider.transform.parent.parent.name == "Character 1";

                            // For example, player 2 starts at type 1. Right gives 2, which equals
                            // the two-entry Length, so it wraps to 0 (citizens) and shows
                            // _citizensMesh[0] with _characterMaterials[0].
                            if (isPlayer1) {
                                _currentCharacterPlayer1 = 0;
                                _currentTypePlayer1 += isRight ? 1 : -1;
                            }
                            else {
                                _currentCharacterPlayer2 = 0;
                                _currentTypePlayer2 += isRight ? 1 : -1;
                            }

                            #region animation thing and reset to first(0) item of list

                            if (isRight) {
                                if ((isPlayer1 ? _currentTypePlayer1 : _currentTypePlayer2) == _characterTypeNames.Length)
                                {
                                    if (isPlayer1) {
                                        _currentTypePlayer1 = 0;

                                    }
                                    else {
                                        _currentTypePlayer2 = 0;
                                    }
                                }
                            }
                            else if (!isRight) {
                                if ((isPlayer1 ? _currentTypePlayer1 : _currentTypePlayer2) < 0) {
                                    if (isPlayer1) {
                                        _currentTypePlayer1 = _characterTypeNames.Length - 1;

                                    }
                                    else {
                                        _currentTypePlayer2 = _characterTypeNames.Length - 1;
                                    }
                                }
                            }
                            #endregion animation thing and reset to first(0) item of list

                            // The label and the switch read the index after wrapping, so they
                            // never see -1 or Length.
                            transform.Find((isPlayer1 ? "Character 1" : "Character 2") + "/CharacterType Text").GetComponent<TextMeshPro>().text = _characterTypeNames[isPlayer1 ? _currentTypePlayer1 : _currentTypePlayer2];
                            switch (isPlayer1 ? _currentTypePlayer1 : _currentTypePlayer2) {
                                case 0: //Citizens
                                    transform.Find((isPlayer1 ? "Character 1" : "Character 2") + @"/Mesh").GetComponent<SkinnedMeshRenderer>().sharedMesh = _citizensMesh[0];
                                    transform.Find((isPlayer1 ? "Character 1" : "Character 2") + @"/Mesh").GetComponent<SkinnedMeshRenderer>().material = _characterMaterials[0];
                                    break;
                                case 1: //Vikings
                                    transform.Find((isPlayer1 ? "Character 1" : "Character 2") + @"/Mesh").GetComponent<SkinnedMeshRenderer>().sharedMesh = _vikingsMesh[0];
                                    transform.Find((isPlayer1 ? "Character 1" : "Character 2") + @"/Mesh").GetComponent<SkinnedMeshRenderer>().material = _characterMaterials[1];
                                    break;
                            }
                        }
                        else if (hit.collider.name == "Character Selection Right" || hit.collider.name == "Character Selection Left") {
                            _audioSource.PlayOneShot(_menuClips[1]);

                            bool isRight = hit.collider.name == "Character Selection Right";
                            // Character arrows are direct children of "Character 1" or "Character
                            // 2", unlike the type arrows, so one parent lookup is enough here.
                            bool isPlayer1 = hit.collider.transform.parent.name == "Character 1";

                            if (isPlayer1) {
                                _currentCharacterPlayer1 += isRight ? 1 : -1;
                            }
                            else {
                                _currentCharacterPlayer2 += isRight ? 1 : -1;
                            }

                            switch (isPlayer1 ? _currentTypePlayer1 : _currentTypePlayer2) {
                                case 0: //Citizens
                                    #region animation thing and reset to first(0) item of list                       
                                    // With four citizen meshes, Right at 3 gives 4, which wraps to
                                    // 0, and Left at 0 gives -1, which wraps to 3.
                                    if ((isPlayer1 ? _currentCharacterPlayer1 : _currentCharacterPlayer2) == _citizensMesh.Length) {
                                        if (isPlayer1) _currentCharacterPlayer1 = 0;
                                        else _currentCharacterPlayer2 = 0;

                                    }
                                    else if ((isPlayer1 ? _currentCharacterPlayer1 : _currentCharacterPlayer2) < 0) {
                                        if (isPlayer1) _currentCharacterPlayer1 = _citizensMesh.Length - 1;
                                        else _currentCharacterPlayer2 = _citizensMesh.Length - 1;

                                    }
                                    #endregion

                                    transform.Find((isPlayer1 ? "Character 1" : "Character 2") + "/Mesh").GetComponent<SkinnedMeshRenderer>().sharedMesh = _citizensMesh[isPlayer1 ? _currentCharacterPlayer1 : _currentCharacterPlayer2];

                                    break;
                                case 1: //Vikings...
                                    #region animation thing and reset to first(0) item of list                       
                                    if ((isPlayer1 ? _currentCharacterPlayer1 : _currentCharacterPlayer2) == _vikingsMesh.Length) {
                                        if (isPlayer1) _currentCharacterPlayer1 = 0;
                                        else _currentCharacterPlayer2 = 0;

                                    }
                                    else if ((isPlayer1 ? _currentCharacterPlayer1 : _currentCharacterPlayer2) < 0) {
                                        if (isPlayer1) _currentCharacterPlayer1 = _vikingsMesh.Length - 1;
                                        else _currentCharacterPlayer2 = _vikingsMesh.Length - 1;

                                    }
                                    #endregion

                                    transform.Find((isPlayer1 ? "Character 1" : "Character 2") + "/Mesh").GetComponent<SkinnedMeshRenderer>().sharedMesh = _vikingsMesh[isPlayer1 ? _currentCharacterPlayer1 : _currentCharacterPlayer2];

                                    break;
                            }
                        }
                        else if (hit.collider.name == "Round Right" || hit.collider.name == "Round Left") {
                            _audioSource.PlayOneShot(_menuClips[1]);

                            bool isRight = hit.collider.name == "Round Right";

                            // Rounds step by one and wrap within 1 to 10: Right at 10 gives 11,
                            // which becomes 1, and Left at 1 gives 0, which becomes 10. The new
                            // count is written back into the same text it was read from.
                            int i = System.Int32.Parse(_roundCountText.text);

                            i += isRight ? 1 : -1;
                            if (i > 10) i = 1;
                            else if (i < 1) i = 10;

                            _roundCountText.text = i.ToString();
                        }
                        else if (hit.collider.name == "Menu Button Character Selection") {
                            // Returning to the main menu runs through HideCharacterForSelection,
                            // which sets _menuName before its animations play.
                            StartCoroutine(HideCharacterForSelection());
                        }
                        else if (hit.collider.name == "Start Game Button") {
                            // "transition" matches no branch, so no tap acts while the match starts.
                            _menuName = "transition";
                            StartCoroutine(WaitForGameStart());
                        }
                    }
                }
            }

        }
        #endregion
    }

    #region animation changing menu
    /// <summary>
    /// This is the entry pattern shared by the To...Menu methods. Each object jumps to z -11, then
    /// slides to z -5 and fades to 0.7 alpha after a 0.3 second delay, matching the exit tweens
    /// started in Update. _menuName is set at once, so taps are handled while the slide is still
    /// running.
    /// </summary>
    public void ToCountPlayersMenu() {
        transform.Find("PvP Button").position = new Vector3(transform.Find("PvP Button").position.x, transform.Find("PvP Button").position.y, -11);
        transform.Find("PvP Button").DOMoveZ(-5, 0.5f).SetDelay(0.3f);
        transform.Find("PvP Button").GetComponent<TextMeshPro>().DOFade(0.7f, 0.2f).SetDelay(0.3f);

        transform.Find("PvE Button").position = new Vector3(transform.Find("PvE Button").position.x, transform.Find("PvE Button").position.y, -11);
        transform.Find("PvE Button").DOMoveZ(-5, 0.5f).SetDelay(0.3f);
        transform.Find("PvE Button").GetComponent<TextMeshPro>().DOFade(0.7f, 0.2f).SetDelay(0.3f);

        _menuName = "playersCount";
    }

    public void ToOptionsMenu() {
        transform.Find("GraphicsText").position = new Vector3(transform.Find("GraphicsText").position.x, transform.Find("GraphicsText").position.y, -11);
        transform.Find("GraphicsText").DOMoveZ(-5, 0.5f).SetDelay(0.3f);
        transform.Find("GraphicsText").GetComponent<TextMeshPro>().DOFade(0.7f, 0.2f).SetDelay(0.3f);
        // The level and sound labels are refreshed from the current settings before they fade in,
        // so they are correct even after a scene reload.
        transform.Find("GraphicsText/GraphicsLevel").GetComponent<TextMeshPro>().text = QualitySettings.names[QualitySettings.GetQualityLevel()];
        transform.Find("GraphicsText/GraphicsLevel").GetComponent<TextMeshPro>().DOFade(0.7f, 0.2f).SetDelay(0.3f);
        transform.Find("GraphicsText/Graphics Right").GetComponent<SpriteRenderer>().DOFade(0.7f, 0.2f).SetDelay(0.3f);
        transform.Find("GraphicsText/Graphics Left").GetComponent<SpriteRenderer>().DOFade(0.7f, 0.2f).SetDelay(0.3f);

        transform.Find("SoundText").position = new Vector3(transform.Find("SoundText").position.x, transform.Find("SoundText").position.y, -11);
        transform.Find("SoundText").DOMoveZ(-5, 0.5f).SetDelay(0.3f);
        transform.Find("SoundText").GetComponent<TextMeshPro>().DOFade(0.7f, 0.2f).SetDelay(0.3f);
        transform.Find("SoundText/SoundOnOff").GetComponent<TextMeshPro>().text = _isSoundOff ? "OFF" : "ON";
        transform.Find("SoundText/SoundOnOff").GetComponent<TextMeshPro>().DOFade(0.7f, 0.2f).SetDelay(0.3f);
        transform.Find("SoundText/Sound Right").GetComponent<SpriteRenderer>().DOFade(0.7f, 0.2f).SetDelay(0.3f);
        transform.Find("SoundText/Sound Left").GetComponent<SpriteRenderer>().DOFade(0.7f, 0.2f).SetDelay(0.3f);

        transform.Find("Menu Button").GetComponent<TextMeshPro>().DOFade(0.7f, 0.2f).SetDelay(0.3f);
        _menuName = "options";
    }

    /// <summary>
    /// The camera jumps to a fixed pose with no tween. Update has no branch for "shop", so menu
    /// taps do nothing while the shop is shown.
    /// </summary>
    public void ToShopMenu() {
        _shop.SetActive(true);

        _cameraTransform.position = new Vector3(-33f, 1f, -34f);
        _cameraTransform.eulerAngles = new Vector3(1f, 19f, 0f);

        _menuName = "shop";
    }

    /// <summary>
    /// The first two children of the level label are faded in as arrows, and the flag chooses the
    /// PvP or PvE scene suffix at game start.
    /// </summary>
    public void ToPlayMenu(bool is2Players) {
        _playModeName.transform.position = new Vector3(_playModeName.transform.position.x, _playModeName.transform.position.y, -11);
        _playModeName.transform.DOMoveZ(-5, 0.5f).SetDelay(0.3f);
        _playModeName.DOFade(0.7f, 0.2f).SetDelay(0.3f);

        for (int i = 0; i < 2; i++) {
            _playModeName.transform.GetChild(i).GetComponent<SpriteRenderer>().DOFade(0.7f, 0.2f).SetDelay(0.3f);
        }

        _playModeSpriteRenderer.transform.position = new Vector3(_playModeSpriteRenderer.transform.position.x, _playModeSpriteRenderer.transform.position.y, -11);
        _playModeSpriteRenderer.transform.DOMoveZ(-5, 0.5f).SetDelay(0.3f);
        _playModeSpriteRenderer.DOFade(0.7f, 0.2f).SetDelay(0.3f);

        transform.Find("Menu Button").GetComponent<TextMeshPro>().DOFade(0.7f, 0.2f).SetDelay(0.3f);

        _isLocalPlayMode = is2Players;

        _menuName = "play";
    }

    /// <summary>
    /// Moves the camera to the character area and clears the level screen. It then holds _menuName
    /// at "transition" until ShowCharacterForSelection sets "characterSelection" about 3 seconds
    /// later, so taps during the move do nothing.
    /// </summary>
    public void ToCharacterSelectionMenu() {
        _cameraTransform.DOMove(new Vector3(5f, 1.15f, -5f), 0.5f).SetEase(Ease.InOutCubic);
        _cameraTransform.DORotate(Vector3.up * -90f, 0.5f).SetEase(Ease.InOutCubic);

        _audioSource.PlayOneShot(_menuClips[1]);

        transform.Find("Menu Button").GetComponent<TextMeshPro>().DOFade(0, 0.2f);

        _playModeName.transform.DOMoveZ(3.5f, 0.5f).SetDelay(0.3f);
        _playModeName.DOFade(0, 0.2f).SetDelay(0.3f);

        for (int i = 0; i < 2; i++) {
            _playModeName.transform.GetChild(i).GetComponent<SpriteRenderer>().DOFade(0, 0.2f).SetDelay(0.3f);
        }


        _playModeSpriteRenderer.transform.DOMoveZ(3.5f, 0.5f).SetDelay(0.3f);
        _playModeSpriteRenderer.DOFade(0, 0.2f).SetDelay(0.3f);

        _menuName = "transition";
        StartCoroutine(ShowCharacterForSelection());
    }

    /// <summary>
    /// Brings all three main buttons back from z -11 and marks the main menu active.
    /// </summary>
    public void ToMainMenu() {
        transform.Find("Play Button").position = new Vector3(transform.Find("Play Button").position.x, transform.Find("Play Button").position.y, -11);
        transform.Find("Play Button").DOMoveZ(-5, 0.5f).SetDelay(0.3f);
        transform.Find("Play Button").GetComponent<TextMeshPro>().DOFade(0.7f, 0.2f).SetDelay(0.3f);

        transform.Find("Options Button").position = new Vector3(transform.Find("Options Button").position.x, transform.Find("Options Button").position.y, -11);
        transform.Find("Options Button").DOMoveZ(-5, 0.5f).SetDelay(0.3f);
        transform.Find("Options Button").GetComponent<TextMeshPro>().DOFade(0.7f, 0.2f).SetDelay(0.3f);

        transform.Find("Shop Button").position = new Vector3(transform.Find("Shop Button").position.x, transform.Find("Shop Button").position.y, -11);
        transform.Find("Shop Button").DOMoveZ(-5, 0.5f).SetDelay(0.3f);
        transform.Find("Shop Button").GetComponent<TextMeshPro>().DOFade(0.7f, 0.2f).SetDelay(0.3f);

        _menuName = "main";
    }
    #endregion

    /// <summary>
    /// Timeline from the call: at 1 s the portal plays and the characters start a 2 s rise. At 2 s
    /// the car gets its FSM event. At 3 s the car sound plays, input switches to
    /// "characterSelection", and the 2 s delayed fades bring the selection controls in over 0.3 s.
    /// </summary>
    private IEnumerator ShowCharacterForSelection() {
        yield return new WaitForSeconds(1f);

        transform.Find("Portal").GetComponent<ParticleSystem>().Play(true);
        transform.Find("Portal").GetComponent<AudioSource>().Play();

        _character_1.DOMoveY(0, 2).SetEase(Ease.InOutCubic);
        _character_2.DOMoveY(0, 2).SetEase(Ease.InOutCubic);

        _characterSelectionRight_1.DOFade(1, 0.3f).SetDelay(2);
        _characterSelectionLeft_1.DOFade(1, 0.3f).SetDelay(2);
        _characterTypeText_1.DOFade(1, 0.3f).SetDelay(2);
        _characterTypeRight_1.DOFade(1, 0.3f).SetDelay(2);
        _characterTypeLeft_1.DOFade(1, 0.3f).SetDelay(2);

        _characterSelectionRight_2.DOFade(1, 0.3f).SetDelay(2);
        _characterSelectionLeft_2.DOFade(1, 0.3f).SetDelay(2);
        _characterTypeText_2.DOFade(1, 0.3f).SetDelay(2);
        _characterTypeRight_2.DOFade(1, 0.3f).SetDelay(2);
        _characterTypeLeft_2.DOFade(1, 0.3f).SetDelay(2);

        _roundText.DOFade(1, 0.3f).SetDelay(2);
        _roundSelectionLeft.DOFade(1, 0.3f).SetDelay(2);
        _roundSelectionRight.DOFade(1, 0.3f).SetDelay(2);
        _roundCountText.DOFade(1, 0.3f).SetDelay(2);

        transform.Find("Menu Button Character Selection").GetComponent<TextMeshPro>().DOFade(1, 0.3f).SetDelay(2);

        yield return new WaitForSeconds(1f);

        // The event name must match an event defined in the car's PlayMakerFSM.
        transform.Find("PlayCar").GetComponent<PlayMakerFSM>().SendEvent("RIDE TO CHARACTERS");
        yield return new WaitForSeconds(1f);
        transform.Find("PlayCar").GetComponent<AudioSource>().Play();

        _menuName = "characterSelection";
    }

    private IEnumerator HideCharacterForSelection() {
        // Set before any animation, so main-menu taps are handled during the roughly 2.5 s wait.
        // ToMainMenu sets it again when the main buttons come back.
        _menuName = "main";

        transform.Find("PlayCar").GetComponent<PlayMakerFSM>().SendEvent("RIDE FROM CHARACTERS");

        // The controls are only faded, not deactivated, and the chosen indices are kept, so
        // re-entering shows the same selections.
        _characterSelectionRight_1.DOFade(0, 0.3f);
        _characterSelectionLeft_1.DOFade(0, 0.3f);
        _characterTypeText_1.DOFade(0, 0.3f);
        _characterTypeRight_1.DOFade(0, 0.3f);
        _characterTypeLeft_1.DOFade(0, 0.3f);

        _characterSelectionRight_2.DOFade(0, 0.3f);
        _characterSelectionLeft_2.DOFade(0, 0.3f);
        _characterTypeText_2.DOFade(0, 0.3f);
        _characterTypeRight_2.DOFade(0, 0.3f);
        _characterTypeLeft_2.DOFade(0, 0.3f);

        _roundText.DOFade(0, 0.3f);
        _roundSelectionLeft.DOFade(0, 0.3f);
        _roundSelectionRight.DOFade(0, 0.3f);
        _roundCountText.DOFade(0, 0.3f);

        transform.Find("Menu Button Character Selection").GetComponent<TextMeshPro>().DOFade(0, 0.3f);

        // Waits for the 0.3 s fades to finish before the portal plays and the characters start to
        // sink.
        yield return new WaitForSeconds(0.5f);

        transform.Find("Portal").GetComponent<ParticleSystem>().Play(true);
        transform.Find("Portal").GetComponent<AudioSource>().Play();

        _character_1.DOMoveY(-2, 2).SetEase(Ease.InOutCubic);
        _character_2.DOMoveY(-2, 2).SetEase(Ease.InOutCubic);

        yield return new WaitForSeconds(2f);

        // After the 2 s sink, the camera returns to a raised, downward-looking pose while
        // ToMainMenu brings the buttons back.
        _cameraTransform.DOMove(new Vector3(2f, 11f, -5f), 0.5f).SetEase(Ease.InOutCubic);
        _cameraTransform.DORotate(new Vector3(80f, -90f, 0f), 0.5f).SetEase(Ease.InOutCubic);

        ToMainMenu();
    }

    /// <summary>
    /// Timeline from the tap: the UI fades and the camera starts a 2 s move. At 1 s the arrows and
    /// type texts are deactivated, which also hides the type arrows under them, and the car opens
    /// its door. At 2.5 s the choices are recorded and the match scene loads.
    /// </summary>
    private IEnumerator WaitForGameStart() {
        // GameObject.Find only returns active objects, so the null check covers a banner that is
        // missing or already hidden.
        if (GameObject.Find("AdsBanner") != null)
            GameObject.Find("AdsBanner").SetActive(false);

        // _moneyText is already a Text, so this fades the same component. Its parent's Image is
        // faded alongside it.
        _moneyText.GetComponent<Text>().DOFade(0, 0.5f);
        _moneyText.transform.parent.GetComponent<Image>().DOFade(0, 0.5f);

        _characterSelectionRight_1.DOFade(0, 0.3f);
        _characterSelectionLeft_1.DOFade(0, 0.3f);
        _characterTypeText_1.DOFade(0, 0.3f);
        _characterTypeRight_1.DOFade(0, 0.3f);
        _characterTypeLeft_1.DOFade(0, 0.3f);

        _characterSelectionRight_2.DOFade(0, 0.3f);
        _characterSelectionLeft_2.DOFade(0, 0.3f);
        _characterTypeText_2.DOFade(0, 0.3f);
        _characterTypeRight_2.DOFade(0, 0.3f);
        _characterTypeLeft_2.DOFade(0, 0.3f);

        _roundText.DOFade(0, 0.3f);
        _roundSelectionLeft.DOFade(0, 0.3f);
        _roundSelectionRight.DOFade(0, 0.3f);
        _roundCountText.DOFade(0, 0.3f);

        transform.Find("Menu Button Character Selection").GetComponent<TextMeshPro>().DOFade(0, 0.3f);

        _cameraTransform.DOMove(new Vector3(3f, 1.5f, -8f), 2f).SetEase(Ease.InOutCubic);
        yield return new WaitForSeconds(1f);
        transform.Find("Character 1/Character Selection Right").gameObject.SetActive(false);
        transform.Find("Character 1/Character Selection Left").gameObject.SetActive(false);
        transform.Find("Character 1/CharacterType Text").gameObject.SetActive(false);

        transform.Find("Character 2/Character Selection Right").gameObject.SetActive(false);
        transform.Find("Character 2/Character Selection Left").gameObject.SetActive(false);
        transform.Find("Character 2/CharacterType Text").gameObject.SetActive(false);

        transform.Find("PlayCar").GetComponent<PlayMakerFSM>().SendEvent("OPEN DOOR");
        yield return new WaitForSeconds(1.5f);

        //Analytics
        Analytics.CustomEvent("Game Start", new Dictionary<string, object>
            {
                { "Chosen level", _playModeName.text },
                { "PvP or PvE", _isLocalPlayMode },
                { "Rounds", _roundCountText.text },
            });

        // The choices reach the match through static fields on GameManager, which survive the
        // scene load. The round count is parsed from the label text again.
        GameManager._roundsToWin = System.Int32.Parse(_roundCountText.text);

        // Looked up by a global path, so each "Character N/Mesh" path must be unique in the scene.
        // The mesh and material are the ones last applied by the selection arrows.
        GameManager._player1_Mesh = GameObject.Find("Character 1/Mesh").GetComponent<SkinnedMeshRenderer>().sharedMesh;
        GameManager._player1_Material = GameObject.Find("Character 1/Mesh").GetComponent<SkinnedMeshRenderer>().sharedMaterial;

        GameManager._player2_Mesh = GameObject.Find("Character 2/Mesh").GetComponent<SkinnedMeshRenderer>().sharedMesh;
        GameManager._player2_Material = GameObject.Find("Character 2/Mesh").GetComponent<SkinnedMeshRenderer>().sharedMaterial;

        GameManager._isFirstTime = true;

        // For example, a level label "Desert" with PvE chosen loads "Desert_PvE". The name must
        // match a scene in the build exactly.
        SceneManager.LoadScene(_playModeName.text + (_isLocalPlayMode ? "_PvP" : "_PvE"));
    }
}
