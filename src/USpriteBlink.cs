using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A flash over the picture: Play shows the object, brings the sprite's alpha up to full over the
/// blink time and then fades it out over the fade time. The object stays active at alpha 0
/// afterwards; its owner hides it.
/// </summary>
public class USpriteBlink : MonoBehaviour
{
    private float _blink;
    private float _fade;
    // Seconds since Play; below zero while no blink is running.
    private float _time = -1f;

    public void Play(float blink, float fade)
    {
        _blink = blink;
        _fade = fade;
        _time = 0f;
        gameObject.SetActive(true);
        _setAlpha(0f);
    }

    void Update()
    {
        if (_time < 0f)
            return;
        _time += Time.deltaTime;

        float alpha;
        if (_time < _blink) {
            alpha = _time / _blink;
        }
        else if (_time < _blink + _fade) {
            alpha = 1f - (_time - _blink) / _fade;
        }
        else {
            alpha = 0f;
            _time = -1f;
        }
        _setAlpha(alpha);
    }

    private void _setAlpha(float alpha)
    {
        Graphic sprite = GetComponent<Graphic>();
        if (sprite != null) {
            Color color = sprite.color;
            color.a = Mathf.Clamp01(alpha);
            sprite.color = color;
        }
    }
}
