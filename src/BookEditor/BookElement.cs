/*
 * Ties a scene object to a book's data, with a flag for always showing names.
 */
using UnityEngine;
namespace BookEditor
{
    public class BookElement : MonoBehaviour
    {
        public Data.Book book;
        public bool alwaysShowNames = false;
    }
}
