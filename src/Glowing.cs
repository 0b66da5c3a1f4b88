/*
 * Animates a moving highlight band across a UI Image by feeding a per-instance material copy with
 * line coefficients and a position that sweeps over the sprite. Awake derives the line slope from
 * a and b and finds the range of line offsets that cross the sprite's UV rectangle. OnEnable then
 * starts a coroutine that moves the offset through that range every frame, wraps it around, and
 * can pause between sweeps.
 */
using UnityEngine;
using System.Collections;
using System.Linq;
using UnityEngine.UI;

public class Glowing : MonoBehaviour
{

    public float cValue;
    private float cValueSign;
    public enum Direction
    {
        right = 1,
        left = -1
    }
    public Direction direction = Direction.left;
    public float speed = 1f;
    private float realWidth;
    private float realSpeed;
    public float a = 1f;
    public float b = 1f;
    private float realB;
    private float realA;
	/// <summary>
	/// Awake overwrites any inspector values here with the smallest and largest value of x - k*y
	/// over the sprite's UV corners.
	/// </summary>
	public float maxCoefValue;
	public float minCoefValue;
    public float width = 0.2f;
    private Material material;
    private float k;
    public Color color = Color.white;
    public float delayBeforeStart;
    public float delayBetweenGlowings;
    void Awake()
    {
        // Negates both coefficients when b is negative, which describes the same line with a
        // non-negative b.
        realA = b < 0 ? -1f*a : a;
        realB = b < 0 ? -1f*b : b;
        var im = GetComponent<Image>();
        var minU = im.sprite.uv.Min(x => x.y);
        var maxU = im.sprite.uv.Max(x => x.y);
        // Slopes steeper than 100 in either direction are treated as a vertical line: k becomes 0
        // and only the sign is kept. This also absorbs the infinity produced when b is 0 and a is
        // not.
        k = -realA / realB;
        if (k > 100)
        {
			k = 0;
            cValueSign = 1;
        }
        else if (k < -100)
        {
			k = 0;
            cValueSign = -1;
        }
        else
        {
            cValueSign = Mathf.Sign(k);
        }
		
        // Together with c, the corrections cc and cc2 make the bounds equal the extreme values of
        // x - k*y at the UV corners. For UVs from 0 to 1 and k of 1, minCoefValue is 0 - 0 - 1 =
        // -1 and maxCoefValue is 1.
        var h = maxU - minU;
		var c = k * minU;
		var c2 = k * h;
		var cc = k > 0 ? -c2 : 0;
		var cc2 = k < 0 ? -c2 : 0;
		
        var minX = im.sprite.uv.Min(x => x.x);
        var maxX = im.sprite.uv.Max(x => x.x);
        minCoefValue = minX - c + cc;
        maxCoefValue = maxX - c + cc2;
		
        var h2 = maxX - minX;
        // Width and speed are fractions of the sprite's UV width, so a speed of 1 crosses that
        // width once per second.
        realWidth = h2 * width;
        realSpeed = speed * h2;
        material = Instantiate(im.material);
        material.SetFloat("_MyWidth", realWidth);
        material.SetFloat("_ACoef", realA);
        material.SetFloat("_BCoef", realB);
        material.SetColor("_MyColor", color);
        GetComponent<Image>().material = material;
    }

    /// <summary>
    /// Unity stops coroutines when the object is disabled, so each enable restarts the sweep,
    /// including delayBeforeStart.
    /// </summary>
    public void OnEnable()
    {
        StartCoroutine(GlowingCoroutine());
    }

    IEnumerator GlowingCoroutine()
    {
        yield return new WaitForSeconds(delayBeforeStart);
        cValue = direction == Direction.left ? minCoefValue - realWidth : maxCoefValue + realWidth;
        while (true)
        {
            switch (direction)
            {
                case Direction.left:
                    cValue += realSpeed*Time.deltaTime;
                    material.SetFloat("_MyFloat", cValueSign*cValue);
                    if (cValue > maxCoefValue + realWidth)
                    {
                        cValue = minCoefValue - realWidth;
                        if (delayBetweenGlowings > 0) yield return new WaitForSeconds(delayBetweenGlowings);
                    }
                    break;

                case Direction.right:
                    cValue -= realSpeed*Time.deltaTime;
                    material.SetFloat("_MyFloat", cValueSign*cValue);
                    if (cValue < minCoefValue - realWidth)
                    {
                        cValue = maxCoefValue + realWidth;
                        if (delayBetweenGlowings > 0) yield return new WaitForSeconds(delayBetweenGlowings);
                    }
                    break;
            }
            yield return 0;
        }
    }
}
