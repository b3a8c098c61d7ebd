// Stand-in for Unity's meshes, renderers and physics components (Mesh, MeshFilter, Renderer, MeshRenderer,
// SkinnedMeshRenderer, BoneWeight, Rigidbody, Joint, ConfigurableJoint, Cloth, SkinnedCloth): they hold their
// values; nothing is rendered or simulated.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public class Mesh : Object
	{
		Vector3[] vertexArray = new Vector3[0];
		Matrix4x4[] bindposeArray = new Matrix4x4[0];
		BoneWeight[] weightArray = new BoneWeight[0];

		// Like Unity's, the arrays are copied in and out.
		public Vector3[] vertices { get => (Vector3[])vertexArray.Clone(); set => vertexArray = (Vector3[])value.Clone(); }
		public Matrix4x4[] bindposes { get => (Matrix4x4[])bindposeArray.Clone(); set => bindposeArray = (Matrix4x4[])value.Clone(); }
		public BoneWeight[] boneWeights { get => (BoneWeight[])weightArray.Clone(); set => weightArray = (BoneWeight[])value.Clone(); }
		public int vertexCount => vertexArray.Length;
	}

	public class MeshFilter : Component
	{
		Mesh instance;
		public Mesh sharedMesh { get; set; }

		// This filter's own copy of the shared mesh, made on first use.
		public Mesh mesh
		{
			get
			{
				if (instance == null) {
					instance = (Mesh)sharedMesh.Copy();
					instance.vertices = sharedMesh.vertices;
				}
				return instance;
			}
		}
	}

	public class Renderer : Component
	{
		Material shared;
		bool instanced;

		public bool enabled { get; set; } = true;

		public Material material
		{
			get
			{
				if (!instanced && shared != null) {
					shared = shared.Instance();
					instanced = true;
				}
				return shared;
			}
			set { shared = value; instanced = false; }
		}
	}

	public class MeshRenderer : Renderer
	{
	}

	public class SkinnedMeshRenderer : Renderer
	{
		Transform[] boneArray = new Transform[0];

		public Transform[] bones { get => (Transform[])boneArray.Clone(); set => boneArray = (Transform[])value.Clone(); }
		public Mesh sharedMesh { get; set; }
		public bool updateWhenOffscreen { get; set; }

		// After Instantiate, the bones are the copies of the original's.
		internal void Remap(Dictionary<Object, Object> map) =>
			bones = bones.Select(b => b != null && map.TryGetValue(b, out Object copy) ? (Transform)copy : b).ToArray();
	}

	public struct BoneWeight
	{
		public int boneIndex0 { get; set; }
		public int boneIndex1 { get; set; }
		public int boneIndex2 { get; set; }
		public int boneIndex3 { get; set; }
		public float weight0 { get; set; }
		public float weight1 { get; set; }
		public float weight2 { get; set; }
		public float weight3 { get; set; }
	}

	public class Rigidbody : Component
	{
		public bool isKinematic { get; set; }
	}

	public enum ConfigurableJointMotion { Locked, Limited }

	public struct SoftJointLimit
	{
		public float limit { get; set; }
		public float spring { get; set; }
		public float damper { get; set; }
		public float bounciness { get; set; }
	}

	public class Joint : Component
	{
		public Vector3 axis { get; set; }
		public Rigidbody connectedBody { get; set; }
	}

	public class ConfigurableJoint : Joint
	{
		public Vector3 secondaryAxis { get; set; }
		public ConfigurableJointMotion xMotion { get; set; }
		public ConfigurableJointMotion yMotion { get; set; }
		public ConfigurableJointMotion zMotion { get; set; }
		public ConfigurableJointMotion angularXMotion { get; set; }
		public ConfigurableJointMotion angularYMotion { get; set; }
		public ConfigurableJointMotion angularZMotion { get; set; }
		public SoftJointLimit lowAngularXLimit { get; set; }
		public SoftJointLimit highAngularXLimit { get; set; }
		public SoftJointLimit angularYLimit { get; set; }
		public SoftJointLimit angularZLimit { get; set; }
	}

	public struct ClothSkinningCoefficient
	{
		public float maxDistance;
		public float maxDistanceBias;
		public float collisionSphereRadius;
		public float collisionSphereDistance;
	}

	/// <summary>
	/// The vertices are always the skinned mesh's own data and never move, while Unity's
	/// Cloth.vertices gives the simulated positions.
	/// </summary>
	public class Cloth : Component
	{
		public float bendingStiffness { get; set; }
		public float stretchingStiffness { get; set; }

		// The cloth's vertices are those of the skinned mesh on the same object.
		public Vector3[] vertices => ((SkinnedMeshRenderer)GetComponent(typeof(SkinnedMeshRenderer))).sharedMesh.vertices;
	}

	public class SkinnedCloth : Cloth
	{
		public ClothSkinningCoefficient[] coefficients { get; set; }
	}
}
