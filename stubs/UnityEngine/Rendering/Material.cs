// Stand-in for UnityEngine.Shader, Material, Texture and Texture2D: named assets that keep their values (a material its colour).
using System;
using System.Collections.Generic;

namespace UnityEngine {

public sealed class Shader : Object {
	static Dictionary<string, Shader> sShaders = new Dictionary<string, Shader>();

	public static Shader Find(string name) {
		Shader s;
		// Any name yields a shader here; Unity's Shader.Find returns null for an unknown name.
		if (!sShaders.TryGetValue(name, out s) || s == null) {
			s = new Shader();
			s.name = name;
			sShaders[name] = s;
		}
		return s;
	}
}

public class Material : Object {
	public Shader shader;
	public Color color = Color.white;

	public Material(Shader shader) { this.shader = shader; name = shader != null ? shader.name : ""; }

	public Material(Material source) { shader = source.shader; color = source.color; name = source.name; }
}

public class Texture : Object {
	public int width { get; protected set; }
	public int height { get; protected set; }
}

public class Texture2D : Texture {
	public Texture2D(int width, int height) { this.width = width; this.height = height; }
}

}
