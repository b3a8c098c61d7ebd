/*
 * Animates one background texture over the one already drawn, split into a grid of pieces whose
 * screen position, size, rotation and tint come from per-subclass functions of a progress value,
 * time. Game creates a transition through Create, passes it the two textures through SetTexture,
 * calls Fade each frame from OnPreCull, and calls GetTexture once Fade returns true. A positive
 * speed runs time from 0 to 1 over the old texture, and a negative one runs it from 1 down to 0
 * over the new texture, so each effect also plays in reverse.
 */
using System;
using UnityEngine;

[Serializable]
public class ImageTransition {
    public float time;
    public float speed;
    public Texture2D texture;
    public int numCol, numRow;

    public ImageTransition(float s) {
        // A speed of zero or less starts time at 1 so that it counts down.
        time = s <= 0 ? 1 : 0;
        speed = s;
    }

    public static ImageTransition Create(int type, float speed) {
        ImageTransition transition = null;
        switch (type) {
            case 0: transition = new TransitionLeftRight(speed); break;
            case 1: transition = new TransitionLeftRight(-speed); break;
            case 2: transition = new TransitionRotate(speed); break;
            case 3: transition = new TransitionRotate(-speed); break;
            case 4: transition = new TransitionTiles(speed); break;
            case 5: transition = new TransitionTiles(-speed); break;
            case 6: transition = new TransitionFade(speed); break;
        }
        return transition;
    }

    virtual public Texture2D SetTexture(Texture2D inTexture, Texture2D outTexture) {
        // With positive speed the pieces show the old texture and the new one is returned to sit
        // beneath. With negative speed the new texture animates in while the old one stays
        // beneath, until GetTexture hands back the held new texture.
        texture = speed <= 0 ? inTexture : outTexture;
        return speed <= 0 ? outTexture : inTexture;
    }

    virtual public Texture2D GetTexture(Texture2D tex) {
        return speed <= 0 ? texture : tex;
    }

    virtual public bool Fade(Rect regionBG) {
        time += Time.deltaTime * speed;
        for (int i = 0; i < Count(); i++) {
            GL.PushMatrix();
            Vector2 pos = PositionAt(i, time);
            Vector2 size = SizeAt(i, time);
            int col = i % numCol;
            // The row is flipped relative to i / numCol. For example, in a 2×2 grid, i = 1 gives
            // col 1 and row 2 - 1 - 0 = 1, the upper-right quarter of the source region.
            int row = numRow - 1 - i / numCol;
            Rect region = new Rect(regionBG.x + regionBG.width * col / numCol, regionBG.y + regionBG.height * row / numRow, regionBG.width / numCol, regionBG.height / numRow);
            // Translates to the piece centre and rotates about z, so the rect below is drawn
            // centred on that point.
            GL.MultMatrix(Matrix4x4.TRS(new Vector3(pos.x, pos.y, 0), Quaternion.Euler(0, 0, RotationAt(i, time)), Vector3.one));
            // DrawTexture treats grey 0.5 as its neutral tint, so only the alpha from ColorAt
            // changes the look.
            Graphics.DrawTexture(new Rect(-size.x / 2, -size.y / 2, size.x, size.y), texture, region, 0, 0, 0, 0, ColorAt(i, time));
            GL.PopMatrix();
        }
        // Ends as soon as time leaves [0, 1], which is after about 1/|speed| seconds.
        return time >= 0 && time <= 1 ? false : true;
    }

    /// <summary>
    /// numCol and numRow stay 0 in the base class, so a plain ImageTransition draws nothing; the
    /// defaults below return zero values.
    /// </summary>
    virtual public int Count() { return numCol * numRow; }
    virtual public Vector2 PositionAt(int index, float time) { return new Vector2(); }
    virtual public Vector2 SizeAt(int index, float time) { return new Vector2(); }
    virtual public float RotationAt(int index, float time) { return 0; }
    virtual public Color ColorAt(int index, float time) { return new Color(); }
}

[Serializable]
public class TransitionLeftRight : ImageTransition {
    public TransitionLeftRight(float speed)
        : base(speed) {
        numCol = 1;
        numRow = 10;
    }

    override public Vector2 PositionAt(int index, float time) {
        // Cos(index·π) is +1 for even strips and -1 for odd ones, so neighbouring strips slide in
        // opposite directions and are a full screen width away at time 1. The y value centres
        // strip index within its tenth of the height.
        return new Vector2(Screen.width * (0.5f + time * Mathf.Cos(index * Mathf.PI)), Screen.height * (0.5f + index) / numRow);
    }

    override public Vector2 SizeAt(int index, float time) {
        return new Vector2(Screen.width, 1f * Screen.height / numRow);
    }

    override public float RotationAt(int index, float time) {
        return 0;
    }

    override public Color ColorAt(int index, float time) {
        return new Color(0.5f, 0.5f, 0.5f, 0.5f);
    }
}

[Serializable]
public class TransitionFade : ImageTransition {
    public TransitionFade(float speed) : base(speed) {
        numCol = 1;
        numRow = 1;
    }

    override public Vector2 PositionAt(int index, float time) {
        return new Vector2(Screen.width / 2, Screen.height / 2);
    }

    override public Vector2 SizeAt(int index, float time) {
        return new Vector2(Screen.width, Screen.height);
    }

    override public float RotationAt(int index, float time) {
        return 0;
    }

    override public Color ColorAt(int index, float time) {
        // Alpha falls from the neutral 0.5 to 0 as time goes from 0 to 1.
        return new Color(0.5f, 0.5f, 0.5f, (1 - time) * 0.5f);
    }
}

[Serializable]
public class TransitionRotate : ImageTransition {
    public TransitionRotate(float speed) : base(speed) {
        numCol = 1;
        numRow = 1;
    }

    override public Vector2 PositionAt(int index, float time) {
        return new Vector2(Screen.width / 2, Screen.height / 2);
    }

    override public Vector2 SizeAt(int index, float time) {
        // The piece shrinks to nothing while the rotation below turns it four full turns (1440°)
        // by time 1.
        return new Vector2(Screen.width * (1 - time), Screen.height * (1 - time));
    }

    override public float RotationAt(int index, float time) {
        return 360 * 4 * time;
    }

    override public Color ColorAt(int index, float time) {
        return new Color(0.5f, 0.5f, 0.5f, (1 - time) * 0.5f);
    }
}

[Serializable]
public class TransitionTiles : ImageTransition {
    public TransitionTiles(float speed) : base(speed) {
        numCol = 2;
        numRow = 2;
    }

    [NonSerialized]
    static public UnityScript.Lang.Array begins = new UnityScript.Lang.Array(new Vector2[] { new Vector2(0.25f, 0.25f), new Vector2(0.75f, 0.25f), new Vector2(0.25f, 0.75f), new Vector2(0.75f, 0.75f) });

    [NonSerialized]
    static public UnityScript.Lang.Array ends = new UnityScript.Lang.Array(new Vector2[] { new Vector2(-0.25f, -0.25f), new Vector2(1.25f, -0.25f), new Vector2(-0.25f, 1.25f), new Vector2(1.25f, 1.25f) });

    override public Vector2 PositionAt(int index, float time) {
        Vector2 tmp = Vector2.Lerp((Vector2)begins[index], (Vector2)ends[index], time);
        return new Vector2(Screen.width * tmp.x, Screen.height * tmp.y);
    }

    override public Vector2 SizeAt(int index, float time) {
        return new Vector2(Screen.width * 0.5f, Screen.height * 0.5f);
    }

    override public float RotationAt(int index, float time) {
        return 0;
    }

    override public Color ColorAt(int index, float time) {
        return new Color(0.5f, 0.5f, 0.5f, 0.5f);
    }
}
