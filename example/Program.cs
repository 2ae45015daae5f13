// The engine's part for the scripts in src/, on the stand-in from stubs/UnityEngine: starts the game,
// runs the frame loop, delivers typed clicks and prints the screen as text.
using System;
using System.Globalization;
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.SceneManagement;
using Object = UnityEngine.Object;

public static class Program {
    const string Usage = "usage: click X Y | point X Y | arrow col|row I +|- | wait S | dump | press NAME | mouse X Y";
    static GameObject pointed;
    static bool quit;

    public static void Main(string[] args) {
        Application.quitting += () => quit = true;
        Scenes.Setup(args);
        Console.WriteLine(Show());
        for (string line; !quit && (line = Console.ReadLine()) != null;) Console.WriteLine(Execute(line));
    }

    /// <summary>Runs one command, with the frames it takes, and returns the screen or a one-line answer.</summary>
    public static string Execute(string line) {
        string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        int frames = 1;
        try {
            switch (words.Length == 0 ? "" : words[0]) {
                case "click":
                    Send(TileAt(Number(words[1]), Number(words[2])), "OnMouseUpAsButton");
                    break;
                case "point":
                    Send(pointed, "OnMouseExit");
                    pointed = TileAt(Number(words[1]), Number(words[2]));
                    Send(pointed, "OnMouseEnter");
                    break;
                case "arrow" when words[1] is "col" or "row" && words[3] is "+" or "-":
                    int index = Number(words[2]);
                    Arrow arrow = Resources.FindObjectsOfTypeAll<Arrow>().FirstOrDefault(a => a.direction == (words[3] == "+")
                        && (words[1] == "col" ? a.x == index && a.y == -1 : a.y == index && a.x == -1));
                    Send(arrow?.gameObject, "OnMouseUpAsButton");
                    break;
                case "wait":
                    frames = (int)Math.Round(float.Parse(words[1], CultureInfo.InvariantCulture) / Engine.frameTime);
                    break;
                case "dump":
                    return string.Join("\n", Resources.FindObjectsOfTypeAll<Transform>().Where(t => t.gameObject.activeInHierarchy)
                        .Select(t => $"{HierarchyPath(t)} {t.position}"));
                case "press":
                    Button button = Resources.FindObjectsOfTypeAll<Button>().FirstOrDefault(b => b.name == words[1] && b.gameObject.activeInHierarchy);
                    if (button == null) return $"no button {words[1]} on screen";
                    button.onClick();
                    break;
                case "mouse":
                    Input.mousePosition = new Vector3(Number(words[1]), Number(words[2]), 0f);
                    break;
                default:
                    return Usage;
            }
        } catch (Exception e) when (e is FormatException || e is IndexOutOfRangeException) {
            return Usage;
        }
        for (int i = 0; i < frames; i++) Engine.Step();
        return Show();
    }

    static int Number(string word) => int.Parse(word, CultureInfo.InvariantCulture);

    /// <summary>Clicks and the pointer reach active objects only.</summary>
    static void Send(GameObject target, string message) {
        if (target != null && target.activeInHierarchy) target.SendMessage(message);
    }

    static string HierarchyPath(Transform t) => t.parent == null ? t.name : HierarchyPath(t.parent) + "/" + t.name;

    /// <summary>The board's tiles by the cell they stand over; null where there is no board.</summary>
    static (FaceRenderer tile, int x, int y)[] Tiles() {
        Room25Manager room = Object.FindObjectOfType<Room25Manager>();
        if (room == null) return null;
        float offset = room.faceSize / 2f - Room25Generator.N * room.faceSize / 2f;
        return Resources.FindObjectsOfTypeAll<FaceRenderer>().Where(f => f.transform.parent == room.transform).Select(f =>
            (f, (int)MathF.Round((f.transform.localPosition.x - offset) / room.faceSize),
                (int)MathF.Round((f.transform.localPosition.z - offset) / room.faceSize))).ToArray();
    }

    static GameObject TileAt(int x, int y) => Tiles()?.FirstOrDefault(t => t.x == x && t.y == y).tile?.gameObject;

    /// <summary>The letter for a yaw of 0, 90, 180 or 270 degrees.</summary>
    static char Yaw(Transform t, string letters) => letters[(int)MathF.Round(t.eulerAngles.y / 90f) % 4];

    /// <summary>
    /// The screen as text: the scene, the board with north at the top (@ the sheep, [] the hover frame),
    /// the sheep's open directions, the arrows, popups and buttons shown, the music and the camera.
    /// </summary>
    public static string Show() {
        StringBuilder screen = new StringBuilder($"== {SceneManager.GetActiveScene().name} ==\n");
        var tiles = Tiles();
        if (tiles != null) {
            Transform sheep = Object.FindObjectOfType<CharacterManager>().transform;
            screen.AppendLine("     " + string.Concat(Enumerable.Range(0, Room25Generator.N).Select(x => $"x{x}".PadRight(18))).TrimEnd());
            for (int y = Room25Generator.N - 1; y >= 0; y--) {
                StringBuilder row = new StringBuilder($"y{y}   ");
                for (int x = 0; x < Room25Generator.N; x++) {
                    FaceRenderer tile = tiles.FirstOrDefault(t => t.x == x && t.y == y).tile;
                    string cell = tile?.GetFaceType().ToString() ?? "";
                    if (cell.StartsWith("CESPUGLIO") || cell == "LAZER") cell += ":" + Yaw(tile.transform.FindChild("Model"), "NESW");
                    if (tile != null && sheep.parent == tile.transform) cell += " @";
                    if (tile != null && tile.transform.FindChild("Cornice").gameObject.activeSelf) cell = $"[{cell}]";
                    row.Append(cell.PadRight(18));
                }
                screen.AppendLine(row.ToString().TrimEnd());
            }
            var home = tiles.First(t => t.tile.transform == sheep.parent);
            Transform freccine = home.tile.transform.FindChild("Freccine");
            string open = string.Concat(Enumerable.Range(0, 4).Select(freccine.GetChild).Where(f => f.gameObject.activeSelf).Select(f => " " + f.name[^1]));
            screen.AppendLine($"sheep at {home.x} {home.y}, facing {Yaw(sheep, "ESWN")}, open:{open}");
            screen.AppendLine("arrows:" + string.Concat(Resources.FindObjectsOfTypeAll<Arrow>().Where(a => a.gameObject.activeInHierarchy)
                .Select(a => (a.y == -1 ? $" col {a.x} " : $" row {a.y} ") + (a.direction ? "+" : "-"))));
        }
        foreach (MonoBehaviour popup in Resources.FindObjectsOfTypeAll<YouWinPopup>().Concat<MonoBehaviour>(Resources.FindObjectsOfTypeAll<GameOverPopup>())) {
            if (popup.gameObject.activeInHierarchy) screen.AppendLine($"popup: {popup.name}");
        }
        screen.AppendLine("buttons:" + string.Concat(Resources.FindObjectsOfTypeAll<Button>().Where(b => b.gameObject.activeInHierarchy).Select(b => " " + b.name)));
        screen.AppendLine($"music: {(BackgroundMusicPlayer.instance != null && BackgroundMusicPlayer.instance.gameObject.activeInHierarchy ? "on" : "off")}");
        CameraPan camera = Object.FindObjectOfType<CameraPan>();
        if (camera != null) screen.AppendLine($"camera: {camera.transform.position}");
        CreditsScript credits = Object.FindObjectOfType<CreditsScript>();
        if (credits != null) screen.AppendLine($"credits at y {credits.transform.position.y.ToString("F1", CultureInfo.InvariantCulture)}");
        return screen.ToString().TrimEnd();
    }
}
