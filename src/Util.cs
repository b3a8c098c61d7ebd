/// <summary>
/// Static helpers for ray–sphere intersection, rotation conversion, transform-tree walks, per-frame
/// tweening coroutines, texture cropping, skinned-mesh bone editing, writing a hashtable as script
/// text, and reading the Android activity. The methods are independent of each other apart from the
/// RecursiveGetNodes overload pair and GetAndroidID calling GetMainActivity.
/// </summary>
[System.Serializable]
public class Util
{
	/// <summary>
	/// Ray parameters of the two intersection points, with first ≤ second; negative values lie
	/// behind the origin.
	/// </summary>
	[System.Serializable]
	public class RaySphereResult
	{
		public float first;
		
		public float second;
		
		public RaySphereResult(float f, float s)
		{
			this.first = f;
			this.second = s;
		}
	}

	/// <summary>
	/// Same solution in 2D; direction must be unit length for the results to be distances along the
	/// ray.
	/// </summary>
	public static  Util.RaySphereResult RaySphereTest2D(UnityEngine.Vector2 origin, UnityEngine.Vector2 direction, UnityEngine.Vector2 center, float radius)
	{
		UnityEngine.Vector2 offset = (origin - center);
		float b = (0 - UnityEngine.Vector2.Dot(offset, direction));
		float radicand = (((b * b) - UnityEngine.Vector2.Dot(offset, offset)) + (radius * radius));
		if (!(radicand >= 0))
			return null;
		radicand = UnityEngine.Mathf.Sqrt(radicand);
		return new Util.RaySphereResult((b - radicand), (b + radicand));
	}
	
	/// <summary>
	/// Solves |origin + t·direction − center|² = r² for t with a unit direction, returning null
	/// when the line misses. Example: origin (0,0,−5), direction (0,0,1), center zero, radius 1
	/// gives b = 5 and radicand 25 − 25 + 1 = 1, so 4 and 6.
	/// </summary>
	public static  Util.RaySphereResult RaySphereTest(UnityEngine.Ray ray, UnityEngine.Vector3 center, float radius)
	{
		UnityEngine.Vector3 offset = (ray.origin - center);
		float b = (0 - UnityEngine.Vector3.Dot(offset, ray.direction));
		float radicand = (((b * b) - UnityEngine.Vector3.Dot(offset, offset)) + (radius * radius));
		if (!(radicand >= 0))
			return null;
		radicand = UnityEngine.Mathf.Sqrt(radicand);
		return new Util.RaySphereResult((b - radicand), (b + radicand));
	}
	
	public static  UnityEngine.Quaternion QuaternionFromMatrix(UnityEngine.Matrix4x4 m)
	{
		UnityEngine.Quaternion q = default(UnityEngine.Quaternion);
		// Each component's magnitude comes from the diagonal; Max(0, …) keeps rounding from giving
		// a negative square-root argument, and w stays non-negative.
		q.w = (UnityEngine.Mathf.Sqrt(UnityEngine.Mathf.Max(0, ((1 + m[0,0]) + m[1,1]) + m[2,2])) / 2);
		q.x = (UnityEngine.Mathf.Sqrt(UnityEngine.Mathf.Max(0, ((1 + m[0,0]) - m[1,1]) - m[2,2])) / 2);
		q.y = (UnityEngine.Mathf.Sqrt(UnityEngine.Mathf.Max(0, ((1 - m[0,0]) + m[1,1]) - m[2,2])) / 2);
		q.z = (UnityEngine.Mathf.Sqrt(UnityEngine.Mathf.Max(0, ((1 - m[0,0]) - m[1,1]) + m[2,2])) / 2);
		// The off-diagonal differences give the signs; Mathf.Sign returns 1 for zero, so a zero
		// component stays zero.
		q.x *= UnityEngine.Mathf.Sign(q.x * (m[2,1] - m[1,2]));
		q.y *= UnityEngine.Mathf.Sign(q.y * (m[0,2] - m[2,0]));
		q.z *= UnityEngine.Mathf.Sign(q.z * (m[1,0] - m[0,1]));
		return q;
	}
	
	public static  UnityEngine.Quaternion Euler2QuaternionXYZ(UnityEngine.Vector3 e)
	{
		// The rightmost factor acts first, so the rotation is X, then Y, then Z, all in degrees.
		return (UnityEngine.Quaternion.AngleAxis(e.z, UnityEngine.Vector3.forward) * UnityEngine.Quaternion.AngleAxis(e.y, UnityEngine.Vector3.up)) * UnityEngine.Quaternion.AngleAxis(e.x, UnityEngine.Vector3.right);
	}
	
	public static  UnityEngine.Vector3 Quaternion2EulerXYZ(UnityEngine.Quaternion q)
	{
		UnityEngine.Vector3 euler = new UnityEngine.Vector3();
		float sqw = q.w * q.w;
		float sqx = q.x * q.x;
		float sqy = q.y * q.y;
		float sqz = q.z * q.z;
		// Inverse of Euler2QuaternionXYZ for the same axis order, converted to degrees at the end.
		euler.x = UnityEngine.Mathf.Atan2(2f * ((q.y * q.z) + (q.x * q.w)), -sqx - sqy + sqz + sqw);
		euler.y = UnityEngine.Mathf.Asin(-2f * ((q.x * q.z) - (q.y * q.w)));
		euler.z = UnityEngine.Mathf.Atan2(2f * ((q.x * q.y) + (q.z * q.w)), sqx - sqy - sqz + sqw);
		return new UnityEngine.Vector3(euler.x * UnityEngine.Mathf.Rad2Deg, euler.y * UnityEngine.Mathf.Rad2Deg, euler.z * UnityEngine.Mathf.Rad2Deg);
	}
	
	public static  void RecursiveSetLayer(UnityEngine.GameObject go, int layer)
	{
		go.layer = layer;
		foreach(UnityEngine.Transform t in go.transform)
		{
			RecursiveSetLayer(t.gameObject, layer);
		}
	}
	
	public static  void RecursiveGetNodes(UnityEngine.GameObject go, UnityScript.Lang.Array array)
	{
		// Pre-order: each node is added before its children.
		array.Add(go);
		foreach(UnityEngine.Transform t in go.transform)
		{
			RecursiveGetNodes(t.gameObject, array);
		}
	}

	public static  UnityScript.Lang.Array RecursiveGetNodes(UnityEngine.GameObject go)
	{
		UnityScript.Lang.Array array = new UnityScript.Lang.Array();
		RecursiveGetNodes(go, array);
		return array;
	}
	
	public static  System.Collections.IEnumerator MoveTo(UnityEngine.Transform t, UnityEngine.Vector3 position, float dura)
	{
		UnityEngine.Vector3 startPosition = t.position;
		float startTime = UnityEngine.Time.time;
		for(;;)
		{
			yield return null;
			
			// Lerp clamps s to 1, so the loop runs one frame past dura and ends exactly at the
			// target.
			float s = ((UnityEngine.Time.time - startTime) / dura);
			t.position = UnityEngine.Vector3.Lerp(startPosition, position, s);
			if(!(s <= 1))
			{
				break;
			}
		}
	}
	
	public static  System.Collections.IEnumerator RotateTo(UnityEngine.Transform t, UnityEngine.Quaternion rotation, float dura)
	{
		UnityEngine.Quaternion startRotation = t.rotation;
		float startTime = UnityEngine.Time.time;
		for(;;)
		{
			yield return null;
			
			// As in MoveTo, the clamped Slerp finishes exactly on the target rotation.
			float s = ((UnityEngine.Time.time - startTime) / dura);
			t.rotation = UnityEngine.Quaternion.Slerp(startRotation, rotation, s);
			if(!(s <= 1))
			{
				break;
			}
		}
	}

	public static  void SaveHashToFile(System.Collections.Hashtable hash, System.String file)
	{
		// The file argument serves both as the file name, with .txt added, and as the variable
		// name in the first line, followed by one "key":"value", line per entry.
		System.IO.StreamWriter sw = new System.IO.StreamWriter(file + ".txt");
		sw.WriteLine(("var " + file) + ":Hashtable={");
		foreach(System.Collections.DictionaryEntry entry in hash)
		{
			sw.WriteLine((((("\"" + entry.Key) + "\":\"") + entry.Value) + "\","));
		}
		
		sw.WriteLine("};");
		sw.Flush();
		sw.Close();
	}
	
	public static  void MoveNodeWithoutAffectChildren(UnityEngine.Transform t, UnityEngine.Vector3 position)
	{
		UnityEngine.Vector3 moveDelta = (position - t.position);
		t.position = position;
		foreach(UnityEngine.Transform child in t)
		{
			// Shifting each direct child back by the parent's move keeps its world position.
			child.position -= moveDelta;
		}
	}
	
	public static  UnityEngine.Texture2D CreateTextureInRegion(UnityEngine.Texture2D raw, UnityEngine.Rect r)
	{
		int width = ((int)r.width);
		int height = ((int)r.height);
		UnityEngine.Texture2D tex = new UnityEngine.Texture2D(width, height, raw.format, true);
		UnityEngine.Color[] origColors = raw.GetPixels();
		UnityEngine.Color[] pixels = new UnityEngine.Color[((int)(r.width * r.height))];
		for(int i = 0; i < height; i++)
		{
			for(int j = 0; j < width; j++)
			{
				// GetPixels is row-major from the bottom row. Example: r at x 2, y 3 in a
				// 10-pixel-wide texture reads its first pixel from index 3 × 10 + 2 = 32.
				pixels[((i * width) + j)] = origColors[((int)(((i + r.y) * raw.width) + (j + r.x)))];
			}
		}
		
		tex.SetPixels(pixels);
		return tex;
	}
	
	/// <summary>
	/// Returns the first index whose element matches obj under the static object.Equals, or -1.
	/// </summary>
	public static  int IndexOfElementInArray(UnityScript.Lang.Array array, System.Object obj)
	{
		int i = 0;
		for(;;)
		{
			if(!(i < array.length))
			{
				break;
			}
			else if(Equals(array[i], obj))
			{
				return i;
			}
			i++;
		}
		return -1;
	}
	
	public static  System.String GetTransformPath(UnityEngine.Transform t)
	{
		System.String path = t.name;
		UnityEngine.Transform parent = t.parent;
		// The root itself is left out: for Root/A/B this returns "A/B".
		while(parent && parent.parent)
		{
			path = parent.name + "/" + path;
			parent = parent.parent;
		}
		return path;
	}
	
	public static  void ReplaceBoneInSkinnedMesh(UnityEngine.SkinnedMeshRenderer smr, UnityEngine.Transform from, UnityEngine.Transform to)
	{
		// Both arrays are copies and must be assigned back for the change to take effect. The new
		// bind pose is the replacement's current world-to-local matrix, and because it sits on the
		// shared mesh it affects every renderer using that mesh.
		UnityEngine.Transform[] bones = smr.bones;
		UnityEngine.Matrix4x4[] matrixs = smr.sharedMesh.bindposes;
		for(int i = 0; i < bones.Length; i++)
		{
			if(bones[i] == from)
			{
				bones[i] = to;
				matrixs[i] = to.worldToLocalMatrix;
			}
		}
		
		smr.bones = bones;
		smr.sharedMesh.bindposes = matrixs;
	}
	
	public static  void RemoveBoneFromSkinnedMesh(UnityEngine.SkinnedMeshRenderer smr, System.String name, System.String replace)
	{
		int id = default(int);
		int replaceId = -1;
		// Only the first bone named replace is used.
		for(id = 0; id < smr.bones.Length; id++)
		{
			if(smr.bones[id].name == replace)
			{
				replaceId = id;
				break;
			}
		}
		
		UnityEngine.Mesh mesh = smr.sharedMesh;
		UnityEngine.BoneWeight[] boneWeights = mesh.boneWeights;
		for(id = 0; id < mesh.vertexCount; id++)
		{
			UnityEngine.BoneWeight bw = boneWeights[id];
			if(smr.bones[bw.boneIndex0].name == name)
			{
				bw.weight0 = 0;
			}
			
			if(smr.bones[bw.boneIndex1].name == name)
			{
				bw.weight1 = 0;
			}
			
			if(smr.bones[bw.boneIndex2].name == name)
			{
				bw.weight2 = 0;
			}
			
			if(smr.bones[bw.boneIndex3].name == name)
			{
				bw.weight3 = 0;
			}
			
			// Surviving weights are rescaled to sum to 1: removing 0.5 from weights 0.5, 0.3, 0.2
			// gives 0.6 and 0.4. A vertex left with no weight is bound fully to the replacement
			// bone.
			float w = bw.weight0 + bw.weight1 + bw.weight2 + bw.weight3;
			if(w == 0)
			{
				if(replaceId == -1)
				{
					UnityEngine.Debug.Log("备选的都没有！！");
				}
				
				bw.boneIndex0 = replaceId;
				bw.weight0 = 1;
				boneWeights[id] = bw;
			}
			else
			{
				bw.weight0 /= w;
				bw.weight1 /= w;
				bw.weight2 /= w;
				bw.weight3 /= w;
				boneWeights[id] = bw;
			}
		}
		
		mesh.boneWeights = boneWeights;
	}
	
	public static  UnityEngine.AndroidJavaObject GetMainActivity()
	{
		UnityEngine.AndroidJavaClass cls_UnityPlayer = new UnityEngine.AndroidJavaClass("com.unity3d.player.UnityPlayer");
		return cls_UnityPlayer.GetStatic<UnityEngine.AndroidJavaObject>("currentActivity");
	}
	
	public static  System.String GetAndroidID()
	{
		// The using block disposes the Java activity reference after the call; the activity must
		// define a Java method named getAndroidID.
		using (UnityEngine.AndroidJavaObject currentActivity = GetMainActivity())
			return currentActivity.Call<System.String>("getAndroidID");
	}

}
