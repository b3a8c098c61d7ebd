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
		PMDBone pmd = null;
		PassiveBone passive = null;
		UnityEngine.GameObject go = null;
		int currentFrame = ((int)(UnityEngine.Time.time * 30));
		System.Collections.IEnumerator enumerator = UnityScript.Lang.UnityRuntimeServices.GetEnumerator(miku);
		while(enumerator.MoveNext())
		{
			go = (UnityEngine.GameObject)Boo.Lang.Runtime.RuntimeServices.Coerce(enumerator.Current, typeof(UnityEngine.GameObject));
			pmd = ((PMDBone)go.GetComponent(typeof(PMDBone)));
			UnityScript.Lang.UnityRuntimeServices.Update(enumerator, go);
			if(pmd)
				pmd.GotoFrame(currentFrame);
		}
		
		System.Collections.IEnumerator enumerator2 = UnityScript.Lang.UnityRuntimeServices.GetEnumerator(manami);
		while(enumerator2.MoveNext())
		{
			go = (UnityEngine.GameObject)Boo.Lang.Runtime.RuntimeServices.Coerce(enumerator2.Current, typeof(UnityEngine.GameObject));
			passive = ((PassiveBone)go.GetComponent(typeof(PassiveBone)));
			UnityScript.Lang.UnityRuntimeServices.Update(enumerator2, go);
			if(passive)
				passive.Sync();
		}
	}
}
