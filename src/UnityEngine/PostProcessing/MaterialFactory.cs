using System;
using System.Collections.Generic;

namespace UnityEngine.PostProcessing
{
    /// <summary>
    /// Utility class that manages shader-based effect materials.
    /// </summary>
    public sealed class MaterialFactory : IDisposable
    {
        /// <summary>
        /// The list of currently cached materials.
        /// </summary>
        Dictionary<string, Material> m_Materials;

        /// <summary>
        /// Initializes a new instance of the <see cref="MaterialFactory"/> class.
        /// </summary>
        public MaterialFactory()
        {
            // Materials are keyed by the full shader name, so each shader gets one shared instance
            // until Dispose.
            m_Materials = new Dictionary<string, Material>();
        }

        /// <summary>
        /// Gets a cached material for the given shader, creating it on first use.
        /// </summary>
        /// <param name="shaderName">The name of the shader to use.</param>
        /// <returns>A material.</returns>
        /// <exception cref="System.ArgumentException">Thrown if the shader can't be found of loaded</exception>
        public Material Get(string shaderName)
        {
            Material material;

            // A second Get with the same name returns the same Material object, so callers share
            // it and should leave destroying it to Dispose.
            if (m_Materials.TryGetValue(shaderName, out material) == false)
            {
                var shader = Shader.Find(shaderName);

                if (shader == null)
                    throw new ArgumentException(string.Format("Shader not found ({0})", shaderName));
                
                // The name keeps only the text after the last "/", so "Hidden/Post FX/Bloom"
                // becomes "PostFX - Bloom". A name without "/" is kept whole because LastIndexOf
                // gives -1. DontSave keeps the material out of saved scenes.
                material = new Material(shader)
                {
                    name = string.Format(
                        "PostFX - {0}",
                        shaderName.Substring(shaderName.LastIndexOf("/") + 1)
                        ),
                    hideFlags = HideFlags.DontSave
                };
                m_Materials.Add(shaderName, material);
            }

            return material;
        }

        /// <summary>
        /// Releases all resources and destroys all cached materials.
        /// </summary>
        public void Dispose()
        {
            // Destroys every cached material and empties the cache. A later Get builds fresh
            // materials.
            foreach (var mat in m_Materials)
                GraphicsUtils.Destroy(mat.Value);

            m_Materials.Clear();
        }
    }
}
