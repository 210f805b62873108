/*
 * Draws a string as a row of pooled child objects made from the font prefab, one per character.
 * Awake builds 30 copies and hides the object. TextToFont places, colors and scales the first
 * entries for the current text and hides the rest, and SetPos, SetColor and Visible all redraw
 * through it.
 */
using UnityEngine;
using UnityEngine.UI;

public class CampText : MonoBehaviour
{
	string text = "a";
	Font[] fontpool;
	public Font font;

	float letterdistx = 1;
	float letterdisty;

	Color color;
	int depth;
	float size = 1;
	Color invisible;
	void Awake()
	{
		invisible = Global.invisible;
		// Depth grows as the object sits lower: y = 2 gives -120. Letters add 20 to it at size 1,
		// or 120 at any other size.
		depth = (int)(transform.position.y * -60);
		fontpool = new Font[30];
		for (int i = 0; i < fontpool.Length; i++)
		{
			fontpool[i] = Instantiate(font);
		}
		for (int i = 0; i < fontpool.Length; i++)
		{
			fontpool[i].gameObject.SetActive(false);
			fontpool[i].transform.position = transform.position;
			fontpool[i].transform.parent = transform;
		}

		color = Color.white;

		gameObject.SetActive(false);
	}

	private void OnDestroy()
	{
		for (int i = 0; i < fontpool.Length; i++)
		{
			// Skips pool entries that are already destroyed.
			if (fontpool[i] != null)
			{
				Destroy(fontpool[i].gameObject);
			}
		}
	}

	/// <summary>
	/// Rotates the object and every letter, and sets a vertical step so each letter sits 0.2 times
	/// size higher than the one before it.
	/// </summary>
	void Shift()
    {
		transform.Rotate(new Vector3(26, 53, 29));

		for (int i = 0; i < fontpool.Length; i++)
		{
			fontpool[i].transform.Rotate(new Vector3(26, 53, 29));
		}
		letterdisty = .2f;
	}

	public void TextToFont(string newtext)
	{
		text = newtext;
		
		// The text can have at most 30 characters, one pool entry each. Letter i sits at x + 0.2 +
		// i * letterdistx * size, so at size 0.5 the fourth letter (i = 3) is 1.7 to the right of
		// the object.
		char[] TextChange = text.ToCharArray();
		
		for (int i = TextChange.Length; i < fontpool.Length; i++)
		{
			fontpool[i].gameObject.SetActive(false);
		}
		for (int i = 0; i < TextChange.Length; i++)
		{
			// Letters beyond the new text length are switched off before this loop.
			fontpool[i].gameObject.SetActive(true);

			if (fontpool[i].gameObject.activeSelf == true)
			{
				if (size == 1)
				{
					fontpool[i].SetPos(transform.position.x + .2f + (i * letterdistx*size), transform.position.y + .3f + (i * letterdisty * size), depth + 20);
				}
				else
				{
					fontpool[i].SetPos(transform.position.x + .2f + (i * letterdistx * size), transform.position.y + .3f + (i * letterdisty * size), depth + 120);
				}
				fontpool[i].SetChar(TextChange[i]);
				fontpool[i].SetColor(color);
				fontpool[i].transform.localScale = new Vector3(size, size, size);
			}
		}
	}

	public void SetPos(float X, float Y)
    {
		// Moves by X and Y relative to the current position, with z set to 0, then redraws.
		this.transform.position = new Vector3(transform.position.x + X, transform.position.y + Y, 0);
		TextToFont(text);
    }

	/// <summary>
	/// 0 is small white and 2 is invisible at the current size; any other value is larger red.
	/// </summary>
	public void SetColor(int colornum)
	{
		if (colornum == 0)
		{
			color = Color.white;
			size = .5f;
		}
		else if(colornum == 2)
        {
			color = invisible;
        }
		else
		{
			color = Color.red;
			size = .6f;
		}

		TextToFont(text);
	}

	public void Invisible()
    {
		for (int i = 0; i < fontpool.Length; i++)
		{
			fontpool[i].gameObject.SetActive(false);
		}
		gameObject.SetActive(false);
    }

	public void Visible()
    {
		gameObject.SetActive(true);
		TextToFont(text);
    }
}
