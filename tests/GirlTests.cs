using System.IO;
using UnityEngine;
using Xunit;

public class GirlTests : GameTest
{
	// A morph file as the game reads it: count, the vertex indices, then each vertex's target with x mirrored.
	Morph LoadMorph(string name, int index, Vector3 target)
	{
		string file = Path.Combine(saveDir, "o01_N_Kao", name + "_face.morph");
		Directory.CreateDirectory(Path.GetDirectoryName(file));
		using (BinaryWriter writer = new BinaryWriter(File.Create(file))) {
			writer.Write(1);
			writer.Write((ushort)index);
			writer.Write(-target.x);
			writer.Write(target.y);
			writer.Write(target.z);
		}
		Morph morph = (Morph)ScriptableObject.CreateInstance(typeof(Morph));
		morph.Load(file);
		return morph;
	}

	static Vector3 FaceVertex(int index) =>
		((MeshFilter)GameObject.Find("o01_Kao_mesh").GetComponent(typeof(MeshFilter))).mesh.vertices[index];

	[Fact]
	public void IdleGirlLooksAroundWithinHerLimitsAndChangesMood()
	{
		LoadMorph("Gimon", 2, new Vector3(0, 1, 0));
		StartGame();
		Girl girl = (Girl)GameObject.Find("Manami").GetComponent(typeof(Girl));
		Vector3 head = Vector3.zero;
		for (int frame = 0; frame < 30 * 9 && (girl.time < 1 || head.sqrMagnitude < 0.01f); frame++) {
			Engine.Step(1);
			head = Util.Quaternion2EulerXYZ(girl.head.localRotation);
		}
		Assert.True(head.sqrMagnitude > 0.01f);
		Assert.InRange(head.x, -30.01f, 30.01f);
		Assert.InRange(head.y, -30.01f, 30.01f);
		Assert.Equal(0, head.z, 2);

		girl.SetMood("Gimon");
		Engine.Step(9);
		Assert.Equal(1, FaceVertex(2).y, 4);
		girl.SetMood("Defo");
		Engine.Step(9);
		Assert.Equal(0, FaceVertex(2).y, 4);
		Assert.Equal("Defo", girl.mood);
	}

	[Fact]
	public void MorphsLoadFadeOntoTheFaceAndPlayFromTheirWindow()
	{
		Morph smile = LoadMorph("Egao", 1, new Vector3(2, 0, 0));
		Assert.Equal(new object[] { "o01_N_Kao", "Egao", 1, 2f }, new object[] { smile.Group, smile.Name, smile.Indices[0], smile.Vertices[0].x });
		LoadMorph("Gimon", 3, new Vector3(0, 0, 4));
		Game game = StartGame();
		game.gameObject.AddComponent<GUIMorph>();
		Engine.Step(10);
		Assert.EndsWith("[返回] [收起]\n[Egao]\n[Gimon]", Engine.ScreenText);
		Engine.Click("Egao");
		Engine.Step(4);
		Assert.InRange(FaceVertex(1).x, 0.1f, 1.9f);
		Engine.Step(6);
		Assert.Equal(2, FaceVertex(1).x, 4);
		Engine.Click("Gimon");
		Engine.Step(20);
		Assert.Equal(0, FaceVertex(1).x, 4);
		Assert.Equal(4, FaceVertex(3).z, 4);
	}
}
