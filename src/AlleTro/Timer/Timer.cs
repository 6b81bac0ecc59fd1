/*
 * Counts the time a caller feeds in and runs a callback once the total reaches the timeout. A
 * one-shot timer then stays expired. A periodic one wraps its count and keeps firing. TimerManager
 * creates these timers, advances them while the player runs and drops each one that reports
 * TimerOutOfDate.
 */
namespace AlleTro.Timer
{
    class Timer
    {
        private TimeOutEventHandler timeOutCallback;
        private float timeOut;
        private float timePassedSinceTimerStart;
        private bool isPeriodic;

        internal Timer( float timeOut, TimeOutEventHandler timeOutCallback, bool isPeriodic )
        {
            this.timeOut = timeOut;
            this.timeOutCallback = timeOutCallback;
            this.isPeriodic = isPeriodic;
        }

        internal void UpdateTimer( float deltaTime )
        {
            // An expired one-shot timer ignores further updates. A timeOut of 0 or less makes a
            // timer expired from construction, so its callback never runs.
            if( TimerOutOfDate ) return;

            timePassedSinceTimerStart += deltaTime;

            if( timePassedSinceTimerStart >= this.timeOut )
            {
                this.onTimeOut();
            }
        }

        internal bool TimerOutOfDate
        {
            get
            {
                return timePassedSinceTimerStart >= timeOut;
            }
        }

        private void onTimeOut()
        {
            this.timeOutCallback();
            if( this.isPeriodic )
            {
                // Keeps the overshoot within one period: timeOut 1 with 1.3 or 2.3 elapsed leaves 0.3,
                // so the next call comes 0.7 later. At most one call per update.
                this.timePassedSinceTimerStart %= this.timeOut;
            }
        }
    }
}
