/*
 * Sweeps a glow band across an Image by driving a per-image copy of its material. Init turns the a
 * and b coefficients into a slope k and works out, from the sprite's UV bounds, the range of
 * values the sweep must cross. It then writes the fixed shader properties and starts a coroutine
 * that moves cValue through that range each frame.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public class GlowingCategoryStore : MonoBehaviour {
	public enum Direction
	{
		right = 1,
		left = -1
	}
	
	public Direction direction = Direction.left;
	public float cValue;
	public float speed = 1f;
	public float a = 1f;
	public float b = 1f;

	public float width = 0.2f;

	public float maxCoefValue;
	public float minCoefValue;

	public float delayBeforeStart;
	public float delayBetweenGlowings;

	public Color color = Color.white;

	private float realWidth;
	private float realSpeed;
	private float realB;
	private float realA;
	private float cValueSign;
	private Material material;
	private float k;

	public void Init(float delay)
	{
		// Both coefficients flip together when b is negative, so realB is never negative and the
		// ratio -realA/realB keeps its value.
		realA = b < 0f ? -1f * a : a;
		realB = b < 0f ? -1f * b : b;

		delayBeforeStart = delay;
		var graphic = GetComponent<Image> ();

		float yMin = graphic.sprite.uv.Min(x => x.y);
		float yMax = graphic.sprite.uv.Max(x => x.y);

		k = - realA / realB;
		// A slope beyond ±100, including the infinity that b = 0 gives, is flattened to 0 and only
		// its sign is kept.
		if(k > 100)
		{
			k = 0;
			cValueSign = 1;
		}
		else if(k < -100)
		{
			k = 0;
			cValueSign = -1;
		}
		else
			cValueSign = Mathf.Sign(k);

		float dY = yMax - yMin;
		float deltaFirstY = k * yMin;
		float deltaSecondY = k * dY;

		float minStepValue = k > 0 ? - deltaSecondY : 0;
		float maxStepValue = k < 0 ? - deltaSecondY : 0;

		float xMin = graphic.sprite.uv.Min(x => x.x);
		float xMax = graphic.sprite.uv.Max(x => x.x);

		// The two values bound x - k·y over the sprite's UV rectangle. For UVs 0..1 and a = b = 1,
		// k is -1, so minCoefValue is 0 and maxCoefValue is 2.
		minCoefValue = xMin - deltaFirstY + minStepValue;
		maxCoefValue = xMax - deltaFirstY + maxStepValue;

		float dX = xMax - xMin;
		realWidth = dX * width;
		realSpeed = speed * dX;

		// The material is copied so that property changes apply to this Image only and not to the
		// shared material.
		material = Material.Instantiate(graphic.material);
		material.SetFloat("_MyWidth", realWidth);
		material.SetFloat("_ACoef", realA);
		material.SetFloat("_BCoef", realB);
		material.SetColor("_MyColor", color);

		GetComponent<Image>().material = material;

		StartCoroutine(GlowingCoroutine());
	}

	void OnDisable()
	{
		StopAllCoroutines();
	}

	IEnumerator GlowingCoroutine()
	{
		yield return new WaitForSeconds(delayBeforeStart);

		// The sweep starts one band width outside the range. With the example above and width 0.2,
		// a left sweep runs from -0.2 up to 2.2 before it wraps.
		cValue = (direction == Direction.left) ? minCoefValue - (realWidth) : (maxCoefValue + realWidth);
		while(true)
		{
			switch(direction)
			{
				case Direction.left:
				{
					cValue += realSpeed * Time.deltaTime;
					material.SetFloat("_MyFloat", cValueSign * cValue);
					if(cValue > maxCoefValue + realWidth)
					{
						cValue = minCoefValue - realWidth;
						// The pause comes after the wrap, so each new pass starts from the far
						// edge once the delay ends.
						if(delayBetweenGlowings > 0)
							yield return new WaitForSeconds(delayBetweenGlowings);
					}
					break;
				}
				case Direction.right: 
				{
					cValue -= realSpeed * Time.deltaTime;
					material.SetFloat("_MyFloat", cValueSign * cValue);
					if(cValue < minCoefValue - realWidth)
					{
						cValue = maxCoefValue + realWidth;
						if(delayBetweenGlowings > 0)
							yield return new WaitForSeconds(delayBetweenGlowings);
					}
					break;
				}
			}

			yield return null;
		}
	}
}
