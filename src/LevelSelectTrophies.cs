/*
 * Shows the player's progress on the level-select trophies. Start gives each trophy mesh a
 * material matching its world's stored rating, read through Data.data().ratingForWorld.
 * materialForRating maps that rating to the not-completed, bronze, silver or gold material.
 * allUnlockedRoutine is a separate coroutine that sets the trophies spinning and reveals each
 * one's first child in turn.
 */
using System;
using System.Collections;
using UnityEngine;

public sealed class LevelSelectTrophies : MonoBehaviour
{
    [Header("Materials")]
    [SerializeField] private Material notCompletedMaterial;
    [SerializeField] private Material goldMaterial;
    [SerializeField] private Material silverMaterial;
    [SerializeField] private Material bronzeMaterial;

    [Header("Trophies")]
    [SerializeField] private FastSpin rainbowRailTrophy;
    [SerializeField] private FastSpin skyscraberTrophy;
    [SerializeField] private FastSpin treeTrophy;
    [SerializeField] private FastSpin siloTrophy;
    [SerializeField] private FastSpin harvestTrophy;

    private void Start()
    {
        setMaterial(rainbowRailTrophy.gameObject, WorldId.rainbowRailWorld);
        setMaterial(skyscraberTrophy.gameObject, WorldId.metroBossWorld);
        setMaterial(treeTrophy.gameObject, WorldId.trunkTroubleWorld);
        setMaterial(siloTrophy.gameObject, WorldId.siloSafariWorld);
        setMaterial(harvestTrophy.gameObject, WorldId.harvestHaulWorld);
    }

    private void setMaterial(GameObject trophy, WorldId worldId)
    {
        // Assigning sharedMaterial puts the chosen asset itself on the renderer rather than a
        // per-object copy. Each trophy needs a MeshRenderer on its own GameObject.
        trophy.GetComponent<MeshRenderer>().sharedMaterial = materialForRating(Data.data().ratingForWorld(worldId));
    }

    private Material materialForRating(Rating rating)
    {
        switch (rating)
        {
            case Rating.notCompleted: return notCompletedMaterial;
            case Rating.oneStar: return bronzeMaterial;
            case Rating.twoStars: return silverMaterial;
            case Rating.threeStars: return goldMaterial;
        }

        // This is reached only for a Rating value that has no case above.
        throw new Exception(":(");
    }

    /// <summary>
    /// This must be started with StartCoroutine or yielded from another coroutine. Trophies start
    /// 0.3 s apart, in a different order from Start. The final 1 s wait ends about 2.2 s after the
    /// start, and a yielding caller waits for it.
    /// </summary>
    public IEnumerator allUnlockedRoutine()
    {
        rainbowRailTrophy.startSpinning();
        rainbowRailTrophy.transform.GetChild(0).gameObject.SetActive(true);
        yield return new WaitForSeconds(0.3f);
        skyscraberTrophy.startSpinning();
        skyscraberTrophy.transform.GetChild(0).gameObject.SetActive(true);
        yield return new WaitForSeconds(0.3f);
        siloTrophy.startSpinning();
        siloTrophy.transform.GetChild(0).gameObject.SetActive(true);
        yield return new WaitForSeconds(0.3f);
        treeTrophy.startSpinning();
        treeTrophy.transform.GetChild(0).gameObject.SetActive(true);
        yield return new WaitForSeconds(0.3f);
        harvestTrophy.startSpinning();
        harvestTrophy.transform.GetChild(0).gameObject.SetActive(true);
        yield return new WaitForSeconds(1f);
    }
}
