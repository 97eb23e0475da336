using System;
using Common.Managers;
using Common.Model;

/*
 * This.version = 1
 * This.skill   = {
 *       'enabled' : false,
 *       'intervals' : {
 *           'paid' : 2,
 *           'normal' : 1
 *       },
 *       'difficulty' : {
 *           'paid' : [
 *               '{"winRateFrom": 0, "winRateTo": 40, "move": false, "streak": false}',
 *               '{"winRateFrom": 41, "winRateTo": 60, "move": false, "streak": false}',
 *               '{"winRateFrom": 61, "winRateTo": 75, "move": false, "streak": false}',
 *               '{"winRateFrom": 76, "winRateTo": 90, "move": false, "streak": false}',
 *               '{"winRateFrom": 91, "winRateTo": 100, "move": false, "streak": false}'
 *           ],
 *           'default' : 3,
 *           'normal' : [
 *               '{"winRateFrom": 0, "winRateTo": 40, "streak": 0}',
 *               '{"winRateFrom": 41, "winRateTo": 60, "streak": 0}',
 *               '{"winRateFrom": 61, "winRateTo": 75, "streak": 0}',
 *               '{"winRateFrom": 76, "winRateTo": 90, "streak": 0}',
 *               '{"winRateFrom": 91, "winRateTo": 100, "streak": 0}'
 *           ]
 *       },
 *       'value' : {
 *           'normal' : {
 *               'bought.moves' : 1,
 *               'won.game' : -0.2,
 *               'lost.game' : 0,
 *               'moves' : -0.1,
 *               'streak' : 2
 *           },
 *           'paid' : {
 *               'bought.moves' : 1.57,
 *               'won.game' : -0.2,
 *               'lost.game' : 0.07,
 *               'moves' : -0.5,
 *               'streak' : 0
 *           }
 *       }
 *   };
 * */
public class PlayerSkillModel : ModelModule
{
    /// <summary>
    /// Keys ending in a dot are prefixes, completed with "paid"/"normal" and an index or value
    /// name.
    /// </summary>
    private const string keyEnabled = "skill.enabled";
    private const string keyIntervals = "skill.intervals.";
    private const string keyDifficulty = "skill.difficulty.";
    private const string keyValue = "skill.value.";

    private const string paid = "paid";
    private const string normal = "normal";

    public override void FillModelDescription(ModelDescription descriptions)
    {
        descriptions.AddDescription(keyEnabled, false);

        // Both interval counts are registered as 1, which sets how many difficulty entries
        // GetDifficultiesRaw reads per type.
        descriptions.AddDescription(keyIntervals + paid, 1);
        descriptions.AddDescription(keyIntervals + normal, 1);
    }

    public override void OnModelDownloaded()
    {
        // Difficulty rows are passed on as raw JSON strings; parsing happens in
        // PlayerSkillManager.
        string[] rawPaidDifficulties = GetDifficultiesRaw(paid);
        string[] rawNormalDifficulties = GetDifficultiesRaw(normal);
        Values valuesPaid = GetValues(PlayerType.Paid);
        Values valuesNormal = GetValues(PlayerType.Normal);

        // Argument order is normal before paid, the reverse of the local variables above.
        Manager.Get<PlayerSkillManager>().InitDifficulties(IsEnabled(), GetDefaultDifficultyRaw(),
            rawNormalDifficulties, valuesNormal, rawPaidDifficulties, valuesPaid);
    }

    private Values GetValues(PlayerType playerType)
    {
        return new Values()
        {
            boughtMoves = GetValue(playerType, "bought.moves"),
            wonGame = GetValue(playerType, "won.game"),
            lostGame = GetValue(playerType, "lost.game"),
            moves = GetValue(playerType, "moves"),
            streak = GetValue(playerType, "streak")
        };
    }

    private string[] GetDifficultiesRaw(string key)
    {
        // Reads entries 0 to count-1. For example, count 2 reads skill.difficulty.paid.0 and .1.
        // Missing entries become empty strings, and a negative count makes the array allocation
        // throw.
        var count = settings.GetInt(keyIntervals + key);
        var raw = new string[count];
        for (var i = 0; i < count; i++)
        {
            raw[i] = settings.GetString(keyDifficulty + key + "." + i, "");
        }

        return raw;
    }

    private string GetDefaultDifficultyRaw()
    {
        return settings.GetString(keyDifficulty + "default", "");
    }

    public bool IsEnabled()
    {
        // No default is passed here; the fallback is the false registered in FillModelDescription.
        return settings.GetBool(keyEnabled);
    }

    public float GetValue(PlayerType playerType, string name)
    {
        // The key uses the lowercased enum name, e.g. PlayerType.Paid with "won.game" gives
        // "skill.value.paid.won.game". It falls back to 0.01 when the key is absent.
        return float.Parse(settings.GetString(keyValue + playerType.ToString().ToLower() + "." + name, "0.01"));
    }
}
