/*
 * Spawns a build or demolish particle prefab as a child at a world position. A coroutine then
 * destroys it once every particle system inside has finished.
 */
using System.Collections;
using UnityEngine;

namespace LevelEditor
{
    public class EditorParticles : MonoBehaviour
    {
        [SerializeField]
        private GameObject buildParticlesPrefab;
        [SerializeField]
        private GameObject demolishParticlesPrefab;

        private void OnValidate()
        {
            if (buildParticlesPrefab == null)
            {
                Debug.LogError("No build particles assigned", this);
            }
            if (demolishParticlesPrefab == null)
            {
                Debug.LogError("No demolish particles assigned", this);
            }
        }

        public enum Type
        {
            build,
            demolish
        }

        public void makeParticles(Type type, Vector3 position)
        {
            GameObject particle;
            switch (type)
            {
                case Type.build:
                    particle = Instantiate(buildParticlesPrefab, transform, false);
                    break;
                case Type.demolish:
                    particle = Instantiate(demolishParticlesPrefab, transform, false);
                    break;
                // Any other value spawns nothing.
                default:
                    return;
            }
            particle.transform.position = position;
            StartCoroutine(WaitForParticles(particle));
        }

        /// <summary>
        /// Systems are waited on one after another, polling once per system duration, so the object
        /// may linger up to one duration after the last system dies. With no particle systems it is
        /// destroyed at once.
        /// </summary>
        IEnumerator WaitForParticles(GameObject go)
        {
            var systems = go.GetComponentsInChildren<ParticleSystem>();
            foreach (var system in systems)
            {
                while (system.IsAlive())
                {
                    yield return new WaitForSeconds(system.main.duration);
                }
            }
            Destroy(go);
        }
    }
}
