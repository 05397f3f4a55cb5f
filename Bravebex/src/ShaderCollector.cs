/*
 * MonoBehaviour that holds serialized lists of components and shaders, both starting empty.
 */
using UnityEngine;
using System.Collections.Generic;
public class ShaderCollector : MonoBehaviour {
	public List<Component> components = new List<Component>();
	public List<Shader> shaders = new List<Shader>();
}
