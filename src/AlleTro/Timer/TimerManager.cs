/*
 * Keeps a list of timers, each paired with the component that owns it. Awake publishes the
 * instance. Update advances the timers and runs their callbacks inside that loop. LateUpdate then
 * removes every expired timer, so a one-shot callback fires once. RemoveAllTimersFrom cancels a
 * component's timers early.
 */
using System.Collections.Generic;
using UnityEngine;

namespace AlleTro.Timer
{
    public class TimerManager : MonoBehaviour
    {
        private static TimerManager instance = null;
        private List<KeyValuePair<Component, Timer>> timers = new List<KeyValuePair<Component, Timer>>();

        public static TimerManager Instance
        {
            get
            {
                return instance;
            }
        }

        public void AddTimer( float timeOut, TimeOutEventHandler timeOutCallback, Component timerOwner, bool periodic = false )
        {
            timers.Add( new KeyValuePair<Component, Timer>( timerOwner, 
                                                            new Timer( timeOut, timeOutCallback, periodic ) ) );
        }

        public void RemoveAllTimersFrom( Component owner )
        {
            // Removes every timer of that owner, periodic ones included.
            timers.RemoveAll( pair => pair.Key == owner );
        }

        /// <summary>
        /// Registers this component as the shared instance.
        /// </summary>
        private void Awake()
        {
            instance = this;
        }

        private void Update()
        {
            // While the player isn't running, no time accrues, so timers pause rather than catch
            // up later.
            if (GameController.Instance.PlayerIsRunning())
            {
                updateAllTimers();
            }
        }

        private void LateUpdate()
        {
            timers.RemoveAll( pair => pair.Value.TimerOutOfDate );
        }

        /// <summary>
        /// Updates all timers
        /// </summary>
        private void updateAllTimers()
        {
            // Count is read on each pass, so a timer added by a callback during this loop is
            // advanced in the same frame.
            for( int i = 0; i < timers.Count; ++i )
            {
                timers[i].Value.UpdateTimer( Time.deltaTime );
            }
        }
    }
}
