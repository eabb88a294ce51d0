/*
 * On Awake, initialises every child SetActiveBinding, including inactive ones, and fetches its
 * binding source.
 */
using UnityEngine;
using FullInspector;
using FullInspector.Internal;

public class FSMExtension : MonoBehaviour
{
    void Awake()
    {
        foreach (SetActiveBinding binding in
            transform.GetComponentsInChildren<SetActiveBinding>(true))
        {
            binding.InitBinding();
            binding.GetBindingSource();
        }
    }
}
