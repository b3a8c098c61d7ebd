/*
 * Stores keyframes per named bone and samples them by time. AddKey finds or creates a bone by name
 * and appends to its parallel lists of times, positions and rotations. Anim calls Interplote every
 * frame with a PlayingBoneData whose index records how far the key search has advanced. CreateClip
 * copies a time window of keys into a new clip.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class AnimClip : ScriptableObject {
  public List<AnimBone> bones;
  
  public AnimClip(){
    bones = new List<AnimBone>();
  }
  
  public void AddKey(string name, float time, Vector3 position){
    AnimBone bone = GetBone(name, true);
    bone.AddKey(time, position);
  }
  
  public void AddKey(string name, float time, Quaternion rotation){
    AnimBone bone = GetBone(name, true);
    bone.AddKey(time, rotation);
  }
  
  public void AddKey(string name, float time, Vector3 position, Quaternion rotation){
    AnimBone bone = GetBone(name, true);
    bone.AddKey(time, position, rotation);
  }
  
  /// <summary>
  /// Largest key time over all bones, recomputed on every read; 0 when there are no keys.
  /// </summary>
  public float length {
    get {
      float max = 0;
      foreach (AnimBone bone in bones){
        foreach (float time in bone.times){
          if (max < time) max = time;
        }
      }
      return max;
    }
  }
  
  /// <summary>
  /// Linear search by name. With insert true, a missing bone is appended, so names stay unique when
  /// bones are added through AddKey.
  /// </summary>
  public AnimBone GetBone(string name, bool insert){
    foreach (AnimBone bone in bones){
      if (bone.name == name){
        return bone;
      }
    }
    if (insert) {
      AnimBone bone = new AnimBone(name);
      bones.Add(bone);
      return bone;
    } else {
      return null;
    }
  }
  
  /// <summary>
  /// Copies keys with times in [start, end] inclusive and keeps the original times. With start 2,
  /// end 4 and keys at 1, 2, 3 and 5, only the keys at 2 and 3 are copied, so the new clip does not
  /// begin at 0.
  /// </summary>
  public AnimClip CreateClip(float start, float end){
    AnimClip clip = (AnimClip) ScriptableObject.CreateInstance(typeof(AnimClip));
    for (int i=0; i<bones.Count; i++){
      AnimBone bone = bones[i];
      for (int j=0; j<bone.times.Count; j++){
        if (bone.times[j] >= start && bone.times[j] <= end){
          // The overload is chosen by which lists hold data; indexing positions and rotations by j
          // relies on them lining up with times.
          if (bone.positions.Count != 0 && bone.rotations.Count == 0){
            clip.AddKey(bone.name, bone.times[j], bone.positions[j]);
          }
          if (bone.positions.Count == 0 && bone.rotations.Count != 0){
            clip.AddKey(bone.name, bone.times[j], bone.rotations[j]);
          }
          if (bone.positions.Count != 0 && bone.rotations.Count != 0){
            clip.AddKey(bone.name, bone.times[j], bone.positions[j], bone.rotations[j]);
          }
        }
      }
    }
    return clip;
  }
  
  [System.Serializable]
  public class AnimBone {
    public string name;
    public List<float> times;
    public List<Vector3> positions;
    public List<Quaternion> rotations;
    
    public AnimBone(string name){
      this.name = name;
      this.times = new List<float>();
      this.positions = new List<Vector3>();
      this.rotations = new List<Quaternion>();
    }
    
    public virtual void AddKey(float time, Vector3 position){
      times.Add(time);
      positions.Add(position);
    }
    
    public virtual void AddKey(float time, Quaternion rotation){
      times.Add(time);
      rotations.Add(rotation);
    }
    
    public virtual void AddKey(float time, Vector3 position, Quaternion rotation){
      times.Add(time);
      positions.Add(position);
      rotations.Add(rotation);
    }
    
    /// <summary>
    /// Scans forward from data.index, advancing it past each key earlier than time, then lerps
    /// between the keys on either side. With times 0, 1, 2, time 1.5 and index 0, the index ends at
    /// 2 and rate = (1.5-1)/(2-1) = 0.5. Before the first key it returns the first value.
    /// </summary>
    public virtual Vector3 PositionAt(float time, Anim.PlayingBoneData data){
      var i = data.index;
      while (i < times.Count){
        if (times[i] < time){
          data.index = data.index + 1;
        } else {
          if (i > 0){
            float rate = (time - times[i-1]) / (times[i] - times[i-1]);
            return Vector3.Lerp(positions[i-1], positions[i], rate);
          } else {
            return positions[0];
          }
        }
        i++;
      }
      // Time is past every key, so the last value is held.
      return positions[positions.Count - 1];
    }
    
    /// <summary>
    /// Same forward search as PositionAt, using spherical interpolation.
    /// </summary>
    public virtual Quaternion RotationAt(float time, Anim.PlayingBoneData data){
      var i = data.index;
      while (i < times.Count){
        if (times[i] < time){
          data.index = data.index + 1;
        } else {
          if (i > 0){
            float rate = (time - times[i-1]) / (times[i] - times[i-1]);
            return Quaternion.Slerp(rotations[i-1], rotations[i], rate);
          } else {
            return rotations[0];
          }
        }
        i++;
      }
      return rotations[rotations.Count - 1];
    }
    
    public virtual void Interplote(GameObject go, float time, Anim.PlayingBoneData data){
      
      // The index is saved and restored so the rotation search starts from the same cached index
      // as the position search, not from where the position search left it.
      int beforeIndex = data.index;
      
      if (positions.Count != 0) {
        go.transform.localPosition = PositionAt(time, data);
      }
      
      data.index = beforeIndex;
      
      if (rotations.Count != 0) {
        go.transform.localRotation = RotationAt(time, data);
      }
    }
  }
}
