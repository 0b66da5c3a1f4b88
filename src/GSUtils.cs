/*
 * Static helpers for angle wrapping, tk2d camera extents, linear searches, a pruned recursive
 * transform walk, mesh tangent generation, a pause check up the parent chain, destroy and sound
 * playback calls that do nothing on null input, and array resizing. Both sound helpers read the
 * static enableSounds flag, and they return null without playing while it is false.
 */
using System.Collections.Generic;
using UnityEngine;

public static class GSUtils
{
	public delegate bool enumChildsDelegate(Transform child);

	public delegate bool ComparatorContains<T>(T item);

	public static bool enableSounds = true;

	public static bool enableMusic = true;

	public static Vector2 pictureSize(this tk2dBaseSprite sprite)
	{
		return sprite.CurrentSprite.GetUntrimmedBounds().size;
	}

	/// <summary>
	/// Shifts angle by whole multiples of the range width until it lies between min and max
	/// inclusive; with min -180 and max 180 the width is 360, so 450 drops to 90 and -270 rises to
	/// 90.
	/// </summary>
	public static float normalizeAngle(float angle, float min, float max)
	{
		float num = max - min;
		if (num == 0f)
		{
			return angle;
		}
		// Reversed bounds give a negative width, and the loops run mirrored so that the result
		// lands between max and min.
		if (num < 0f)
		{
			while (angle > min)
			{
				angle += num;
			}
			while (angle < max)
			{
				angle -= num;
			}
		}
		else
		{
			while (angle < min)
			{
				angle += num;
			}
			while (angle > max)
			{
				angle -= num;
			}
		}
		return angle;
	}

	public static Vector2 cameraSize(tk2dCamera cam)
	{
		if (cam == null)
		{
			return Vector2.zero;
		}
		// Size in world units is native pixels divided by pixels per meter and by zoom: 1024 px at
		// 100 px per meter and zoom 2 gives a width of 5.12.
		return new Vector2((float)cam.nativeResolutionWidth / cam.CameraSettings.orthographicPixelsPerMeter / cam.ZoomFactor, (float)cam.nativeResolutionHeight / cam.CameraSettings.orthographicPixelsPerMeter / cam.ZoomFactor);
	}

	public static Rect cameraRect(tk2dCamera cam)
	{
		if (cam == null)
		{
			return new Rect(0f, 0f, 0f, 0f);
		}
		Vector2 vector = cameraSize(cam);
		// The rect is centered on the camera's x and y position.
		return new Rect(cam.transform.position.x - vector.x * 0.5f, cam.transform.position.y - vector.y * 0.5f, vector.x, vector.y);
	}

	public static bool contains<T>(T[] items, T item)
	{
		for (int i = 0; i < items.Length; i++)
		{
			if (items[i].Equals(item))
			{
				return true;
			}
		}
		return false;
	}

	public static void enumChilds(this Transform parent, enumChildsDelegate _delegate)
	{
		// The delegate sees each parent before its children, and returning false skips that whole
		// subtree while other branches are still visited.
		if (!_delegate(parent))
		{
			return;
		}
		foreach (Transform item in parent)
		{
			item.enumChilds(_delegate);
		}
	}

	public static bool contains<T>(List<T> list, ComparatorContains<T> _delegate)
	{
		foreach (T item in list)
		{
			if (_delegate(item))
			{
				return true;
			}
		}
		return false;
	}

	public static void SolveTangents(Mesh mesh)
	{
		// For each triangle, position and UV deltas give the directions in which u and v grow;
		// these are summed on each corner vertex, so a shared vertex blends the directions of all
		// its triangles.
		int triangleCount = mesh.triangles.Length / 3;
		int vertexCount = mesh.vertices.Length;
		Vector3[] sDirections = new Vector3[vertexCount];
		Vector3[] tDirections = new Vector3[vertexCount];
		Vector4[] tangents = new Vector4[vertexCount];
		int i = 0;
		while (i < triangleCount * 3)
		{
			long index1 = mesh.triangles[i++];
			long index2 = mesh.triangles[i++];
			long index3 = mesh.triangles[i++];
			Vector3 vertex1 = mesh.vertices[index1];
			Vector3 vertex2 = mesh.vertices[index2];
			Vector3 vertex3 = mesh.vertices[index3];
			Vector2 uv1 = mesh.uv[index1];
			Vector2 uv2 = mesh.uv[index2];
			Vector2 uv3 = mesh.uv[index3];
			float x1 = vertex2.x - vertex1.x;
			float x2 = vertex3.x - vertex1.x;
			float y1 = vertex2.y - vertex1.y;
			float y2 = vertex3.y - vertex1.y;
			float z1 = vertex2.z - vertex1.z;
			float z2 = vertex3.z - vertex1.z;
			float s1 = uv2.x - uv1.x;
			float s2 = uv3.x - uv1.x;
			float t1 = uv2.y - uv1.y;
			float t2 = uv3.y - uv1.y;
			// r is the inverse of the UV determinant, so collinear UVs make it infinite and put
			// non-finite values into those vertices.
			float r = 1f / (s1 * t2 - s2 * t1);
			Vector3 sDirection = new Vector3((t2 * x1 - t1 * x2) * r, (t2 * y1 - t1 * y2) * r, (t2 * z1 - t1 * z2) * r);
			Vector3 tDirection = new Vector3((s1 * x2 - s2 * x1) * r, (s1 * y2 - s2 * y1) * r, (s1 * z2 - s2 * z1) * r);
			sDirections[index1] += sDirection;
			sDirections[index2] += sDirection;
			sDirections[index3] += sDirection;
			tDirections[index1] += tDirection;
			tDirections[index2] += tDirection;
			tDirections[index3] += tDirection;
		}
		i = 0;
		while (i < vertexCount)
		{
			Vector3 normal = mesh.normals[i];
			Vector3 sSum = sDirections[i];
			// Removes the normal's share from the summed u direction and normalizes the rest; w
			// becomes -1 when the summed v direction opposes normal cross u, which marks mirrored
			// UVs.
			tangents[i] = (sSum - normal * Vector3.Dot(normal, sSum)).normalized;
			tangents[i].w = ((Vector3.Dot(Vector3.Cross(normal, sSum), tDirections[i]) < 0f) ? (-1f) : 1f);
			i++;
		}
		mesh.tangents = tangents;
	}

	public static void DestroyObject(Object obj, bool withUndo = false)
	{
		// Unity's overloaded comparison also treats already destroyed objects as null.
		if (obj != null)
		{
			Object.Destroy(obj);
		}
	}

	public static bool isTransformPaused(this Transform parent)
	{
		while (parent != null)
		{
			// Any paused GSPauseObject on this transform or an ancestor makes it count as paused.
			GSPauseObject component = parent.GetComponent<GSPauseObject>();
			if (component != null && component.isPaused)
			{
				return true;
			}
			parent = parent.parent;
		}
		return false;
	}

	public static Renderer renderer(Component c)
	{
		return c.GetComponent<Renderer>();
	}

	public static Renderer renderer(GameObject gobj)
	{
		return gobj.GetComponent<Renderer>();
	}

	public static AudioObject PlaySound(string audioID)
	{
		if (!enableSounds)
		{
			return null;
		}
		if (!string.IsNullOrEmpty(audioID))
		{
			return AudioController.Play(audioID);
		}
		return null;
	}

	public static AudioObject PlaySoundAfter(string audioID, AudioObject playingAudio)
	{
		if (!enableSounds)
		{
			return null;
		}
		// Returns null without playing when there is no audio to chain after.
		if (playingAudio == null)
		{
			return null;
		}
		if (!string.IsNullOrEmpty(audioID))
		{
			return AudioController.PlayAfter(audioID, playingAudio, 0.0, 1f, 0f);
		}
		return null;
	}

	public static void arrayResize<T>(ref T[] arr, int nLen)
	{
		T[] array = new T[nLen];
		// Copies the smaller of the two lengths, so shrinking drops the tail and growing leaves
		// default values; going from length 5 to 3 keeps indices 0 to 2.
		int num = ((arr.Length < nLen) ? arr.Length : nLen);
		for (int i = 0; i < num; i++)
		{
			array[i] = arr[i];
		}
		arr = array;
	}
}
