/*
 * Moves a given transform from where it stands at reinit toward a random point inside a rectangle,
 * interpolating local x and y over the action's duration while z stays put. The transform passed
 * to the constructor is what moves, not the target handed to reinit and update.
 */
using System;
using UnityEngine;

namespace EvbeLio {
public class MoveToBounds : Action {
	public struct TargetBounds
	{
		public Vector2 topLeft;
		public Vector2 btmRight;
		public TargetBounds(Vector2 tL, Vector2 bR)
		{
			topLeft = tL;
			btmRight = bR;
		}
		
		public float RandomizeX()
		{
			return UnityEngine.Random.Range (topLeft.x, btmRight.x);
		}
		
		public float RandomizeY()
		{
			// Y is drawn from btmRight.y to topLeft.y, so the bounds assume the top lies above the
			// bottom.
			return UnityEngine.Random.Range (btmRight.y, topLeft.y);
		}
	}

	private TargetBounds bounds;
	private Vector3 	startPosition;
	private Vector3 	endPosition;
	private float		newXCoord;
	private Transform 	transform;
	public MoveToBounds(float duration, TargetBounds movingBounds, Transform transform)
	{
		_duration	= duration;
		this.transform = transform;
		bounds		= movingBounds;
	}
	public Vector3 EndPosition
	{
		get
		{
			return endPosition;
		}
	}
	public override void reinit(GameObject target) {
		base.reinit(target);
		// A fresh random end point is drawn on every reinit, so EndPosition only means something
		// after reinit.
		startPosition	= transform.localPosition;
		endPosition		= new Vector3 (bounds.RandomizeX(), bounds.RandomizeY()
		    	, startPosition.z);
	}
	public override void update(GameObject target) {
		transform.localPosition = new Vector3(
			(endPosition.x - startPosition.x)*time01 + startPosition.x, 
			(endPosition.y - startPosition.y)*time01 + startPosition.y, 
			transform.localPosition.z
		);

	}
}
}
