/*
 * TransformAction animates one Vector3 property of a transform; subclasses supply the getter and
 * setter for position, scale or Euler rotation. reinit records the starting value. In Absolute
 * mode, update steers the current value toward _direction as a target. In Relative mode, it adds
 * _direction scaled by deltaTime01. The mask limits which axes change. Rotation passes angles
 * through GSUtils.normalizeAngle with the start and direction before they are used or written.
 */
using UnityEngine;

namespace EvbeLio {
    public abstract class TransformAction : Action {
        /// <summary>
        /// In Absolute mode this is the target value; in Relative mode it is multiplied by
        /// deltaTime01 and added each update.
        /// </summary>
        public Vector3 _direction;
        /// <summary>
        /// Captured in reinit; only Rotation reads it, as a reference for angle normalisation.
        /// </summary>
        protected Vector3 _start = Vector3.zero;
        protected bool _local;
        /// <summary>
        /// Axes outside this mask keep their current value in Absolute mode and get no movement in
        /// Relative mode.
        /// </summary>
        protected DirectionMask _mask;
        protected DirectionMode _mode;
        
        /// <summary>
        /// Vector3 form: every axis is animated.
        /// </summary>
        public TransformAction(float duration, DirectionMode mode, Vector3 direction, bool local) : base() {
            _duration = duration;
            _mode = mode;
            _direction = direction;
            _local = local;
            _mask = DirectionMask.XYZ;
        }
        
        /// <summary>
        /// Vector2 form: z is set to 0 but masked out, so the target's z is left untouched.
        /// </summary>
        public TransformAction(float duration, DirectionMode mode, Vector2 directionXY, bool local) : base() {
            _duration = duration;
            _mode = mode;
            _direction = new Vector3(directionXY.x, directionXY.y, 0f);
            _local = local;
            _mask = DirectionMask.XY;
        }
        
        /// <summary>
        /// Scalar form: the same value goes on every axis, and the caller's mask picks which axes
        /// are used.
        /// </summary>
        public TransformAction(float duration, DirectionMode mode, float direction, DirectionMask mask, bool local) : base() {
            _duration = duration;
            _mode = mode;
            _direction = new Vector3(direction, direction, direction);
            _local = local;
            _mask = mask;
        }
        
        public override void reinit(GameObject target) {
            base.reinit(target);
            // asis is true here, so Rotation stores its raw Euler angles as the start without
            // normalising.
            _start = getCurrentState(target, true);
        }
        
        public override void update(GameObject target) {
            switch(_mode) {
                case DirectionMode.Absolute:
                    Vector3 c = getCurrentState(target, false);
                    // The current value moves toward the target by the share of the remaining time
                    // that this step covers, e.g. c 0, target 10, duration 2, last time 1, now 1.5
                    // gives 0 + 10/1*0.5 = 5. When the last time already equals the duration, it
                    // snaps to the target, which also avoids dividing by zero.
                    Vector3 newState = _lastModifiedProgressedTime == _duration ? _direction : c + (_direction - c) / (_duration - _lastModifiedProgressedTime) * (_modifiedProgressedTime - _lastModifiedProgressedTime);
                    // Axes excluded by the mask are restored from the current state, so only the
                    // chosen axes are written.
                    if ((_mask & DirectionMask.X) != DirectionMask.X) {
                        newState.x = c.x;
                    }
                    if ((_mask & DirectionMask.Y) != DirectionMask.Y) {
                        newState.y = c.y;
                    }
                    if ((_mask & DirectionMask.Z) != DirectionMask.Z) {
                        newState.z = c.z;
                    }
                    setCurrentState(target, newState);
                    break;
                case DirectionMode.Relative:
                    Vector3 movement = Vector3.zero;
                    if ((_mask & DirectionMask.X) == DirectionMask.X) {
                        movement.x = _direction.x;
                    }
                    if ((_mask & DirectionMask.Y) == DirectionMask.Y) {
                        movement.y = _direction.y;
                    }
                    if ((_mask & DirectionMask.Z) == DirectionMask.Z) {
                        movement.z = _direction.z;
                    }
                    // Movement accumulates over updates as the masked direction multiplied by
                    // deltaTime01, added to the current value.
                    setCurrentState(target, getCurrentState(target, false) + movement * deltaTime01);
                    break;
            }
        }
        
        /// <summary>
        /// When asis is true, an implementation returns the raw value; when false, Rotation returns
        /// normalised angles for interpolation.
        /// </summary>
        protected abstract Vector3 getCurrentState(GameObject target, bool asis);
        protected abstract void setCurrentState(GameObject target, Vector3 value);
    }
    
    public class Position : TransformAction {
        public Position(float duration, DirectionMode mode, Vector3 direction, bool local) : base(duration, mode, direction, local) {
        }
        
        public Position(float duration, DirectionMode mode, Vector2 directionXY, bool local) : base(duration, mode, directionXY, local) {
        }
        
        public Position(float duration, DirectionMode mode, float direction, DirectionMask mask, bool local) : base(duration, mode, direction, mask, local) {
        }
        
        protected override Vector3 getCurrentState(GameObject target, bool asis) {
            // asis is ignored; _local chooses between local and world position.
            return _local ? target.transform.localPosition : target.transform.position;
        }
        
        protected override void setCurrentState(GameObject target, Vector3 value) {
            if (_local) {
                target.transform.localPosition = value;
            } else {
                target.transform.position = value;
            }
        }
    }
    
    public class Scale : TransformAction {
        /// <summary>
        /// Scale always passes local true, because only localScale is read and written.
        /// </summary>
        public Scale(float duration, DirectionMode mode, Vector3 direction) : base(duration, mode, direction, true) {
        }
        
        public Scale(float duration, DirectionMode mode, Vector2 directionXY) : base(duration, mode, directionXY, true) {
        }
        
        public Scale(float duration, DirectionMode mode, float direction, DirectionMask mask) : base(duration, mode, direction, mask, true) {
        }
        
        protected override Vector3 getCurrentState(GameObject target, bool asis) {
            return target.transform.localScale;
        }
        
        protected override void setCurrentState(GameObject target, Vector3 value) {
            target.transform.localScale = value;
        }
    }
    
    public class Rotation : TransformAction {
        public Rotation(float duration, DirectionMode mode, Vector3 direction, bool local) : base(duration, mode, direction, local) {
        }
        
        public Rotation(float duration, DirectionMode mode, Vector2 directionXY, bool local) : base(duration, mode, directionXY, local) {
        }
        
        public Rotation(float duration, DirectionMode mode, float direction, DirectionMask mask, bool local) : base(duration, mode, direction, mask, local) {
        }
        
        protected override Vector3 getCurrentState(GameObject target, bool asis) {
            // When asis is true the raw Euler angles are returned, as reinit uses to record the
            // start.
            Vector3 c = _local ? target.transform.localEulerAngles : target.transform.eulerAngles;
            if (asis) {
                return c;
            }
            // Each axis is normalised against the recorded start and the direction, so the
            // arithmetic in update works on angles expressed the same way.
            c.x = GSUtils.normalizeAngle(c.x, _start.x, _direction.x);
            c.y = GSUtils.normalizeAngle(c.y, _start.y, _direction.y);
            c.z = GSUtils.normalizeAngle(c.z, _start.z, _direction.z);
            return c;
        }
        
        protected override void setCurrentState(GameObject target, Vector3 value) {
            // The same normalisation is applied before writing, matching the form getCurrentState
            // returns.
            value.x = GSUtils.normalizeAngle(value.x, _start.x, _direction.x);
            value.y = GSUtils.normalizeAngle(value.y, _start.y, _direction.y);
            value.z = GSUtils.normalizeAngle(value.z, _start.z, _direction.z);
            if (_local) {
                target.transform.localEulerAngles = value;
            } else {
                target.transform.eulerAngles = value;
            }
        }
    }
}
