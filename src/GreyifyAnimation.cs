/*
 * Fades every mesh under this object between colour and greyscale by setting a "_Greyscale" float
 * on per-object copies of their materials. The component sits disabled until an animate call
 * records a start time and enables it. Update then runs elapsed time through the curve each frame
 * and disables itself once the duration has passed. On first use the renderers' shared materials
 * are swapped for instances, one per distinct original, so other objects using the originals are
 * unaffected and renderers that shared a material share its copy.
 */
using System.Collections.Generic;
using UnityEngine;

public sealed class GreyifyAnimation : MonoBehaviour
{
    public float duration = 1f;

    private Material[]     childrenMaterials;
    /// <summary>
    /// Null when idle. It is set to Time.time plus the delay, so during the delay progress is
    /// negative, clamps to 0, and the curve is held at its start value.
    /// </summary>
    public float?          startTime;
    public AnimationCurve  curve;

    private bool toGrey;

    /// <summary>
    /// Built on first call and cached, so renderers are rewired with copies only once.
    /// </summary>
    private Material[] getChildrenMaterials()
    {
        if (childrenMaterials != null)
        {
            return childrenMaterials;
        }

        MeshRenderer[] renderers = GetComponentsInChildren<MeshRenderer>();
        childrenMaterials = instantiateAllMaterials(renderers);
        return childrenMaterials;
    }

    private void Awake()
    {
        // Starts disabled so Update does no work until an animate call enables it.
        enabled = false;
    }

    public void animate(bool grey, float delay = 0.0f)
    {
        startTime = Time.time + delay;
        toGrey = grey;
        enabled = true;
    }

    public void animateToGrey(float delay = 0.0f)
    {
        startTime = Time.time + delay;
        toGrey = true;
        enabled = true;
    }

    public void animateToColor(float delay = 0.0f)
    {
        startTime = Time.time + delay;
        toGrey = false;
        enabled = true;
    }

    private void Update()
    {
        if (startTime == null)
        {
            return;
        }

        // Progress as a fraction of duration: 0.5 s after the start with duration 1 gives 0.5.
        float time = (Time.time - startTime.Value) / duration;
        float amount = curve.Evaluate(Mathf.Clamp01(time));
        if (!toGrey)
        {
            // Towards colour plays the curve backwards from grey: a curve value of 0.2 gives
            // greyscale 0.8.
            amount = 1 - amount;
        }

        setGrey(amount);

        // Checked after setGrey, so the last frame applies the clamped end value before stopping.
        if (time >= 1)
        {
            startTime = null;
            enabled = false;
        }
    }

    public void setGrey(float amount)
    {
        Material[] materials = getChildrenMaterials();
        for (int i = 0; i < materials.Length; i++)
        {
            materials[i].SetFloat("_Greyscale", amount);
        }
    }

    private struct MaterialReplacement
    {
        public Material original;
        public Material replacement;
    }

    /// <summary>
    /// Copies are collected in order of first appearance across all renderers.
    /// </summary>
    private Material[] instantiateAllMaterials(MeshRenderer[] renderers)
    {
        List<MaterialReplacement> replacements = new List<MaterialReplacement>();
        for (int i = 0; i < renderers.Length; i++)
        {
            instantiateAllMaterials(replacements, renderers[i]);
        }

        Material[] copies = new Material[replacements.Count];
        for (int i = 0; i < copies.Length; i++)
        {
            copies[i] = replacements[i].replacement;
        }

        return copies;
    }

    private void instantiateAllMaterials(List<MaterialReplacement> replacements, MeshRenderer renderer)
    {
        Material[] materials = renderer.sharedMaterials;
        for (int i = 0; i < renderer.sharedMaterials.Length; i++)
        {
            // Empty slots are logged and left empty rather than copied.
            if (materials[i] == null)
            {
                Debug.Log("Missing material", renderer.gameObject);
                continue;
            }

            materials[i] = getInstantiatedMaterial(replacements, materials[i]);
        }

        // Assigning the array back is what puts the instances onto the renderer.
        renderer.sharedMaterials = materials;
    }

    private Material getInstantiatedMaterial(List<MaterialReplacement> replacements, Material material)
    {
        // Linear search over the originals met so far.
        for (int i = 0; i < replacements.Count; i++)
        {
            // Returning the existing copy means a material used by several slots or renderers is
            // instantiated only once.
            if (replacements[i].original == material)
            {
                return replacements[i].replacement;
            }
        }

        Material instantiated = Instantiate(material);
        replacements.Add(new MaterialReplacement {original = material, replacement = instantiated});
        return instantiated;
    }
}
