/*
 * Declares a component whose Start and Update hooks are empty.
 */
using UnityEngine;

public class ChestPanel : MonoBehaviour
{
    private void Start()
    {
    }

    private void Update()
    {
    }
}
