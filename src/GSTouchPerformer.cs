/*
 * Marks an object as a touch target: a rectangle given by boxCenter and boxSize, plus an IHandler
 * assigned at runtime that takes began, moved, ended and duplicate callbacks. Join bundles a
 * performer with a layer mask, a depth value and a cancel flag. The rectangle can be refitted to
 * the mesh bounds, and toggling isActive cancels the handler's touches through GSTouchManager.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using UnityEngine;

[RequireComponent(typeof(GSPauseObject))]
public class GSTouchPerformer : MonoBehaviour
{
	public class Join
	{
		[NonSerialized]
		public GSTouchPerformer performer;

		[NonSerialized]
		public float z;

		[NonSerialized]
		public bool isCanceled;

		[NonSerialized]
		public LayerMask cullingMask = (LayerMask)0;

		public Join(GSTouchPerformer _performer, LayerMask _cullingMask, float _z)
		{
			performer = _performer;
			cullingMask = _cullingMask;
			z = _z;
			isCanceled = false;
		}
	}

	public interface IHandler
	{
		bool touchBegan(GSTouchPerformer touchPerformer, GSTouch touch, ReadOnlyCollection<GSTouchPerformer> casted);

		void touchMoved(GSTouchPerformer touchPerformer, GSTouch touch, bool isRayCast);

		void touchEnded(GSTouchPerformer touchPerformer, GSTouch touch, bool isRayCast);

		void touchDuplicate(GSTouchPerformer from, GSTouchPerformer to, enTouchDuplicate mode, ref bool canDuplicate);
	}

	public enum enTouchDuplicate
	{
		Same = 1,
		Other
	}

	[SerializeField]
	public bool rayCastMoved;

	[SerializeField]
	public bool rayCastEnded = true;

	[SerializeField]
	private Vector2 _boxSize = new Vector2(1f, 1f);

	[SerializeField]
	private Vector2 _boxCenter = Vector2.zero;

	[SerializeField]
	private bool _isActive = true;

	[NonSerialized]
	public IHandler handler;

	public Vector2 boxSize
	{
		get
		{
			return _boxSize;
		}
		set
		{
			_boxSize = value;
		}
	}

	public Vector2 boxCenter
	{
		get
		{
			return _boxCenter;
		}
		set
		{
			_boxCenter = value;
		}
	}

	public bool isActive
	{
		get
		{
			return _isActive;
		}
		set
		{
			_isActive = value;
			// Any assignment cancels the handler's current touches through the shared manager,
			// even one that sets the same value; nothing is cancelled while handler is null.
			if (handler != null)
			{
				GSTouchManager.shared.cancelTouches(null, handler);
			}
		}
	}

	/// <summary>
	/// Edges are inclusive: with center (0,0) and size (2,1), the point (1,0.5) is inside and
	/// (1.01,0) is not.
	/// </summary>
	public bool isInTouchRegion(Vector2 point)
	{
		if (point.x < _boxCenter.x - _boxSize.x * 0.5f)
		{
			return false;
		}
		if (point.x > _boxCenter.x + _boxSize.x * 0.5f)
		{
			return false;
		}
		if (point.y < _boxCenter.y - _boxSize.y * 0.5f)
		{
			return false;
		}
		if (point.y > _boxCenter.y + _boxSize.y * 0.5f)
		{
			return false;
		}
		return true;
	}

	public void ResireBoxSize()
	{
		// Only the x and y of the shared mesh bounds are kept, so bounds from (-1,-2) to (3,2)
		// give center (1,0) and size (4,4).
		Vector2 min = GetComponent<MeshFilter>().sharedMesh.bounds.min;
		Vector2 max = GetComponent<MeshFilter>().sharedMesh.bounds.max;
		boxCenter = Vector2.Lerp(min, max, 0.5f);
		boxSize = new Vector2(max.x - min.x, max.y - min.y);
	}
}
