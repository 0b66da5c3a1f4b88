/*
 * Spawn runs several actions side by side, and Repeat replays one action a set number of times or
 * forever. Spawn's duration is that of its longest child. Its update passes its own deltaTime to
 * every child that has not yet completed. Repeat overrides process rather than update: it splits
 * its accumulated real time into whole passes of the child's duration, finishing and
 * reinitialising the child between passes.
 */
using System;
using UnityEngine;

namespace EvbeLio
{
    public class Spawn : Action
    {
        private Action[] _actions;
        
        public Spawn(params Action[] actions)
            : base()
        {
            _actions = actions;
            _duration = 0.0f;
            // The duration is the longest child's duration, e.g. children of 1s and 2.5s give
            // 2.5s; an empty array gives 0.
            for (int i = 0; i < _actions.Length; i++) {
                if (_duration < _actions[i].duration) {
                    _duration = _actions[i].duration;
                }
            }
        }
        
        public override void reinit(GameObject target)
        {
            base.reinit(target);
            foreach (Action a in _actions) {
                a.reinit(target);
            }
        }
        
        public override void update(GameObject target)
        {
            for (int i = 0; i < _actions.Length; i++) {
                // Completed children are skipped, so a shorter child is not processed past its end
                // while longer siblings continue.
                if (!_actions[i].completed) {
                    _actions[i].process(target, deltaTime, true);
                }
            }
        }
    }
    
    public class Repeat : Action
    {
        public static readonly uint FOREVER = uint.MaxValue;
        
        private Action _action;
        private uint _times;
        private uint _loop;
        
        public Repeat(Action action, uint times)
            : base()
        {
            _action = action;
            _times = times;
            // FOREVER gives a duration of 0; otherwise the child's length is multiplied by the
            // count, e.g. 0.5s four times gives 2s.
            _duration = _times == FOREVER ? 0 : action.duration * _times;
        }
        
        public override void reinit(GameObject target)
        {
            base.reinit(target);
            _action.reinit(target);
            _loop = 0;
        }
        
        /// <summary>
        /// Left empty because the overriding process below never calls update.
        /// </summary>
        public override void update(GameObject target)
        {
        }
        
        public override void process(GameObject target, float dTime, bool autoReinit)
        {
            if (canceled) {
                return;
            }
            if (!_inited) {
                if (autoReinit) {
                    reinit(target);
                } else {
                    return;
                }
            }
            if (!_completed) {
                _lastRealProgressedTime = _realProgressedTime;
                _lastModifiedProgressedTime = _modifiedProgressedTime;
                _realProgressedTime += dTime;
                // dt is the time into the current pass, e.g. a 1s child with _loop 2 and 2.3s
                // elapsed gives dt 0.3.
                float dt = _realProgressedTime - _action.duration * _loop;
                while (dt >= _action.duration) {
                    _loop++;
                    dt -= _action.duration;
                    // Gives the child exactly the time it has left in this pass, so it reaches its
                    // full duration before being reinitialised.
                    _action.process(target, _action.duration - _action.realProgressedTime, true);
                    if (_times != FOREVER && _loop >= _times) {
                        _completed = true;
                        IsRunning = false;
                        if (delegateActionEnded != null) {
                            delegateActionEnded(this);
                        }
                        return;
                    } else {
                        _action.reinit(target);
                        // With FOREVER and a zero-length child, dt would stay >= 0 forever and the
                        // while loop would never end; returning stops it for this frame.
                        if (_times == FOREVER && _action.duration <= 0.0f) {
                            return;
                        }
                    }
                }
                
                // Passes only the part of dt the child has not already consumed in the current
                // pass.
                _action.process(target, dt - _action.realProgressedTime, true);
            }
        }
    }
}
