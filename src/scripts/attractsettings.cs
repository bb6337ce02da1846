using System.Collections.Generic;

/// <summary>
/// These fields are bools passed positionally into attact_data, so CUSTOM and LIGHTSHOW both pass
/// true.
/// </summary>
public static class ATTRACT_TYPE
{
    public static bool CUSTOM = true;
    public static bool VIDEO = false;
    public static bool LIGHTSHOW = true;
}
public class attact_data
{
    public string name = "";
    public double time;  // may be duration or start time
    public bool custom_event;  // if true, jump out of background attraction to do this event
    public bool isLightShow;
    public attact_data(string name, double time, bool custom_event = false, bool isLightShow = false)
    {
        this.name = name;
        this.time = time;
        this.custom_event = custom_event;
        this.isLightShow = isLightShow;
    }
}

public static class Attract_Settings
{
    // This is how meta data for attract event is stored ------------------------
    public static List<attact_data> video_shows;
    //--------------------------------
    static Attract_Settings()
    {
        video_shows = new List<attact_data>();
        // fixed duration elements here---------------
        video_shows.Add(new attact_data("grand_champion", 7, ATTRACT_TYPE.CUSTOM));
        video_shows.Add(new attact_data("top5_scores", 9, ATTRACT_TYPE.CUSTOM));
        video_shows.Add(new attact_data("fangclub", 11, ATTRACT_TYPE.CUSTOM));
        video_shows.Add(new attact_data("last_scores_short", 7, ATTRACT_TYPE.CUSTOM));
        video_shows.Add(new attact_data("mode_top_scores", 9, ATTRACT_TYPE.CUSTOM));
        video_shows.Add(new attact_data("last_scores_long", 15, ATTRACT_TYPE.CUSTOM));
    }
}
