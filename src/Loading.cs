/*
 * Spins loading_Tr four degrees clockwise every frame while the object is enabled, so the speed
 * follows the frame rate; OnEnable starts the coroutine and OnDisable stops it.
 */
using UnityEngine;
using System.Collections;

public class Loading : MonoBehaviour
{
    [SerializeField] private Transform loading_Tr;
    private Coroutine loading_Rotate;

    private void OnEnable()
    {
        loading_Rotate = StartCoroutine(LoadingAnim());
    }

    private void OnDisable()
    {
        StopCoroutine(loading_Rotate);
    }

    IEnumerator LoadingAnim()
    {
        while (true)
        {
            yield return null;
            loading_Tr.Rotate(0f, 0f, -4f);
        }
    }

}
