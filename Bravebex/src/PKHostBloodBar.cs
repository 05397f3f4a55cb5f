/*
 * Keeps the host blood bar attached to HostCharacter.Instance. Each frame Update sets m_LastTarget
 * to that instance and then redraws with UpdateBar. AddCharacterData only stores what it is given.
 */
using UnityEngine;
using System.Collections.Generic;
using Bravebex.BattleSystem.Model;
using Bravebex.BattleSystem.Data;

public class PKHostBloodBar : BloodBar 
{
    public GameObject portait0;
    public GameObject portait1;
    public GameObject portait2;

    private List<HostCharacterVO> hostCharacters = new List<HostCharacterVO>();

	void Update()
	{
        UpdateCurrentPortait();

		UpdateBar(m_LastTarget);
	}

    private void UpdateCurrentPortait()
    {
        m_LastTarget = HostCharacter.Instance;
    }
	
	public void AddCharacterData(HostCharacterVO vo)
	{
	    hostCharacters.Add(vo);

	}
}
