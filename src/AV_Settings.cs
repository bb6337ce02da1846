// Audio/video settings: menuAVsettings (in this order), plus the hidden main_volume
// (volume buttons in machineMode: inc(false)/dec(false), 0-20 like SoundManager.maxVolume).
// speakNswitch (tested with if(value)) and showCreditDot are lists of bool, the other on/off items
// lists of "YES"/"NO"; the levels are Int32 0-10 (10 = full), camera x/y Int32 offsets, zoom Int32 percent.
public class AV_Settings : settings_base
{
    public setting_options attract_mode_music;
    public setting_options attract_mode_sounds;
    public setting_options voice_level;
    public setting_options sfx_level;
    public setting_options music_level;
    public setting_options ambience_level;
    public setting_options music_voice_duck;
    public setting_options music_voice_duck_level;
    public setting_options speakNswitch;
    public setting_options cameraXpos;
    public setting_options cameraYpos;
    public setting_options cameraZoom;
    public setting_options showCreditDot;
    public setting_options main_volume;

    public AV_Settings() : base("_av_settings.json")
    {
        attract_mode_music = new setting_options(new object[] { "YES", "NO" }, 0, 0, "ATTRACT MODE MUSIC");
        attract_mode_sounds = new setting_options(new object[] { "YES", "NO" }, 0, 0, "ATTRACT MODE SOUNDS");
        voice_level = new setting_options(new object[] { 0, 10 }, 10, 1, "VOICE LEVEL");
        sfx_level = new setting_options(new object[] { 0, 10 }, 10, 1, "SFX LEVEL");
        music_level = new setting_options(new object[] { 0, 10 }, 8, 1, "MUSIC LEVEL");
        ambience_level = new setting_options(new object[] { 0, 10 }, 8, 1, "AMBIENCE LEVEL");
        music_voice_duck = new setting_options(new object[] { "YES", "NO" }, 0, 0, "DUCK MUSIC FOR VOICE");
        music_voice_duck_level = new setting_options(new object[] { 0, 10 }, 5, 1, "MUSIC DUCK LEVEL");
        speakNswitch = new setting_options(new object[] { false, true }, 0, 0, "SPEAK N SWITCH");
        cameraXpos = new setting_options(new object[] { -100, 100 }, 0, 1, "CAMERA X POSITION");
        cameraYpos = new setting_options(new object[] { -100, 100 }, 0, 1, "CAMERA Y POSITION");
        cameraZoom = new setting_options(new object[] { 50, 150 }, 100, 1, "CAMERA ZOOM", "%");
        showCreditDot = new setting_options(new object[] { false, true }, 1, 0, "SHOW CREDIT DOT");
        main_volume = new setting_options(new object[] { 0, 20 }, 5, 1, "VOLUME");
    }
}
