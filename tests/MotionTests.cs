using UnityEngine;
using Xunit;
using static UtilTests;

public class MotionTests : GameTest
{
	static readonly Quaternion tilt = Quaternion.Euler(0, 0, 10);

	static T Bone<T>(string name, Transform parent, Vector3 localPosition) where T : Component =>
		(T)Node(name, parent, localPosition).gameObject.AddComponent(typeof(T));

	// ROOT: センター (0,10,0) > 上半身, 左つま先ＩＫ; meshes0 (0,0,5): o01_J_Hip (turned by tilt) > o01_J_Spine, o01_J_ToesIK_L.
	// Keys at frames 0 and 30; a Motion plays them.
	static (PMDBone[], PassiveBone[]) Skeleton()
	{
		Transform root = new GameObject("ROOT").transform;
		PMDBone center = Bone<PMDBone>("センター", root, new Vector3(0, 10, 0));
		PMDBone[] pmd = { center, Bone<PMDBone>("上半身", center.transform, new Vector3(0, 2, 0)), Bone<PMDBone>("左つま先ＩＫ", root, Vector3.right) };
		Vector3[] moves = { new Vector3(0, 0, 3), Vector3.zero, new Vector3(0, 0, 2) };
		Quaternion[] turns = { Quaternion.Euler(0, 90, 0), Quaternion.Euler(30, 0, 0), Quaternion.identity };
		PassiveBone hip = Bone<PassiveBone>("o01_J_Hip", Node("meshes0", null, new Vector3(0, 0, 5)), new Vector3(0, 8, 0));
		hip.transform.rotation = tilt;
		PassiveBone[] passive = { hip, Bone<PassiveBone>("o01_J_Spine", hip.transform, new Vector3(0, 1.5f, 0)), Bone<PassiveBone>("o01_J_ToesIK_L", hip.transform, new Vector3(1, -8, 0)) };
		for (int i = 0; i < 3; i++) {
			pmd[i].Init();
			pmd[i].AddKey(30, moves[i], turns[i]);
			pmd[i].AddKey(0, Vector3.zero, Quaternion.identity);
			pmd[i].Sort();
			passive[i].follow = pmd[i].transform;
			passive[i].Init();
		}
		new GameObject("Player").AddComponent(typeof(Motion));
		return (pmd, passive);
	}

	[Fact]
	public void MotionMovesThePassiveSkeletonWithTheKeys()
	{
		(_, PassiveBone[] p) = Skeleton();
		Engine.Step(15);
		Quaternion half = Quaternion.Euler(0, 45, 0);
		Near(new Vector3(0, 8, 6.5f), p[0].transform.position);
		Same(half * tilt, p[0].transform.rotation);
		Near(new Vector3(0, 1.5f, 0), p[1].transform.localPosition);
		Same(half * Quaternion.Euler(15, 0, 0), p[1].transform.rotation);
		Near(new Vector3(1, -8, 1), p[2].transform.localPosition);
		Same(Quaternion.identity, p[2].transform.rotation);
	}

	[Fact]
	public void ExportAndAddKeyWritePositionsOnlyForCenterHipAndIkBones()
	{
		(PMDBone[] pmd, PassiveBone[] p) = Skeleton();
		Engine.Step(30);
		AnimClip clip = (AnimClip)ScriptableObject.CreateInstance(typeof(AnimClip));
		pmd[0].Export(clip);
		pmd[1].Export(clip);
		AnimClip.AnimBone center = clip.GetBone("センター", false), upper = clip.GetBone("上半身", false);
		Assert.Equal(new[] { 0f, 1f }, center.times);
		Near(new Vector3(0, 10, 3), center.positions[1]);
		Same(Quaternion.Euler(0, 90, 0), center.rotations[1]);
		Assert.Empty(upper.positions);
		Same(Quaternion.Euler(30, 0, 0), upper.rotations[1]);

		AnimClip manami = (AnimClip)ScriptableObject.CreateInstance(typeof(AnimClip));
		p[0].AddKey(manami, 29);
		Assert.Empty(manami.bones);
		p[0].AddKey(manami, 30);
		p[1].AddKey(manami, 30);
		AnimClip.AnimBone hip = manami.GetBone("o01_J_Hip", false), spine = manami.GetBone("o01_J_Spine", false);
		Assert.Equal(new[] { 1f }, hip.times);
		Near(new Vector3(0, 8, 3), hip.positions[0]);
		Same(Quaternion.Euler(0, 90, 0) * tilt, hip.rotations[0]);
		Assert.Empty(spine.positions);
		Same(p[1].transform.localRotation, spine.rotations[0]);
	}

	[Fact]
	public void KeysInterpolateBetweenAndHoldBeforeTheFirstAndAfterTheLast()
	{
		PMDBone bone = (PMDBone)new GameObject("右腕").AddComponent(typeof(PMDBone));
		Near(Vector3.zero, bone.PositionAt(5));
		Same(Quaternion.identity, bone.QuaternionAt(5));
		bone.AddKey(20, new Vector3(4, 0, 0), Quaternion.Euler(0, 90, 0));
		bone.AddKey(10, new Vector3(2, 0, 0), Quaternion.identity);
		bone.Sort();
		int[] frames = { 0, 13, 20, 40 };
		float[] x = { 2, 2.6f, 4, 4 }, angle = { 0, 27, 90, 90 };
		for (int i = 0; i < frames.Length; i++) {
			Near(new Vector3(x[i], 0, 0), bone.PositionAt(frames[i]));
			Same(Quaternion.Euler(0, angle[i], 0), bone.QuaternionAt(frames[i]));
		}
		Assert.True(bone.HasKeyAt(20));
		Assert.False(bone.HasKeyAt(13));
	}
}
