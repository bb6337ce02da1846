/// <summary>
/// Holds one score-table entry with its name, score, place and mode details. The constructor copies
/// its arguments and derives a zero-based `playerIndex` from the names PLAYER_1 to PLAYER_4.
/// </summary>
public class highScoreEntry
{
    public string playerName;
    public int playerIndex;
    public long score;
    public bool isHighScore;
    public int place;
    public bool isModeScore;
    public string modeName;
    public int modeIndex;
    public highScoreEntry(string playerName, long score, bool isHighScore, int highScorePlace, bool isModeScore, string mode_name, int modeIndex)
    {
        this.playerName = playerName;
        this.score = score;
        this.isHighScore = isHighScore;
        this.place = highScorePlace;
        this.isModeScore = isModeScore;
        this.modeName = mode_name;
        this.modeIndex = modeIndex;
        // Any other name leaves `playerIndex` at its default 0, the same value as PLAYER_1.
        switch (playerName)
        {
            case "PLAYER_1":
                this.playerIndex = 0;
                return;
            case "PLAYER_2":
                this.playerIndex = 1;
                return;
            case "PLAYER_3":
                this.playerIndex = 2;
                return;
            case "PLAYER_4":
                this.playerIndex = 3;
                return;
            default:
                return;
        }
    }
}
