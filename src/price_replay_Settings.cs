// Pricing and replay settings: menuPricing (in this order), plus the hidden
// replay_current_losing_streak and sound_FX_per_pulse_group.
// coinDropMode assigns the coin/pulse counts to byte fields, so those are lists of System.Byte;
// replay scores are Int64 ranges (replayControlMode keeps them in a long and _setValue's it back).
public class price_replay_Settings : settings_base
{
    public setting_options free_play;
    public setting_options credit_type;
    public setting_options coins_per_credit;
    public setting_options pulses_per_coin;
    public setting_options pulses_per_credit;
    public setting_options bonus_highscore;
    public setting_options match_boost;
    public setting_options replay_award;
    public setting_options replay_score;
    public setting_options replay_type;
    public setting_options replay_losing_streak_threshold;
    public setting_options replay_minimum_score;
    public setting_options replay_maximum_score;
    public setting_options replay_backdown_amount;
    public setting_options replay_increase_amount;
    public setting_options replay_current_losing_streak;
    public setting_options sound_FX_per_pulse_group;

    public price_replay_Settings() : base("_pricing_settings.json")
    {
        // This is a list of two bools; index 0 makes free play false by default.
        free_play = new setting_options(new object[] { false, true }, 0, 0, "FREE PLAY");
        credit_type = new setting_options(new object[] { "COIN COUNT", "PULSE COUNT" }, 0, 0, "CREDIT TYPE");
        // The byteOptions lists use step 0, so the 0 here is an index selecting the first entry.
        // The two pulse rows default to their fourth entry.
        coins_per_credit = new setting_options(byteOptions(1, 10), 0, 0, "COINS PER CREDIT");
        pulses_per_coin = new setting_options(byteOptions(1, 20), 3, 0, "PULSES PER COIN");
        pulses_per_credit = new setting_options(byteOptions(1, 20), 3, 0, "PULSES PER CREDIT");
        bonus_highscore = new setting_options(new object[] { false, true }, 0, 0, "HIGH SCORE CREDIT");
        // The match boost runs 0-90 % in steps of 10, default 0.
        match_boost = new setting_options(new object[] { 0, 90 }, 0, 10, "MATCH BOOST", "%");
        replay_award = new setting_options(new object[] { "NONE", "CREDIT", "EXTRA BALL" }, 1, 0, "REPLAY AWARD");
        // Every bound, default and step carries the L suffix so that the item holds Int64. 100,000
        // to 100,000,000 in steps of 100,000 gives 1,000 values, and the default 2,000,000 is the
        // 20th.
        replay_score = new setting_options(new object[] { 100000L, 100000000L }, 2000000L, 100000L, "REPLAY SCORE");
        replay_type = new setting_options(new object[] { "AUTO ADJUST", "FIXED" }, 0, 0, "REPLAY TYPE");
        replay_losing_streak_threshold = new setting_options(new object[] { 1, 50 }, 10, 1, "REPLAY LOSING STREAK", "GAMES");
        // The minimum and maximum defaults, 1,000,000 and 5,000,000, place the replay_score
        // default between them. Each row keeps only its own range.
        replay_minimum_score = new setting_options(new object[] { 100000L, 100000000L }, 1000000L, 100000L, "REPLAY MINIMUM SCORE");
        replay_maximum_score = new setting_options(new object[] { 100000L, 100000000L }, 5000000L, 100000L, "REPLAY MAXIMUM SCORE");
        // 50,000 to 5,000,000 in steps of 50,000 gives 100 values; the default of 250,000 is the
        // fifth.
        replay_backdown_amount = new setting_options(new object[] { 50000L, 5000000L }, 250000L, 50000L, "REPLAY BACKDOWN AMOUNT");
        replay_increase_amount = new setting_options(new object[] { 50000L, 5000000L }, 250000L, 50000L, "REPLAY INCREASE AMOUNT");
        // This is an Int32 counter from 0, not Int64 like the scores.
        replay_current_losing_streak = new setting_options(new object[] { 0, int.MaxValue }, 0, 1, "REPLAY CURRENT LOSING STREAK");
        // Index 1 makes this true by default.
        sound_FX_per_pulse_group = new setting_options(new object[] { false, true }, 1, 0, "SOUND FX PER PULSE GROUP");
    }
}
