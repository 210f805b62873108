/*
 * Keeps fixed pools of reusable effect objects, three per effect kind, so callers can show slash,
 * arrow, jump, land, roll, run and mud effects without creating objects during play. Awake clones
 * each prefab into its pool and disables the clones. Each public method picks a pool, claims a
 * free clone through GetFx and places it. A clone is free while inactive, and fx deactivates
 * itself when its animation ends, which returns it to the pool; if every clone of a kind is busy,
 * the request is dropped.
 */
using UnityEngine;

public class FXPOOL : MonoBehaviour {
	/// <summary>
	/// Pool size per kind, read only in Awake, so the arrays keep this length for the component's
	/// lifetime.
	/// </summary>
	int numfxs = 3;
	public fx slashfx1prefab;
	public fx slashfx2prefab;
	public fx slashfx3prefab;

	public fx arrowfx1prefab;
	public fx arrowfx2prefab;
	public fx arrowfx3prefab;

	public fx jumpfxprefab;
	public fx landfxprefab;
	public fx rollfxprefab;
	public fx runfxprefab;
	public fx mudfxprefab;
	fx[] slashfx1;
	fx[] slashfx2;
	fx[] slashfx3;

	fx[] arrowfx1;
	fx[] arrowfx2;
	fx[] arrowfx3;

	fx[] jumpfx;
	fx[] landfx;
	fx[] rollfx;
	fx[] runfx;
	fx[] mudfx;

	Vector3 tpos;
	/// <summary>
	/// Fills one reused field and returns it; Vector3 is a struct, so the caller gets its own copy.
	/// </summary>
	Vector3 TPos (float x, float y, float z) {
		tpos.x = x;
		tpos.y = y;
		tpos.z = z;
		return tpos;
	}
	void Awake() {
		slashfx1 = new fx[numfxs];
		for (int i = 0; i < numfxs; i++) {
			// Instantiate with no parent makes each clone a separate root object, which is why
			// OnDestroy has to destroy them one by one.
			slashfx1[i] = Instantiate(slashfx1prefab);
			slashfx1[i].gameObject.SetActive(false);
		}
		slashfx2 = new fx[numfxs];
		for (int i = 0; i < numfxs; i++) {
			slashfx2[i] = Instantiate(slashfx2prefab);
			slashfx2[i].gameObject.SetActive(false);
		}
		slashfx3 = new fx[numfxs];
		for (int i = 0; i < numfxs; i++) {
			slashfx3[i] = Instantiate(slashfx3prefab);
			slashfx3[i].gameObject.SetActive(false);
		}

		arrowfx1 = new fx[numfxs];
		for (int i = 0; i < numfxs; i++) {
			arrowfx1[i] = Instantiate(arrowfx1prefab);
			arrowfx1[i].gameObject.SetActive(false);
		}
		arrowfx2 = new fx[numfxs];
		for (int i = 0; i < numfxs; i++) {
			arrowfx2[i] = Instantiate(arrowfx2prefab);
			arrowfx2[i].gameObject.SetActive(false);
		}
		arrowfx3 = new fx[numfxs];
		for (int i = 0; i < numfxs; i++) {
			arrowfx3[i] = Instantiate(arrowfx3prefab);
			arrowfx3[i].gameObject.SetActive(false);
		}

		jumpfx = new fx[numfxs];
		for (int i = 0; i < numfxs; i++) {
			jumpfx[i] = Instantiate(jumpfxprefab);
			jumpfx[i].gameObject.SetActive(false);
		}
		landfx = new fx[numfxs];
		for (int i = 0; i < numfxs; i++) {
			landfx[i] = Instantiate(landfxprefab);
			landfx[i].gameObject.SetActive(false);
		}
		rollfx = new fx[numfxs];
		for (int i = 0; i < numfxs; i++) {
			rollfx[i] = Instantiate(rollfxprefab);
			rollfx[i].gameObject.SetActive(false);
		}
		mudfx = new fx[numfxs];
		for (int i = 0; i < numfxs; i++) {
			mudfx[i] = Instantiate(mudfxprefab);
			mudfx[i].gameObject.SetActive(false);
		}
		runfx = new fx[numfxs];
		for (int i = 0; i < numfxs; i++) {
			runfx[i] = Instantiate(runfxprefab);
			runfx[i].gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// Scans for the first inactive clone and activates it before calling Reset, which claims it;
	/// returning null means all clones are in use.
	/// </summary>
	fx GetFx(fx[] fxs) {
		for (int i = 0; i < fxs.Length; i++) {
			if (!fxs[i].gameObject.activeSelf) {
				fxs[i].gameObject.SetActive(true);
				fxs[i].Reset();
				return fxs[i];
			}
		}
		return null;
	}
	
	public void Slashfx(int charge, float X, float Y, int order) {
		fx t;
		// A charge of 1 or less uses the first pool, exactly 2 uses the second, and 3 or more uses
		// the third.
		if (charge <= 1) {
			t = GetFx(slashfx1);
		}
		else if (charge < 3) {
			t = GetFx(slashfx2);
		}
		else {
			t = GetFx(slashfx3);
		}
		if (t != null) {
			t.SetPos(X, Y, order);
			// Rotate adds to the clone's current rotation, and Reset does not clear it, so the
			// angle keeps adding up across reuses; the int overload of Random.Range gives 0 to
			// 359.
			t.transform.Rotate(TPos(0, Random.Range(0, 360), 0));
		}
	}

	public void Arrowfx(int charge, float X, float Y, int order) {
		fx t;
		// Only a charge of exactly 110 picks the third pool; any other charge of 50 or more picks
		// the second, and anything below 50 picks the first.
		if (charge == 110) {
			t = GetFx(arrowfx3);
		}
		else if (charge >= 50) {
			t = GetFx(arrowfx2);
		}
		else {
			t = GetFx(arrowfx1);
		}
		if (t != null) {
			// Drawn one unit higher and one sorting step above the given order, then spun about Z.
			t.SetPos(X, Y + 1, order + 1);
			t.transform.Rotate(TPos(0, 0, Random.Range(0, 360)));
		}
	}

	public void Jumpfx(float X, float Y, int order) {
		fx t;
		t = GetFx(jumpfx);
		if (t != null) {
			// Sorts one step behind the given order.
			t.SetPos(X, Y, order - 1);
		}
	}

	public void Landfx(float X, float Y, int order) {
		fx t;
		t = GetFx(landfx);
		if (t != null) {
			t.SetPos(X, Y, order - 1);
		}
	}

	public void Rollfx(float X, float Y, int order, float size) {
		fx t;
		t = GetFx(rollfx);
		if (t != null) {
			t.SetPos(X, Y, order + 2);
			// The scale stays on the pooled clone until the next Rollfx call sets it again.
			t.transform.localScale = TPos(size, size, 1);
		}
	}

	public void Runfx(float X, float Y, int order) {
		fx t;
		t = GetFx(runfx);
		if (t != null) {
			t.SetPos(X, Y, order - 1);
		}
	}

	public void Mudfx(float X, float Y, int order) {
		fx t;
		t = GetFx(mudfx);
		if (t != null) {
			t.SetPos(X, Y, order - 1);
		}
	}

	void OnDestroy () {
		// The null check skips clones Unity has already destroyed, because its overloaded equality
		// treats them as null.
		for (int i = 0; i < slashfx1.Length; i++) {
			if (slashfx1[i] != null) {
				Destroy(slashfx1[i].gameObject);
			}
		}
		for (int i = 0; i < slashfx2.Length; i++) {
			if (slashfx2[i] != null) {
				Destroy(slashfx2[i].gameObject);
			}
		}
		for (int i = 0; i < slashfx3.Length; i++) {
			if (slashfx3[i] != null) {
				Destroy(slashfx3[i].gameObject);
			}
		}

		for (int i = 0; i < arrowfx1.Length; i++) {
			if (arrowfx1[i] != null) {
				Destroy(arrowfx1[i].gameObject);
			}
		}
		for (int i = 0; i < arrowfx2.Length; i++) {
			if (arrowfx2[i] != null) {
				Destroy(arrowfx2[i].gameObject);
			}
		}
		for (int i = 0; i < arrowfx3.Length; i++) {
			if (arrowfx3[i] != null) {
				Destroy(arrowfx3[i].gameObject);
			}
		}

		for (int i = 0; i < landfx.Length; i++) {
			if (landfx[i] != null) {
				Destroy(landfx[i].gameObject);
			}
		}
		for (int i = 0; i < jumpfx.Length; i++) {
			if (jumpfx[i] != null) {
				Destroy(jumpfx[i].gameObject);
			}
		}
		for (int i = 0; i < rollfx.Length; i++) {
			if (rollfx[i] != null) {
				Destroy(rollfx[i].gameObject);
			}
		}
		for (int i = 0; i < mudfx.Length; i++) {
			if (mudfx[i] != null) {
				Destroy(mudfx[i].gameObject);
			}
		}
		for (int i = 0; i < runfx.Length; i++) {
			if (runfx[i] != null) {
				Destroy(runfx[i].gameObject);
			}
		}
	}
}
