/// <summary>
/// Plays the loaded animation in real time: each frame it poses every node under ROOT at frame time
/// × 30 (2.5 s gives frame 75) via PMDBone.GotoFrame, then has every node under meshes0 copy those
/// poses via PassiveBone.Sync.
/// </summary>
[System.Serializable]
public class Motion : UnityEngine.MonoBehaviour
{
	public UnityScript.Lang.Array miku;
	
	public UnityScript.Lang.Array manami;

	public virtual  void  Start()
	{
		miku = Util.RecursiveGetNodes(UnityEngine.GameObject.Find("ROOT"));
		manami = Util.RecursiveGetNodes(UnityEngine.GameObject.Find("meshes0"));
	}
	
	public virtual  void  Update()
	{
		int currentFrame = ((int)(UnityEngine.Time.time * 30));
		foreach(UnityEngine.GameObject go in miku)
		{
			PMDBone pmd = ((PMDBone)go.GetComponent(typeof(PMDBone)));
			if(pmd)
				pmd.GotoFrame(currentFrame);
		}
		
		foreach(UnityEngine.GameObject go in manami)
		{
			PassiveBone passive = ((PassiveBone)go.GetComponent(typeof(PassiveBone)));
			if(passive)
				passive.Sync();
		}
	}
}
