/*
 * Named-timer contract: a timer is added under a string name with a duration, then started,
 * stopped, queried and reset by that name; one StartTimer overload also takes a time.
 */
using System;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;

namespace VALLALIN.Core.Interfaces
{
    public interface ITimerController
    {
        void AddTimer(string name,TimeSpan duration);
        void RemoveTimer(string name);
        void StartTimer(string name);
        void StartTimer(string name, TimeSpan time);
        void StopTimer(string name);
        bool CheckTimerState(string name);
        bool CheckTimer(string name);
        void ResetTimerState(string name);
        void SetTimerState(string name);

        TimeSpan TimerTimeLeft(string name);
    }
    
}
