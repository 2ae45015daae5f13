/*
 * Checks the scenes around the board: the camera fly-in and mouse sway, the order of levels,
 * credits and menu, music that carries across scenes, and the animated scenery. Every test goes
 * through Play, so commands and waits advance the same shared game state that BoardTests uses.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class MenuTests {
    [Fact]
    public void CameraFliesInThenSwaysTowardTheMouse() {
        Play.Start();
        Transform rig = Play.Find<CameraAnimation>().transform;
        CameraPan pan = Play.Find<CameraPan>();
        Assert.False(pan.enabled);
        Assert.InRange(rig.position.y, 299f, 300f);
        // Putting the mouse at the top-right corner of the 1920 by 1080 screen should make the
        // sway go toward positive x and y once panning is enabled.
        Play.Do("mouse 1920 1080", "wait 2.5");
        Assert.InRange(rig.position.y, 205f, 214f);
        Play.Do("wait 2.6");
        Assert.True(pan.enabled);
        // The positions are compared through ToString, so the test checks the printed landing
        // point rather than exact float equality.
        Assert.Equal(new Vector3(0f, 119f, -106f).ToString(), rig.position.ToString());
        Play.Do("wait 6");
        Assert.InRange(pan.transform.localPosition.x, 4.8f, 5f);
        Assert.InRange(pan.transform.localPosition.y, 2.4f, 2.5f);
    }

    [Fact]
    public void LevelsFollowEachOtherThenCreditsAndMenu() {
        // In level 1 the LAZER at 4 1 faces west along row 1, so clicking 0 1 kills the sheep and
        // brings up the restart button.
        string first = Play.Level("0 0", (1, 0, "ARRIVO"), (4, 1, "LAZER:WEST"));
        Assert.StartsWith("== Level1 ==", Play.Start(first, Play.Level("0 0", (0, 1, "ARRIVO"))));
        Assert.Contains("buttons: restart menu mute", Play.Do("click 0 1", "wait 2"));
        string screen = Play.Do("press restart");
        Assert.Contains("sheep at 0 0, facing E, open: N E\narrows: col 0 + col 0 - row 0 + row 0 -\nbuttons: mute\n", screen);
        Assert.StartsWith("== Level2 ==", Play.Do("click 1 0", "press next"));
        Assert.StartsWith("== Credits ==", Play.Do("click 0 1", "press next"));
        // The credits are expected to be at y 300 ten seconds after they start; 28 seconds later
        // the start menu loads by itself.
        Assert.Contains("credits at y 300.", Play.Do("wait 10"));
        Assert.StartsWith("== StartMenu ==", Play.Do("wait 28"));
        Assert.StartsWith("== StartMenu ==", Play.Do("press play", "click 1 0", "press menu"));

        bool quit = false;
        // The quit button should raise Application.quitting, and the handler records that it did.
        Application.quitting += () => quit = true;
        Play.Do("press quit");
        Assert.True(quit);
    }

    [Fact]
    public void MusicGoesOnAcrossScenesUntilMuted() {
        Play.Start(Play.Level("0 0", (1, 0, "ARRIVO")));
        // The same music player instance has to survive loading the menu scene.
        BackgroundMusicPlayer music = BackgroundMusicPlayer.instance;
        Assert.Contains("buttons: play credits quit mute\nmusic: on", Play.Do("click 1 0", "press menu"));
        Assert.Same(music, BackgroundMusicPlayer.instance);
        // FindObjectsOfTypeAll counts inactive objects too, so this proves no second player was
        // created when the scene changed.
        Assert.Single(Resources.FindObjectsOfTypeAll<BackgroundMusicPlayer>());
        Assert.Contains("buttons: play credits quit unmute\nmusic: off", Play.Do("press mute"));
        Assert.Contains("buttons: play credits quit mute\nmusic: on", Play.Do("press unmute"));
    }

    [Fact]
    public void SceneDressingMovesAndTheEditorHelperIsGone() {
        Play.Menu();
        Transform cube = Play.Find<RubikGenerator>().transform;
        // Six faces of nine tiles make 54 children. Each of the planes x, y and z at plus and
        // minus 30 must hold exactly nine tiles.
        Assert.Equal(54, cube.childCount);
        var tiles = Enumerable.Range(0, 54).Select(i => cube.GetChild(i).position).ToArray();
        foreach (float side in new[] { -30f, 30f }) {
            Assert.Equal(9, tiles.Count(p => Mathf.Abs(p.x - side) < 0.01f));
            Assert.Equal(9, tiles.Count(p => Mathf.Abs(p.y - side) < 0.01f));
            Assert.Equal(9, tiles.Count(p => Mathf.Abs(p.z - side) < 0.01f));
        }

        Play.Do("press play");
        Assert.Null(Play.Find<DestroyOnStart>());
        Play.Do("wait 0.2");
        Transform waterfall = Play.Find<Cascata>().transform;
        Transform cloud = Play.Find<Ondulante>().transform;
        string shown = "";
        float low = 100f, high = 0f;
        for (int i = 0; i < 40; i++) {
            Play.Do("wait 0.05");
            // Exactly one of the three waterfall frames is active at any sample. Only changes of
            // frame are recorded, and the recorded sequence must fit inside a repeating 0, 1, 2
            // cycle.
            var frames = Enumerable.Range(0, 3).Where(f => waterfall.GetChild(f).gameObject.activeSelf).ToArray();
            Assert.Single(frames);
            if (!shown.EndsWith(frames[0].ToString())) shown += frames[0];
            low = Mathf.Min(low, cloud.position.y);
            high = Mathf.Max(high, cloud.position.y);
        }
        Assert.True(shown.Length >= 8);
        Assert.Contains(shown, "012012012012012");
        // Over 2 s of samples, the cloud's height must reach nearly 30 and nearly 31.
        Assert.InRange(low, 30f, 30.05f);
        Assert.InRange(high, 30.95f, 31f);
    }
}
