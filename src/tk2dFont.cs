/*
 * Serializable data for a bitmap font: per-character glyph geometry and UVs, plus kerning amounts
 * for character pairs c0 and c1.
 */
using System;
using UnityEngine;

[Serializable]
public class tk2dFontChar
{
	public float advance;
	public int channel;
	
    public Vector3 p0;
    public Vector3 p1;

    public Vector3 uv0;
    public Vector3 uv1;

    public bool flipped;
    public Vector2[] gradientUv;
}

[Serializable]
public class tk2dFontKerning {
    public int c0;
    public int c1;
    public float amount;
}
