/*
 * Ties a scene object to an act's data.
 */
using UnityEngine;
namespace Data
{
    public class ActElement : MonoBehaviour
    {
        public Act act;

    }
}
