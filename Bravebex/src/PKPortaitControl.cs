/*
 * Shows one team portrait sprite chosen by id. A dead state switches to a darkened sprite variant
 * and shows the mask. SetPortaitID skips work when the id is unchanged.
 */
using UnityEngine;

public class PKPortaitControl : MonoBehaviour {

    public UISprite portait;
    public GameObject mask;

    public Shader grayShader;
    

    /// <summary>
    /// Starts at -2, so even a first SetPortaitID(-1) sets the sprite. Id -1 selects the
    /// placeholder sprite.
    /// </summary>
    private int portaitID = -2;

	// Use this for initialization
	void Awake () 
    {
        mask.SetActive(false);
	}
	
    public void SetPortaitID(int id)
    {
        if (portaitID == id)
            return;
        portaitID = id;
        if(id == -1)
        {
            portait.spriteName = "Tourist";
        }
        else
        {
            portait.spriteName = "Knight" + id;
        }
    }

    public void SetDead()
    {
        if(mask != null)
        {
            mask.SetActive(true);
        }
        // Builds the name from the stored id, so SetPortaitID must run first to choose which
        // knight is shown.
        portait.spriteName = "Knight" + portaitID + "_black";
    }

    public void RemoveDead()
    {
        if (mask != null)
        {
            mask.SetActive(false);
        }
        portait.spriteName = "Knight" + portaitID;
    }

    
}
