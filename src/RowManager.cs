/*
 * Shows or hides the GameObjects of a row of cell transforms by index. An index outside cells
 * throws IndexOutOfRangeException.
 */
using UnityEngine;

public class RowManager : MonoBehaviour {

	/// <summary>
	/// Public, so its serialized length from the Inspector can replace the seven slots.
	/// </summary>
	public Transform[] cells = new Transform[7];
	
	void Start () 
	{
	 	    
	}
	
	public void TurnOnCell(int i)
	{
    cells[i].gameObject.SetActive(true);
	}
	
	public void TurnOffCell(int i)
	{
		print("OFF CEELL");
		cells[i].gameObject.SetActive(false);
	}

    public void TurnOnCell(int i,int size)
    {
        cells[i].gameObject.SetActive(true);
    }

    public void TurnOffCell(int i,int size)
    {
        print("OFF CEELL");
        cells[i].gameObject.SetActive(false);
    }
}
