/*
 * Coroutine shakes and launches the rocket, then hides it six seconds later; callers must run it
 * as a coroutine.
 */
using System.Collections;
using UnityEngine;

public sealed class RocketWorld : MonoBehaviour
{
    [SerializeField] private RocketLiftoff liftoff;
    [SerializeField] private GameObject rocket;

    public IEnumerator liftoffRoutine()
    {
        liftoff.startShaking(0.02f);
        liftoff.animate();
        yield return new WaitForSeconds(6f);
        rocket.SetActive(false);
    }
}
