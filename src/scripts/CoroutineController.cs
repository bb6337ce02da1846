using System.Collections;
using UnityEngine;

// runs coroutines for the static classes (the audio loaders) on a MonoBehaviour of its own
public static class CoroutineController
{
    private class CoroutineRunner : MonoBehaviour
    {
    }

    private static CoroutineRunner runner;

    public static void Start(IEnumerator routine)
    {
        if (runner == null)
        {
            runner = new GameObject("CoroutineController").AddComponent<CoroutineRunner>();
        }
        runner.StartCoroutine(routine);
    }
}
