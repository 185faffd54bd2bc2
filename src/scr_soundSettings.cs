//Mixer volumes in decibels for the eleven steps of the music and sound sliders (0 silent, 10 full).
public static class scr_soundSettings
{
	public static readonly int[] MusicVolume = { -80, -30, -24, -19, -15, -11, -8, -6, -4, -2, 0 };
	public static readonly int[] SfxVolume = { -80, -30, -24, -19, -15, -11, -8, -6, -4, -2, 0 };
}
