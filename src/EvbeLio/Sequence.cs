/*
 * Chains child actions end to end. The total duration is the sum of the children's durations, each
 * frame's time goes to the current child, and any time left after a child finishes passes to the
 * next one.
 */
using UnityEngine;

namespace EvbeLio {
    // action sequence this plays actions in sequence
    public class Sequence : Action
    {
        private Action[] _actions;
        private int _iAction;

        public Sequence(params Action[] actions) {
            _actions = actions;
            _duration = 0;
            foreach (Action action in _actions) {
                _duration += action.duration;
            }
        }

        override public void reinit(GameObject target) {
            foreach (Action action in _actions) {
                action.reinit(target);
            }

            _iAction = 0;

            base.reinit(target);
        }

        override public void update(GameObject target) {
            if (_completed) {
                // Once marked completed, each remaining child is processed with its whole duration
                // and the index moves past it.
                while (_iAction < _actions.Length) {
                    _actions[_iAction].process(target, _actions[_iAction].duration, true);
                    ++_iAction;
                }

                return;
            }

            float rDeltaTime = deltaTime;

            while (_iAction < _actions.Length) {
                // For example, a deltaTime of 0.3 with 0.1 left on the current child finishes that
                // child and leaves 0.2 for the next one.
                float remainingDurationBeforeThisFrame =
                    _actions[_iAction].duration
                    - _actions[_iAction].realProgressedTime;

                _actions[_iAction].process(target, rDeltaTime, true);

                if (_actions[_iAction].completed) {
                    rDeltaTime -= remainingDurationBeforeThisFrame;
                    if (++_iAction > _actions.Length) {
                        _completed = true;
                        break;
                    }
                }
                else {
                    break;
                };
            }
        }
    }
}
