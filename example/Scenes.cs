// The engine's part that scene files and assets would play: builds the scenes in code, with blank
// placeholder art, and plays the sheep's animator controller.
using System;
using System.Globalization;
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>A UI button; onClick is what the engine's button would call.</summary>
public class Button : MonoBehaviour {
    public Action onClick;
}

/// <summary>
/// The sheep's animator controller: after StartMoving the running clip, after StopMoving the idle
/// clip, after Death the death clip, each calling its animation events on the sheep.
/// </summary>
public class SheepClips : MonoBehaviour {
    string clip = "StopMoving";
    float nextEvent;
    int deathEvents;

    void Awake() {
        Play(clip);
        GetComponent<Animator>().onTrigger = Play;
    }

    void Play(string trigger) {
        clip = trigger;
        nextEvent = Time.time;
        deathEvents = 0;
    }

    void Update() {
        for (; Time.time >= nextEvent && clip != null; nextEvent += clip == "StopMoving" ? 0.5f : 0.1f) {
            if (clip == "StartMoving") {
                gameObject.SendMessage("nextFrame", CharacterManager.AnimazioneCorrente.Running);
            } else if (clip == "StopMoving") {
                gameObject.SendMessage("nextFrame", CharacterManager.AnimazioneCorrente.Idle);
            } else if (deathEvents++ < GetComponent<CharacterManager>().deathFrames.Length) {
                gameObject.SendMessage("nextFrame", CharacterManager.AnimazioneCorrente.Death);
            } else {
                clip = null;
                gameObject.SendMessage("GameOver");
            }
        }
    }
}

public static class Scenes {
    /// <summary>
    /// Registers StartMenu, a level scene per level file (with none, the shipped level1.txt) and
    /// Credits, then loads StartMenu.
    /// </summary>
    public static void Setup(params string[] levelFiles) {
        if (levelFiles.Length == 0) levelFiles = new[] { Path.Combine(AppContext.BaseDirectory, "level1.txt") };
        Engine.Reset();
        Engine.AddScene("StartMenu", StartMenu);
        for (int i = 0; i < levelFiles.Length; i++) {
            LevelFile level = ReadLevel(levelFiles[i]);
            Engine.AddScene("Level" + (i + 1), () => Level(level));
        }
        Engine.AddScene("Credits", Credits);
        SceneManager.LoadScene(0);
        Engine.Step();
    }

    /// <summary>
    /// The start cell X Y, then 25 tiles, entry y*5+x, each TYPE or TYPE:ORIENTATION.
    /// </summary>
    static LevelFile ReadLevel(string file) {
        string[] words = File.ReadAllText(file).Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
        if (words.Length != 27) throw new FormatException($"{file}: the start cell X Y, then 25 tiles, are needed");
        LevelFile level = new LevelFile(int.Parse(words[0], CultureInfo.InvariantCulture), int.Parse(words[1], CultureInfo.InvariantCulture),
            new FaceRenderer.FaceType[25], new FaceRenderer.FaceOrientation[25]);
        for (int i = 0; i < 25; i++) {
            string[] tile = words[i + 2].Split(':');
            level.types[i] = Enum.Parse<FaceRenderer.FaceType>(tile[0]);
            level.orientations[i] = tile.Length > 1 ? Enum.Parse<FaceRenderer.FaceOrientation>(tile[1]) : FaceRenderer.FaceOrientation.NORTH;
        }
        return level;
    }

    record LevelFile(int x, int y, FaceRenderer.FaceType[] types, FaceRenderer.FaceOrientation[] orientations);

    static void StartMenu() {
        LevelManager levelManager = Make("LevelManager").AddComponent<LevelManager>();
        MakeButton("play", levelManager.LoadNextLevel);
        MakeButton("credits", () => levelManager.LoadLevel("Credits"));
        MakeButton("quit", levelManager.QuitRequest);
        MakeMuteButtons();
        GameObject music = Make("Music");
        music.AddComponent<BackgroundMusicPlayer>();
        music.AddComponent<AudioSource>().clip = new AudioClip { name = "music" };
        GameObject prefabs = Make("Prefabs");
        prefabs.SetActive(false);
        Make("Cube").AddComponent<RubikGenerator>().rubikFace = Make("RubikFace", prefabs).transform;
    }

    static void Level(LevelFile level) {
        GameObject prefabs = Make("Prefabs");
        prefabs.SetActive(false);
        GameObject tile = Make("Tile", prefabs);
        tile.transform.localScale = Vector3.one * 0.625f;
        Art(tile.AddComponent<FaceRenderer>());
        Make("Cornice", tile);
        GameObject freccine = Make("Freccine", tile);
        foreach (string side in new[] { "N", "E", "S", "W" }) Make("Freccina" + side, freccine);
        GameObject model = Make("Model", tile);
        model.AddComponent<MeshFilter>();
        Make("Lazer", model);
        GameObject arrow = Make("Arrow", prefabs);
        Make("Arrow", arrow).AddComponent<Arrow>();

        LevelDefinition definition = Make("Level").AddComponent<LevelDefinition>();
        definition.initialPlayerPositionX = level.x;
        definition.initialPlayerPositionY = level.y;
        definition.facesType = level.types;
        definition.facesOrientation = level.orientations;
        GameObject board = Make("Board");
        GameObject player = Make("Player", board);
        Art(player.AddComponent<CharacterManager>());
        player.AddComponent<Animator>();
        player.AddComponent<Rigidbody>();
        player.AddComponent<MeshFilter>();
        player.AddComponent<AudioSource>();
        player.AddComponent<SheepClips>();
        Make("Trail", player).AddComponent<TrailRenderer>();
        Room25Manager room = board.AddComponent<Room25Manager>();
        room.face = tile.transform;
        room.arrow = arrow.transform;

        LevelManager levelManager = Make("LevelManager").AddComponent<LevelManager>();
        GameObject youWin = Make("YouWinPopup");
        youWin.AddComponent<YouWinPopup>();
        youWin.SetActive(false);
        MakeButton("next", levelManager.LoadNextLevel, youWin);
        MakeButton("menu", () => levelManager.LoadLevel("StartMenu"), youWin);
        GameObject gameOver = Make("GameOverPopup");
        gameOver.AddComponent<GameOverPopup>();
        gameOver.SetActive(false);
        MakeButton("restart", levelManager.RestartLevel, gameOver);
        MakeButton("menu", () => levelManager.LoadLevel("StartMenu"), gameOver);
        MakeMuteButtons();

        GameObject rig = Make("CameraRig");
        rig.AddComponent<CameraAnimation>().initialPosition = new Vector3(0f, 300f, -300f);
        Make("Camera", rig).AddComponent<CameraPan>();
        GameObject waterfall = Make("Waterfall");
        for (int i = 1; i <= 3; i++) Make("Frame" + i, waterfall);
        waterfall.AddComponent<Cascata>();
        GameObject cloud = Make("Cloud");
        cloud.transform.localPosition = new Vector3(0f, 30f, 80f);
        cloud.AddComponent<Ondulante>();
        Make("EditorHelper").AddComponent<DestroyOnStart>();
    }

    static void Credits() {
        Make("LevelManager").AddComponent<LevelManager>();
        Make("Credits").AddComponent<CreditsScript>();
    }

    static GameObject Make(string name, GameObject parent = null) {
        GameObject o = new GameObject(name);
        o.transform.parent = parent?.transform;
        return o;
    }

    static Button MakeButton(string name, Action onClick, GameObject parent = null) {
        Button button = Make(name, parent).AddComponent<Button>();
        button.onClick = onClick;
        return button;
    }

    static void MakeMuteButtons() {
        Button mute = MakeButton("mute", null);
        mute.onClick = mute.gameObject.AddComponent<Mute>().execute;
        Button unmute = MakeButton("unmute", null);
        unmute.onClick = unmute.gameObject.AddComponent<Unmute>().execute;
        unmute.gameObject.SetActive(false);
    }

    /// <summary>Blank placeholder art: two named empty meshes for each mesh array, a named clip for each clip.</summary>
    static void Art(Component component) {
        foreach (var field in component.GetType().GetFields()) {
            if (field.FieldType == typeof(Mesh[])) {
                field.SetValue(component, new[] { new Mesh { name = field.Name + "0" }, new Mesh { name = field.Name + "1" } });
            } else if (field.FieldType == typeof(AudioClip)) {
                field.SetValue(component, new AudioClip { name = field.Name });
            }
        }
    }
}
