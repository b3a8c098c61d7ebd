/// <summary>
/// Stores keyframes per bone and samples them: AnimKey holds a frame, a position offset from the
/// bone's rest position and a rotation. PMDBone collects keys with AddKey and orders them with
/// Sort. GotoFrame interpolates them to pose its transform, and Export writes them into an AnimClip
/// at 30 frames per second. Init must run first so the rest position is captured, and Sort before
/// sampling, since the lookups assume ascending frames.
/// </summary>
[System.Serializable]
public class AnimKey
{
	public int frame;
	public UnityEngine.Vector3 position;
	public UnityEngine.Quaternion rotation;
}

[System.Serializable]
public class PMDBone : UnityEngine.MonoBehaviour
{
	public System.Collections.Generic.List<AnimKey> keys = new System.Collections.Generic.List<AnimKey>();
	public UnityEngine.Vector3 originalPosition;

	public virtual  void  Init()
	{
		originalPosition = transform.localPosition;
	}
	
	public virtual  void  Sort()
	{
		keys.Sort(SortKeysByPlayTimes);
	}
	
	public virtual  void  Clear()
	{
		keys.Clear();
	}
	
	public virtual  int SortKeysByPlayTimes(AnimKey a, AnimKey b)
	{
		return (a.frame - b.frame);
	}
	
	public virtual  void  AddKey(int frame, UnityEngine.Vector3 position, UnityEngine.Quaternion rotation)
	{
		AnimKey ak = new AnimKey();
		ak.frame = frame;
		ak.position = position;
		ak.rotation = rotation;
		keys.Add(ak);
	}
	
	public virtual  void  Export(AnimClip clip)
	{
		for(int i = 0; i < keys.Count; i++)
		{
			AnimKey key = keys[i];
			// Only these five bones carry translation, exported as rest position plus offset; all
			// others get rotation only.
			if((((((name == "センター") || (name == "右足ＩＫ")) || (name == "右つま先ＩＫ")) || (name == "左足ＩＫ")) || (name == "左つま先ＩＫ")))
			{
				clip.AddKey(name, (key.frame / 30f), originalPosition + key.position, key.rotation);
			}
			else
				clip.AddKey(name, (key.frame / 30f), key.rotation);
		}
	}
	
	public virtual  UnityEngine.Vector3 PositionAt(int frame)
	{
		AnimKey key = null;
		// Before the first key this returns the first key, after the last it returns the last, and
		// with no keys it returns zero. Example: with keys at frames 10 and 20, frame 15 gives t =
		// 5 / 10 = 0.5, halfway between their positions.
		for(int i = 0; i < keys.Count; i++)
		{
			key = keys[i];
			if(key.frame == frame)
			{
				return key.position;
			}
			
			if(key.frame > frame)
			{
				if(i > 0)
				{
					AnimKey prevKey = keys[i - 1];
					float t = ((1f * (frame - prevKey.frame)) / (key.frame - prevKey.frame));
					return UnityEngine.Vector3.Lerp(prevKey.position, key.position, t);
				}
				else
					return key.position;
			}
		}
		return key == null ? UnityEngine.Vector3.zero : key.position;
	}
	
	public virtual  UnityEngine.Quaternion QuaternionAt(int frame)
	{
		AnimKey key = null;
		for(int i = 0; i < keys.Count; i++)
		{
			key = keys[i];
			if(key.frame == frame)
			{
				return key.rotation;
			}
			
			if(key.frame > frame)
			{
				if(i > 0)
				{
					AnimKey prevKey = keys[i - 1];
					float t = ((1f * (frame - prevKey.frame)) / (key.frame - prevKey.frame));
					return UnityEngine.Quaternion.Slerp(prevKey.rotation, key.rotation, t);
				}
				else
					return key.rotation;
			}
		}
		return key == null ? UnityEngine.Quaternion.identity : key.rotation;
	}
	
	public virtual  bool HasKeyAt(int frame)
	{
		for(int i = 0; i < keys.Count; i++)
		{
			if(keys[i].frame == frame)
			{
				return true;
			}
		}
		return false;
	}
	
	public virtual  void  GotoFrame(int frame)
	{
		transform.localRotation = QuaternionAt(frame);
		transform.localPosition = (originalPosition + PositionAt(frame));
	}
	
}
