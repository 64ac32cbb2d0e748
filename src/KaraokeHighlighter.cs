/*
 * Highlights a node's words in step with playback time. SetUp binds a Node and its TextElement.
 * Each Update then finds the last word whose time PlayTime has passed and highlights every word up
 * to it. Reset clears the highlight when reading progress moves to another node, the reading
 * assistant is off, or a terminal or choice node has run long enough.
 */
using UnityEngine;
using Data;
using Player;
using static Player.BaseNodePlayer;
using static UnityEngine.UI.Text;

public class KaraokeHighlighter : MonoBehaviour
{
    //Node that we're going to use to highlight words
    Node node;
    TextElement element;
    int curWordIndex;
    bool[] highLighted;
    /// <summary>
    /// Set after Reset restores the text, so frames spent outside the node skip the restore until
    /// highlighting runs again.
    /// </summary>
    bool resetFlag = false;

    bool highlightPreviousWordsAsWell = true;

    public void SetUp(Node node, TextElement element){
        this.node = node;
        this.element = element;
        highLighted = new bool[node.words.Length];
        curWordIndex = -1;
    }

    void Update()
    {
        //If element is null.
        if(element == null)
            return;
        

        if(PlayerManager.instance.readingProgress.nodeId != this.node.id || !Settings.readingAssistant){
            Reset();
            return;
        }

        // Terminal and choice nodes clear their highlight 3 seconds after the last word's time
        // plus the choice offset, since play time keeps running while waiting for input. A
        // choice's word times are taken relative to its appear time, as below.
        if(this.node.nodeType == NodeType.EndOfBook ||
        this.node.nodeType == NodeType.EndOfChapter ||
        this.node.nodeType == NodeType.Choice){
            // For a choice with appearTime 10, last word time 14 and ChoiceAppearTime 50, the
            // highlight clears once PlayTime exceeds 14 + 3 + 50 - 10 = 57.
            if(node.words.Length > 0)
                if(PlayTime > (node.words[node.words.Length-1].time + 3 + BaseNodePlayer.ChoiceAppearTime
                    - (this.node.nodeType == NodeType.Choice ? this.node.appearTime : 0))){
                    Reset();
                    return;
                }
        }
        
        resetFlag = false;
        // Stays 0 while no word has passed, so the first word is highlighted as soon as the node
        // is current.
        int wordIndex = 0;
        for(int i = 0; i < node.words.Length; i++){
            //If choice, time is different.
            if(this.node.nodeType == Data.NodeType.Choice){
                // Word time 11 with appearTime 10 and ChoiceAppearTime 50 lights at a PlayTime
                // above 51.
                float offset = (this.node.words[i].time - this.node.appearTime);
                if(PlayTime > offset + ChoiceAppearTime){
                    wordIndex = i;
                    if(!highLighted[i]){
                        highLighted[i] = true;
                    }
                }else if(highLighted[i]){
                    highLighted[i] = false;
                }
            }
            //If not choice
            else{
                if(PlayTime > node.words[i].time){
                    wordIndex = i;
                    if(!highLighted[i]){
                        highLighted[i] = true;
                    }
                }else if(highLighted[i]){
                    highLighted[i] = false;
                }
            }
        }

        // HighlightWord is called only when the index changes. With wordIndex 2 and previous words
        // on, indices {0, 1, 2} are sent.
        if(curWordIndex != wordIndex && this.node.words.Length > 0){
            curWordIndex = wordIndex;
            if(highlightPreviousWordsAsWell){
                int[] wordIndices = new int[wordIndex+1];
                for(int i = 0; i < wordIndices.Length; i++){
                    wordIndices[i] = i;
                }
                element.HighlightWord(wordIndices);
            }else{
                element.HighlightWord(new int[]{wordIndex});
            }
        }
        
    }

    public void Reset(){
        if(resetFlag)
            return;
        element.text.text = NodeElement.GetContent(node);
        for(int i = 0; i < highLighted.Length; i++){
            highLighted[i] = false;
        }
        curWordIndex = -1;
        resetFlag = true;
    }
}
