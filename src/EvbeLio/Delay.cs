/*
 * Adds each update's deltaTime to a total that reinit resets, and marks itself completed once that
 * total reaches the duration; it changes nothing on the target.
 */
using System;
using UnityEngine;

namespace EvbeLio
{
    public class Delay : Action
    {
        float _delayed;
        public Delay(float duration) : base()
        {
            _duration = duration;
        }
        
        public override void reinit(GameObject target)
        {
            _delayed = 0;
            base.reinit(target);
        }
        
        public override void update(GameObject target)
        {
            _delayed += deltaTime;
            // The >= test means a zero duration completes on the first update.
            if (_delayed >= _duration) {
                _completed = true;
            }
        }
    }
}
