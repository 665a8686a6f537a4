/*
 * Runs the map scene headless: it plays the intro, taps the chosen room and exits with 0 only if
 * that room's level scene loaded.
 */
using UnityEngine;

public static class Program
{
    public static int Main(string[] args)
    {
        // The room is one-based and defaults to 2; room 2 taps "bathroom_2" and expects "Level2".
        int room = args.Length > 0 ? int.Parse(args[0]) : 2;
        Driver.Trace = true;
        MapPageManager.EnterFromHomePage = true;
        var rooms = MapScene.Build();
        Driver.Run(MapScene.IntroSeconds + 1f);
        Driver.Print("[tap] " + rooms[room - 1].name);
        Driver.Tap(rooms[room - 1].transform.position);
        Driver.RunUntil(() => Driver.LoadedScene != null, 5f);
        return Driver.LoadedScene == "Level" + room ? 0 : 1;
    }
}
