using UnityEngine;

/// <summary>
/// Holds empty Start and Update methods.
/// </summary>
public class TextHighlighter : MonoBehaviour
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
