using UnityEngine;

/// <summary>
/// A ledge the hero can drop from. Its tag decides whether the wall blocks.
/// </summary>
public class JumpDown : MonoBehaviour
{
	public int dir;
	public int height = 1;
	public GameObject wall;
	public bool climbup;
	public ClimbTrigger climbspot;
	public int climblevel;
	
	// Use this for initialization
	void Start ()
	{
		
	}
	
	// Update is called once per frame
	void Update ()
	{
		
	}
	
	/// <summary>
	/// An untagged wall does not count as a blocking wall.
	/// </summary>
	public void SameLevel()
	{
		wall.tag = "Untagged";
	}
	
	public void LowerLevel()
	{
		wall.tag = "Wall";
	}
}
