/*
 * A subclass supplies update(target), and a driver calls process each frame with the elapsed
 * seconds. process advances real time, clamps it to the duration and maps it through the modifier
 * list into a modified time. It then calls update, the updated delegate and, on the completing
 * frame, the ended delegate. reinit resets all progress and must come first, either called
 * directly or run by process with autoReinit. cancel stops further processing until the next
 * reinit. Subclasses read progress through time, time01, deltaTime and deltaTime01.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace EvbeLio
{
    /// Base action symbolizes life fail time line, is defines duration and will receive updates
    public abstract class Action
    {
        public float _duration;
        protected float _realProgressedTime;
        /// <summary>
        /// Real time after passing through each modifier in turn; each modifier gets a 0-1 fraction
        /// of duration, and its result is scaled back to seconds.
        /// </summary>
        protected float _modifiedProgressedTime;

        /// <summary>
        /// Values from before the latest process step, kept so deltaTime can report only that step.
        /// </summary>
        protected float _lastRealProgressedTime;
        protected float _lastModifiedProgressedTime;

        protected bool _completed;
        protected bool _inited;
        protected bool _canceled;

        public DelegateActionUpdated delegateActionUpdated;
        public DelegateActionEnded delegateActionEnded;
        public List<Modifier> modifiers;

        //!     'Update' for action, time line
        public abstract void update(GameObject target);

        public bool IsRunning
        {
            get;
            protected set;
        }

        /// Initialized after reinit, useful for queued action processing
        public bool inited
        {
            get { return _inited; }
        }

        /// Can be canceled, useful for queued action processing
        public bool canceled
        {
            get { return _canceled; }
        }

        /// <summary>
        /// Sets both flags, so process returns at once until reinit clears them. The ended delegate
        /// fires here, because process will not reach its own call.
        /// </summary>
        public void cancel()
        {
            _canceled = true;
            _completed = true;

            IsRunning = false;
            
            if (delegateActionEnded != null)
            {
                delegateActionEnded(this);
            }
        }
        /// Action timeline duration in seconds.
        public float duration
        {
            get { return _duration; }
        }

        public float realProgressedTime
        {
            get { return _realProgressedTime; }
        }

        /// Determines action complete or not. Setted equal 'true' when realProgressedTime >= duration.
        public bool completed
        {
            get { return _completed; }
        }

        /// <summary>
        /// Creates the list on first use; modifiers are applied in the order added.
        /// </summary>
        public void addModifier(Modifier modifier)
        {
            if(modifiers == null)
            {
                modifiers = new List<Modifier>();
            }

            modifiers.Add(modifier);
        }

        public virtual void reinit(GameObject target)
        {
            _realProgressedTime = 0.0f;
            _modifiedProgressedTime = 0.0f;
            _lastRealProgressedTime = 0.0f;
            _lastModifiedProgressedTime = 0.0f;

            _completed = false;
            _inited = true;
            _canceled = false;
            IsRunning = true;
        }

        /// <summary>
        /// A call before init is skipped unless autoReinit is set, in which case that first call
        /// resets the action and then runs.
        /// </summary>
        public virtual void process(GameObject target, float dTime, bool autoReinit)
        {
            if (_canceled)
            {
                return;
            }

            if (!_inited)
            {
                if (autoReinit)
                {
                    reinit(target);
                }
                else
                {
                    return;
                }
            }

            if (!_completed)
            {
                _lastRealProgressedTime = _realProgressedTime;
                _lastModifiedProgressedTime = _modifiedProgressedTime;

                _realProgressedTime += dTime;
                // Reaching or passing the end clamps to exactly _duration, so the last update sees
                // full progress. For example, with duration 1, time 0.9 and dTime 0.25, time
                // becomes 1, not 1.15.
                if (_realProgressedTime >= _duration)
                {
                    _realProgressedTime = _duration;

                    _modifiedProgressedTime = _realProgressedTime;
                    if(modifiers != null)
                    {
                        foreach(Modifier modifier in modifiers)
                        {
                            // Modifiers chain: each receives the previous result as a fraction.
                            // With duration 2 and real time 1, a modifier that squares its input
                            // gives 0.25 * 2 = 0.5 seconds.
                            _modifiedProgressedTime = modifier(_modifiedProgressedTime/_duration) * _duration;
                        }
                    }
                   
                    _completed = true;
                    IsRunning = false;
                    update(target);
                }else
                {
                    _modifiedProgressedTime = _realProgressedTime;

                    if(modifiers != null)
                    {
                        foreach(Modifier modifier in modifiers)
                        {
                            _modifiedProgressedTime = modifier(_modifiedProgressedTime/_duration) * _duration;
                        }
                    }
                    update(target);
                }

                // Fires on every processed frame, including the final one; the ended delegate
                // follows only on the frame that sets _completed.
                if(delegateActionUpdated != null)
                {
                    delegateActionUpdated(this);
                }

                if(_completed && delegateActionEnded != null)
                {
                    delegateActionEnded(this);
                }
            }
        }

        /// <summary>
        /// Modified seconds gained during the latest process call; zero right after reinit.
        /// </summary>
        public float deltaTime
        {
            get { return _modifiedProgressedTime - _lastModifiedProgressedTime; }
        }

        /// <summary>
        /// The same step as a fraction of duration. A zero-length action reports 1, so it counts as
        /// finished in one step.
        /// </summary>
        public float deltaTime01
        {
            get { return _duration == 0.0f ? 1.0f : (_modifiedProgressedTime - _lastModifiedProgressedTime) / _duration; }
        }

        public float time
        {
            get { return _modifiedProgressedTime; }
        }

        public float time01
        {
            // Reports 1 for zero duration, the same as a finished action.
            get { return _duration == 0.0f ? 1.0f : _modifiedProgressedTime / _duration; }
        }
    }
 
}
