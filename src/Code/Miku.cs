/*
 * Rigs the model's legs: it switches the Anim IK flag on, adds Anim, registers four IK chains
 * (each ankle with its knee and leg bones, each toe with its ankle), then loads clip Animation/1
 * at time 35.
 */
using System;
using UnityEngine;

[Serializable]
public class Miku : MonoBehaviour
{
	public virtual void Start()
	{
		Anim.IK.miku = true;
		Anim anim = (Anim)gameObject.AddComponent(typeof(Anim));
		// GameObject.Find returns null for a missing name, so .transform would throw.
		anim.AddIK(GameObject.Find("左足首").transform, GameObject.Find("左足ＩＫ").transform, new UnityScript.Lang.Array(new Transform[2]
		{
			GameObject.Find("左ひざ").transform,
			GameObject.Find("左足").transform
		}), 40, 0.5f);
		anim.AddIK(GameObject.Find("右足首").transform, GameObject.Find("右足ＩＫ").transform, new UnityScript.Lang.Array(new Transform[2]
		{
			GameObject.Find("右ひざ").transform,
			GameObject.Find("右足").transform
		}), 40, 0.5f);
		anim.AddIK(GameObject.Find("左つま先").transform, GameObject.Find("左つま先ＩＫ").transform, new UnityScript.Lang.Array(new Transform[1] { GameObject.Find("左足首").transform }), 0, 1f);
		anim.AddIK(GameObject.Find("右つま先").transform, GameObject.Find("右つま先ＩＫ").transform, new UnityScript.Lang.Array(new Transform[1] { GameObject.Find("右足首").transform }), 0, 1f);
		anim.Clip = UnityEngine.Resources.Load("Animation/1");
		anim.time = 35;
	}
}
