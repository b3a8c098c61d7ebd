/// <summary>
/// Makes a bone copy the motion of the bone it follows. Init records the rest pose. Sync applies
/// the followed bone's world rotation on top of the rest rotation and, for the five named hip and
/// IK bones only, adds the followed PMDBone's offset from its rest position. AddKey records the
/// resulting local pose into a clip on exactly the frames where the followed bone has a key.
/// </summary>
[System.Serializable]
public class PassiveBone : UnityEngine.MonoBehaviour
{
	public UnityEngine.Vector3 originalPosition;
	
	public UnityEngine.Vector3 originalLocalPosition;
	
	public UnityEngine.Quaternion originalRotation;
	
	public UnityEngine.Transform follow;
	
	public virtual  void  Init()
	{
		originalPosition = transform.position;
		originalRotation = transform.rotation;
		originalLocalPosition = transform.localPosition;
	}
	
	public virtual  bool NeedsPosition()
	{
		return ((((((gameObject.name == "o01_J_Hip") || (gameObject.name == "o01_J_FootIK_L")) || (gameObject.name == "o01_J_FootIK_R")) || (gameObject.name == "o01_J_ToesIK_L")) || (gameObject.name == "o01_J_ToesIK_R")));
	}
	
	public virtual  void  Sync()
	{
		transform.rotation = follow.rotation * originalRotation;
		if(NeedsPosition())
		{
			PMDBone pmd = ((PMDBone)follow.gameObject.GetComponent(typeof(PMDBone)));
			UnityEngine.Vector3 delta = (follow.localPosition - pmd.originalPosition);
			// Toe IK bones apply the offset in local space, the others in world space.
			if((gameObject.name == "o01_J_ToesIK_L") || (gameObject.name == "o01_J_ToesIK_R"))
				transform.localPosition = (originalLocalPosition + delta);
			else
				transform.position = (originalPosition + delta);
		}
	}
	
	public virtual  void  AddKey(AnimClip clip, int frame)
	{
		if(((PMDBone)follow.GetComponent(typeof(PMDBone))).HasKeyAt(frame))
		{
			if(NeedsPosition())
				clip.AddKey(gameObject.name, (frame / 30f), transform.localPosition, transform.localRotation);
			else
				clip.AddKey(gameObject.name, (frame / 30f), transform.localRotation);
		}
	}
	
}
