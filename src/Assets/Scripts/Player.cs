/*
 * Holds one player's game state as mutable public properties and fields, which other code reads
 * and writes. The only logic is the constructor, which sets the name and a few starting values;
 * every other member keeps its language default or its field initializer.
 */
using System.Collections.Generic;

/// <summary>
/// Player is a data structure that contains all of the player's gameplay data together
/// this provides an interface to all of the individual data fields for each player listed
/// </summary>
public class Player
{
	public string name { get; set; }
	public long score { get; set; }
	public int scoreSize { get; set; }
	public float scoreSize2 { get; set; }
	public int sizeMatrixX { get; set; }
	public int sizeMatrixY { get; set; }
	public int xPos { get; set; }
	public int yPos { get; set; }
	public int shootagain { get; set; }
	public bool holdBonusMultiplier { get; set; }
	public int heldMultiplier { get; set; }
	public int holdMultiplierCount { get; set; }
	public int modesCompleted { get; set; }
	public int modComboWindow { get; set; }
	public int modClockTimer { get; set; }
	public int modSuperChainsaw { get; set; }
	public int modBallSaver { get; set; }
	public int modSpeedBooster { get; set; }
	public bool fastAdvanceOneShot { get; set; }
	public bool modBallSaverOneShot { get; set; }
	public bool doorFrenzyEnable { get; set; }
	public int doorFrenzyProgress { get; set; }
	public int doorFrenzyWins { get; set; }
	public int doorFrenzyMultipler { get; set; }
	public int doorState { get; set; }
	public int BBQcount { get; set; }
	/// <summary>
	/// These seven lists are public fields created empty with each Player, so a new player starts
	/// with no entries and callers add to them directly; nothing here keeps their lengths in step
	/// with one another.
	/// </summary>
	public List<string> nextModeName = new List<string>();
	public List<int> nextModeTextSize = new List<int>();
	public List<string> nextModeText = new List<string>();
	public List<string> nextModeImage = new List<string>();
	public List<string> nextLitVideo = new List<string>();
	public List<string> nextLitVoice = new List<string>();
	public List<int> nextLitVoiceRange = new List<int>();
	public bool characterSelectLit { get; set; }
	public int whichCharacter { get; set; }
	public int storeIsLit { get; set; }
	public bool hitchhikerEnable { get; set; }
	public int hitchhikerProgress { get; set; }
	public int hitchhikerWins { get; set; }
	public int leatherfaceKills { get; set; }
	public bool theCookEnable { get; set; }
	public int theCookProgress { get; set; }
	public int theCookWins { get; set; }
	public int theCookMeats { get; set; }
	public bool grandpaEnable { get; set; }
	public int grandpaProgress { get; set; }
	public int grandpaWins { get; set; }
	public bool grandpaGotSuck { get; set; }
	public int grandpaStartingBloodLevel { get; set; }
	public bool gasStationEnable { get; set; }
	public int gasStationProgress { get; set; }
	public int gasStationWins { get; set; }
	public double gasStationMoney { get; set; }
	public bool gasPaused { get; set; }
	public bool gasChaseEnable { get; set; }
	public int gasChaseProgress { get; set; }
	public int gasChaseWins { get; set; }
	public bool leatherfaceEnable { get; set; }
	public int leatherfaceProgress { get; set; }
	public int leatherfaceWins { get; set; }
	public bool graveEnable { get; set; }
	public int graveProgress { get; set; }
	public int graveWins { get; set; }
	public bool woodsChaseEnable { get; set; }
	public int woodsChaseProgress { get; set; }
	public int woodsChaseWins { get; set; }
	public int victimsInHouse { get; set; }
	public int dinnerWins { get; set; }
	public bool pamEnable { get; set; }
	public int pamProgress { get; set; }
	public int pamWins { get; set; }
	public int kirkWins { get; set; }
	public int jerryWins { get; set; }
	public int franklinWins { get; set; }
	public int sallyWins { get; set; }
	public int superWizardWins { get; set; }
	public int pamSwitchIncrease { get; set; }
	public int extra_balls_counter { get; set; }
	public int extra_balls { get; set; }
	public int extra_ball_lit { get; set; }
	/// <summary>
	/// Byte properties hold 0 to 255, and arithmetic on them yields int, which needs a cast to
	/// store back.
	/// </summary>
	public byte meatRollover0 { get; set; }
	public byte meatRollover1 { get; set; }
	public byte meatRollover2 { get; set; }
	public byte meatRollover3 { get; set; }
	public int rollPointer { get; set; }
	public int rollCount { get; set; }
	public bool mysteryLit { get; set; }
	public int comboMeterPointer { get; set; }
	public int maxMeterTopLevel { get; set; }
	/// <summary>
	/// This array has a fixed length of 18, so valid indices are 0 to 17 and any other index throws
	/// IndexOutOfRangeException; every slot starts at 0.
	/// </summary>
	public int[] killerCombosValue = new int[18];
	public int baseMBvalue { get; set; }
	public int nextHookLockValue { get; set; }
	public int hookLockSpotPlayer { get; set; }
	public int hookLockProgress { get; set; }
	public int hookMBwins { get; set; }
	public int skillShotBaseValue { get; set; }
	public int sallyValue { get; set; }
	public string leftRampLitWas { get; set; }
	/// <summary>
	/// Starts empty; reading a missing key through the indexer throws KeyNotFoundException and Add
	/// with an existing key throws ArgumentException, so looking up keys not yet stored needs
	/// TryGetValue or ContainsKey.
	/// </summary>
	public Dictionary<string, long> modeScores = new Dictionary<string, long>();
	public bool playfieldModifierLit { get; set; }
	public int playfieldModifierTimeStarted { get; set; }
	/// <summary>
	/// This array has a fixed length of 5, so indices run 0 to 4, and all slots start at 0.
	/// </summary>
	public int[] meterMuxLevel = new int[5];

	/// <summary>
	/// Only name, score, shootagain and scoreSize are set here: score and shootagain to 0 and
	/// scoreSize to 12. Every other int, long, float, double and byte property starts at zero,
	/// every bool at false, and leftRampLitWas at null, so code reading that string needs a null
	/// check.
	/// </summary>
	public Player( string Name )
	{
		name = Name;
		this.score = 0;
		shootagain = 0;
		scoreSize = 12;
	}
}
