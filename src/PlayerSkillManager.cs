/*
 * Maintains a persistent skill score for the player and maps it to a difficulty band. The score
 * lives in PlayerPrefs, is adjusted after each game by RecalculateSkillValue from weighted outcome
 * terms, and is clamped to just inside -1..1. Players are split into Normal and Paid by a purchase
 * flag, and each type has its own weights, booster values and difficulty bands. InitDifficulties
 * must run after Init and before difficulty or recalculation calls, because it fills the per-type
 * settings.
 */
using System.Collections.Generic;
using Common.Managers;
using UnityEngine;

public class SkillSettings
{
    /// <summary>
    /// Lazy cache of booster weights, filled from ModelManager on the first request for each name.
    /// </summary>
    public Dictionary<string, float> namesToValues = new Dictionary<string, float>();

    public Values values;
    public Difficulty[] difficulties;
}

public class PlayerSkillManager : Manager
{
    public bool isEnabled = true;

    public Difficulty defaultDifficulty;

    private Dictionary<PlayerType, SkillSettings> skillSettings;

    private const string keyValue = "skill.value";
    private const string keyGamesWon = "skill.games.won";

    private const string keyPlayerEverBought = "player.ever.bought";

    private bool isDifficultyForced;
    private float difficultyForcedValue;

    /// <summary>
    /// Reads the purchase flag: if absent, it writes 0 and returns Normal; 0 or less is Normal;
    /// above 0 is Paid. It returns a PlayerType and may write PlayerPrefs.
    /// </summary>
    public PlayerType HasPlayerEverBoughtAnything()
    {
        if (PlayerPrefs.HasKey(keyPlayerEverBought))
        {
            if (PlayerPrefs.GetInt(keyPlayerEverBought) <= 0)
            {
                return PlayerType.Normal;
            }
            return PlayerType.Paid;
        }

        PlayerPrefs.SetInt(keyPlayerEverBought, 0);
        return PlayerType.Normal;
    }

    public float GetBoosterValue(PlayerType playerType, string boosterName)
    {
        if (skillSettings[playerType].namesToValues.ContainsKey(boosterName))
        {
            return skillSettings[playerType].namesToValues[boosterName];
        }
        else
        {
            // Stores the fetched value so later calls for the same name skip the model.
            return skillSettings[playerType].namesToValues[boosterName] = Manager.Get<ModelManager>().skill.GetValue(playerType, boosterName);
        }
    }

    public override void Init()
    {
        // Only Paid and Normal entries are created; the count of enum names serves only as the
        // initial capacity.
        skillSettings = new Dictionary<PlayerType, SkillSettings>(System.Enum.GetNames(typeof(PlayerType)).Length);
        skillSettings[PlayerType.Paid] = new SkillSettings();
        skillSettings[PlayerType.Normal] = new SkillSettings();

        Manager.Get<AbstractIAPManager>().onPurchaseSuccesful += OnPurchaseSuccesful;

    }

    private void OnPurchaseSuccesful(object sender, AbstractIAPManager.ProductEvent e)
    {
        PlayerPrefs.SetInt(keyPlayerEverBought, 1);
    }

    public void InitDifficulties(
        bool isEnabled,
        string defaultDifficultyRaw,
        string[] normalDifficultiesRaw,
        Values values,
        string[] paidDifficultiesRaw,
        Values paidValues)
    {
        this.isEnabled = isEnabled;
        // Parsed first because ParseDifficulties falls back to defaultDifficulty for bad entries.
        defaultDifficulty = GetDefaultDifficulty(defaultDifficultyRaw);

        var normalDifficulties = ParseDifficulties(normalDifficultiesRaw);
        var paidDifficulties = ParseDifficulties(paidDifficultiesRaw);

        skillSettings[PlayerType.Normal].difficulties = normalDifficulties;
        skillSettings[PlayerType.Normal].values = values;
        skillSettings[PlayerType.Paid].difficulties = paidDifficulties;
        skillSettings[PlayerType.Paid].values = paidValues;
    }

    /// <summary>
    /// Expects six ';'-separated fields, name;min;max;moves;automatch;bombs, e.g.
    /// "hard;0.5;1;3;0;0.1". Any other field count keeps the current defaultDifficulty, and
    /// automatch must be an integer.
    /// </summary>
    private Difficulty GetDefaultDifficulty(string defaultDifficultyRaw)
    {
        var commaSeparatedValues = defaultDifficultyRaw?.Trim().Split(';');
        if (defaultDifficultyRaw.IsNullOrEmpty() || commaSeparatedValues.Length != 6)
        {
            return defaultDifficulty;
        }
        else
        {
            return new Difficulty()
            {
                name = commaSeparatedValues[0],
                min = float.Parse(commaSeparatedValues[1]),
                max = float.Parse(commaSeparatedValues[2]),
                moves = float.Parse(commaSeparatedValues[3]),
                automatch = int.Parse(commaSeparatedValues[4]),
                bombs = float.Parse(commaSeparatedValues[5]),
            };
        }
    }

    private Difficulty[] ParseDifficulties(string[] difficultiesRaw)
    {
        var difficulties = new Difficulty[difficultiesRaw.Length];
        for (int i = 0; i < difficultiesRaw.Length; i++)
        {
            var commaSeparatedValues = difficultiesRaw[i].Trim().Split(';');
            if (difficultiesRaw[i].IsNullOrEmpty() || commaSeparatedValues.Length != 6)
            {
                difficulties[i] = defaultDifficulty;
            }
            else
            {
                difficulties[i] = new Difficulty()
                {
                    name = commaSeparatedValues[0],
                    min = float.Parse(commaSeparatedValues[1]),
                    max = float.Parse(commaSeparatedValues[2]),
                    moves = float.Parse(commaSeparatedValues[3]),
                    automatch = int.Parse(commaSeparatedValues[4]),
                    bombs = float.Parse(commaSeparatedValues[5]),
                };
            }
        }

        return difficulties;
    }

    public Difficulty GetDifficultySetting()
    {
        if (isEnabled)
        {
            float skillValue = GetSkillValue();

            // A forced value replaces the stored score only for band selection; the stored value
            // is not changed.
            if (isDifficultyForced)
            {
                skillValue = difficultyForcedValue;
            }

            // Bands are checked in array order and the first with min <= skill <= max wins; e.g.
            // skill 0.3 with bands [-1,0] and [0,0.5] picks the second. No match, no bands, or a
            // disabled manager gives defaultDifficulty.
            if (skillSettings[HasPlayerEverBoughtAnything()].difficulties != null)
            {
                foreach (Difficulty difficulty in skillSettings[HasPlayerEverBoughtAnything()].difficulties)
                {
                    if (skillValue >= difficulty.min && skillValue <= difficulty.max)
                        return difficulty;
                }
            }
        }
        return defaultDifficulty;
    }

    public float GetSkillValue()
    {
        // The first read initialises the stored score to 0.
        if (!PlayerPrefs.HasKey(keyValue))
        {
            PlayerPrefs.SetFloat(keyValue, 0);
            return 0;
        }

        return PlayerPrefs.GetFloat(keyValue);
    }

    public void ModifySkillValue(float amount)
    {
        // Clamped, so 0.9 + 0.5 stores 0.9999 and -0.9 - 0.5 stores -0.9999.
        PlayerPrefs.SetFloat(keyValue, Mathf.Clamp(GetSkillValue() + amount, -0.9999f, 0.9999f));
    }

    public int GetGamesWon()
    {
        return Manager.Get<MinigameManager>().currentData.winStreak;
    }

    public int GetWinStreak()
    {
        return Manager.Get<MinigameManager>().currentData.realWinStreak;
    }

    /// <summary>
    /// Adds one weighted delta: a win or loss base, bought moves times their weight, moves left
    /// (wins only) times a weight clamped to 0..10, the current real win streak times its weight,
    /// and booster uses times their values, negated on a loss. Example: a win with wonGame 0.1, no
    /// bought moves, 3 moves left at 0.01, streak 2 at 0.02, and 2 uses of a 0.05 booster adds 0.1
    /// + 0.03 + 0.04 + 0.1 = 0.27.
    /// </summary>
    public void RecalculateSkillValue(PlayerType playerType, bool gameWon, int boughtMoves, int movesLeft, Dictionary<string, int> boostersUsed)
    {
        var fromWin = gameWon ? skillSettings[playerType].values.wonGame : skillSettings[playerType].values.lostGame;
        var fromBoughtMoves = boughtMoves * skillSettings[playerType].values.boughtMoves;
        var fromMoveLeft = gameWon ? movesLeft * Mathf.Clamp(skillSettings[playerType].values.moves, 0, 10) : 0;

        var fromStreak = GetWinStreak() * skillSettings[playerType].values.streak;

        float fromBooster = 0;
        foreach (var booster in boostersUsed)
        {
            fromBooster += GetBoosterValue(playerType, booster.Key) * booster.Value;
        }

        fromBooster *= gameWon ? 1 : -1;

        ModifySkillValue(fromBooster + fromWin + fromBoughtMoves + fromMoveLeft + fromStreak);
    }

    /// <summary>
    /// Stays in effect until called again with enabled false.
    /// </summary>
    public void ForceDifficulty(bool enabled, float value)
    {
        isDifficultyForced = enabled;
        difficultyForcedValue = value;
    }
}
