using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Carries no data, and its Start and Update run no code.
/// </summary>
public class AccessibleEnlargedImage : MonoBehaviour
{

    // Use this for initialization
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
    }
}
