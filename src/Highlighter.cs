/*
 * Swaps the material shaders of every child renderer to a red-tinted emission shader and back,
 * keeping each renderer's original shaders in a dictionary.
 */
using UnityEngine;
using System.Collections.Generic;

public class Highlighter : MonoBehaviour {

    Shader highlightShader;
    bool highlighted;
    Dictionary<Renderer, Shader[]> defaultShaders = new Dictionary<Renderer, Shader[]>();

    public bool Highlighted {
        get {
            return highlighted;
        }
        set {
            // Originals are captured only when the object is not yet highlighted, so repeated true
            // assignments keep the first snapshot instead of saving the highlight shader.
            if (!highlighted) defaultShaders.Clear();
            Renderer[] renderers = GetComponentsInChildren<Renderer>();
            foreach (Renderer renderer in renderers) {
                if (!highlighted || defaultShaders.Count <= 0) {
                    Shader[] defaultShader = new Shader[renderer.materials.Length];
                    for (int i = 0; i < renderer.materials.Length; i++)
                        defaultShader[i] = renderer.materials[i].shader;
                    defaultShaders.Add(renderer, defaultShader);
                }
                for(int i = 0; i < renderer.materials.Length; i++) {
                    // Highlighting also sets _Color to pure red; restoring swaps only the shader
                    // back and leaves _Color as it was set.
                    renderer.materials[i].shader = value == true ? highlightShader : defaultShaders[renderer][i];
                    if (value)
                        renderer.materials[i].SetColor("_Color", new Color(1, 0, 0));
                }
            }
            highlighted = value;
        }
    }

    void Start() {
        // The shader is looked up by name once, at Start.
        if (highlightShader == null)
            highlightShader = Shader.Find("Custom/Vertex Emission");
    }
}
