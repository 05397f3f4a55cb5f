/*
 * Spawns m_ClientCount PressureTest clients as spheres in a grid, one per frame. Each sphere is
 * coloured by that client's last reply delay, and the average delay of the connected clients is
 * shown on screen. The static Instance set here is where every client reads its host, port,
 * version and action interval.
 */
using UnityEngine;
using System.Collections.Generic;

public class PressureTestManager : MonoBehaviour
{
	public static PressureTestManager Instance;

	public string m_HostIP = "192.168.0.138";

	public int m_Port = 8080;

	public int m_ClientCount = 100;

	public float m_UpdateInterval = 0.1f;

	public float m_DelayColorThreshold = 1f;

	public float m_ActionInterval = 3f;

	public string m_Version = "1.2.5300";

	public Color m_DelayColorGood = Color.green;

	public Color m_DelayColorBad = Color.red;

	public Shader shader;
	private int m_SpawnCount;
	List<PressureTest> tests = new List<PressureTest>();
	int width;
	int height;
	float m_AvgDelay;
	float m_LastUpdateTime;

	void Start()
	{
		// width is the floor of the square root and height the ceiling: 100 clients give 10×10,
		// and 50 give 7×8.
		float v = Mathf.Sqrt(m_ClientCount);
		width = Mathf.FloorToInt(v);
		height = Mathf.CeilToInt(v);
		Instance = this;
	}

	void Update()
	{
		if (m_SpawnCount < m_ClientCount)
		{
			var go = GameObject.CreatePrimitive(PrimitiveType.Sphere);
			go.name = "Client " + (m_SpawnCount + 1);
			go.transform.parent = transform;
			go.transform.localPosition = Id2Position(m_SpawnCount);
			tests.Add(go.AddComponent<PressureTest>());
			MeshRenderer mr = go.GetComponent<MeshRenderer>();
			mr.material.shader = shader;
			mr.material.color = Color.black;
			m_SpawnCount++;
		}

		var avgDelay = 0f;
		var count = 0;
		foreach(var t in tests)
		{
			MeshRenderer mr = t.GetComponent<MeshRenderer>();
			var color = Color.black;
			if (t.IsConnected())
			{
				// The delay is divided by the threshold and clamped, so 0 gives the good colour
				// and the threshold or more gives the bad one; disconnected clients stay black.
				color = Color.Lerp(m_DelayColorGood, m_DelayColorBad, Mathf.Clamp01(t.GetDelay() / m_DelayColorThreshold));
				avgDelay += t.GetDelay();
				count++;
			}

			mr.material.color = color;
		}

		if (Time.time - m_LastUpdateTime > m_UpdateInterval)
		{
			m_AvgDelay = count > 0 ? avgDelay/count : 0f;
			m_LastUpdateTime = Time.time;
		}
	}

	Vector3 Id2Position(int i)
	{
		// Row-major layout centred on the parent. With width 10 and height 10, i = 23 gives x = 3
		// − 5 = −2 and y = 2 − 5 = −3.
		var x = i % width - width/2;
		var y = i / width - height/2;
		return new Vector3(x, y, 0);
	}

	void OnGUI()
	{
		GUILayout.Label("AvgDelay: " + (m_AvgDelay*1000).ToString("F0") + "ms");
	}
}
