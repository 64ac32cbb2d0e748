/*
 * Holds the playback state shared by the node players: a chapter, the id of the node to reach
 * next, a stopwatch, and static timeline values that other classes read. While enabled,
 * BaseNodePlayer subscribes its virtual handlers to EventManager's navigation, back, matrix and
 * pause events. It forwards each Update to OnUpdate and leaves the timing rules to subclasses.
 * MultiAudioNodePlayer reuses SingleAudioNodePlayer's timeline but voices each node from its own
 * clip.
 */
using System;
using UnityEngine;
using UnityEngine.Events;
using Data;
using System.Collections.Generic;
using System.Diagnostics;

using Debug = UnityEngine.Debug;
using Random = UnityEngine.Random;
using Audio;
using UnityEngine.UI;

namespace Player{
    //https://stackoverflow.com/questions/8738606/how-to-pause-a-timer/8739134#8739134
    public class GoToTimeEvent : UnityEvent<float, GoToNodeCaller>{}
    //https://answers.unity.com/questions/687449/using-custom-events-with-parameters-and-inspector.html

    public class GoToIdEvent : UnityEvent<int, GoToNodeCaller>{}
    public class BaseNodePlayer : MonoBehaviour
    {
        /// <summary>
        /// Set by StartReading. The subclass OnUpdate returns early while it is false.
        /// </summary>
        protected bool isPlaying = false;

        int nodeId;

        Data.Chapter chapter;

        static float startTime = 0;
        static float playTime = 0;

        //Caching Karaoke highlighting
        protected float choiceAppearTime = 0;

        /// <summary>
        /// A static copy of the choice appear time, which KaraokeHighlighter reads through
        /// ChoiceAppearTime.
        /// </summary>
        protected static float currentChoiceAppearTime = 0;

        public Audio.AudioManager voice;
        public Audio.AudioManager sfx;
        public Audio.BackgroundAudioManager ambience;
        public Audio.BackgroundAudioManager music;

        //To count time:
        //https://stackoverflow.com/questions/1200967/how-to-measure-elapsed-time-of-a-stopwatch-in-shorter-intervals-in-c-sharp
        protected System.Diagnostics.Stopwatch stopWatch = new System.Diagnostics.Stopwatch();

        /// <summary>
        /// Ids drawn since StartReading. GoToNode(float) and OnUpdate check it before drawing.
        /// </summary>
        protected List<int> activeNodes = new List<int>(); 


        [SerializeField]
        protected Slider slider;

        public static float ChoiceAppearTime{ get { return currentChoiceAppearTime;  } }

        /// <summary>
        /// Chapter time in seconds. The setter adds StartTime, so players reset the stopwatch, set
        /// StartTime to the seek target and then assign elapsed seconds: StartTime 30 with 2.5 s
        /// elapsed gives PlayTime 32.5. Changing StartTime alone does not move PlayTime until
        /// PlayTime is assigned again.
        /// </summary>
        public static float PlayTime{
            get{
                return playTime;
            }
            set{
                playTime = value + StartTime;
            }
        }

        public static float StartTime{
            get{
                return startTime;
            }
            set{
                startTime = value;
            }
        }

        void OnEnable(){
            EventManager.goToIdEvent.AddListener(GoToNode);
            EventManager.goToTimeEvent.AddListener(GoToNode);
            EventManager.onBack.AddListener(OnBack);
            EventManager.onMatrix.AddListener(OnMatrix);
            EventManager.pauseEvent.AddListener(OnPauseEvent);
        }

        void OnDisable(){
            EventManager.goToIdEvent.RemoveListener(GoToNode);
            EventManager.goToTimeEvent.RemoveListener(GoToNode);
            EventManager.onBack.RemoveListener(OnBack);
            EventManager.onMatrix.RemoveListener(OnMatrix);
            EventManager.pauseEvent.RemoveListener(OnPauseEvent);
        }

        void Update()
        {
            OnUpdate();
        }

        protected virtual void OnUpdate(){

        }

        public virtual void OnPauseEvent(float rewindTime, PauseCaller caller){
            
        }

        /// <summary>
        /// Clearing activeNodes lets every node be drawn again. The string events StartReading and
        /// UpdateTimer fire after ambience and music are loaded from the chapter.
        /// </summary>
        public virtual void StartReading(){
            activeNodes.Clear();
            isPlaying = true; 
            ambience.SetData(Chapter.ambience);
            music.SetData(Chapter.music);
            EventManager.TriggerEvent("StartReading");
            EventManager.TriggerEvent("UpdateTimer");  
        }

        /// <summary>
        /// Reaching an EndOfBook node sets clearSave instead of saving. Every other node saves
        /// progress.
        /// </summary>
        protected void DrawNode(Node node){
            NodePool._Instance.InitializeElement(node.index);
            //Reassign the target element.
            NodePool._Instance.elements[node.index].SetTextElement(node);
            NodePool._Instance.TargetElement = NodePool._Instance.elements[node.index];
            activeNodes.Add(node.id); 

            if(node.nodeType == NodeType.EndOfBook)
                PlayerManager.instance.clearSave = true;
            else
                PlayerManager.instance.SaveGame();
        }

        /// <summary>
        /// Only records the target id. SingleAudioNodePlayer overrides it with the full seek.
        /// </summary>
        public virtual void GoToNode(int nodeId, GoToNodeCaller caller){
            NodeId = nodeId;
        }

        public virtual void GoToNode(float time, GoToNodeCaller caller){

        }

        protected virtual void NextChapter(){
            
        }

        protected virtual void OnMatrix(float howLong){

        }

        protected virtual void SetNextNode(){

        }
        
        

        /// <summary>
        /// Leaving to the menu fades all four channels over half a second, and voice and sfx get
        /// the extra true argument.
        /// </summary>
        void OnBack(bool isMenu){
            if(isMenu){
                voice.FadeOut(0.5f, true);
                sfx.FadeOut(0.5f, true);
                music.FadeOut(0.5f);
                ambience.FadeOut(0.5f);
            }
        }

        public float GetChapterTime(){
            return Chapter.totalPlayTime;
        }

        public Chapter Chapter{get{return chapter;} set{chapter = value;}}

        protected int NodeId {get{return nodeId;} set{nodeId = value;}}

        public virtual void PlayAudio(){

        }
    }

    /// <summary>
    /// Plays a chapter without a single voice track: each node's own voiceClip plays on voice from
    /// the node's appear time, on the same chapter timeline. Drawing, paths, choices, seeking and
    /// pausing follow SingleAudioNodePlayer.
    /// </summary>
    public class MultiAudioNodePlayer : SingleAudioNodePlayer{
        // The node whose clip is on voice now.
        int voicedNodeId = -1;

        /// <summary>
        /// Clears the voiced node so the first node's clip starts even if its id matches one voiced
        /// earlier.
        /// </summary>
        public override void StartReading(){
            voicedNodeId = -1;
            base.StartReading();
        }

        protected override void OnUpdate(){
            // The node waiting to be drawn is voiced in the frame its row is drawn.
            int pending = NodeId;
            base.OnUpdate();
            // Skipping when pending equals voicedNodeId starts each clip once instead of every
            // frame.
            if(Settings.isPaused || !isPlaying || pending == voicedNodeId)
                return;
            Node node = PlayerManager.GetNode(pending);
            // Choices are voiced one by one by the base class.
            if(node.nodeType != NodeType.Choice && PlayTime > node.appearTime){
                voicedNodeId = pending;
                voice.PlayImmediately(node.voiceClip);
            }
        }

        /// <summary>
        /// Seeks the reached node's clip to PlayTime; past its end the voice stays silent.
        /// </summary>
        public override void PlayAudio(){
            // On a choice the base version stops voice and sfx, and the base OnUpdate voices
            // choices when their turn comes.
            if(PlayerManager.GetNode(NodeId).nodeType == NodeType.Choice){
                base.PlayAudio();
                return;
            }
            if(Chapter.sfx != null){
                if(sfx.CurClip() == null || sfx.CurClip().name != Chapter.sfx.name){
                    sfx.Stop();
                    sfx.PlayAudio(Chapter.sfx);
                }
                sfx.GoTo(PlayTime);
            }
            // Uses the node recorded as reached, not the pending NodeId, and marks it voiced so
            // OnUpdate does not restart it from the beginning.
            Node node = PlayerManager.GetNode(PlayerManager.instance.readingProgress.nodeId);
            voicedNodeId = node.id;
            if(node.voiceClip == null){
                voice.Stop();
                return;
            }
            if(voice.CurClip() == null || voice.CurClip().name != node.voiceClip.name){
                voice.Stop();
                voice.PlayAudio(node.voiceClip);
            }
            // The clip starts at the node's appearTime, so appearTime 12 with PlayTime 15 seeks 3
            // s in.
            voice.GoTo(PlayTime - node.appearTime);
        }
    }
}
