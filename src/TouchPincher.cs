using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Zooms and pans one transform with the touches a performer hands on to it. Mode 1 pans with one
/// finger, mode 2 zooms and pans with two. Each new scale and position goes through the handler's
/// limit before it is applied, and the handler hears where the transform ended up.
/// </summary>
public class TouchPincher
{
    public interface IHandler
    {
        void pincherLimit(TouchPincher pincher, ref float scale, ref Vector2 position);
        void pincherPositioned(TouchPincher pincher, float scale, Vector2 position);
    }

    public bool isEnabledMode_1;
    public bool isEnabledMode_2;
    public Transform transformPinch;
    public IHandler handler;

    private readonly List<GSTouch> _touches = new List<GSTouch>();

    // State when the current set of fingers was put down: their points in the parent's space,
    // and the transform's scale and position.
    private Vector2 _startPoint0;
    private Vector2 _startPoint1;
    private float _startScale;
    private Vector2 _startPosition;

    /// <summary>
    /// Takes a first finger when either mode is on and a second one only in mode 2; a third is
    /// refused. Returns whether the touch is now followed.
    /// </summary>
    public bool touchBegan(GSTouch touch)
    {
        if (transformPinch == null)
            return false;
        if (_indexOf(touch) >= 0)
            return true;
        if (_touches.Count == 0 ? !(isEnabledMode_1 || isEnabledMode_2) : (_touches.Count >= 2 || !isEnabledMode_2))
            return false;

        _touches.Add(touch);
        _rebase();
        return true;
    }

    public void touchMoved(GSTouch touch)
    {
        int i = _indexOf(touch);
        if (i < 0)
            return;
        _touches[i] = touch;

        float scale = _startScale;
        Vector2 position;
        if (_touches.Count >= 2) {
            if (!isEnabledMode_2)
                return;
            Vector2 p0 = _point(_touches[0]), p1 = _point(_touches[1]);
            float startDistance = (_startPoint1 - _startPoint0).magnitude;
            if (startDistance <= 0f || _startScale <= 0f)
                return;
            scale = _startScale * (p1 - p0).magnitude / startDistance;

            // The limit is asked first for the scale alone; the position then keeps the point that
            // lay under the fingers' midpoint at the start under their midpoint now.
            position = _startPosition;
            _limit(ref scale, ref position);
            Vector2 startMid = (_startPoint0 + _startPoint1) * 0.5f;
            position = (p0 + p1) * 0.5f - (startMid - _startPosition) * (scale / _startScale);
        }
        else {
            if (!isEnabledMode_1)
                return;
            position = _startPosition + (_point(_touches[0]) - _startPoint0);
        }
        _limit(ref scale, ref position);

        transformPinch.localScale = new Vector3(scale, scale, transformPinch.localScale.z);
        transformPinch.localPosition = new Vector3(position.x, position.y, transformPinch.localPosition.z);

        if (handler != null)
            handler.pincherPositioned(this, scale, position);
    }

    /// <summary>
    /// A finger that is lifted leaves the others to go on from where the transform is now.
    /// </summary>
    public void touchEnded(GSTouch touch)
    {
        int i = _indexOf(touch);
        if (i < 0)
            return;
        _touches.RemoveAt(i);
        if (_touches.Count > 0)
            _rebase();
    }

    private int _indexOf(GSTouch touch)
    {
        for (int i = 0; i < _touches.Count; i++) {
            if (_touches[i].fingerId == touch.fingerId)
                return i;
        }
        return -1;
    }

    private void _rebase()
    {
        _startScale = transformPinch.localScale.x;
        _startPosition = transformPinch.localPosition;
        _startPoint0 = _point(_touches[0]);
        _startPoint1 = _touches.Count > 1 ? _point(_touches[1]) : _startPoint0;
    }

    private void _limit(ref float scale, ref Vector2 position)
    {
        if (handler != null)
            handler.pincherLimit(this, ref scale, ref position);
    }

    /// <summary>
    /// The touch's world point, in the space the transform's local position is measured in.
    /// </summary>
    private Vector2 _point(GSTouch touch)
    {
        Vector3 world = touch.positionWorld();
        Transform parent = transformPinch.parent;
        return parent != null ? (Vector2)parent.InverseTransformPoint(world) : (Vector2)world;
    }
}
