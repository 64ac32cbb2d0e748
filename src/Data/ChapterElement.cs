/*
 * Ties a scene object to a chapter's data.
 */
using UnityEngine;
namespace Data
{
    public class ChapterElement : MonoBehaviour
    {
        public Chapter chapter;
    }
}
