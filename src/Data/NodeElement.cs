/*
 * Builds TextMeshPro-style rich text for a node, choosing the layout from the node type and
 * whether the speaker name is shown. The instance field links a scene object to its node.
 */
using UnityEngine;
namespace Data
{
    public class NodeElement : MonoBehaviour
    {
        public Node node;
        public static string GetContent(Node node)
        {
            // Named dialogue and end-of-chapter nodes get an enlarged, bold name line above the
            // content.
            if (node.showCharactername)
            {
                if (node.nodeType == NodeType.Dialogue || node.nodeType == NodeType.EndOfChapter)
                {
                    return "<size=120%><font=\"HennyPenny-Regular SDF\"><b>" + node.characterName + "</size></font></b>\n" + node.content;
                }
            }
            if (node.nodeType == NodeType.Choice)
            {
                return "<align=center><b>" + node.content + "</b></align>";
            }
            // A named end-of-book node shows only its centred name and drops the content. Without
            // a name it falls through to the plain content.
            if (node.nodeType == NodeType.EndOfBook)
            {
                if (node.showCharactername)
                {
                    return "<align=center><b>" + node.characterName + "</b></align>";
                }
            }
            return node.content;
        }
    }
}
