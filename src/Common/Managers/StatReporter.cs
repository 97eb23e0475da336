namespace Common.Managers
{
    /// <summary>
    /// A source of stats that StatsManager polls: while UpdateAndCheck answers true, GetStat gives
    /// the next stat to send.
    /// </summary>
    public abstract class StatReporter
    {
        public abstract StatsManager.Stat GetStat();

        public abstract bool UpdateAndCheck();
    }
}
