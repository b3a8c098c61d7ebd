/// <summary>
/// Drives mesh morphs over vertex arrays. Initialize walks a transform tree and, for each
/// MeshFilter, registers a source mesh, a target mesh and an empty active list under the parent
/// node's name, then collects all loaded Morph objects. Play coroutines add matching morphs to
/// their group's active list and start their fade-in, and Stop starts fade-outs. Each Update
/// rebuilds every target mesh from its source vertices, letting the active morphs of that group
/// modify them in turn.
/// </summary>
[System.Serializable]
public class MorphManager : UnityEngine.MonoBehaviour
{
	public UnityScript.Lang.Array morphs = null;
	/// <summary>
	/// sharedMesh is read before mesh below, so this keeps the unmodified shared mesh while
	/// TargetDict gets the per-object copy Unity creates on first access to MeshFilter.mesh.
	/// </summary>
	public System.Collections.Generic.Dictionary<string, UnityEngine.Mesh> SourceDict = new System.Collections.Generic.Dictionary<string, UnityEngine.Mesh>();
	public System.Collections.Generic.Dictionary<string, UnityEngine.Mesh> TargetDict = new System.Collections.Generic.Dictionary<string, UnityEngine.Mesh>();
	public System.Collections.Generic.Dictionary<string, UnityScript.Lang.Array> StateDict = new System.Collections.Generic.Dictionary<string, UnityScript.Lang.Array>();

	public virtual  void  Initialize(UnityEngine.Transform node)
	{
		RecursiveCollectMeshFilter(node);
		// Loading the Morph resources first puts those assets in memory so the search below can
		// find them.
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

		foreach(UnityEngine.Transform subNode in node)
		{
			RecursiveCollectMeshFilter(subNode);
		}
	}

	public virtual  System.Collections.IEnumerator Play(System.String name, System.String frame, float dura)
	{
		foreach(Morph morph in morphs)
		{
			// A morph matches by the bare name or by the name with the frame suffix: name "eye"
			// with frame "2" selects both "eye" and "eye2".
			if((morph.Name == name) || (morph.Name == name + frame))
			{
				// morph.Group must be a key registered by Initialize, or the indexer throws.
				StateDict[morph.Group].Add(morph);
				morph.FadeIn(dura);
			}
		}
		
		yield return new UnityEngine.WaitForSeconds(dura);
	}
	
	public virtual  System.Collections.IEnumerator Stop(System.String name, System.String frame, float dura)
	{
		foreach(Morph morph in morphs)
		{
			if((morph.Name == name) || (morph.Name == name + frame))
			{
				morph.FadeOut(dura);
			}
		}
		
		yield return new UnityEngine.WaitForSeconds(dura);
	}

	public virtual  void  Update()
	{
		foreach (System.Collections.Generic.KeyValuePair<System.String, UnityScript.Lang.Array> entry in StateDict)
		{
			UnityEngine.Mesh src = SourceDict[entry.Key];
			UnityEngine.Mesh target = TargetDict[entry.Key];
			// vertices returns a fresh copy, so each frame's morphs start from the source shape
			// rather than building on last frame's result.
			UnityEngine.Vector3[] points = src.vertices;
			UnityScript.Lang.Array active = entry.Value;
			// i only advances when nothing was removed, since RemoveAt shifts the next morph into
			// slot i.
			for (int i = 0; i < active.length; )
			{
				Morph morph = (Morph)active[i];
				if(morph.UpdateMorph(points))
					active.RemoveAt(i);
				else
					i++;
			}
			
			target.vertices = points;
		}
	}
}
