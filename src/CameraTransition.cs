/*
 * Moves a camera in an orbit around a bone found by name, interpolating yaw angle, height and
 * distance from start to end values over totalTime. RandomTransition builds moves of a chosen kind
 * whose size grows with duration and stays within the static limits. Each Tick eases the orbit
 * center toward the bone, places and turns the camera, and returns a normalized rectangle for the
 * background. The Add methods and OnGUI change only the end values, so edits take effect over the
 * rest of the move.
 */
using UnityEngine;

[System.Serializable]
public class CameraTransition {
  
  public float startAngle;
  public float startHeight;
  public float startDist;
  
  public float endAngle;
  public float endHeight;
  public float endDist;
  public float totalTime;
  public float time;
  public Vector3 center;
  public Transform target;
  
  public CameraTransition(float sA, float sH, float sD, float eA, float eH, float eD, float tT){
    time = 0;
    totalTime = tT;
    startAngle = sA;
    startHeight = sH;
    startDist = sD;
    endAngle = eA;
    endHeight = eH;
    endDist = eD;
    // Throws if no GameObject of that name exists.
    target = GameObject.Find("o01_J_Hip").transform;
    center = target.position;
  }
  
  [System.NonSerialized]
  public static float minBGHeight = 0.5f;
  /// <summary>
  /// Background size limits as fractions of the view; each width is its height scaled by
  /// DB.width/DB.height and halved.
  /// </summary>
  [System.NonSerialized]
  public static float minBGWidth  = minBGHeight * (DB.width / DB.height) * 0.5f;
  [System.NonSerialized]
  public static float maxBGHeight = 0.85f;
  [System.NonSerialized]
  public static float maxBGWidth  = maxBGHeight * (DB.width / DB.height) * 0.5f;
  
  /// <summary>
  /// Keeping rect centers between these bounds keeps even the largest rect inside 0..1: a center at
  /// minX minus half of maxBGWidth is 0.
  /// </summary>
  [System.NonSerialized]
  public static float minX = maxBGWidth / 2;
  [System.NonSerialized]
  public static float maxX = 1 - minX;
  [System.NonSerialized]
  public static float minY = maxBGHeight / 2;
  [System.NonSerialized]
  public static float maxY = 1 - minY;
  
  [System.NonSerialized]
  public static float minAngle = -45;
  [System.NonSerialized]
  public static float maxAngle = 45;
  
  
  [System.NonSerialized]
  public static float minHeight = 6f;
  [System.NonSerialized]
  public static float maxHeight = 18f;
  
  [System.NonSerialized]
  public static float minDist = 16f;
  [System.NonSerialized]
  public static float maxDist = 32f;
  

  public static CameraTransition RandomTransition(int type, float dura){
    CameraTransition trans = null;
    
    float angle = Random.Range(minAngle, maxAngle);
    // The random starting height lies in the upper half of the range, 12 to 18.
    float height = Random.Range((minHeight + maxHeight) / 2, maxHeight);
    float dist = Random.Range(minDist, maxDist);
    
    // The change grows with duration and saturates: the angle reaches its full range at 8 seconds,
    // height and distance at 4. With dura 2, dHeight = 12 * 0.5 = 6.
    float dAngle = (maxAngle - minAngle) * Mathf.Clamp(dura / 8, 0, 1);
    float dHeight = (maxHeight - minHeight) * Mathf.Clamp(dura / 4, 0, 1);
    float dDist = (maxDist - minDist) * Mathf.Clamp(dura / 4, 0, 1);
    
    float y = 0f;
    
    // Type 0 rises, 1 moves in, 2 moves out, 3 increases the angle, 4 decreases it, and any other
    // type holds still. Start values are drawn so the end stays within limits: type 0 with dHeight
    // 6 starts in 6..12 and ends at most 18.
    switch (type){
      case 0:
        y = Random.Range(minHeight, maxHeight - dHeight);
        trans = new CameraTransition(angle, y, dist, angle, y + dHeight, dist, dura);
        break;
      case 1:
        y = Random.Range(maxDist, minDist + dDist);
        trans = new CameraTransition(angle, height, y, angle, height, y - dDist, dura);
        break;
      case 2:
        y = Random.Range(minDist, maxDist - dDist);
        trans = new CameraTransition(angle, height, y, angle, height, y + dDist, dura);
        break;
      case 3:
        angle = Random.Range(minAngle, maxAngle - dAngle);
        trans = new CameraTransition(angle, height, dist, angle + dAngle, height, dist, dura);
        break;
      case 4:
        angle = Random.Range(maxAngle, minAngle + dAngle);
        trans = new CameraTransition(angle, height, dist, angle - dAngle, height, dist, dura);
        break;
      default:
        trans = new CameraTransition(angle, height, dist, angle, height, dist, dura);
        break;
    }
    return trans;
  }
  
  public static Vector3 RandomPosition(){
    return new Vector3(Random.Range(-maxDist, maxDist), Random.Range(minHeight, maxHeight), maxDist);
  }
  
  public virtual Rect Tick(Transform camera){
    Vector3 d = target.position - center;
    // The center follows only when more than 2 units away, at 8 units per second, so small motions
    // do not shake the camera.
    if (d.sqrMagnitude > 4){
      center += d.normalized * Time.deltaTime * 8;
    }
    time += Time.deltaTime;
    // Mathf.Lerp clamps t to 0..1, so after totalTime the camera holds the end values.
    float t = time / totalTime;
    float angle  = Mathf.Lerp(startAngle, endAngle, t);
    float height = Mathf.Lerp(startHeight, endHeight, t);
    float dist   = Mathf.Lerp(startDist, endDist, t);
    
    float angleRad = angle * Mathf.PI / 180;
    Vector3 offset = new Vector3(Mathf.Sin(angleRad), 0, Mathf.Cos(angleRad));
    camera.position = new Vector3(center.x, height, center.z) + offset * dist;
    Vector3 euler = camera.eulerAngles;
    // A yaw of angle+180 turns the camera back toward the center it orbits.
    euler.y = angle + 180;
    camera.eulerAngles = euler;
    
    float sin = Mathf.Sin(angle * Mathf.Deg2Rad);
    float cos = Mathf.Cos(angle * Mathf.Deg2Rad);
    
    // tX weights the angle's place in its range and the center's sideways coordinate equally,
    // mapping that coordinate from -32..32 to 0..1. tD weights distance at 20 percent and center
    // depth at 80 percent.
    float tX = (angle - minAngle) / (maxAngle - minAngle) *  0.5f + 
               (- center.x * cos + center.z * sin + 32) / 64 * 0.5f;
    float tY = (height - minHeight) / (maxHeight - minHeight);
    float tD = (dist - minDist) / (maxDist - minDist) *  0.2f + 
               (center.z * cos + center.x * sin + 32) / 64 * 0.8f;
    
    float width  = Mathf.Lerp(minBGWidth, maxBGWidth, tD);
    float height2 = Mathf.Lerp(minBGHeight, maxBGHeight, tD);
    
    return new Rect(
      Mathf.Lerp(minX, maxX, tX) - width / 2,
      Mathf.Lerp(minY, maxY, tY) - height2 / 2,
      width, height2
    );
  }
  
  public virtual void AddAngle(float s){
    endAngle = Mathf.Clamp(endAngle + s, minAngle, maxAngle);
  }
  
  public virtual void AddHeight(float s){
    endHeight = Mathf.Clamp(endHeight + s, minHeight, maxHeight);
  }
  
  public virtual void AddDist(float s){
    endDist = Mathf.Clamp(endDist + s, minDist, maxDist);
  }
  
  /// <summary>
  /// The comparison is strict, so this is false on a frame where time exactly equals totalTime.
  /// </summary>
  public virtual bool Completed(){
    return time > totalTime;
  }
  
  public virtual void OnGUI(){
    endAngle = GUILayout.HorizontalSlider(endAngle, minAngle, maxAngle, GUILayout.Width(DB.width));
    endHeight = GUILayout.HorizontalSlider(endHeight, minHeight, maxHeight, GUILayout.Width(DB.width));
    endDist = GUILayout.HorizontalSlider(endDist, minDist, maxDist, GUILayout.Width(DB.width));
  }
}
