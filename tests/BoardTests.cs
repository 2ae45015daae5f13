/*
 * Drives the game through text commands and checks both the printed screen and the scene objects.
 * Play loads the levels, swaps the console for a StringWriter so every printed line can be read
 * back, and returns the text that the last command produces. Each test starts from a fresh menu,
 * because the board, the sheep and the captured output are shared static state. That shared state,
 * together with the process-wide Console.SetOut, is why the assembly attribute turns off parallel
 * test runs.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Starts the example's scenes and runs its commands, catching what it prints.</summary>
static class Play {
    /// <summary>
    /// Holds everything written to the console since the last Menu call, Debug.Log lines included.
    /// Tests search it for lines such as "[sound]" or "DEATH" that the returned screen text may not
    /// contain.
    /// </summary>
    public static StringWriter Output;

    /// <summary>
    /// A new writer on each call keeps one test's output out of the next test's checks.
    /// </summary>
    public static string Menu(params string[] levels) {
        Output = new StringWriter();
        Console.SetOut(Output);
        Scenes.Setup(levels);
        return Program.Show();
    }

    public static string Start(params string[] levels) {
        Menu(levels);
        return Do("press play");
    }

    /// <summary>
    /// ToList makes every command run in order before Last picks out the final result, so earlier
    /// commands are not skipped; an empty command list throws from Last.
    /// </summary>
    public static string Do(params string[] commands) => commands.Select(Program.Execute).ToList().Last();

    /// <summary>A level file of grass but for the tiles given.</summary>
    public static string Level(string start, params (int x, int y, string tile)[] tiles) {
        // Cells are stored row by row, so tile (4, 1) lands at index Room25Generator.N + 4; the
        // file then reads, for example, "0 1 PRATO LAZER:NORTH PRATO ...".
        string[] cells = Enumerable.Repeat("PRATO", 25).ToArray();
        foreach (var t in tiles) cells[t.y * Room25Generator.N + t.x] = t.tile;
        // Each call creates a new temporary file, so two levels built in one test never overwrite
        // each other.
        string file = Path.GetTempFileName();
        File.WriteAllText(file, start + " " + string.Join(" ", cells));
        return file;
    }

    public static T Find<T>() where T : UnityEngine.Object => UnityEngine.Object.FindObjectOfType<T>();
}

public class BoardTests {
    [Fact]
    public void BoardIsSetUpFromTheLevel() {
        // With no levels given, the default board is shown; rows print from y4 down to y0, and "@"
        // marks the sheep's cell.
        string screen = Play.Start();
        Assert.Contains("y4   PRATO             CESPUGLIO_P:N     PRATO             PRATO             PRATO\n", screen);
        Assert.Contains("y3   LAZER:E           PRATO             PRATO             PRATO             ARRIVO\n", screen);
        Assert.Contains("y2   PRATO             CESPUGLIO_L:E     PRATO             PRATO             PRATO\n", screen);
        Assert.Contains("y1   CESPUGLIO:W       BUCO              BUCO              PRATO             PRATO\n", screen);
        Assert.Contains("y0   PRATO @           PRATO             TELETRASPORTO     BUCO              TELETRASPORTO\n", screen);
        Assert.Contains("sheep at 0 0, facing E, open: E\n", screen);
        Assert.Contains("arrows: col 0 + col 0 - row 0 + row 0 -\n", screen);

        // Sampling the model mesh five times, 0.1 s apart, must show exactly two distinct meshes,
        // so the tile is animating between two frames.
        MeshFilter model = Play.Find<FaceRenderer>().transform.FindChild("Model").GetComponent<MeshFilter>();
        HashSet<Mesh> shown = new HashSet<Mesh>();
        for (int i = 0; i < 5; i++) {
            Play.Do("wait 0.1");
            shown.Add(model.mesh);
        }
        Assert.Equal(2, shown.Count);
    }

    [Fact]
    public void SheepWalksOnlyToOpenNeighbours() {
        Play.Start();
        Assert.DoesNotContain("[", Play.Do("point 0 1"));
        // Cell 0 1 is not in the open list, so the click is ignored and the sheep stays put.
        Assert.Contains("sheep at 0 0, facing E, open: E\n", Play.Do("click 0 1", "wait 1"));
        Assert.Contains("[PRATO]", Play.Do("point 1 0"));

        Transform sheep = Play.Find<CharacterManager>().transform;
        // At 0.4 s the sheep is still walking and shows a "frames" mesh; the step finishes by 1 s.
        Play.Do("click 1 0", "wait 0.4");
        Assert.StartsWith("frames", sheep.GetComponent<MeshFilter>().mesh.name);
        Assert.Contains("sheep at 1 0, facing E, open: E W\n", Play.Do("wait 0.6"));
        Assert.Contains("sheep at 1 0, facing E", Play.Do("click 1 1", "wait 1"));
        Assert.Contains("sheep at 0 0, facing W, open: E\n", Play.Do("click 0 0", "wait 1.5"));
        // The idle sound only has to appear somewhere in the captured output.
        Play.Do("wait 5");
        Assert.Contains("[sound] beeee", Play.Output.ToString());
    }

    [Fact]
    public void SheepTurnsTheShortWayFromAnyYaw() {
        Play.Start(Play.Level("0 0"));
        Transform sheep = Play.Find<CharacterManager>().transform;
        // Starting just below 90 degrees puts the sheep near a wrap boundary; the last check
        // demands a yaw of exactly 0.
        sheep.eulerAngles = new Vector3(0, 89.99f, 0);
        Assert.Contains("sheep at 1 0, facing E", Play.Do("click 1 0", "wait 1.5"));
        Play.Do("click 1 1", "wait 1.5", "click 2 1", "wait 0.5");
        Assert.Equal(0, sheep.eulerAngles.y);
    }

    [Fact]
    public void ArrowsSlideRowsAndColumnsWithWrapAround() {
        Play.Start();
        // While the row is sliding, the arrow list is empty and the click on 1 0 is ignored. After
        // the slide, row 0 has wrapped: TELETRASPORTO moved from x4 to x0, and the sheep rode
        // along from 0 0 to 1 0.
        Assert.Contains("arrows:\n", Play.Do("arrow row 0 +", "wait 0.3", "click 1 0", "wait 0.7"));
        string screen = Play.Do("wait 1.1");
        Assert.Contains("y0   TELETRASPORTO     PRATO @           PRATO             TELETRASPORTO     BUCO\n", screen);
        Assert.Contains("sheep at 1 0, facing E, open: E W\narrows: col 1 + col 1 - row 0 + row 0 -\n", screen);
        // The teleporter now at 0 0 sends the sheep to the other one at 3 0.
        Assert.Contains("sheep at 3 0", Play.Do("click 0 0", "wait 3.5"));

        // "-" moves column 3 toward lower y and wraps around, so the TELETRASPORTO at y0 reappears
        // at y4 with the sheep on it, and the PRATO from y1 fills y0.
        screen = Play.Do("arrow col 3 -", "wait 2.1");
        Assert.Contains("y4   PRATO             CESPUGLIO_P:N     PRATO             TELETRASPORTO @   PRATO\n", screen);
        Assert.Contains("y0   TELETRASPORTO     PRATO             PRATO             PRATO             BUCO\n", screen);
        Assert.Contains("sheep at 3 4, facing W, open: E S W\n", screen);
    }

    [Fact]
    public void TeleporterSendsTheSheepToTheOtherOne() {
        Play.Start();
        // Landing on the teleporter empties the open list; the jump to 4 0 happens within the next
        // second.
        Assert.Contains("sheep at 2 0, facing E, open:\n", Play.Do("click 1 0", "wait 1", "click 2 0", "wait 1"));
        Assert.Contains("sheep at 4 0", Play.Do("wait 1"));
        Assert.Contains("sheep at 4 0, facing E, open: N\n", Play.Do("wait 1"));
    }

    [Fact]
    public void LaserBeamKillsTheSheep() {
        // The sheep starts at 0 1, and the laser at 1 0 points north, so cell 1 1 lies in its
        // beam.
        Play.Start(Play.Level("0 1", (1, 0, "LAZER:NORTH")));
        Assert.DoesNotContain("popup", Play.Do("click 1 1", "wait 0.85"));
        Assert.Contains("[sound] beeerrrrr\nDEATH\n", Play.Output.ToString());
        // The death is logged within 0.85 s, but the popup only shows up 0.2 s later.
        Assert.Contains("popup: GameOverPopup\nbuttons: restart menu mute\n", Play.Do("wait 0.2"));
    }

    [Fact]
    public void OpenGoalWinsAndABeamKeepsItClosed() {
        Play.Start();
        // The sheep ends at 4 2, just below the ARRIVO at 4 3, which the east-facing LAZER at 0 3
        // covers along row 3.
        string screen = Play.Do("click 1 0", "wait 1", "click 2 0", "wait 3", "click 4 1", "wait 2", "click 4 2", "wait 1");
        Assert.Contains("sheep at 4 2, facing N, open: S W\n", screen);
        Assert.DoesNotContain("VITTORIA!", Play.Do("click 4 3"));
        // Sliding column 4 down moves the ARRIVO to 4 2, out of the beam, and the sheep to 4 1.
        Assert.Contains("sheep at 4 1, facing N, open: N S W\n", Play.Do("arrow col 4 -", "wait 2.1"));
        Assert.Contains("popup: YouWinPopup\nbuttons: next menu mute\n", Play.Do("click 4 2"));
        Assert.Contains("VITTORIA!\n", Play.Output.ToString());
    }
}

public class TileRuleTests {
    /// <summary>
    /// Returns whichever FaceRenderer is found first. Each test sets its type and orientation
    /// itself, so it does not matter which tile that is.
    /// </summary>
    static FaceRenderer Tile() {
        Play.Start();
        return Play.Find<FaceRenderer>();
    }

    [Fact]
    public void ObstaclesTurnWithTheTile() {
        FaceRenderer tile = Tile();
        Dictionary<FaceRenderer.FaceType, string> blocked = new Dictionary<FaceRenderer.FaceType, string> {
            [FaceRenderer.FaceType.PRATO] = "", [FaceRenderer.FaceType.BUCO] = "NESW", [FaceRenderer.FaceType.ARRIVO] = "",
            [FaceRenderer.FaceType.CESPUGLIO] = "W", [FaceRenderer.FaceType.CESPUGLIO_L] = "NW", [FaceRenderer.FaceType.CESPUGLIO_P] = "EW",
            [FaceRenderer.FaceType.LAZER] = "NESW", [FaceRenderer.FaceType.TELETRASPORTO] = ""
        };
        foreach (var (type, sides) in blocked) {
            tile.SetFaceType(type);
            for (int orientation = 0; orientation < 4; orientation++) {
                tile.SetOrientation((FaceRenderer.FaceOrientation)orientation);
                // Sides and orientations count 0 to 3 as N, E, S, W. Example: CESPUGLIO blocks W.
                // With orientation EAST (1), side N (0) maps to (0 - 1 + 4) % 4 = 3, which is W,
                // so north is blocked. The + 4 keeps the index from going negative.
                for (int side = 0; side < 4; side++) {
                    // An orientation turns the tile clockwise: an EAST tile's west side faces north.
                    Assert.Equal(sides.Contains("NESW"[(side - orientation + 4) % 4]), tile.HasObstacle((FaceRenderer.Side)side));
                }
            }
        }
    }

    [Fact]
    public void LaserHitsOnlyBeyondItInItsDirection() {
        FaceRenderer tile = Tile();
        tile.SetFaceType(FaceRenderer.FaceType.LAZER);
        tile.SetFaceCoordinates(2, 2);
        // x = i % 5 and y = i / 5 enumerate cells by row, which fixes the order of the expected
        // hit strings.
        var cells = Enumerable.Range(0, 25).Select(i => (x: i % 5, y: i / 5)).ToArray();
        foreach (var (orientation, hits) in new[] { ("NORTH", "2,3 2,4"), ("EAST", "3,2 4,2"), ("SOUTH", "2,0 2,1"), ("WEST", "0,2 1,2") }) {
            tile.SetOrientation(Enum.Parse<FaceRenderer.FaceOrientation>(orientation));
            Assert.Equal(hits, string.Join(" ", cells.Where(c => tile.LazerHit(c.x, c.y)).Select(c => $"{c.x},{c.y}")));
        }
        // Once the tile is no longer LAZER, it hits no cell.
        tile.SetFaceType(FaceRenderer.FaceType.PRATO);
        Assert.DoesNotContain(cells, c => tile.LazerHit(c.x, c.y));
    }
}
