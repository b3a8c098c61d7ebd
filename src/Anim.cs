/*
 * Plays an AnimClip on this object's transform hierarchy each frame, then applies IK and roll
 * constraints. Assigning Clip resets playback and builds a table of PlayingBoneData keyed by bone
 * name. Each entry caches a key index, so a bone's key search resumes where the last frame
 * stopped. Update advances time from the frame clock or a followed AudioSource and wraps it when
 * looping. It then walks the hierarchy, matching GameObject names to that table, and runs every IK
 * solver and then every Roll in the order they were added.
 */
using UnityEngine;
using System.Collections;

[System.Serializable]
public class Anim : MonoBehaviour {
  public AudioSource music;
  public float offset;
  
  public float time;
  public float scale;
  public float length;
  public AnimClip clip;
  /// <summary>
  /// Values are PlayingBoneData; the table is built only by the Clip setter.
  /// </summary>
  public Hashtable bones;
  
  public bool loop;
  public UnityScript.Lang.Array rolls;
  public UnityScript.Lang.Array iks;
  
  public Anim(){
    rolls = new UnityScript.Lang.Array();
    iks = new UnityScript.Lang.Array();
  }
  
  public void AddIK(Transform effector, Transform reach, UnityScript.Lang.Array chain, int maxIt, float maxAngle){
    iks.Add(new IK(effector, reach, chain, maxIt, maxAngle));
  }
  
  public void AddRoll(Transform node, Transform target, float weight){
    rolls.Add(new Roll(node, target, weight));
  }
  
  /// <summary>
  /// Setting a clip drops any followed music and zeros the offset, so Follow must be called after
  /// the clip is assigned.
  /// </summary>
  public object Clip {
    set {
      music = null;
      offset = 0;
      clip = (AnimClip) value;
      time = 0;
      scale = 1;
      length = clip.length;
      bones = new Hashtable();
      for (int i=0; i<clip.bones.Count; i++) {
        bones[clip.bones[i].name] = new PlayingBoneData(clip.bones[i]);
      }
    }
  }
  
  public void Follow(AudioSource music, float offset){
    this.music = music;
    this.offset = offset;
  }
  
  public void Play(){
    scale = 1;
  }
  
  public void Pause(){
    scale = 0;
  }
  
  public void Update(){
    if (clip){
      // When following music, time moves only while the source plays; a paused source freezes the
      // pose instead of falling back to the frame clock.
      if (music){
        if (music.isPlaying) time = music.time + offset;
      } else {
        // scale is 1 after Play and 0 after Pause, so Pause stops time without clearing it.
        time = time + Time.deltaTime * scale;
      }
      // Wraps by one length: with length 4 and time 4.3, time becomes 0.3. Cached indices are
      // reset because the key searches only move forward and would otherwise stay at the clip's
      // end.
      if (loop && time >= length){
        time -= length;
        foreach (DictionaryEntry e in bones){
          PlayingBoneData data = (PlayingBoneData) e.Value;
          data.index = 0;
        }
      }
      RecursiveInterplote(gameObject);
    }
    // IK runs after sampling and rolls after IK, so a Roll reads its target's already solved
    // rotation.
    foreach (IK ik in iks){
      ik.Solve();
    }
    foreach (Roll roll in rolls){
      roll.Follow();
    }
  }
  public void RecursiveInterplote(GameObject go){
    // Objects with no matching bone get null and keep their transform, but their children are
    // still visited.
    PlayingBoneData data = (PlayingBoneData) bones[go.name];
    if (data != null)
      data.bone.Interplote(go, time, data);
    foreach (Transform t in go.transform){
      RecursiveInterplote(t.gameObject);
    }
  }
  
  /// <summary>
  /// Coroutine that yields one frame at a time until time reaches length; it ends at once when no
  /// clip is set.
  /// </summary>
  public IEnumerator WaitForFinish(){
    if (clip){
      while (time < length) yield return null;
    }
  }
  
  [System.Serializable]
  public class IK {
    /// <summary>
    /// Shared by every IK instance; selects which pair of bone names ApplyRotation limits and the
    /// sign of their allowed x range.
    /// </summary>
    [System.NonSerialized]
    public static bool miku = false;
    public Transform effector;
    public Transform reach;
    public UnityScript.Lang.Array chain;
    public int maxIt;
    public float maxAngle;
    
    public IK(Transform effector, Transform reach, UnityScript.Lang.Array chain, int maxIt, float maxAngle){
      this.effector = effector;
      this.reach = reach;
      this.chain = chain;
      this.maxIt  = maxIt;
      this.maxAngle = maxAngle;
    }
    /// <summary>
    /// Compared with a squared distance, so the solve stops once effector and goal are within 1e-4
    /// units in a bone's local space.
    /// </summary>
    [System.NonSerialized]
    public static float IK_POS_THRESH = 0.00000001f;
    /// <summary>
    /// Composes q onto the local rotation. For the two named bones of the active set, it clamps the
    /// XYZ Euler x angle to [-180,-3] when miku is set or [3,180] otherwise, and zeros y and z,
    /// making each a single-axis hinge.
    /// </summary>
    public virtual void ApplyRotation(Transform t, Quaternion q){
      Vector3 euler = Util.Quaternion2EulerXYZ(t.localRotation * q);
      
      if (miku) {
        if (t.gameObject.name == "左ひざ" || t.gameObject.name == "右ひざ"){
          if (euler.x > -3) euler.x = -3;
          if (euler.x < -180) euler.x = -180;
          euler.y = 0;
          euler.z = 0;
        }
      }else{
        if (t.gameObject.name == "o01_J_Leg_L" || t.gameObject.name == "o01_J_Leg_R"){
          if (euler.x < 3) euler.x = 3;
          if (euler.x > 180) euler.x = 180;
          euler.y = 0;
          euler.z = 0;
        }
      }
      
      t.localRotation = Util.Euler2QuaternionXYZ(euler);
    }
    /// <summary>
    /// Cyclic coordinate descent: each bone, in chain order, turns so its direction to the effector
    /// swings toward the goal, for up to maxIt+1 passes.
    /// </summary>
    public virtual void Solve(){
      // Resetting to identity makes each solve independent of the previous frame's solution.
      for (var i = 0; i < chain.length; i++){
        Transform t = (Transform) chain[i];
        t.localRotation = Quaternion.identity;
      }
      Vector3 reachPos = reach.position;
      for (int it = 0; it <= maxIt; it++){
        for (var i = 0; i < chain.length; i++){
          Transform t = (Transform) chain[i];
          Vector3 effPos = t.InverseTransformPoint(effector.position);
          Vector3 reaPos = t.InverseTransformPoint(reachPos);
          // Stops the whole solve as soon as any bone sees the effector close enough.
          if ((effPos - reaPos).sqrMagnitude < IK_POS_THRESH) return;
          Vector3 effUnit = effPos.normalized;
          Vector3 reaUnit = reaPos.normalized;
          float dot = Vector3.Dot(reaUnit, effUnit);
          if (Mathf.Abs(dot) < 1){
            Vector3 cross = Vector3.Cross(effUnit, reaUnit);
            // Nearly parallel directions give no usable rotation axis, so the bone is skipped.
            if (cross.sqrMagnitude < IK_POS_THRESH) continue;
            cross = cross.normalized;
            float angle = Mathf.Acos(dot);
            // maxAngle is a fraction of PI per step: 0.25 caps each rotation at 45 degrees.
            if (angle > Mathf.PI * maxAngle) angle = Mathf.PI * maxAngle;
            if (angle < -Mathf.PI * maxAngle) angle = -Mathf.PI * maxAngle;
            float angleDeg = angle * Mathf.Rad2Deg;
            ApplyRotation(t, Quaternion.AngleAxis(angleDeg, cross));
          }
        }
      }
    }
  }
  
  [System.Serializable]
  public class Roll {
    public Transform node;
    public Transform target;
    public Quaternion originalRotation;
    public float weight;
    
    public Roll(Transform node, Transform target, float weight){
      this.node = node;
      this.target = target;
      this.weight = weight;
      originalRotation = node.localRotation;
    }
    
    /// <summary>
    /// Weight 0 keeps the rotation captured at construction, 1 copies the target's local rotation,
    /// and 0.5 goes halfway.
    /// </summary>
    public virtual void Follow(){
      node.localRotation = Quaternion.Slerp(originalRotation, target.localRotation, weight);
    }
  }
  
  [System.Serializable]
  public class PlayingBoneData {
    public AnimClip.AnimBone bone;
    public int index;
    
    public PlayingBoneData(AnimClip.AnimBone b){
      index = 0;
      bone = b;
    }
  }
}
