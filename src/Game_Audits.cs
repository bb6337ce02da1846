// Game audits: menuAudits (in this order). Every counter is an Int32 range item starting at 0,
// counted with .which++ / .which += n and written with .value = x (range items accept _setValue).
// total_seconds_played and average_game_length are seconds (menuAudits shows them as H:MM:SS).
public class Game_Audits : settings_base
{
    public setting_options coins_inserted;
    public setting_options games_played;
    public setting_options total_seconds_played;
    public setting_options average_game_length;
    public setting_options total_modes_started;
    public setting_options average_modes_started;
    public setting_options total_modes_completed;
    public setting_options average_modes_completed;
    public setting_options total_hook_multiballs_started;
    public setting_options average_hook_multiballs_started;
    public setting_options total_hook_multiballs_completed;
    public setting_options average_hook_multiballs_completed;
    public setting_options left_lane_drains;
    public setting_options right_lane_drains;
    public setting_options extra_balls_lit;
    public setting_options extra_balls_awarded;
    public setting_options replaysAwarded;
    public setting_options replayBackdowns;
    public setting_options replayIncreases;
    public setting_options highscore_credits_awards;

    /// <summary>
    /// Unlike the other settings classes, this one takes its file name from the caller. The same
    /// set of counters can therefore be stored under any file name given.
    /// </summary>
    public Game_Audits(string fileName) : base(fileName)
    {
        coins_inserted = counter("COINS INSERTED");
        games_played = counter("GAMES PLAYED");
        total_seconds_played = counter("TOTAL PLAY TIME");
        // Averages are built like the totals: Int32 from 0 with step 1. An average held here can
        // only be a whole number.
        average_game_length = counter("AVERAGE GAME TIME");
        total_modes_started = counter("MODES STARTED");
        average_modes_started = counter("AVG MODES STARTED");
        total_modes_completed = counter("MODES COMPLETED");
        average_modes_completed = counter("AVG MODES COMPLETED");
        total_hook_multiballs_started = counter("HOOK MULTIBALLS STARTED");
        average_hook_multiballs_started = counter("AVG HOOK MB STARTED");
        total_hook_multiballs_completed = counter("HOOK MULTIBALLS COMPLETED");
        average_hook_multiballs_completed = counter("AVG HOOK MB COMPLETED");
        left_lane_drains = counter("LEFT LANE DRAINS");
        right_lane_drains = counter("RIGHT LANE DRAINS");
        extra_balls_lit = counter("EXTRA BALLS LIT");
        extra_balls_awarded = counter("EXTRA BALLS AWARDED");
        replaysAwarded = counter("REPLAYS AWARDED");
        replayBackdowns = counter("REPLAY BACKDOWNS");
        replayIncreases = counter("REPLAY INCREASES");
        highscore_credits_awards = counter("HIGH SCORE CREDITS");
    }

    /// <summary>
    /// Every audit row is built the same way: range 0 to int.MaxValue (2,147,483,647), default 0,
    /// step 1 and no unit. Counted as seconds, that upper bound of total_seconds_played is about 68
    /// years.
    /// </summary>
    private static setting_options counter(string display_string)
    {
        // Step 1 lets a counter move by one. The int literals make every counter Int32, rather
        // than Int64 like the replay scores.
        return new setting_options(new object[] { 0, int.MaxValue }, 0, 1, display_string);
    }
}
