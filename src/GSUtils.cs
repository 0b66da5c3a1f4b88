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
	/// Wraps angle into the range by whole periods of max - min; a zero period returns it
	/// unchanged. Example: 370 in 0..360 becomes 10. An infinite or very large angle can loop for a
	/// long time.
	/// </summary>
	public static float normalizeAngle(float angle, float min, float max)
	{
		float num = max - min;
		if (num == 0f)
		{
			return angle;
		}
		// A reversed range walks the other way, so the result lands between max and min.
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
		// World units seen by the camera: native pixels over pixels per meter, shrunk by zoom.
		// Example: 1024 px at 100 ppm and zoom 2 gives 5.12.
		return new Vector2((float)cam.nativeResolutionWidth / cam.CameraSettings.orthographicPixelsPerMeter / cam.ZoomFactor, (float)cam.nativeResolutionHeight / cam.CameraSettings.orthographicPixelsPerMeter / cam.ZoomFactor);
	}

	public static Rect cameraRect(tk2dCamera cam)
	{
		if (cam == null)
		{
			return new Rect(0f, 0f, 0f, 0f);
		}
		Vector2 vector = cameraSize(cam);
		// Centered on the camera position, with its origin at the lower left corner.
		return new Rect(cam.transform.position.x - vector.x * 0.5f, cam.transform.position.y - vector.y * 0.5f, vector.x, vector.y);
	}

	public static bool contains<T>(T[] items, T item)
	{
		for (int i = 0; i < items.Length; i++)
		{
			// Calls Equals on each element, so a null element throws.
			if (items[i].Equals(item))
			{
				return true;
			}
		}
		return false;
	}

	public static void enumChilds(this Transform parent, enumChildsDelegate _delegate)
	{
		// Returning false from the delegate skips that node's whole subtree.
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
		// Mesh array properties return copies, so each access inside the loops copies the whole
		// array again.
		int num = mesh.triangles.Length / 3;
		int num2 = mesh.vertices.Length;
		Vector3[] array = new Vector3[num2];
		Vector3[] array2 = new Vector3[num2];
		Vector4[] array3 = new Vector4[num2];
		int i = 0;
		while (i < num * 3)
		{
			long num3 = mesh.triangles[i++];
			long num4 = mesh.triangles[i++];
			long num5 = mesh.triangles[i++];
			Vector3 vector = mesh.vertices[num3];
			Vector3 vector2 = mesh.vertices[num4];
			Vector3 vector3 = mesh.vertices[num5];
			Vector2 vector4 = mesh.uv[num3];
			Vector2 vector5 = mesh.uv[num4];
			Vector2 vector6 = mesh.uv[num5];
			float num6 = vector2.x - vector.x;
			float num7 = vector3.x - vector.x;
			float num8 = vector2.y - vector.y;
			float num9 = vector3.y - vector.y;
			float num10 = vector2.z - vector.z;
			float num11 = vector3.z - vector.z;
			float num12 = vector5.x - vector4.x;
			float num13 = vector6.x - vector4.x;
			float num14 = vector5.y - vector4.y;
			float num15 = vector6.y - vector4.y;
			// A triangle with degenerate UVs gives a zero denominator and infinite tangents.
			float num16 = 1f / (num12 * num15 - num13 * num14);
			Vector3 vector7 = new Vector3((num15 * num6 - num14 * num7) * num16, (num15 * num8 - num14 * num9) * num16, (num15 * num10 - num14 * num11) * num16);
			Vector3 vector8 = new Vector3((num12 * num7 - num13 * num6) * num16, (num12 * num9 - num13 * num8) * num16, (num12 * num11 - num13 * num10) * num16);
			array[num3] += vector7;
			array[num4] += vector7;
			array[num5] += vector7;
			array2[num3] += vector8;
			array2[num4] += vector8;
			array2[num5] += vector8;
		}
		i = 0;
		while (i < num2)
		{
			Vector3 normal = mesh.normals[i];
			Vector3 vector9 = array[i];
			// Gram-Schmidt: removes the normal's part so the tangent is perpendicular to it.
			array3[i] = (vector9 - normal * Vector3.Dot(normal, vector9)).normalized;
			// w holds handedness, -1 where the UVs are mirrored, for the bitangent sign.
			array3[i].w = ((Vector3.Dot(Vector3.Cross(normal, vector9), array2[i]) < 0f) ? (-1f) : 1f);
			i++;
		}
		mesh.tangents = array3;
	}

	public static void DestroyObject(Object obj, bool withUndo = false)
	{
		if (!(obj == null))
		{
			Object.Destroy(obj);
		}
	}

	public static bool isTransformPaused(this Transform parent)
	{
		while (parent != null)
		{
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
		if (playingAudio == null)
		{
			return null;
		}
		if (!string.IsNullOrEmpty(audioID))
		{
			// Queued to start once playingAudio ends; with no playing audio nothing is queued.
			return AudioController.PlayAfter(audioID, playingAudio, 0.0, 1f, 0f);
		}
		return null;
	}

	public static void arrayResize<T>(ref T[] arr, int nLen)
	{
		// Shrinking drops the tail; growing leaves default values.
		T[] array = new T[nLen];
		int num = ((arr.Length < nLen) ? arr.Length : nLen);
		for (int i = 0; i < num; i++)
		{
			array[i] = arr[i];
		}
		arr = array;
	}
}
