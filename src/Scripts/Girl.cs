/*
 * Builds and animates a character rig at runtime. Start gives the chest and hair bones spring
 * joints, loads the face, hair, suit and shoe assets from Resources and places them under the head
 * bone or SCENE_ROOT, wires IK and roll constraints into Anim, then starts idle behaviour. While
 * idle, LookAt_Loop picks gaze targets, LookAt plans clamped head and eye rotations, and
 * LateUpdate slerps toward them through the shared time field. Update credits EP from a stored
 * timestamp, and OnEPChanged maps the EP ratio onto material specular and alpha. Mood and blink
 * morphs go through the MorphManager that SetFace adds.
 */
using System;
using System.Collections;
using UnityEngine;

using Array = UnityScript.Lang.Array;

/// <summary>
/// Many steps look up bones with GameObject.Find by fixed names. Those names must exist and be
/// unique in the scene, because reading .transform on a null result throws.
/// </summary>
[Serializable()]
public class Girl : MonoBehaviour
{
    /// <summary>
    /// SetHair refills this on every call with each hair material whose render queue it offset.
    /// </summary>
    public Array hairMaterials;
    public String baseMorph;
    /// <summary>
    /// Gaze interpolation parameter. BeginIdle and LookAt_Loop reset it to 0, and LateUpdate
    /// advances it. LookAt_Loop waits until it reaches 1 before planning the next gaze.
    /// </summary>
    public float time;
    public Transform head;
    public Transform eyeL;
    public Transform eyeR;
    /// <summary>
    /// Start and end poses of the current gaze transition. LookAt copies the previous end into
    /// start, so each transition begins where the last one was planned to finish.
    /// </summary>
    public Quaternion startLeftEye;
    public Quaternion startRightEye;
    public Quaternion startHead;
    public Quaternion endLeftEye;
    public Quaternion endRightEye;
    public Quaternion endHead;
    /// <summary>
    /// SetMood compares against this to skip restarting the same morph. Wink_Loop appends "00" to
    /// it to name the blink morph.
    /// </summary>
    public String mood = "Defo";

    /// <summary>
    /// Links go to its parent with a ConfigurableJoint. Linear motion is always locked. Each
    /// angular axis whose letter appears in which is Limited with a zero-degree soft limit, so its
    /// spring pulls the bone back to rest; the other axes are locked. A parent without a Rigidbody
    /// gets a kinematic one. Example: which "XZ" limits X and Z and locks Y.
    /// </summary>
    public virtual ConfigurableJoint AddJointToParent(GameObject go, String which, float spring, float springXHigh)
    {
        // Throws if go has no parent.
        GameObject parent = go.transform.parent.gameObject;
        Rigidbody rb = go.GetComponent("Rigidbody") as Rigidbody;
        if (!rb)
        {
            rb = go.AddComponent("Rigidbody") as Rigidbody;
        }
        Rigidbody connectedBody = parent.GetComponent("Rigidbody") as Rigidbody;
        if (!connectedBody)
        {
            connectedBody = parent.AddComponent("Rigidbody") as Rigidbody;
            connectedBody.isKinematic = true;
        }
        ConfigurableJoint joint = (ConfigurableJoint)go.AddComponent("ConfigurableJoint");
        joint.connectedBody = connectedBody;
        joint.xMotion = ConfigurableJointMotion.Locked;
        joint.yMotion = ConfigurableJointMotion.Locked;
        joint.zMotion = ConfigurableJointMotion.Locked;
        // The letter match is a case-sensitive substring search, so "xy" would lock every angular
        // axis.
        if ((which.IndexOf("X")) != -1)
        {
            joint.angularXMotion = ConfigurableJointMotion.Limited;
            // SoftJointLimit is a struct: it must be copied out, edited and assigned back, or the
            // change is lost.
            SoftJointLimit lowX = joint.lowAngularXLimit;
            lowX.limit = 0;
            lowX.spring = spring;
            lowX.damper = 0;
            lowX.bounciness = 0;
            joint.lowAngularXLimit = lowX;
            SoftJointLimit highX = joint.highAngularXLimit;
            highX.limit = 0;
            // Only the high X limit uses springXHigh. SetupHairJoints passes 0 here, while
            // SetupBodyJoints passes the same value as spring.
            highX.spring = springXHigh;
            highX.damper = 0;
            highX.bounciness = 0;
            joint.highAngularXLimit = highX;
        }
        else
        {
            joint.angularXMotion = ConfigurableJointMotion.Locked;
        }
        if ((which.IndexOf("Y")) != -1)
        {
            joint.angularYMotion = ConfigurableJointMotion.Limited;
            SoftJointLimit limitY = joint.angularYLimit;
            limitY.limit = 0;
            limitY.spring = spring;
            limitY.damper = 0;
            limitY.bounciness = 0;
            joint.angularYLimit = limitY;
        }
        else
        {
            joint.angularYMotion = ConfigurableJointMotion.Locked;
        }
        if ((which.IndexOf("Z")) != -1)
        {
            joint.angularZMotion = ConfigurableJointMotion.Limited;
            SoftJointLimit limitZ = joint.angularZLimit;
            limitZ.limit = 0;
            limitZ.spring = spring;
            limitZ.damper = 0;
            limitZ.bounciness = 0;
            joint.angularZLimit = limitZ;
        }
        else
        {
            joint.angularZMotion = ConfigurableJointMotion.Locked;
        }
        // Runs after the joint is configured. From here on the joint, not the transform hierarchy,
        // ties go to its old parent.
        go.transform.parent = null;

        return joint;
    }

    /// <summary>
    /// Turns t and every descendant into a chain of joints, each hanging from its former parent.
    /// When hair is one of the four recognised values, each joint's primary axis is set to a fixed
    /// world direction and its secondary axis to world up. Both are converted into the bone's local
    /// space. Any other non-empty value keeps the default axes.
    /// </summary>
    public virtual void StartJointFrom(Transform t, String which, float spring, float springXHigh, String hair)
    {
        ConfigurableJoint joint = AddJointToParent(t.gameObject, which, spring, springXHigh);
        if (!String.IsNullOrEmpty(hair))
        {
            // Example: "前", which SetupHairJoints picks for a strand at x exactly 0 with z above
            // 0, makes the primary axis world -X.
            if (hair == "前")
            {
                joint.axis = t.InverseTransformDirection(new Vector3(-1, 0f, 0f));
                joint.secondaryAxis = t.InverseTransformDirection(new Vector3(0f, 1, 0f));
            }
            else if (hair == "后")
            {
                joint.axis = t.InverseTransformDirection(new Vector3(1, 0f, 0f));
                joint.secondaryAxis = t.InverseTransformDirection(new Vector3(0f, 1, 0f));
            }
            else if (hair == "左")
            {
                joint.axis = t.InverseTransformDirection(new Vector3(0f, 0f, -1));
                joint.secondaryAxis = t.InverseTransformDirection(new Vector3(0f, 1, 0f));
            }
            else if (hair == "右")
            {
                joint.axis = t.InverseTransformDirection(new Vector3(0f, 0f, 1));
                joint.secondaryAxis = t.InverseTransformDirection(new Vector3(0f, 1, 0f));
            }
        }
        // The children are copied into a new Array before recursing. Each recursive call unparents
        // its child from t, which would otherwise change the child list while it is being
        // iterated.
        foreach (Transform child in new Array(t))
        {
            this.StartJointFrom(child, which, spring, springXHigh, hair);
        }
    }

    /// <summary>
    /// Rebinds a skinned mesh to bones in the scene. Each bone is replaced by the scene object
    /// found with its name cut at the first " 1"; for example, "o01_J_Hip 1" becomes "o01_J_Hip".
    /// Bone order is kept, and the mesh's weights index into it. GameObject.Find takes the first
    /// match, and a missing name throws.
    /// </summary>
    public virtual void AssignBones(SkinnedMeshRenderer smr)
    {
        // The mesh now moves with bones outside its own hierarchy, so it is kept updated even when
        // judged off-screen.
        smr.updateWhenOffscreen = true;
        Array bones = new Array();
        foreach (Transform bone in smr.bones)
        {
            String boneName = null;
            int suffix = bone.name.IndexOf(" 1");
            if (suffix != -1)
            {
                boneName = bone.name.Substring(0, suffix);
            }
            else
            {
                boneName = bone.name;
            }
            bones.Add(GameObject.Find(boneName).transform);
        }
        // smr.bones takes a built-in Transform[], so the UnityScript Array is converted before
        // assignment.
        smr.bones = (Transform[])bones.ToBuiltin(typeof(Transform));
    }

    /// <summary>
    /// Depth-first walk that rebinds every SkinnedMeshRenderer under node, node included.
    /// </summary>
    public virtual void RecursiveAssignBones(Transform node)
    {
        SkinnedMeshRenderer smr = (SkinnedMeshRenderer)node.GetComponent(typeof(SkinnedMeshRenderer));
        if (smr)
        {
            this.AssignBones(smr);
        }
        foreach (Transform child in node)
        {
            this.RecursiveAssignBones(child);
        }
    }

    /// <summary>
    /// Offsets the render queue of each hair material from its parent's name, appends the material
    /// to array, and recurses. The name from index 6 on is scanned backwards: each 'u' or 'U' adds
    /// 1 to upCount, and the last digit in the name gives digit = value + 1. The queue gains 32 -
    /// (8 * upCount - digit). Example: "U2u" gives upCount 2 and digit 3, so the queue gains 32 -
    /// 13 = 19.
    /// </summary>
    public virtual void RecursiveSetRenderQueueForHair(Transform node, Array array)
    {
        MeshRenderer meshRenderer = (MeshRenderer)node.GetComponent(typeof(MeshRenderer));
        SkinnedMeshRenderer skinnedRenderer = (SkinnedMeshRenderer)node.GetComponent(typeof(SkinnedMeshRenderer));
        Material mat = null;
        if (meshRenderer)
        {
            // Reading .material gives this renderer its own material instance, so the queue change
            // does not touch the shared asset.
            mat = meshRenderer.material;
        }
        if (skinnedRenderer)
        {
            // If a node has both renderer types, the skinned renderer's material is used.
            mat = skinnedRenderer.material;
        }
        if (mat)
        {
            // The parent's name must be at least 6 characters long, or Substring throws. A name of
            // exactly 6 characters gives an empty suffix and an offset of +32.
            String suffix = node.parent.name.Substring(6);
            int upCount = 0;
            int digit = 0;
            for (int it = suffix.Length - 1; it >= 0; it--)
            {
                char c = suffix[it];
                if (c == 'u' || c == 'U')
                {
                    upCount += 1;
                }
                if (digit == 0 && c >= '0' && c <= '9')
                {
                    digit = c - '0' + 1;
                }
            }
            mat.renderQueue = mat.renderQueue + 32 - (upCount * 8 - digit);
            array.Add(mat);
        }
        foreach (Transform child in node)
        {
            this.RecursiveSetRenderQueueForHair(child, array);
        }
    }

    /// <summary>
    /// Both chest chains get X and Y limited with spring 1000 on every limit. AddJointToParent
    /// leaves these bones at scene root, so the root sweep in SetHair deliberately spares
    /// "o01_J_Mune" names.
    /// </summary>
    public virtual void SetupBodyJoints()
    {
        Transform chestL = GameObject.Find("o01_J_Mune02_L").transform;
        Transform chestR = GameObject.Find("o01_J_Mune02_R").transform;
        StartJointFrom(chestL, "XY", 1000, 1000, null);
        StartJointFrom(chestR, "XY", 1000, 1000, null);
    }

    /// <summary>
    /// Children of o01_N_Kami whose names contain "o01_J" are classified by local position. Each of
    /// their children, with its descendants, becomes a chain with X and Z limited, spring 500 and
    /// no high-X spring. The classified bone itself gets no joint and stays under the head.
    /// </summary>
    public virtual void SetupHairJoints(Transform headBone)
    {
        Transform top = headBone.Find("o01_N_Kami");
        foreach (Transform l0 in top)
        {
            if ((l0.name.IndexOf("o01_J")) != -1)
            {
                String which = null;
                // The z test applies only when x is exactly zero. Example: x 0 and z 0.3 gives
                // "前", x 0 and z 0 gives "后", and x -0.01 gives "左" whatever z is.
                if (l0.localPosition.x == 0)
                {
                    if (l0.localPosition.z > 0)
                    {
                        which = "前";
                    }
                    else
                    {
                        which = "后";
                    }
                }
                else
                {
                    if (l0.localPosition.x > 0)
                    {
                        which = "右";
                    }
                    else
                    {
                        which = "左";
                    }
                }
                // The children are copied first because setting up each joint unparents l1 from
                // l0.
                foreach (Transform l1 in new Array(l0))
                {
                    this.StartJointFrom(l1, "XZ", 500, 0, which);
                }
            }
        }
    }

    /// <summary>
    /// Adds SkinnedCloth to go and sets per-vertex coefficients from height. With t = (ymax - y) /
    /// (ymax - ymin), t is 0 at the top vertex and 1 at the bottom. maxDistance is t, the sphere
    /// radius is 5t, and the sphere distance falls from 0 to -0.1 over the top tenth, where Lerp
    /// clamps t*10. Example: t 0.05 gives distance -0.05, radius 0.25 and maxDistance 0.05.
    /// </summary>
    public virtual void AddSkinCloth(GameObject go)
    {
        SkinnedCloth c = (SkinnedCloth)go.AddComponent(typeof(SkinnedCloth));
        // ClothSkinningCoefficient is a struct, so the fields of coef[i] can be written in place.
        // The array is then assigned to c.coefficients as a whole.
        ClothSkinningCoefficient[] coef = new ClothSkinningCoefficient[(c.vertices).Length];
        float ymin = 999;
        float ymax = -999;
        int i = 0;
        while (i < (c.vertices).Length)
        {
            if (ymin > c.vertices[i].y)
            {
                ymin = c.vertices[i].y;
            }
            if (ymax < c.vertices[i].y)
            {
                ymax = c.vertices[i].y;
            }
            i += 1;
        }
        i = 0;
        while (i < (c.vertices).Length)
        {
            float length = (ymax - c.vertices[i].y) / (ymax - ymin);
            coef[i].collisionSphereDistance = Mathf.Lerp(0, -0.1f, length * 10);
            coef[i].collisionSphereRadius = 5 * length;
            coef[i].maxDistanceBias = 0;
            coef[i].maxDistance = length;
            i += 1;
        }
        c.bendingStiffness = 0.75f;
        c.stretchingStiffness = 0.75f;
        c.coefficients = coef;
        // Reads the hash code of the first signature of the running Android package, and quits the
        // application when it differs from the fixed value. This happens after the cloth is
        // configured, on every call.
        AndroidJavaObject currentActivity = Util.GetMainActivity();
        AndroidJavaObject pm = currentActivity.Call<AndroidJavaObject>("getPackageManager");
        String packageName = currentActivity.Call<String>("getPackageName");
        AndroidJavaObject info = pm.Call<AndroidJavaObject>("getPackageInfo", new object[]{packageName, 64});
        AndroidJavaObject[] signatures = info.Get<AndroidJavaObject[]>("signatures");
        int sgn = signatures[0].Call<int>("hashCode");
        if ((sgn) != -2070501026)
        {
            Application.Quit();
        }
    }

    /// <summary>
    /// Loads the face prefab and moves its o01_N_Kao node under this character's head bone. It then
    /// destroys the rest of the loaded copy and hands the face to a new MorphManager. The face is
    /// reparented before Destroy so that it is not destroyed with its old root.
    /// </summary>
    public virtual void SetFace()
    {
        GameObject faceGo = (GameObject)UnityEngine.Object.Instantiate(Resources.Load("Face/meshes0"));
        Transform face = faceGo.transform.Find("SCENE_ROOT/o01_N_Kao");
        face.parent = this.gameObject.transform.Find("SCENE_ROOT/o01_N_Body/o01_J_Hip/o01_J_Spin01/o01_J_Spin02/o01_J_Spin03/o01_J_Spin04/o01_J_Neck/o01_J_Head");
        UnityEngine.Object.Destroy(faceGo);
        MorphManager mm = (MorphManager)this.gameObject.AddComponent("MorphManager");
        mm.Initialize(face);
    }

    /// <summary>
    /// Replaces the hair. It removes the current o01_N_Kami and destroys every root-level object
    /// whose name contains "o01_" but not "o01_J_Mune", which includes strands left at root by
    /// earlier joint setup. It then loads the named hair, aligns it under the head bone, offsets
    /// its render queues and gives its strands joints.
    /// </summary>
    public virtual void SetHair(String name)
    {
        GameObject hairOld = GameObject.Find("o01_N_Kami");
        if (hairOld)
        {
            // Destroy is deferred to the end of the frame. Detaching now ensures that the later
            // headBone.Find("o01_N_Kami") in SetupHairJoints finds the new hair, not the old one.
            hairOld.transform.parent = null;
            UnityEngine.Object.Destroy(hairOld);
        }
        UnityEngine.Object[] objects = UnityEngine.Object.FindObjectsOfType(typeof(GameObject));
        for (int index = 0; index < objects.Length; index++)
        {
            GameObject go = (GameObject)objects[index];
            if (go.transform.parent == null && (go.name.IndexOf("o01_")) != -1 && (go.name.IndexOf("o01_J_Mune")) == -1)
            {
                UnityEngine.Object.Destroy(go);
            }
        }
        GameObject hairGo = (GameObject)UnityEngine.Object.Instantiate(Resources.Load("Hair/" + name + "/meshes0"));
        Transform hair = hairGo.transform.Find("SCENE_ROOT/o01_N_Kami");
        Transform bone = this.gameObject.transform.Find("SCENE_ROOT/o01_N_Body/o01_J_Hip/o01_J_Spin01/o01_J_Spin02/o01_J_Spin03/o01_J_Spin04/o01_J_Neck/o01_J_Head");
        // The hair root goes through Util with a fixed offset, then is snapped to the head bone's
        // origin with identity rotation.
        Util.MoveNodeWithoutAffectChildren(hair, new Vector3(0f, 17.55843f, 0.50626f));
        hair.parent = bone;
        hair.localPosition = Vector3.zero;
        hair.localRotation = Quaternion.identity;
        this.hairMaterials = new Array();
        RecursiveSetRenderQueueForHair(hair, this.hairMaterials);
        SetupHairJoints(bone);
        // Destroying the loaded root last leaves the hair, which now lives under the head.
        UnityEngine.Object.Destroy(hairGo);
    }

    /// <summary>
    /// Falls back to the Body/body texture when Body/&lt;name&gt; does not exist. The shared
    /// material asset is edited, so every renderer using it changes.
    /// </summary>
    public virtual void SetBody(String name)
    {
        Material mat = (Material)Resources.Load("Body/Materials/body");
        Texture baseBody = (Texture)Resources.Load("Body/body");
        Texture newBody = (Texture)Resources.Load("Body/" + name);
        mat.mainTexture = (newBody) ? newBody : baseBody;
    }

    /// <summary>
    /// No fallback here: a missing Cloth/&lt;name&gt; texture leaves mainTexture null.
    /// </summary>
    public virtual void SetCloth(String name)
    {
        Material mat = (Material)Resources.Load("Body/Materials/mizugi01");
        mat.mainTexture = (Texture)Resources.Load("Cloth/" + name);
    }

    /// <summary>
    /// When Skirt/&lt;name&gt; does not exist, the Pareo renderer is hidden instead of its texture
    /// being cleared.
    /// </summary>
    public virtual void SetSkirt(String name)
    {
        Material mat = (Material)Resources.Load("Body/Materials/pareo");
        SkinnedMeshRenderer smr = (SkinnedMeshRenderer)GameObject.Find("Pareo").GetComponent(typeof(SkinnedMeshRenderer));
        Texture tex = (Texture)Resources.Load("Skirt/" + name);
        if (tex)
        {
            smr.enabled = true;
            mat.mainTexture = tex;
        }
        else
        {
            smr.enabled = false;
        }
    }

    /// <summary>
    /// Destroys the old o01_N_Shoes and, if Shoes/&lt;name&gt;/meshes0 exists, instantiates it.
    /// Every object in it carrying a SkinnedMeshRenderer moves under a new o01_N_Shoes node under
    /// SCENE_ROOT, the rest of the instance is destroyed, and the meshes are rebound to body bones
    /// by name. An unknown name leaves no shoes.
    /// </summary>
    public virtual void SetShoe(String name)
    {
        GameObject shoOld = GameObject.Find("o01_N_Shoes");
        if (shoOld)
        {
            UnityEngine.Object.Destroy(shoOld);
        }
        GameObject prefab = (GameObject)Resources.Load("Shoes/" + name + "/meshes0");
        if (prefab)
        {
            GameObject shoNew = (GameObject)UnityEngine.Object.Instantiate(prefab);
            Array node_list = Util.RecursiveGetNodes(shoNew);
            Transform shoBone = new GameObject("o01_N_Shoes").transform;
            foreach (GameObject itm in node_list)
            {
                if (itm.GetComponent(typeof(SkinnedMeshRenderer)))
                {
                    itm.transform.parent = shoBone;
                }
            }
            shoBone.parent = this.transform.Find("SCENE_ROOT");
            UnityEngine.Object.Destroy(shoNew);
            RecursiveAssignBones(shoBone);
        }
    }

    /// <summary>
    /// One name selects the body, cloth and skirt textures together.
    /// </summary>
    public virtual void SetSuit(String name)
    {
        this.SetBody(name);
        this.SetCloth(name);
        this.SetSkirt(name);
    }

    /// <summary>
    /// Maps an EP ratio, normally 0 to 1, onto appearance. Body and face specular grey is 1 - ep,
    /// and the hoho material's alpha is set to the same value. Example: ep 0.25 gives specular 0.75
    /// and alpha 0.75, and ep 1 gives 0 for both. These edits change shared material assets.
    /// </summary>
    public virtual void OnEPChanged(float ep)
    {
        Material body = (Material)Resources.Load("Body/Materials/body");
        Material face = (Material)Resources.Load("Face/Materials/face");
        Material hoho = (Material)Resources.Load("Face/Materials/hoho");
        float spec = 1 - ep;
        body.SetColor("_SpecColor", new Color(spec, spec, spec));
        face.SetColor("_SpecColor", new Color(spec, spec, spec));
        Color hohoColor = hoho.color;
        hohoColor.a = spec;
        hoho.color = hohoColor;
    }

    /// <summary>
    /// Wires Anim. It creates foot and toe IK targets at the current foot and toe positions, with
    /// each toe target parented to its foot target. Foot IK drives leg and upper leg, and toe IK
    /// drives the foot. Roll constraints pair twist bones for arms and upper legs at weight 1 and
    /// elbows at 0.5.
    /// </summary>
    public virtual void SetupAnim()
    {
        Anim anim = (Anim)this.gameObject.AddComponent(typeof(Anim));
        Transform hip = GameObject.Find("o01_J_Hip").transform;
        Util.MoveNodeWithoutAffectChildren(hip, new Vector3(0, 8, 0));
        Transform footIkL = new GameObject("o01_J_FootIK_L").transform;
        Transform footIkR = new GameObject("o01_J_FootIK_R").transform;
        Transform toesIkL = new GameObject("o01_J_ToesIK_L").transform;
        Transform toesIkR = new GameObject("o01_J_ToesIK_R").transform;
        Transform footL = GameObject.Find("o01_J_Foot01_L").transform;
        Transform footR = GameObject.Find("o01_J_Foot01_R").transform;
        Transform toesL = GameObject.Find("o01_J_Toes_L").transform;
        Transform toesR = GameObject.Find("o01_J_Toes_R").transform;
        footIkL.parent = this.transform;
        footIkR.parent = this.transform;
        toesIkL.parent = footIkL;
        toesIkR.parent = footIkR;
        // Targets are placed after parenting so that their world positions match the feet at setup
        // time.
        footIkL.position = footL.position;
        footIkR.position = footR.position;
        toesIkL.position = toesL.position;
        toesIkR.position = toesR.position;
        // The targets are looked up again by name, which gives the local variables only while
        // those names are unique.
        anim.AddIK(footL, GameObject.Find("o01_J_FootIK_L").transform, new Array(new Transform[]{GameObject.Find("o01_J_Leg_L").transform, GameObject.Find("o01_J_UpLeg01_L").transform}), 40, 0.5f);
        anim.AddIK(footR, GameObject.Find("o01_J_FootIK_R").transform, new Array(new Transform[]{GameObject.Find("o01_J_Leg_R").transform, GameObject.Find("o01_J_UpLeg01_R").transform}), 40, 0.5f);
        anim.AddIK(toesL, GameObject.Find("o01_J_ToesIK_L").transform, new Array(new Transform[]{GameObject.Find("o01_J_Foot01_L").transform}), 0, 1);
        anim.AddIK(toesR, GameObject.Find("o01_J_ToesIK_R").transform, new Array(new Transform[]{GameObject.Find("o01_J_Foot01_R").transform}), 0, 1);
        anim.AddRoll(GameObject.Find("o01_J_Arm02_L").transform, GameObject.Find("o01_J_Arm01_L").transform, 1);
        anim.AddRoll(GameObject.Find("o01_J_Arm02_R").transform, GameObject.Find("o01_J_Arm01_R").transform, 1);
        anim.AddRoll(GameObject.Find("o01_J_UpLeg02_L").transform, GameObject.Find("o01_J_UpLeg01_L").transform, 1);
        anim.AddRoll(GameObject.Find("o01_J_UpLeg02_R").transform, GameObject.Find("o01_J_UpLeg01_R").transform, 1);
        anim.AddRoll(GameObject.Find("o01_J_Hiji02_L").transform, GameObject.Find("o01_J_Hiji01_L").transform, 0.5f);
        anim.AddRoll(GameObject.Find("o01_J_Hiji02_R").transform, GameObject.Find("o01_J_Hiji01_R").transform, 0.5f);
        // Covers the active skinned meshes under this object, including hair placed under the head
        // bone by SetHair.
        foreach (SkinnedMeshRenderer item in this.GetComponentsInChildren(typeof(SkinnedMeshRenderer)))
        {
            item.updateWhenOffscreen = true;
        }
    }

    /// <summary>
    /// Order matters. SetFace adds the MorphManager that SetMood and Wink_Loop use, and SetupAnim
    /// adds the Anim that BeginIdle reads. The head and eyes must be found before BeginIdle starts
    /// the gaze loop. DB supplies the hair, suit and shoe ids.
    /// </summary>
    public virtual void Start()
    {
        this.SetupBodyJoints();
        GameObject pareo = GameObject.Find("Pareo");
        SkinnedMeshRenderer smr = (SkinnedMeshRenderer)pareo.GetComponent(typeof(SkinnedMeshRenderer));
        smr.material = (Material)Resources.Load("Body/Materials/pareo");
        this.AddSkinCloth(pareo);
        this.SetFace();
        this.SetHair(DB.hair.id);
        this.SetSuit(DB.suit.id);
        this.SetShoe(DB.shoe.id);
        this.SetupAnim();
        // Full EP is applied first, then BeginIdle applies the stored ratio.
        this.OnEPChanged(1);
        this.head = GameObject.Find("o01_J_Head").transform;
        this.eyeL = GameObject.Find("o01_N_Me_L").transform;
        this.eyeR = GameObject.Find("o01_N_Me_R").transform;
        this.BeginIdle();
        StartCoroutine(Wink_Loop());
    }

    /// <summary>
    /// Credits one EP per whole minute since the saved "Time" stamp. The stamp advances only by the
    /// minutes credited, so leftover seconds carry over. Example: stamp 10:00:00 and now 10:02:40
    /// give 2 minutes, a new stamp of 10:02:00 and EP + 2, capped at DB.MaxEP(LV). DateTime.Parse
    /// runs every frame and throws if the stored value is unparsable.
    /// </summary>
    public virtual void Update()
    {
        DateTime lastTime = DateTime.Parse(EncryptedPlayerPrefs.GetString("Time"));
        TimeSpan interval = DateTime.Now.Subtract(lastTime);
        // A negative interval, from the clock moving back, floors to a negative number and credits
        // nothing.
        int minutes = (int) Mathf.Floor(((float) interval.TotalMinutes));
        if (minutes > 0)
        {
            lastTime = lastTime.Add(new TimeSpan(0, minutes, 0));
            EncryptedPlayerPrefs.SetString("Time", lastTime.ToString());
            int level = EncryptedPlayerPrefs.GetInt("LV");
            int ep = EncryptedPlayerPrefs.GetInt("EP") + minutes;
            int max = DB.MaxEP(level);
            if (ep > max)
            {
                ep = max;
            }
            // Multiplying by 1f makes the division floating-point. Integer division would give 0
            // for any ep below max.
            this.OnEPChanged(1f * ep / max);
            EncryptedPlayerPrefs.SetInt("EP", ep);
        }
    }

    /// <summary>
    /// Start and end poses are set equal, so LateUpdate holds still until LookAt runs. LookAt_Loop
    /// is started by string name so that EndIdle can stop it. Example: EP 15 with max 100 gives
    /// 0.15, which is below 0.2, so the mood becomes "EroB".
    /// </summary>
    public virtual void BeginIdle()
    {
        this.time = 0;
        this.startLeftEye = Util.Euler2QuaternionXYZ(new Vector3(-1, 2.5f, 0f));
        this.startRightEye = Util.Euler2QuaternionXYZ(new Vector3(-1, -2.5f, 0f));
        this.startHead = Quaternion.identity;
        this.endLeftEye = this.startLeftEye;
        this.endRightEye = this.startRightEye;
        this.endHead = this.startHead;
        Anim anim = (Anim)this.gameObject.GetComponent(typeof(Anim));
        anim.Clip = Resources.Load("Animation/Idle");
        StartCoroutine("LookAt_Loop");
        float ep = 1f * EncryptedPlayerPrefs.GetInt("EP") / DB.MaxEP(EncryptedPlayerPrefs.GetInt("LV"));
        this.OnEPChanged(ep);
        if ((ep) >= 0.2f)
        {
            this.SetMood("Defo");
        }
        else
        {
            this.SetMood("EroB");
        }
    }

    /// <summary>
    /// Stops the gaze loop and snaps the head and eyes to BeginIdle's rest rotations.
    /// </summary>
    public virtual void EndIdle()
    {
        StopCoroutine("LookAt_Loop");
        this.SetMood("Defo");
        this.head.localRotation = Quaternion.identity;
        this.eyeL.localRotation = Util.Euler2QuaternionXYZ(new Vector3(-1, 2.5f, 0f));
        this.eyeR.localRotation = Util.Euler2QuaternionXYZ(new Vector3(-1, -2.5f, 0f));
    }

    /// <summary>
    /// Morphs are faded over 0.25 s only when the name changes. The field is updated either way, so
    /// the next blink in Wink_Loop uses the new mood.
    /// </summary>
    public virtual void SetMood(String name)
    {
        MorphManager mgr = (MorphManager)this.gameObject.GetComponent(typeof(MorphManager));
        if ((this.mood) != (name))
        {
            mgr.StartCoroutine_Auto(mgr.Stop(this.mood, "09", 0.25f));
            mgr.StartCoroutine_Auto(mgr.Play(name, "09", 0.25f));
        }
        this.mood = name;
    }

    /// <summary>
    /// Plans a gaze toward a world point. The point, lowered by 0.9, gives head angles clamped to
    /// ±30 on X and Y. The eyes are aimed from the head's planned end pose: the two eye rays are
    /// summed into one direction and clamped to ±4 on X and ±8 on Y. Each eye is then offset by -5
    /// on X and ±2.5 on Y.
    /// </summary>
    public virtual void LookAt(Vector3 target)
    {
        this.startHead = this.endHead;
        this.startLeftEye = this.endLeftEye;
        this.startRightEye = this.endRightEye;
        Vector3 ray = this.head.parent.InverseTransformPoint(target + new Vector3(0, -0.9f, 0f) - this.head.localPosition);
        Vector3 eulerRoot = Util.Quaternion2EulerXYZ(Quaternion.LookRotation(ray));
        eulerRoot.x = Mathf.Clamp(eulerRoot.x, -30, 30);
        eulerRoot.y = Mathf.Clamp(eulerRoot.y, -30, 30);
        this.endHead = Util.Euler2QuaternionXYZ(new Vector3(eulerRoot.x, eulerRoot.y, 0f));
        // headMtx is the head's future world matrix: the parent's current matrix combined with
        // endHead. The eyes are therefore aimed from where the head will end up.
        Matrix4x4 headMtx = head.parent.localToWorldMatrix * Matrix4x4.TRS(head.localPosition, this.endHead, new Vector3(1, 1, 1));
        Vector3 targetL = headMtx.inverse.MultiplyPoint(target - this.eyeL.localPosition);
        Vector3 targetR = headMtx.inverse.MultiplyPoint(target - this.eyeR.localPosition);
        // Summing the normalized rays gives one direction that both eyes share.
        ray = targetL.normalized + targetR.normalized;
        Vector3 eulerHead = Util.Quaternion2EulerXYZ(Quaternion.LookRotation(ray));
        eulerHead.x = Mathf.Clamp(eulerHead.x, -4, 4);
        eulerHead.y = Mathf.Clamp(eulerHead.y, -8, 8);
        this.endLeftEye = Util.Euler2QuaternionXYZ(new Vector3(eulerHead.x - 5, eulerHead.y + 2.5f, 0f));
        this.endRightEye = Util.Euler2QuaternionXYZ(new Vector3(eulerHead.x - 5, eulerHead.y - 2.5f, 0f));
    }

    /// <summary>
    /// Skipped entirely while a DanceManager is attached to this object, so nothing overrides the
    /// head and eyes during a dance.
    /// </summary>
    public virtual void LateUpdate()
    {
        DanceManager dm = (DanceManager)this.gameObject.GetComponent(typeof(DanceManager));
        if (!(dm))
        {
            // At twice real time, time reaches 1 about half a second after a reset. Slerp clamps
            // its parameter, so the end pose then holds.
            this.time += Time.deltaTime * 2;
            this.head.localRotation = Quaternion.Slerp(this.startHead, this.endHead, this.time);
            this.eyeL.localRotation = Quaternion.Slerp(this.startLeftEye, this.endLeftEye, this.time);
            this.eyeR.localRotation = Quaternion.Slerp(this.startRightEye, this.endRightEye, this.time);
        }
    }

    /// <summary>
    /// Every 4 to 8 seconds, picks the main camera as target with a 1 in 3 chance (Range(0, 3)
    /// returns 0, 1 or 2), otherwise CameraTransition.RandomPosition. It then resets time and waits
    /// until LateUpdate carries it to 1. While a DanceManager stops LateUpdate, the loop waits
    /// there.
    /// </summary>
    public virtual IEnumerator LookAt_Loop()
    {
        while (true)
        {
            yield return new WaitForSeconds(UnityEngine.Random.Range(4f, 8f));
            if (UnityEngine.Random.Range(0, 3) == 0)
            {
                this.LookAt(Camera.main.transform.position);
            }
            else
            {
                this.LookAt(CameraTransition.RandomPosition());
            }
            this.time = 0;
            while (this.time < 1)
            {
                yield return null;
            }
        }
    }

    /// <summary>
    /// Plays, then stops, the morph named mood plus "00" (for example "Defo00"), each over 0.25 s
    /// and each awaited, then pauses 2 to 8 seconds. The mood is reread on every pass. The
    /// MorphManager is fetched once, so SetFace must have added it first.
    /// </summary>
    public virtual IEnumerator Wink_Loop()
    {
        MorphManager mm = (MorphManager)this.gameObject.GetComponent(typeof(MorphManager));
        while (true)
        {
            String name = this.mood + "00";
            yield return mm.StartCoroutine_Auto(mm.Play(name, String.Empty, 0.25f));
            yield return mm.StartCoroutine_Auto(mm.Stop(name, String.Empty, 0.25f));
            yield return new WaitForSeconds(UnityEngine.Random.Range(2f, 8f));
        }
    }
}
