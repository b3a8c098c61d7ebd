[System.Serializable]
public class MorphManager : UnityEngine.MonoBehaviour
{
	public UnityScript.Lang.Array morphs = null;
	public System.Collections.Generic.Dictionary<string, UnityEngine.Mesh> SourceDict = new System.Collections.Generic.Dictionary<string, UnityEngine.Mesh>();
	public System.Collections.Generic.Dictionary<string, UnityEngine.Mesh> TargetDict = new System.Collections.Generic.Dictionary<string, UnityEngine.Mesh>();
	public System.Collections.Generic.Dictionary<string, UnityScript.Lang.Array> StateDict = new System.Collections.Generic.Dictionary<string, UnityScript.Lang.Array>();

	public virtual  void  Initialize(UnityEngine.Transform node)
	{
		RecursiveCollectMeshFilter(node);
		UnityEngine.Resources.LoadAll("Morph");
		morphs = UnityEngine.Resources.FindObjectsOfTypeAll(typeof(Morph));
	}

	public virtual  void  RecursiveCollectMeshFilter(UnityEngine.Transform node)
	{
		UnityEngine.MeshFilter comp = ((UnityEngine.MeshFilter)node.GetComponent(typeof(UnityEngine.MeshFilter)));
		if(comp != null)
		{
			System.String name = node.parent.name;
			SourceDict[name] = comp.sharedMesh;
			TargetDict[name] = comp.mesh;
			StateDict[name] = new UnityScript.Lang.Array();
		}

		System.Collections.IEnumerator enumerator = UnityScript.Lang.UnityRuntimeServices.GetEnumerator(node);
		while(enumerator.MoveNext())
		{
			System.Object subNode = enumerator.Current;
			RecursiveCollectMeshFilter((UnityEngine.Transform)Boo.Lang.Runtime.RuntimeServices.Coerce(subNode, typeof(UnityEngine.Transform)));
			UnityScript.Lang.UnityRuntimeServices.Update(enumerator, subNode);
		}
	}

	public virtual  System.Collections.IEnumerator Play(System.String name, System.String frame, float dura)
	{
		System.Collections.IEnumerator enumerator = UnityScript.Lang.UnityRuntimeServices.GetEnumerator(morphs);
		while(enumerator.MoveNext())
		{
			Morph morph = (Morph)Boo.Lang.Runtime.RuntimeServices.Coerce(enumerator.Current, typeof(Morph));
			if((morph.Name == name) || (morph.Name == Boo.Lang.Runtime.RuntimeServices.op_Addition(name, frame)))
			{
				StateDict[morph.Group].Add(morph);
				UnityScript.Lang.UnityRuntimeServices.Update(enumerator, morph);
				morph.FadeIn(dura);
				UnityScript.Lang.UnityRuntimeServices.Update(enumerator, morph);
			}
		}
		
		yield return new UnityEngine.WaitForSeconds(dura);
	}
	
	public virtual  System.Collections.IEnumerator Stop(System.String name, System.String frame, float dura)
	{
		System.Collections.IEnumerator enumerator = UnityScript.Lang.UnityRuntimeServices.GetEnumerator(morphs);
		while(enumerator.MoveNext())
		{
			Morph morph = (Morph)Boo.Lang.Runtime.RuntimeServices.Coerce(enumerator.Current, typeof(Morph));
			if((morph.Name == name) || (morph.Name == Boo.Lang.Runtime.RuntimeServices.op_Addition(name, frame)))
			{
				morph.FadeOut(dura);
				UnityScript.Lang.UnityRuntimeServices.Update(enumerator, morph);
			}
		}
		
		yield return new UnityEngine.WaitForSeconds(dura);
	}

	public virtual  void  Update()
	{
		System.Collections.Generic.Dictionary<System.String, UnityScript.Lang.Array>.Enumerator enumerator = StateDict.GetEnumerator();
		while (enumerator.MoveNext())
		{
			System.Collections.Generic.KeyValuePair<System.String, UnityScript.Lang.Array> entry = enumerator.Current;
			UnityEngine.Mesh src = SourceDict[entry.Key];
			UnityEngine.Mesh target = TargetDict[entry.Key];
			UnityEngine.Vector3[] points = src.vertices;
			UnityScript.Lang.Array disable = entry.Value;
			for (int i = 0; i < disable.length; )
			{
				Morph morph = (Morph)Boo.Lang.Runtime.RuntimeServices.Coerce(disable[i], typeof(Morph));	
				if(morph.UpdateMorph(points))
					disable.RemoveAt(i);
				else
					i++;
			}
			
			target.vertices = points;
		}
	}
}
