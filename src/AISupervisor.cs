/*
 * Runs repeated automated plays of one level and collects per-goal move statistics. InitTest
 * resets the counters, speeds up the game and loads the level design. Each try is a StartTest,
 * then OnGoalCompleted events, then EndTest. StartTest opens a fresh dictionary for the try, and
 * OnGoalCompleted writes the goal's move count into the newest one. EndTest scores the try. Once
 * numberOfTries tries have run, it logs a summary report and restores normal time.
 */
using System.Collections.Generic;
using System.Text;
using Common.Managers;
using UnityEngine;

public class AISupervisor : MonoBehaviourSingleton<AISupervisor>
{
    public int numberOfTries = 10;
    /// <summary>
    /// One entry per try, mapping a goal name to the move count at which it completed; a later
    /// completion of the same goal overwrites the earlier value.
    /// </summary>
    public List<Dictionary<string,int>> tries;
    public int timeScale = 10;
    public int numberOfWins;
    public int currentTest;
    public int numberOfFailedTests;
    public int levelNumber;

    public int sumOfMoves;

    public LevelDesign currentDesign;
    
    
    /// <summary>
    /// Inits the test. This triggers testing "for real". DO NOT LEAVE CALLS FOR THIS METHOD IN CODE!!!
    /// Game will lag significantly. Consider this function internal ONLY to this class!
    /// </summary>
    /// <param name="levelNumber">AT which level we perform this test</param>
    public void InitTest(int levelNumber)
    {
        this.tries = new List<Dictionary<string, int>>();
        this.currentTest = 0;
        this.numberOfWins = 0;
        this.numberOfFailedTests = 0;
        this.sumOfMoves = 0;
        
        // Time.timeScale is global, so the whole game runs faster until EndTest finishes the last
        // try and resets it to 1.
        Time.timeScale = timeScale;
        this.levelNumber = levelNumber;
        currentDesign = Manager.Get<MinigameManager>().GetDesignAt(levelNumber);
    }

    public void StartTest()
    {
        currentTest++;
        tries.Add(new Dictionary<string, int>());
    }
    
    public void OnGoalCompleted(string goal, int moves)
    {
        // Before InitTest, tries is null and goal events are ignored.
        if (tries == null) { return; }
        // Writes into the newest try, so StartTest must have run after InitTest or indexing an
        // empty list throws.
        var test = tries[tries.Count - 1];
        test[goal] = moves;
    }

    /// <summary>
    /// Largest recorded move count in the current try, which is the move at which the last goal
    /// finished; returns int.MinValue when no goal was recorded.
    /// </summary>
    public int GetCurrentMax()
    {
        var max = int.MinValue;
        foreach (var current in tries[tries.Count - 1])
        {
            if (current.Value > max)
            {
                max = current.Value;
            }
        }
        return max;
    }
    
    /// <summary>
    /// Ends the test. Prints results in output & console.
    /// </summary>
    /// <param name="wasTryASuccess">If set to <c>true</c> it means we won the level</param>
    public bool EndTest(bool wasTryASuccess)
    {
        // A win needs success and the last goal finishing under the move budget; with movesCount
        // 20, a maximum of 19 counts but 20 does not.
        if (currentDesign.movesCount > GetCurrentMax() && wasTryASuccess)
        {
            numberOfWins++;
        }

        if (wasTryASuccess)
        {
            sumOfMoves += GetCurrentMax();
        }
        else
        {
            numberOfFailedTests++;
        }

        // Returns false until the final try; only then is the report built.
        if (currentTest < numberOfTries)
        {
            return false;
        }

        var sb = new StringBuilder();
        var mins = new Dictionary<string, int>();
        var maxs = new Dictionary<string, int>();
        
        
        // Logs every raw entry while keeping the per-goal minimum and maximum across all tries.
        foreach (var test in tries)
        {
            foreach (var current in test)
            {
                sb.AppendFormat("{0}:{1}",current.Key,current.Value);
                sb.AppendLine();
                if (mins.ContainsKey(current.Key))
                {
                    if (mins[current.Key] > current.Value)
                    {
                        mins[current.Key] = current.Value;
                    }
                }
                else
                {
                    mins[current.Key] = current.Value;
                }
                
                if (maxs.ContainsKey(current.Key))
                {
                    if (maxs[current.Key] < current.Value)
                    {
                        maxs[current.Key] = current.Value;
                    }
                }
                else
                {
                    maxs[current.Key] = current.Value;
                }
            }
        }
        
        sb.AppendLine();
        foreach (var current in mins)
        {
            sb.AppendFormat("{0} {1}:{2}","min",current.Key,current.Value);
            sb.AppendLine();
        }
        
        foreach (var current in maxs)
        {
            sb.AppendFormat("{0} {1}:{2}","max",current.Key,current.Value);
            sb.AppendLine();
        }
        
        // Win rate among successful tries only: 10 tries with 2 failed and 6 wins gives 6/8 =
        // 0.75; if every try failed this float division prints NaN.
        sb.AppendFormat("{0}:{1}","wins",(float)numberOfWins/(float)(numberOfTries-numberOfFailedTests));
        sb.AppendLine();
        // Share of the move budget used by successful tries: sumOfMoves 120 over 8 successes with
        // movesCount 20 gives 120/(8*20) = 0.75.
        sb.AppendFormat("{0}:{1}","movesUsage", (float)sumOfMoves/((float)(numberOfTries - numberOfFailedTests)*currentDesign.movesCount));
        Debug.LogError(sb.ToString());
        Time.timeScale = 1.0f;
        return true;
    }

}
