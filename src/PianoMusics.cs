using System.Collections.Generic;

/// <summary>
/// The songs of the choose-music popup, in the order of its buttons; None is the no-song button.
/// Notes are key indexes, 0 to 6 for C to B.
/// </summary>
public class PianoMusics
{
    public enum Music
    {
        None,
        TwinkleStar,
        LittleLamb,
        OdeToJoy,
    }

    Dictionary<Music, int[]> m_Musics = new Dictionary<Music, int[]>
    {
        { Music.TwinkleStar, new[] { 0, 0, 4, 4, 5, 5, 4 } },
        { Music.LittleLamb, new[] { 2, 1, 0, 1, 2, 2, 2 } },
        { Music.OdeToJoy, new[] { 2, 2, 3, 4, 4, 3, 2, 1 } },
    };

    public int[] GetMusic(Music music)
    {
        return m_Musics[music];
    }
}
