using System.Collections;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class UtilTests : GameTest
{
	internal static void Near(Vector3 expected, Vector3 actual)
	{
		Assert.True((expected - actual).sqrMagnitude < 1e-6f, $"expected {expected}, got {actual}");
	}

	// The same rotation: q and -q are equal.
	internal static void Same(Quaternion expected, Quaternion actual)
	{
		float dot = expected.x * actual.x + expected.y * actual.y + expected.z * actual.z + expected.w * actual.w;
		Assert.True(Mathf.Abs(dot) > 1 - 1e-6f, $"expected {expected}, got {actual}");
	}

	internal static Transform Node(string name, Transform parent, Vector3 localPosition)
	{
		Transform t = new GameObject(name).transform;
		t.parent = parent;
		t.localPosition = localPosition;
		return t;
	}

	static void Hit(float first, float second, Util.RaySphereResult hit)
	{
		Assert.Equal(first, hit.first, 4);
		Assert.Equal(second, hit.second, 4);
	}

	[Fact]
	public void RaySphereTestsGiveEntryAndExitDistancesOrNullOnAMiss()
	{
		Hit(3, 7, Util.RaySphereTest2D(new Vector2(0, 0), new Vector2(1, 0), new Vector2(5, 0), 2));
		Assert.Null(Util.RaySphereTest2D(new Vector2(0, 0), new Vector2(1, 0), new Vector2(5, 3), 2));

		Ray ray = new Ray(new Vector3(0, 0, -10), new Vector3(0, 0, 2));
		Hit(10 - Mathf.Sqrt(3), 10 + Mathf.Sqrt(3), Util.RaySphereTest(ray, new Vector3(0, 1, 0), 2));
		Hit(10, 10, Util.RaySphereTest(ray, new Vector3(0, 2, 0), 2));
		Assert.Null(Util.RaySphereTest(ray, new Vector3(0, 3, 0), 2));
	}

	[Fact]
	public void QuaternionFromMatrixGivesTheRotationOfTrs()
	{
		foreach (Vector3 e in new[] { new Vector3(30, 50, 70), new Vector3(-120, 10, 160), new Vector3(0, 180, 0) }) {
			Quaternion q = Quaternion.Euler(e.x, e.y, e.z);
			Same(q, Util.QuaternionFromMatrix(Matrix4x4.TRS(new Vector3(1, 2, 3), q, Vector3.one)));
		}
	}

	[Fact]
	public void EulerXYZTurnsAboutXThenYThenZAndComesBack()
	{
		Same(Quaternion.Euler(20, 40, 0), Util.Euler2QuaternionXYZ(new Vector3(20, 40, 0)));
		Matrix4x4 yThenZ = Matrix4x4.TRS(Vector3.zero, Util.Euler2QuaternionXYZ(new Vector3(0, 90, 90)), Vector3.one);
		Near(new Vector3(0, 0, -1), yThenZ.MultiplyPoint(Vector3.right));
		Vector3 e = new Vector3(-35, 60, 120);
		Near(e, Util.Quaternion2EulerXYZ(Util.Euler2QuaternionXYZ(e)));
	}

	[Fact]
	public void MoveNodeWithoutAffectChildrenLeavesTheChildrenInPlace()
	{
		Transform hip = Node("hip", null, new Vector3(1, 0, 0));
		hip.rotation = Quaternion.Euler(0, 0, 90);
		Transform leg = Node("leg", hip, new Vector3(0, -2, 0)), foot = Node("foot", leg, new Vector3(0, -2, 0));
		Vector3 legAt = leg.position, footAt = foot.position;
		Util.MoveNodeWithoutAffectChildren(hip, new Vector3(0, 8, 0));
		Near(new Vector3(0, 8, 0), hip.position);
		Near(legAt, leg.position);
		Near(footAt, foot.position);
	}

	[Fact]
	public void TransformPathAndRecursiveWalksFollowTheHierarchy()
	{
		Transform root = Node("model", null, Vector3.zero), body = Node("body", root, Vector3.up);
		Transform arm = Node("arm", body, Vector3.right), hand = Node("hand", arm, Vector3.right), head = Node("head", root, Vector3.up);
		Assert.Equal("body/arm/hand", Util.GetTransformPath(hand));
		Assert.Equal("head", Util.GetTransformPath(head));
		Assert.Equal("model", Util.GetTransformPath(root));

		GameObject[] nodes = (GameObject[])Util.RecursiveGetNodes(root.gameObject).ToBuiltin(typeof(GameObject));
		Assert.Equal(new[] { root, body, arm, hand, head }.Select(t => t.gameObject), nodes);
		Util.RecursiveSetLayer(body.gameObject, 8);
		Assert.Equal(new[] { 0, 8, 8, 8, 0 }, nodes.Select(go => go.layer));
	}

	[Fact]
	public void MoveToAndRotateToReachTheirWorldGoalOverFrames()
	{
		PMDBone host = (PMDBone)new GameObject("host").AddComponent(typeof(PMDBone));
		Transform parent = Node("parent", null, new Vector3(0, 5, 0));
		parent.rotation = Quaternion.Euler(0, 90, 0);
		Transform t = Node("t", parent, Vector3.zero);
		host.StartCoroutine(Util.MoveTo(t, new Vector3(3, 5, 0), 0.5f));
		host.StartCoroutine(Util.RotateTo(t, Quaternion.Euler(0, 0, 90), 0.5f));
		Engine.Step(5);
		Near(new Vector3(1, 5, 0), t.position);
		Same(Quaternion.Euler(0, 0, 30), t.rotation);
		Engine.Step(15);
		Near(new Vector3(3, 5, 0), t.position);
		Same(Quaternion.Euler(0, 0, 90), t.rotation);
		t.position = Vector3.zero;
		Engine.Step(1);
		Near(Vector3.zero, t.position);
	}

	[Fact]
	public void CreateTextureInRegionCopiesTheRegionsPixels()
	{
		Texture2D raw = new Texture2D(5, 3, TextureFormat.RGB24, false);
		raw.SetPixels(Enumerable.Range(0, 15).Select(i => new Color(i % 5, i / 5, 0)).ToArray());
		Texture2D part = Util.CreateTextureInRegion(raw, new Rect(2, 1, 3, 2));
		Color[] got = part.GetPixels();
		Assert.Equal(3, part.width);
		Assert.Equal(new float[] { 2, 3, 4, 2, 3, 4 }, got.Select(c => c.r));
		Assert.Equal(new float[] { 1, 1, 1, 2, 2, 2 }, got.Select(c => c.g));
	}

	[Fact]
	public void ReplaceBoneInSkinnedMeshSwapsTheBoneAndItsBindpose()
	{
		Transform a = Node("a", null, Vector3.right), b = Node("b", null, Vector3.up), to = Node("c", null, new Vector3(2, 3, 0));
		to.rotation = Quaternion.Euler(0, 0, 30);
		SkinnedMeshRenderer smr = (SkinnedMeshRenderer)new GameObject("skin").AddComponent(typeof(SkinnedMeshRenderer));
		smr.bones = new[] { a, b };
		smr.sharedMesh = new Mesh { bindposes = new[] { a.worldToLocalMatrix, b.worldToLocalMatrix } };
		Util.ReplaceBoneInSkinnedMesh(smr, b, to);
		Assert.Same(a, smr.bones[0]);
		Assert.Same(to, smr.bones[1]);
		Matrix4x4[] poses = smr.sharedMesh.bindposes;
		Near(Vector3.zero, poses[0].MultiplyPoint(a.position));
		Near(new Vector3(1, 2, 3), poses[1].MultiplyPoint(to.localToWorldMatrix.MultiplyPoint(new Vector3(1, 2, 3))));
	}

	[Fact]
	public void RemoveBoneFromSkinnedMeshGivesItsWeightToTheOthersOrTheReplacement()
	{
		SkinnedMeshRenderer smr = (SkinnedMeshRenderer)new GameObject("skin").AddComponent(typeof(SkinnedMeshRenderer));
		smr.bones = new[] { Node("hip", null, Vector3.zero), Node("thigh", null, Vector3.zero), Node("skirt", null, Vector3.zero) };
		smr.sharedMesh = new Mesh {
			vertices = new Vector3[2],
			boneWeights = new[] {
				new BoneWeight { boneIndex0 = 2, weight0 = 0.5f, boneIndex1 = 1, weight1 = 0.25f, boneIndex2 = 0, weight2 = 0.25f },
				new BoneWeight { boneIndex0 = 2, weight0 = 1 },
			},
		};
		Util.RemoveBoneFromSkinnedMesh(smr, "skirt", "hip");
		BoneWeight[] w = smr.sharedMesh.boneWeights;
		Assert.Equal(new[] { 0, 0.5f, 0.5f, 0 }, new[] { w[0].weight0, w[0].weight1, w[0].weight2, w[0].weight3 });
		Assert.Equal(0, w[1].boneIndex0);
		Assert.Equal(1, w[1].weight0);
	}

	[Fact]
	public void SaveHashToFileWritesAHashtableLiteral()
	{
		Directory.CreateDirectory(saveDir);
		string file = Path.Combine(saveDir, "prices");
		Util.SaveHashToFile(new Hashtable { { "Hair", 300 }, { "Shoes", "80" } }, file);
		string[] lines = File.ReadAllLines(file + ".txt");
		Assert.Equal(4, lines.Length);
		Assert.Equal("var " + file + ":Hashtable={", lines[0]);
		Assert.Equal(new[] { "\"Hair\":\"300\",", "\"Shoes\":\"80\"," }, lines.Skip(1).Take(2).OrderBy(l => l));
		Assert.Equal("};", lines[3]);
	}
}
