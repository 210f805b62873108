/*
 * Holds an axis-aligned rectangle as a ScriptableObject, with X,Y as one corner and W,H as its
 * size. Intersects tests overlap against another rectangle, and Draw shows the outline as four red
 * lines that remove themselves after 0.2 seconds.
 */
using UnityEngine;

public class Rectangle : ScriptableObject {

	public float X;
	public float Y;
	public float W;
	public float H;

	public void Set (float x, float y, float w, float h)
	{
		X = x;
		Y = y;
		W = w;
		H = h;
	}

	/// <summary>
	/// Returns false as soon as the two are apart on either axis; the comparisons are strict, so
	/// touching edges count as intersecting (X=0,W=1 against temp.X=1 gives true).
	/// </summary>
	public bool Intersects (Rectangle temp)
	{
		if(Y+H < temp.Y)
		{
			return false;
		}
		if(Y>(temp.Y + temp.H))
		{
			return false;
		}
		if(X+W<temp.X)
		{
			return false;
		}
		if(X>(temp.X + temp.W))
		{
			return false;
		}
		return true;
	}

	/// <summary>
	/// Each call creates its own GameObject, LineRenderer and Material, and schedules the object's
	/// destruction after duration seconds.
	/// </summary>
	void DrawLine(Vector3 start, Vector3 end, Color color, float duration = 0.2f)
	{
		GameObject ob = new GameObject();
		ob.transform.position = start;
		ob.AddComponent<LineRenderer>();
		LineRenderer lr = ob.GetComponent<LineRenderer>();
		lr.material = new Material(Shader.Find("Particles/Alpha Blended Premultiply"));
		lr.startColor = color;
		lr.endColor = color;
		lr.startWidth = .1f;
		lr.endWidth = .1f;
		lr.SetPosition(0,start);
		lr.SetPosition(1,end);
		GameObject.Destroy(ob,duration);
	}

	public void Draw ()
	{
		DrawLine(new Vector3(X, Y, 0), new Vector3(X+W, Y, 0), Color.red, 0.2f);
		DrawLine(new Vector3(X, Y, 0), new Vector3(X, Y+H, 0), Color.red, 0.2f);
		DrawLine(new Vector3(X, Y+H, 0), new Vector3(X+W, Y+H, 0), Color.red, 0.2f);
		DrawLine(new Vector3(X+W, Y, 0), new Vector3(X+W, Y+H, 0), Color.red, 0.2f);
	}
}
