/*
 * Holds one vertex morph. Load reads vertex indices and target positions from a file, FadeIn or
 * FadeOut set the direction and rate, and UpdateMorph, called each frame, blends those vertices of
 * a mesh array toward the targets by the current weight.
 */
using System;
using System.IO;
using UnityEngine;

[Serializable]
public class Morph : ScriptableObject
{
	public string Group;

	public string Name;

	public int[] Indices;

	public Vector3[] Vertices;

	private float scale;

	private float time;

	public virtual void FadeIn(float dura)
	{
		time = 0f;
		scale = 1f / dura;
	}

	public virtual void FadeOut(float dura)
	{
		time = 1f;
		scale = -1f / dura;
	}

	public virtual void Load(string file)
	{
		string[] parts = file.Split('/');
		Group = parts[parts.Length - 2];
		Name = parts[parts.Length - 1];
		int underscore = Name.IndexOf("_");
		if (underscore == -1) {
			UnityEngine.Debug.Log("没有下划线！");
		} else {
			Name = Name.Substring(0, underscore);
		}
		// The file holds an int32 count, then count UInt16 indices, then count x, y, z floats, and
		// x is negated on read.
		BinaryReader binaryReader = new BinaryReader(File.Open(file, FileMode.Open));
		int count = binaryReader.ReadInt32();
		Indices = new int[count];
		Vertices = new Vector3[count];
		for (int i = 0; i < count; i++) {
			Indices[i] = binaryReader.ReadUInt16();
		}
		for (int j = 0; j < count; j++) {
			Vertices[j].x = -binaryReader.ReadSingle();
			Vertices[j].y = binaryReader.ReadSingle();
			Vertices[j].z = binaryReader.ReadSingle();
		}
		binaryReader.Close();
	}

	public virtual bool UpdateMorph(Vector3[] vertices)
	{
		bool result = false;
		// For example, FadeIn(0.5) gives scale 2, so the weight reaches 1 after 0.5 s. The method
		// returns true only when a fade-out drops below 0.
		time += Time.deltaTime * scale;
		if (time > 1f) {
			time = 1f;
		}
		if (time < 0f) {
			time = 0f;
			result = true;
		}
		for (int i = 0; i < Indices.Length; i++) {
			vertices[Indices[i]] = Vector3.Lerp(vertices[Indices[i]], Vertices[i], time);
		}
		return result;
	}
}
