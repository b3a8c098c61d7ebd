using System.Collections;
using UnityEngine;
using Xunit;

public class AnimationTests : GameTest
{
	static Transform Node(string name, Transform parent, Vector3 at)
	{
		Transform t = new GameObject(name).transform;
		t.parent = parent;
		t.localPosition = at;
		return t;
	}

	static void Near(Vector3 expected, Vector3 actual, float tolerance = 1e-3f)
	{
		Assert.True((expected - actual).sqrMagnitude < tolerance * tolerance, "expected " + expected + ", was " + actual);
	}

	// Body (Anim) with Hip/Arm/Hand and Head: the clip moves Hip, turns Arm and moves and turns Head.
	static Anim Rig()
	{
		Transform body = Node("Body", null, Vector3.zero);
		Node("Hand", Node("Arm", Node("Hip", body, Vector3.zero), Vector3.up), Vector3.forward);
		Node("Head", body, new Vector3(0, 1.5f, 0));
		return (Anim)body.gameObject.AddComponent(typeof(Anim));
	}

	static AnimClip Clip()
	{
		AnimClip clip = (AnimClip)ScriptableObject.CreateInstance(typeof(AnimClip));
		clip.AddKey("Hip", 0, Vector3.zero);
		clip.AddKey("Hip", 0.5f, new Vector3(1, 0, 0));
		clip.AddKey("Hip", 1, new Vector3(3, 0, 0));
		clip.AddKey("Arm", 0, Quaternion.identity);
		clip.AddKey("Arm", 0.6f, Quaternion.Euler(0, 90, 0));
		clip.AddKey("Arm", 1, Quaternion.Euler(0, 180, 0));
		clip.AddKey("Head", 0.5f, new Vector3(0, 1, 0), Quaternion.identity);
		clip.AddKey("Head", 1, new Vector3(0, 2, 0), Quaternion.Euler(90, 0, 0));
		return clip;
	}

	static Transform Find(string name) => GameObject.Find(name).transform;

	[Fact]
	public void ClipPosesBonesByNameBetweenAndBeyondItsKeys()
	{
		Anim anim = Rig();
		anim.Clip = Clip();
		// Each step is 1/30 s: 6 steps put the clip at 0.2 s, so Hip is 0.4 of the way to its 0.5
		// s key. Arm is a third of the way to 90°, which sets Hand at (sin 30°, 0, cos 30°). Head,
		// before its first key, holds that key.
		Engine.Step(6);
		Near(new Vector3(0.4f, 0, 0), Find("Hip").localPosition);
		Near(new Vector3(0.5f, 0, Mathf.Sqrt(0.75f)), Find("Hand").position - Find("Arm").position);
		Near(new Vector3(0, 1, 0), Find("Head").localPosition);
		// At 1.2 s every bone holds its last key.
		Engine.Step(30);
		Assert.Equal(1.2, anim.time, 1e-3);
		Near(new Vector3(3, 0, 0), Find("Hip").localPosition);
		Near(new Vector3(0, 0, -1), Find("Hand").position - Find("Arm").position);
		Near(new Vector3(0, 2, 0), Find("Head").localPosition);
	}

	[Fact]
	public void LoopingClipWrapsToItsStart()
	{
		Anim anim = Rig();
		anim.Clip = Clip();
		anim.loop = true;
		// 36 steps make 1.2 s, which wraps to 0.2 s on a 1 s clip, giving the same pose as at 0.2
		// s.
		Engine.Step(36);
		Assert.Equal(0.2, anim.time, 1e-3);
		Near(new Vector3(0.4f, 0, 0), Find("Hip").localPosition);
		Near(new Vector3(0.5f, 0, Mathf.Sqrt(0.75f)), Find("Hand").position - Find("Arm").position);
		Near(new Vector3(0, 1, 0), Find("Head").localPosition);
	}

	[Fact]
	public void PauseHoldsThePoseAndWaitForFinishEndsAtTheClipsEnd()
	{
		Anim anim = Rig();
		anim.Clip = Clip();
		bool finished = false;
		IEnumerator Watch()
		{
			yield return anim.StartCoroutine(anim.WaitForFinish());
			finished = true;
		}
		anim.StartCoroutine(Watch());
		Engine.Step(15);
		anim.Pause();
		Engine.Step(60);
		Assert.Equal(0.5, anim.time, 1e-3);
		Near(new Vector3(1, 0, 0), Find("Hip").localPosition);
		Assert.False(finished);
		anim.Play();
		// 0.5 + 13/30 ≈ 0.93 s is still inside the clip. Four more steps pass its end at 1 s.
		Engine.Step(13);
		Assert.False(finished);
		Engine.Step(4);
		Assert.True(finished);

		Anim idle = (Anim)new GameObject("Idle").AddComponent(typeof(Anim));
		// With no clip, WaitForFinish ends at once.
		Assert.False(idle.WaitForFinish().MoveNext());
	}

	[Fact]
	public void IkChainBringsItsEffectorToTheTarget()
	{
		Transform root = Node("Rig", null, Vector3.zero);
		Transform thigh = Node("Thigh", root, Vector3.zero);
		Transform knee = Node("Knee", thigh, new Vector3(0, -1, 0));
		Transform ankle = Node("Ankle", knee, new Vector3(0, -1, 0));
		Transform target = Node("Target", root, new Vector3(0.5f, -1.5f, 0.5f));
		Anim anim = (Anim)root.gameObject.AddComponent(typeof(Anim));
		// The target is √2.75 ≈ 1.66 from Thigh, which is within the chain's reach of 2.
		anim.AddIK(ankle, target, new UnityScript.Lang.Array(new Transform[] { knee, thigh }), 40, 0.5f);
		Engine.Step(1);
		Near(target.position, ankle.position, 0.01f);
	}

	[Fact]
	public void KneesBendOnlyOneWayByTheirModelsNames()
	{
		float sin = Mathf.Sin(3 * Mathf.Deg2Rad), cos = Mathf.Cos(3 * Mathf.Deg2Rad);
		// Each named knee turns only about x, so the x of a target is dropped and a blocked
		// direction stops 3° short.
		Near(new Vector3(0, -cos, -sin), Bend("o01_J_Leg_L", Vector3.forward));
		Near(new Vector3(0, 0, -1), Bend("o01_J_Leg_R", new Vector3(0.6f, 0, -0.8f)));
		Near(new Vector3(0, 0, 1), Bend("左ひざ", Vector3.forward));
		// Static: it stays true for everything that runs after this test.
		Anim.IK.miku = true;
		Near(new Vector3(0, -cos, sin), Bend("右ひざ", new Vector3(0, 0, -1)));
	}

	// Where a foot below a one-node chain named knee ends when its IK reaches for target.
	static Vector3 Bend(string knee, Vector3 target)
	{
		Transform root = Node("Leg", null, Vector3.zero);
		Transform joint = Node(knee, root, Vector3.zero);
		Transform foot = Node("Foot", joint, new Vector3(0, -1, 0));
		Anim anim = (Anim)root.gameObject.AddComponent(typeof(Anim));
		anim.AddIK(foot, Node("Reach", root, target), new UnityScript.Lang.Array(new Transform[] { joint }), 10, 1);
		Engine.Step(1);
		return foot.position;
	}

	[Fact]
	public void RollFollowsItsTargetsLocalRotationByWeight()
	{
		Transform root = Node("Arm", null, Vector3.zero);
		Transform shoulder = Node("Shoulder", root, Vector3.zero);
		shoulder.localRotation = Quaternion.Euler(90, 0, 0);
		Transform upper = Node("Upper", shoulder, Vector3.zero);
		Transform twist = Node("Twist", root, Vector3.zero);
		Transform tip = Node("Tip", twist, Vector3.forward);
		twist.localRotation = Quaternion.Euler(0, -30, 0);
		Anim anim = (Anim)root.gameObject.AddComponent(typeof(Anim));
		anim.AddRoll(twist, upper, 0.5f);
		upper.localRotation = Quaternion.Euler(0, 90, 0);
		// Halfway between Twist's −30° and Upper's local 90° about y is 30°, which puts Tip at
		// (sin 30°, 0, cos 30°). Shoulder's turn about x shows that Upper's world rotation is not
		// used.
		Engine.Step(1);
		Near(new Vector3(0.5f, 0, Mathf.Sqrt(0.75f)), tip.position);
	}

	[Fact]
	public void FollowedSongDrivesTheClipTimeAndItsPauseHoldsIt()
	{
		Anim anim = Rig();
		AudioSource audio = new GameObject("Main Camera").AddComponent<AudioSource>();
		anim.Clip = Clip();
		anim.Follow(audio, -0.25f);
		audio.clip = (AudioClip)Resources.Load("Songs/Galaxias");
		audio.Play();
		// After 30 steps the song is at 1 s. The −0.25 offset puts the clip at 0.75 s, midway
		// between Hip's keys 1 and 3.
		Engine.Step(30);
		Assert.Equal(audio.time - 0.25f, anim.time, 1e-5);
		Near(new Vector3(2, 0, 0), Find("Hip").localPosition);
		audio.Pause();
		float held = anim.time;
		Engine.Step(10);
		Assert.Equal(held, anim.time);
	}

	[Fact]
	public void CreateClipCopiesTheKeysWithinItsBounds()
	{
		// Only keys from 0.5 to 1 are kept, and their times stay as they were rather than starting
		// again at 0.
		AnimClip part = Clip().CreateClip(0.5f, 1);
		Assert.Equal(new[] { "Hip", "Arm", "Head" }, part.bones.ConvertAll(b => b.name));
		AnimClip.AnimBone hip = part.GetBone("Hip", false), arm = part.GetBone("Arm", false), head = part.GetBone("Head", false);
		Assert.Equal(new[] { 0.5f, 1 }, hip.times);
		Assert.Equal(new[] { new Vector3(1, 0, 0), new Vector3(3, 0, 0) }, hip.positions);
		Assert.Empty(hip.rotations);
		Assert.Equal(new[] { Quaternion.Euler(0, 90, 0), Quaternion.Euler(0, 180, 0) }, arm.rotations);
		Assert.Empty(arm.positions);
		Assert.Equal(new[] { 0.5f, 1 }, head.times);
		Assert.Equal(new[] { new Vector3(0, 1, 0), new Vector3(0, 2, 0) }, head.positions);
		Assert.Equal(new[] { Quaternion.identity, Quaternion.Euler(90, 0, 0) }, head.rotations);
	}

	[Fact]
	public void MikuPullsThePmdLegsToTheirIkTargets()
	{
		Transform root = Node("Miku", null, Vector3.zero);
		foreach (string side in new[] { "左", "右" }) {
			float x = side == "左" ? 0.1f : -0.1f;
			Transform ankle = Node(side + "足首", Node(side + "ひざ", Node(side + "足", root, new Vector3(x, 1, 0)), new Vector3(0, -0.5f, 0)), new Vector3(0, -0.5f, 0));
			Node(side + "つま先", ankle, new Vector3(0, -0.1f, 0.1f));
			// Each foot target is √0.73 ≈ 0.85 from the hip, which is within the leg's reach of 1.
			Node(side + "足ＩＫ", root, new Vector3(x, 0.2f, 0.3f));
			Node(side + "つま先ＩＫ", root, new Vector3(x, 0.1f, 0.5f));
		}
		root.gameObject.AddComponent(typeof(Miku));
		Engine.Step(1); // Miku starts and adds the Anim, which first updates in the next frame
		Assert.True(Anim.IK.miku);
		Anim anim = root.GetComponent<Anim>();
		// Two IKs per leg: the ankle and the toe.
		Assert.Equal(4, anim.iks.length);
		Assert.Same(Resources.Load("Animation/1"), anim.clip);
		Assert.Equal(35, anim.time);
		Engine.Step(1);
		foreach (string side in new[] { "左", "右" }) {
			Vector3 ankle = Find(side + "足首").position;
			Near(Find(side + "足ＩＫ").position, ankle, 0.01f);
			Assert.True(Util.Quaternion2EulerXYZ(Find(side + "ひざ").localRotation).x <= -3 + 1e-3f);
			// The toe keeps its bone length, √(0.1² + 0.1²) = √0.02, pointing from the ankle
			// towards its target.
			Near(ankle + (Find(side + "つま先ＩＫ").position - ankle).normalized * Mathf.Sqrt(0.02f), Find(side + "つま先").position);
		}
	}
}
